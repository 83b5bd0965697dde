/*
 * Loads an image and lets the user scale the Fourier coefficients whose harmonic order lies
 * between a lower and an upper limit by a gain percentage, then shows and saves the rebuilt image.
 * A file load runs LoadBitmap and then MakeIntensityImage, which splits the bitmap into 8-bit
 * planes: one shared plane when every pixel has equal R, G and B, otherwise three.
 * MakeIntensityImage then calls SetHarmonicMaximum to narrow the limit controls to the image size.
 * Exec starts execThread, whose work method ExecHandler calls LimitBand once per plane (forward
 * FFT, scaling, inverse FFT) and assembles processedBmp. Along the way it posts stage, progress
 * and completion messages with InvokeMain, which ExecCallbackHandler reads back with GetMsg to
 * drive the progress bar and restore the controls. btnExec_Click uses its own caption to decide
 * between starting and stopping the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;

namespace Caldafen.Application
{
    public partial class BandLimitation: Form
    {
        private PictureBox picImage;
        private Button btnExit;
        private Button btnSaveAsImageFile;
        private Button btnExec;
        private Button btnReset;
        private Button btnLoadImageFile;
        private SplitContainer splMain;
        private ToolStripMenuItem itmAboutVersion;
        private ToolStripMenuItem itmViewHelp;
        private ToolStripMenuItem itmHelp;
        private ToolStripMenuItem itmExit;
        private ToolStripMenuItem itmLoadImageFile;
        private ToolStripMenuItem itmFile;
        private NumericUpDown numUpperLimit;
        private NumericUpDown numLowerLimit;
        private Label lblUpperLimit;
        private Label lblLowerLimit;
        private RadioButton rdoSquare;
        private RadioButton rdoCircle;
        private NumericUpDown numGain;
        private Label lblGain;
        private CheckBox chkReduceArtifact;
        private ToolTip tipBandLimitation;
        private ProgressBar prgProgress;
        private MenuStrip mnuMainMenu;
        /// <summary>
        /// OpenFileDialog filter made of description/pattern pairs, one per supported image type.
        /// </summary>
        private const String fileDialogFilter = "JPEG (*.jpg)|*.jpg|" +
                                                "PNG (*.png)|*.png|" +
                                                "GIF (*.gif)|*.gif|" +
                                                "TIFF (*.tif)|*.tif|" +
                                                "BMP (*.bmp)|*.bmp";
        /// <summary>
        /// Appended to the assembly name to form the resource base name from which the constructor
        /// reads the window icon.
        /// </summary>
        private const String resourceFileName = ".Main";
        private const String iconResourceName = "ricnTitle";
        /// <summary>
        /// Compared exactly with the current culture name to choose between the two manual files.
        /// </summary>
        private const String japanCulture = "ja-JP";
        private const String jpManualFileName = "Band_Limitation_Manual.pdf";
        private const String enManualFileName = "Band_Limitation_Manual_en.pdf";
        /// <summary>
        /// The image as loaded. Reset clones it, and GetLimits and LimitBand read its size as the
        /// original width and height.
        /// </summary>
        private Bitmap sourceBmp;
        /// <summary>
        /// The image that is shown and saved: a clone of sourceBmp after a load or reset, or the
        /// bitmap the worker builds after a run.
        /// </summary>
        private Bitmap processedBmp;
        /// <summary>
        /// Non-null only when the loaded image is gray, and then the three colour planes are null;
        /// for a colour image it is the other way round. Each branch that chooses between mono and
        /// colour processing tests this field.
        /// </summary>
        private SimpleImage8 monoIntensity;
        private SimpleImage8 rIntensity;
        private SimpleImage8 gIntensity;
        private SimpleImage8 bIntensity;
        /// <summary>
        /// Created in the Load handler, so the Exec button, which is disabled until a successful
        /// load, only runs after it exists.
        /// </summary>
        private AoThread execThread;
        /// <summary>
        /// Current channel and transform direction as last posted by the worker;
        /// ExecCallbackHandler uses both only to offset the progress value.
        /// </summary>
        private ColorProcess colorProcess;
        private FtProcess ftProcess;
        private System.ComponentModel.IContainer components;

        private abstract class PrivateDefault
        {
            public const FtProcess ftProcess = FtProcess.forward;
            public const ColorProcess colorProcess = ColorProcess.r;
        }

        private abstract class ViewFeature
        {
            /// <summary>
            /// Shared settings for the two limit controls; SetHarmonicMaximum replaces its Limits
            /// whenever an image is loaded or the artifact option changes.
            /// </summary>
            public static readonly NumericUpDownFeature numLimit;

            static ViewFeature()
            {
                // Starting range of 0 to 10000, used until SetHarmonicMaximum sets a range from
                // the image size.
                numLimit = new NumericUpDownFeature(new RangeD(0.0, 10000), 1.0, 0);
            }
        }

        private abstract class ThreadYieldTime
        {
            /// <summary>
            /// Passed to AoThread as the yield time of the worker.
            /// </summary>
            public const int exec = 500;
        }

        /// <summary>
        /// The numeric value multiplies half of the per-plane progress span, so the inverse stage
        /// reports in the second half of it.
        /// </summary>
        private enum FtProcess: byte
        {
            forward = 0,
            inverse = 1
        }

        /// <summary>
        /// The numeric value multiplies one third of the progress maximum, giving each colour plane
        /// its own third of the bar.
        /// </summary>
        private enum ColorProcess: byte
        {
            r = 0,
            g = 1,
            b = 2
        }

        public BandLimitation()
        {
            colorProcess  = PrivateDefault.colorProcess;
            ftProcess     = PrivateDefault.ftProcess;
            sourceBmp     = null;
            processedBmp  = null;
            monoIntensity = null;
            rIntensity    = null;
            gIntensity    = null;
            bIntensity    = null;

            // Must run before any control is touched, including the AllowDrop assignment below.
            InitializeComponent();

            picImage.AllowDrop = true;

            Assembly assembly = Assembly.GetExecutingAssembly();
            ResourceManager resources =
                new ResourceManager(assembly.GetName().Name + resourceFileName,
                                    assembly);
            Icon = (Icon)resources.GetObject(iconResourceName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void btnLoadImageFile_Click(object sender,
                                            EventArgs  e)
        {
            OpenFileDialog fileDialog;

            fileDialog = new OpenFileDialog();
            fileDialog.Filter = fileDialogFilter;
            fileDialog.RestoreDirectory = true;

            if (fileDialog.ShowDialog() == DialogResult.OK) {
                String fileName = fileDialog.FileName;
                LoadBitmap(fileName);
                MakeIntensityImage();
            }
        }

        private void btnReset_Click(object sender,
                                    EventArgs  e)
        {
            // Relies on sourceBmp being set; the Reset button is enabled only by a successful
            // LoadBitmap. A clone is shown so that sourceBmp itself is never replaced, and Save is
            // disabled because nothing has been processed since.
            Bitmap bmpClone = (Bitmap)sourceBmp.Clone();
            processedBmp = bmpClone;
            picImage.Image = bmpClone;
            btnSaveAsImageFile.Enabled = false;
        }

        private void picImage_DragEnter(object            sender,
                                        DragEventArgs     e)
        {
            // Only file drops are accepted; any other data shows the no-drop effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }

        private void picImage_DragDrop(object        sender,
                                       DragEventArgs e)
        {
            String fileName;

            String[] fileNames = (String[])e.
                                 Data.
                                 GetData(DataFormats.FileDrop, false);
            if (fileNames == null)
                return;

            // Only the first of several dropped files is used.
            fileName = fileNames[0];

            // A dropped folder is ignored and leaves the current image unchanged.
            if ((File.GetAttributes(fileName) & FileAttributes.Directory)
                == 0) {
                LoadBitmap(fileName);
                MakeIntensityImage();
            }
        }

        private void picImage_Paint(object        sender,
                                    PaintEventArgs e)
        {
            return;
        }

        private void numLowerLimit_ValueChanged(object sender,
                                                EventArgs e)
        {
            decimal lowerLimit, upperLimit;

            upperLimit = numUpperLimit.Value;
            lowerLimit = numLowerLimit.Value;

            // Keeps lower at or below upper by raising the upper control. Setting it raises the
            // upper control's handler, which finds the pair already ordered and changes nothing.
            if (lowerLimit > upperLimit)
                numUpperLimit.Value = lowerLimit;
        }

        private void numUpperLimit_ValueChanged(object sender,
                                                EventArgs e)
        {
            decimal lowerLimit, upperLimit;

            upperLimit = numUpperLimit.Value;
            lowerLimit = numLowerLimit.Value;

            if (lowerLimit > upperLimit)
                numLowerLimit.Value = upperLimit;
        }

        private void chkReduceArtifact_Click(object sender,
                                             EventArgs e)
        {
            // The artifact option doubles both plane sides before the transform, so the largest
            // allowed harmonic order has to be recomputed.
            SetHarmonicMaximum();
        }

        private void btnExec_Click(object sender,
                                   EventArgs e)
        {
            int monoPixels, rgbPixels;
            const int timesPerCH = 2;

            // The caption is the run state. "&Exec." means idle, so this branch starts a run; any
            // other caption falls through to the stop code below.
            if (String.Compare(btnExec.Text, "&Exec.", false) == 0) {
                try {
                    prgProgress.Value = 0;
                    if (monoIntensity != null) {
                        Size bmpSize;

                        // The progress goal comes from the size actually transformed, which is the
                        // mirror-extended size when artifact reduction is on. It is counted twice,
                        // once for the forward and once for the inverse transform, and three times
                        // more for a colour image.
                        bmpSize = monoIntensity.PixelSize;
                        if (chkReduceArtifact.Checked == true)
                            bmpSize = FourierTransform.ExtendByMirrorQuadrupleB(monoIntensity).PixelSize;

                        monoPixels = FourierTransform.
                                     GetProgressGoalCount(bmpSize);
                        monoPixels *= timesPerCH;
                        prgProgress.Maximum = monoPixels;
                    } else {
                        Size bmpSize;
                        const int channels = 3;

                        bmpSize = rIntensity.PixelSize;
                        if (chkReduceArtifact.Checked == true)
                            bmpSize = FourierTransform.ExtendByMirrorQuadrupleB(rIntensity).PixelSize;

                        rgbPixels = FourierTransform.
                                    GetProgressGoalCount(bmpSize);
                        rgbPixels *= timesPerCH * channels;
                        prgProgress.Maximum = rgbPixels;
                    }
                    // The worker is started before the controls are disabled and the caption
                    // changes. If Start throws, the view stays idle and the error is shown.
                    execThread.Start();
                    EnableExecView(false);
                    btnExec.Text = "Stop";
                    prgProgress.Visible = true;
                }
                catch (AoException ex) {
                    MessageBox.Show(ex.Message, Text,
                                    MessageBoxButtons.OK,MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.
                                    DefaultDesktopOnly);
                }
                // Returns so that a successful start does not fall through into the stop path.
                return;
            }

            try {
                // Reached from a Stop click and also from ExecCallbackHandler after the run
                // completes or fails, so this path is what re-enables the controls in every case.
                execThread.Stop();
            }
            catch (AoException ex) {
                MessageBox.Show(ex.Message, Text,
                                MessageBoxButtons.OK,MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.
                                DefaultDesktopOnly);
            }

            EnableExecView(true);
            btnExec.Text = "&Exec.";
            prgProgress.Visible = false;
        }

        private void btnSaveAsImageFile_Click(object sender,
                                              EventArgs  e)
        {
            Variety.SaveAsImageFile(processedBmp);
        }

        private void btnExit_Click(object sender,
                                   EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void itmLoadImageFile_Click(object sender,
                                            EventArgs  e)
        {
            btnLoadImageFile_Click(null, EventArgs.Empty);
        }

        private void itmExit_Click(object sender,
                                   EventArgs e)
        {
            btnExit_Click(this, EventArgs.Empty);
        }

        private void itmViewHelp_Click(object sender,
                                       EventArgs e)
        {
            String message = null;
            // The manual is looked for in the executable's folder.
            String appPath = General.GetExecutingPath(), filePath;

           try {
               filePath = null;
               CultureInfo ci = System.Windows.Forms.Application.CurrentCulture;

               // Only the exact culture name ja-JP gets the Japanese manual; every other culture
               // gets the English one.
               if (String.Compare(CultureInfo.CurrentCulture.Name,
                                  japanCulture, false) == 0)
                   filePath = Path.Combine(appPath, jpManualFileName);
               else
                   filePath = Path.Combine(appPath, enManualFileName);

               // Opens the PDF with whatever program the system associates with it. Only the three
               // caught exception types end up in the error box.
               Process.Start(filePath);
            }
            catch (Win32Exception ex) {
                message = ex.Message;
            }
            catch (ObjectDisposedException ex) {
                message = ex.Message;
            }
            catch (FileNotFoundException ex) {
                message = ex.Message;
            }

            if (message != null) {
                // The message gets a numeric prefix followed by the exception text.
                message = "1017" + ":Failed to open the help file:" + message;
                MessageBox.Show(message, Text,
                                MessageBoxButtons.OK,MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.
                                DefaultDesktopOnly);
            }
        }

        private void itmAboutVersion_Click(object sender,
                                           EventArgs  e)
        {
            AboutVersion aboutVersion;

            aboutVersion = new AboutVersion();
            aboutVersion.ShowDialog();
        }

        private void BandLimitation_Load(object sender,
                                         EventArgs e)
        {
            // The worker runs ExecHandler and reports back through ExecCallbackHandler; the form's
            // caption is passed as its name.
            execThread = new AoThread(Text,
                                      ExecHandler,
                                      System.Threading.ThreadPriority.Normal,
                                      ThreadYieldTime.exec,
                                      ExecCallbackHandler, this);
            execThread.Activate();
        }

        private void BandLimitation_FormClosing(object sender,
                                                FormClosingEventArgs e)
        {
            // Guards against the worker never having been created before it is terminated on
            // close.
            if (execThread != null)
                execThread.TerminateThread();
        }

        /// <summary>
        /// On an AoException the error is shown and every field keeps its earlier value, so the
        /// callers' MakeIntensityImage rebuilds the planes from the previous sourceBmp, if there is
        /// one.
        /// </summary>
        private void LoadBitmap(in String fileName)
        {
            try {
                Bitmap bmpClone;
                sourceBmp = Variety.LoadImageFile(fileName);
                bmpClone = (Bitmap)sourceBmp.Clone();
                processedBmp = bmpClone;
                picImage.Image = bmpClone;
                btnReset.Enabled = true;
                btnExec.Enabled  = true;
            }
            catch (AoException ex) {
                MessageBox.Show(ex.Message, Text,
                                MessageBoxButtons.OK,MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.
                                DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Applies the entered limits along the longer side of the original bitmap and scales them
        /// by the side ratio for the shorter side. Example: 800 by 400 with limits 20 to 100 gives
        /// xRange 20..100 and yRange round(400/(800/20)) = 10 to round(400/(800/100)) = 50. A limit
        /// of 0 stays 0, which also avoids dividing by zero.
        /// </summary>
        private void GetLimits(out Range xRange, out Range yRange)
        {
            int height, width, originalUpper, originalLower;

            width  = sourceBmp.Size.Width;
            height = sourceBmp.Size.Height;

            originalLower = (int)numLowerLimit.Value;
            originalUpper = (int)numUpperLimit.Value;

            if (width == height) {
                xRange = new Range(originalLower, originalUpper);
                yRange = xRange;
            } else if (width > height) {
                xRange = new Range(originalLower, originalUpper);

                if (originalLower > 0)
                    originalLower = (int)Math.Round(height / ((double)width / (double)originalLower));
                if (originalUpper > 0)
                    originalUpper = (int)Math.Round(height / ((double)width / (double)originalUpper));

                yRange = new Range(originalLower, originalUpper);
            }
            else {
                yRange = new Range(originalLower, originalUpper);

                if (originalLower > 0)
                    originalLower = (int)Math.Round(width / ((double)height / (double)originalLower));
                if (originalUpper > 0)
                    originalUpper = (int)Math.Round(width / ((double)height / (double)originalUpper));

                xRange = new Range(originalLower, originalUpper);
            }
        }

        /// <summary>
        /// Sets both limit controls to the range from 0 to the smallest integer at or above
        /// sqrt(2)*(L/2) - 1, where L is the longer plane side (doubled when artifact reduction is
        /// on) and L/2 uses integer division. Example: 512 by 300 gives sqrt(2)*256 - 1 = 361.04,
        /// so the maximum is 362. Nothing happens while no image is loaded.
        /// </summary>
        private void SetHarmonicMaximum()
        {
            int width, height;

            if (monoIntensity != null || rIntensity != null) {
                int effectiveLength;
                double hypotenuseMax, max;

                if (monoIntensity != null) {
                    width = monoIntensity.PixelSize.Width;
                    height = monoIntensity.PixelSize.Height;
                }
                else {
                    width = rIntensity.PixelSize.Width;
                    height = rIntensity.PixelSize.Height;
                }

                if (chkReduceArtifact.Checked == true) {
                    width *= 2;
                    height *= 2;
                }

                effectiveLength = width <=  height ? height : width;

                hypotenuseMax = Math.Sqrt(2) * (effectiveLength / 2);
                max = hypotenuseMax - 1.0;

                int intMax = (int)max;

                if (max != intMax)
                    intMax = intMax + 1;

                ViewFeature.numLimit.Limits = new RangeD(0.0, intMax);
                ViewFeature.numLimit.Set(this.numLowerLimit, this.
                                         tipBandLimitation);
                ViewFeature.numLimit.Set(this.numUpperLimit, this.
                                         tipBandLimitation);
            }
        }

        private SimpleImage8 LimitBand(in Range xRange,
                                       in Range yRange,
                                       in SimpleImage8 originalImage)
        {
            SimpleImageC fftSource;
            int originalWidth, originalHeight, width, height;

            // Posted before the transform so that the progress callback places this plane's
            // forward pass in its own span.
            execThread.InvokeMain(FtProcess.forward);

            originalWidth = sourceBmp.Size.Width;
            originalHeight = sourceBmp.Size.Height;

            // A percentage: 100 leaves the band unchanged, 0 removes it, and the control's maximum
            // of 500 multiplies it by 5.
            double gain = (double)numGain.Value / 100.0;

            // With artifact reduction the plane is mirror-extended before the transform and cut
            // back to the original size afterwards; otherwise it is converted directly.
            if (chkReduceArtifact.Checked == true)
                fftSource = FourierTransform.
                            ExtendByMirrorQuadrupleB(originalImage);
            else
                fftSource = FourierTransform.ByteToComplex(originalImage);

            FourierTransform ft = new FourierTransform(execThread);
            SimpleImageC freImage = ft.Fft2D(fftSource);
            if (freImage == null)
                return null;

            Complex[] values = freImage.Data;
            Size fftImageSize = freImage.PixelSize;
            width  = fftImageSize.Width;
            height = fftImageSize.Height;

            // Only indices below half of each side are visited. Each hit is also written to
            // (width-u)%width and (height-v)%height, its counterpart at negative frequency. The
            // modulo maps 0 to 0, so in row or column 0 the counterpart is the same element, and
            // the ternaries multiply by 1.0 there to avoid applying the gain twice. Example: for u
            // = 0 and v = 3 the two writes on row 3 hit index 0, and the second one uses 1.0.
            int quarterHeight = height / 2;
            int quarterWidth  = width / 2;
            // rdoCircle starts checked and both shape buttons are hidden, so this circular branch
            // is the one taken unless code changes the check.
            if (rdoCircle.Checked==true) {
                // For a wide image the radius is measured in x units: v is stretched by
                // originalWidth/originalHeight and compared with xRange. Example: with an 800 by
                // 400 original, v = 10 becomes 20.
                if (width > height) {
                    int xLower, xUpper;

                    xLower = xRange.Lower;
                    xUpper = xRange.Upper;

                    RangeD normalizeRange = new RangeD(xLower, xUpper);

                    for (Int32 v = 0; v < quarterHeight; v++) {
                        int normalizedV = (height - v) % height;
                        double scaledV = v;

                        if (scaledV > 0)
                            scaledV = originalWidth /
                                      (originalHeight /
                                       scaledV);

                        double constant= scaledV * scaledV;

                        for (Int32 u = 0; u < quarterWidth; u++) {
                            int normalizedU = (width - u) % width;
                            Double ru= Math.
                                       Sqrt((double)u * u + constant);

                            if (normalizeRange.Contains(ru) == true) {
                                values[v * width + u] *= gain;
                                values[v * width + normalizedU] *= normalizedU != u ? gain : 1.0;
                                values[normalizedV * width + u] *= normalizedV != v ? gain : 1.0;
                                values[normalizedV * width + normalizedU] *=
                                    normalizedU != u && normalizedV != v ? gain : 1.0;
                            }
                        }
                    }
                }
                else {
                    // For a tall or square image the radius is measured in y units: u is shrunk by
                    // originalHeight/originalWidth and compared with yRange. The ratio is 1 for a
                    // square image.
                    int yLower, yUpper;

                    yLower = yRange.Lower;
                    yUpper = yRange.Upper;

                    RangeD normalizeRange = new RangeD(yLower, yUpper);

                    for (Int32 v = 0; v < quarterHeight; v++) {
                        Double constant= (double)v * v;

                        for (Int32 u = 0; u < quarterWidth; u++) {
                            int normalizedV = (height - v) % height;
                            int normalizedU = (width - u) % width;

                            double u1 = (double)u;
                            if (u1 > 0)
                                u1 = originalHeight / ((double)originalWidth /
                                                       u1);

                            Double ru = Math.Sqrt(u1 * u1 + constant);

                            if (normalizeRange.Contains(ru) == true) {
                                values[v * width + u] *= gain;
                                values[v * width + normalizedU] *= normalizedU != u ? gain : 1.0;
                                values[normalizedV * width + u] *= normalizedV != v ? gain : 1.0;
                                values[normalizedV * width + normalizedU] *=
                                    normalizedU != u && normalizedV != v ? gain : 1.0;
                            }
                        }
                    }
                }
            }
            else {
                // A coefficient is scaled only when its row index is in yRange and its column
                // index is in xRange at the same time.
                int v, maxWidth, maxHeight;

                maxWidth  = width;
                maxHeight = height;

                for (v = 0; v < quarterHeight; v++) {
                    bool inverseHigherLimit;

                    inverseHigherLimit = yRange.Contains(v);

                    for (Int32 u = 0; u < quarterWidth; u++) {
                        int normalizedV = (maxHeight - v) % maxHeight;
                        int normalizedU = (maxWidth - u) % maxWidth;
                        bool higherLimit = xRange.Contains(u);

                        if (inverseHigherLimit == true && higherLimit == true) {
                            values[v * width + u] *= gain;
                            values[v * width + normalizedU] *= normalizedU != u ? gain : 1.0;
                            values[normalizedV * width + u] *= normalizedV != v ? gain : 1.0;
                            values[normalizedV * width + normalizedU] *= normalizedU != u && normalizedV != v ? gain : 1.0;
                        }
                    }
                }
            }

            // Posted before the inverse transform so that the progress callback moves on to the
            // second half of this plane's span.
            execThread.InvokeMain(FtProcess.inverse);
            fftSource = ft.IFft2D(freImage);
            if (fftSource == null)
                return null;

            SimpleImage8 filteredImage;
            if (chkReduceArtifact.Checked == true)
                filteredImage = FourierTransform.
                                ExtractFromMirrorQuadrupleB(fftSource, originalImage.PixelSize);
            else
                filteredImage = FourierTransform.ComplexToByte(fftSource);

            GC.Collect();
            return filteredImage;
        }

        /// <summary>
        /// btnExec is left enabled so that it can act as Stop, and btnSaveAsImageFile is not
        /// touched; the menu items and shape buttons are not changed here either.
        /// </summary>
        private void EnableExecView(in bool enabled)
        {
            btnLoadImageFile.Enabled = enabled;
            picImage.AllowDrop = enabled;
            btnReset.Enabled = enabled;
            numLowerLimit.Enabled = enabled;
            numUpperLimit.Enabled = enabled;
            numGain.Enabled = enabled;
            chkReduceArtifact.Enabled = enabled;
            btnExit.Enabled = enabled;
        }

        /// <summary>
        /// Handles one posted message per call. An int is progress within the current transform,
        /// ColorProcess and FtProcess set the stage, and bool signals completion. With no message,
        /// a worker error ends the run.
        /// </summary>
        private void ExecCallbackHandler()
        {
            object msg = execThread.GetMsg();

            if (msg != null) {
                if (msg is int) {
                    int intMsg = (int)msg;
                    int dispValue;

                    int max = prgProgress.Maximum;
                    if (monoIntensity == null) {
                        // For colour, max is 6G (G is the goal count of one transform), so onMax =
                        // 2G and the value is ft*G + colour*2G + progress. Example: G = 1000,
                        // green plane, inverse transform, progress 300 gives 1000 + 2000 + 300 =
                        // 3300 of 6000.
                        int onMax = max / 3;
                        dispValue = (byte)ftProcess * (onMax / 2) +
                                    (byte)colorProcess * onMax + intMsg;
                        prgProgress.Value = dispValue;
                    }
                    else {
                        // For mono, max is 2G and the inverse transform adds G.
                        dispValue = (byte)ftProcess * (max / 2) + intMsg;
                        prgProgress.Value = dispValue;
                    }
                } else if (msg is ColorProcess) {
                    colorProcess = (ColorProcess)msg;
                } else if (msg is FtProcess) {
                    ftProcess = (FtProcess)msg;
                }
                else
                    if (msg is bool) {
                        // The caption is "Stop" at this point, so the call takes the stop path and
                        // restores the controls. Only after that is Save enabled and the new
                        // bitmap shown.
                        btnExec_Click(this, EventArgs.Empty);
                        btnSaveAsImageFile.Enabled = true;
                        picImage.Image = processedBmp;
                    }
            }
            else
                if (execThread.IsError == true)
                    btnExec_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles one Exec request per loop pass until WaitStart returns false. The finally block
        /// calls Complete for every pass, including one abandoned with continue after a null plane.
        /// </summary>
        private void ExecHandler()
        {
            while (execThread.WaitStart()) {
                try {
                    Range xRange, yRange;
                    SimpleImage8 rImage, gImage, bImage;

                    // The limits are read once per run from controls that stay disabled while it
                    // runs.
                    GetLimits(out xRange, out yRange);

                    if (monoIntensity != null) {
                        rImage = LimitBand(xRange, yRange, monoIntensity);
                        if (rImage == null)
                            continue;
                        // A gray image is processed once, and that plane is used for all three
                        // channels, so the output stays gray.
                        gImage = rImage;
                        bImage = rImage;
                    }
                    else {
                        execThread.InvokeMain(ColorProcess.r);
                        rImage = LimitBand(xRange, yRange, rIntensity);
                        if (rImage == null)
                            continue;

                        execThread.InvokeMain(ColorProcess.g);
                        gImage = LimitBand(xRange, yRange, gIntensity);
                        if (gImage == null)
                            continue;

                        execThread.InvokeMain(ColorProcess.b);
                        bImage = LimitBand(xRange, yRange, bIntensity);
                        if (bImage == null)
                            continue;
                    }

                    // Rebuilds a 24-bit bitmap from the planes in memory order blue, green, red.
                    // Each row starts at a multiple of the stride, which can exceed width*3; for
                    // example, width 5 needs 15 bytes, but the stride is 16. The padding bytes
                    // stay zero.
                    int width  = rImage.PixelSize.Width;
                    int height = rImage.PixelSize.Height;
                    Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height),
                                                      ImageLockMode.WriteOnly,
                                                      PixelFormat.Format24bppRgb);
                    int stride = bmpData.Stride;
                    byte[] pixels = new byte[stride * height];

                    for (int y = 0; y < height; y++) {
                        for (int x = 0; x < width; x++) {
                            int i = y * stride + x * 3;
                            int j = y * width + x;

                            pixels[i]     = bImage.Data[j];
                            pixels[i + 1] = gImage.Data[j];
                            pixels[i + 2] = rImage.Data[j];
                        }
                    }
                    Marshal.Copy(pixels, 0, bmpData.Scan0, pixels.Length);
                    bmp.UnlockBits(bmpData);
                    // The new bitmap is shown only when the callback receives the completion
                    // message below.
                    processedBmp = bmp;

                    execThread.InvokeMain(true);
                }
                finally {
                    execThread.Complete();
                }
            }
        }

        /// <summary>
        /// Locking with Format24bppRgb gives blue, green, red bytes per pixel whatever the file's
        /// own format, and the planes are copied out of that buffer. The image counts as gray only
        /// if every pixel has equal channels: (10,10,10) keeps it gray, while a single (10,10,11)
        /// makes it colour.
        /// </summary>
        private void MakeIntensityImage()
        {
            if (sourceBmp == null)
                return;

            int width  = sourceBmp.Size.Width;
            int height = sourceBmp.Size.Height;
            BitmapData bmpData = sourceBmp.LockBits(new Rectangle(0, 0, width, height),
                                                    ImageLockMode.ReadOnly,
                                                    PixelFormat.Format24bppRgb);
            int stride = bmpData.Stride;
            byte[] pixels = new byte[stride * height];

            Marshal.Copy(bmpData.Scan0, pixels, 0, pixels.Length);
            sourceBmp.UnlockBits(bmpData);

            Size pixelSize = new Size(width, height);
            SimpleImage8 rImage = new SimpleImage8(pixelSize);
            SimpleImage8 gImage = new SimpleImage8(pixelSize);
            SimpleImage8 bImage = new SimpleImage8(pixelSize);
            bool isGray = true;

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    int i = y * stride + x * 3;
                    int j = y * width + x;

                    bImage.Data[j] = pixels[i];
                    gImage.Data[j] = pixels[i + 1];
                    rImage.Data[j] = pixels[i + 2];
                    if (pixels[i] != pixels[i + 1] || pixels[i + 1] != pixels[i + 2])
                        isGray = false;
                }
            }

            if (isGray == true) {
                // For a gray image the red plane stands in for the intensity, since it is equal to
                // the other two.
                monoIntensity = rImage;
                rIntensity    = null;
                gIntensity    = null;
                bIntensity    = null;
            }
            else {
                monoIntensity = null;
                rIntensity    = rImage;
                gIntensity    = gImage;
                bIntensity    = bImage;
            }

            // Recomputed because the new image may differ in size.
            SetHarmonicMaximum();
        }

        /// <summary>
        /// Builds and lays out the controls. Exec and Reset start disabled until an image loads,
        /// and Save until a run finishes; the progress bar and both shape buttons are hidden. The
        /// limits start at 20 and 10000 within 0 to 100000 until SetHarmonicMaximum narrows them.
        /// numGain gets no Value here, so it starts at the control's default of 0.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            picImage = new PictureBox();
            btnExit = new Button();
            btnSaveAsImageFile = new Button();
            btnExec = new Button();
            btnReset = new Button();
            btnLoadImageFile = new Button();
            splMain = new SplitContainer();
            prgProgress = new ProgressBar();
            chkReduceArtifact = new CheckBox();
            numGain = new NumericUpDown();
            lblGain = new Label();
            numUpperLimit = new NumericUpDown();
            numLowerLimit = new NumericUpDown();
            lblUpperLimit = new Label();
            lblLowerLimit = new Label();
            rdoSquare = new RadioButton();
            rdoCircle = new RadioButton();
            itmAboutVersion = new ToolStripMenuItem();
            itmViewHelp = new ToolStripMenuItem();
            itmHelp = new ToolStripMenuItem();
            itmExit = new ToolStripMenuItem();
            itmLoadImageFile = new ToolStripMenuItem();
            itmFile = new ToolStripMenuItem();
            mnuMainMenu = new MenuStrip();
            tipBandLimitation = new ToolTip(components);
            ((ISupportInitialize)picImage).BeginInit();
            ((ISupportInitialize)splMain).BeginInit();
            splMain.Panel1.SuspendLayout();
            splMain.Panel2.SuspendLayout();
            splMain.SuspendLayout();
            ((ISupportInitialize)numGain).BeginInit();
            ((ISupportInitialize)numUpperLimit).BeginInit();
            ((ISupportInitialize)numLowerLimit).BeginInit();
            mnuMainMenu.SuspendLayout();
            SuspendLayout();
            //
            // picImage
            //
            picImage.Dock = DockStyle.Fill;
            picImage.Location = new Point(0, 0);
            picImage.Name = "picImage";
            picImage.Size = new Size(526, 533);
            picImage.SizeMode = PictureBoxSizeMode.Zoom;
            picImage.TabIndex = 0;
            picImage.TabStop = false;
            tipBandLimitation.SetToolTip(picImage, "Drag & Drop the image file");
            picImage.DragDrop += new DragEventHandler(picImage_DragDrop);
            picImage.DragEnter += new DragEventHandler(picImage_DragEnter);
            picImage.Paint += new PaintEventHandler(picImage_Paint);
            //
            // btnExit
            //
            btnExit.Location = new Point(120, 490);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(100, 23);
            btnExit.TabIndex = 0;
            btnExit.Text = "E&xit";
            btnExit.UseCompatibleTextRendering = true;
            btnExit.UseVisualStyleBackColor = true;
            btnExit.Click += new EventHandler(btnExit_Click);
            //
            // btnSaveAsImageFile
            //
            btnSaveAsImageFile.Enabled = false;
            btnSaveAsImageFile.Location = new Point(20, 280);
            btnSaveAsImageFile.Name = "btnSaveAsImageFile";
            btnSaveAsImageFile.Size = new Size(120, 23);
            btnSaveAsImageFile.TabIndex = 13;
            btnSaveAsImageFile.Text = "&Save as Image File...";
            btnSaveAsImageFile.UseCompatibleTextRendering = true;
            btnSaveAsImageFile.UseVisualStyleBackColor = true;
            btnSaveAsImageFile.Click += new EventHandler(btnSaveAsImageFile_Click);
            //
            // btnExec
            //
            btnExec.Enabled = false;
            btnExec.Location = new Point(110, 210);
            btnExec.Name = "btnExec";
            btnExec.Size = new Size(90, 23);
            btnExec.TabIndex = 12;
            btnExec.Text = "&Exec.";
            tipBandLimitation.SetToolTip(btnExec, "Limit the band");
            btnExec.UseCompatibleTextRendering = true;
            btnExec.UseVisualStyleBackColor = true;
            btnExec.Click += new EventHandler(btnExec_Click);
            //
            // btnReset
            //
            btnReset.Enabled = false;
            btnReset.Location = new Point(150, 20);
            btnReset.Name = "btnReset";
            btnReset.Size = new Size(70, 23);
            btnReset.TabIndex = 2;
            btnReset.Text = "&Reset";
            tipBandLimitation.SetToolTip(btnReset, "Return to loaded state");
            btnReset.UseCompatibleTextRendering = true;
            btnReset.UseVisualStyleBackColor = true;
            btnReset.Click += new EventHandler(btnReset_Click);
            //
            // btnLoadImageFile
            //
            btnLoadImageFile.Location = new Point(20, 20);
            btnLoadImageFile.Name = "btnLoadImageFile";
            btnLoadImageFile.Size = new Size(120, 23);
            btnLoadImageFile.TabIndex = 1;
            btnLoadImageFile.Text = "&Load Image File...";
            btnLoadImageFile.UseCompatibleTextRendering = true;
            btnLoadImageFile.UseVisualStyleBackColor = true;
            btnLoadImageFile.Click += new EventHandler(btnLoadImageFile_Click);
            //
            // splMain
            //
            splMain.BorderStyle = BorderStyle.Fixed3D;
            splMain.Dock = DockStyle.Fill;
            splMain.FixedPanel = FixedPanel.Panel1;
            splMain.IsSplitterFixed = true;
            splMain.Location = new Point(0, 24);
            splMain.Name = "splMain";
            splMain.Panel1.Controls.Add(prgProgress);
            splMain.Panel1.Controls.Add(chkReduceArtifact);
            splMain.Panel1.Controls.Add(numGain);
            splMain.Panel1.Controls.Add(lblGain);
            splMain.Panel1.Controls.Add(numUpperLimit);
            splMain.Panel1.Controls.Add(numLowerLimit);
            splMain.Panel1.Controls.Add(lblUpperLimit);
            splMain.Panel1.Controls.Add(lblLowerLimit);
            splMain.Panel1.Controls.Add(rdoSquare);
            splMain.Panel1.Controls.Add(rdoCircle);
            splMain.Panel1.Controls.Add(btnExit);
            splMain.Panel1.Controls.Add(btnSaveAsImageFile);
            splMain.Panel1.Controls.Add(btnExec);
            splMain.Panel1.Controls.Add(btnReset);
            splMain.Panel1.Controls.Add(btnLoadImageFile);
            splMain.Panel2.Controls.Add(picImage);
            splMain.Size = new Size(784, 537);
            splMain.SplitterDistance = 250;
            splMain.TabIndex = 0;
            //
            // prgProgress
            //
            prgProgress.Location = new Point(20, 240);
            prgProgress.Maximum = 1000000;
            prgProgress.Name = "prgProgress";
            prgProgress.Size = new Size(200, 15);
            prgProgress.TabIndex = 14;
            prgProgress.Visible = false;
            //
            // chkReduceArtifact
            //
            chkReduceArtifact.AutoSize = true;
            chkReduceArtifact.Location = new Point(30, 180);
            chkReduceArtifact.Name = "chkReduceArtifact";
            chkReduceArtifact.Size = new Size(105, 16);
            chkReduceArtifact.TabIndex = 11;
            chkReduceArtifact.Text = "Reduce &Artifact";
            chkReduceArtifact.UseVisualStyleBackColor = true;
            chkReduceArtifact.Click += new EventHandler(chkReduceArtifact_Click);
            //
            // numGain
            //
            numGain.Location = new Point(130, 140);
            numGain.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            numGain.Name = "numGain";
            numGain.Size = new Size(60, 19);
            numGain.TabIndex = 10;
            //
            // lblGain
            //
            lblGain.AutoSize = true;
            lblGain.Location = new Point(30, 142);
            lblGain.Name = "lblGain";
            lblGain.Size = new Size(45, 17);
            lblGain.TabIndex = 9;
            lblGain.Text = "&Gain[%]:";
            tipBandLimitation.SetToolTip(lblGain, "Specify spectrum's gain");
            lblGain.UseCompatibleTextRendering = true;
            //
            // numUpperLimit
            //
            numUpperLimit.Location = new Point(130, 110);
            numUpperLimit.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numUpperLimit.Name = "numUpperLimit";
            numUpperLimit.Size = new Size(60, 19);
            numUpperLimit.TabIndex = 8;
            numUpperLimit.Value = new decimal(new int[] { 10000, 0, 0, 0 });
            numUpperLimit.ValueChanged += new EventHandler(numUpperLimit_ValueChanged);
            //
            // numLowerLimit
            //
            numLowerLimit.Location = new Point(130, 90);
            numLowerLimit.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numLowerLimit.Name = "numLowerLimit";
            numLowerLimit.Size = new Size(60, 19);
            numLowerLimit.TabIndex = 6;
            numLowerLimit.Value = new decimal(new int[] { 20, 0, 0, 0 });
            numLowerLimit.ValueChanged += new EventHandler(numLowerLimit_ValueChanged);
            //
            // lblUpperLimit
            //
            lblUpperLimit.AutoSize = true;
            lblUpperLimit.Location = new Point(30, 112);
            lblUpperLimit.Name = "lblUpperLimit";
            lblUpperLimit.Size = new Size(64, 17);
            lblUpperLimit.TabIndex = 7;
            lblUpperLimit.Text = "&Upper Lmit:";
            tipBandLimitation.SetToolTip(lblUpperLimit, "Specify harmonic order's range");
            lblUpperLimit.UseCompatibleTextRendering = true;
            //
            // lblLowerLimit
            //
            lblLowerLimit.AutoSize = true;
            lblLowerLimit.Location = new Point(30, 92);
            lblLowerLimit.Name = "lblLowerLimit";
            lblLowerLimit.Size = new Size(68, 17);
            lblLowerLimit.TabIndex = 5;
            lblLowerLimit.Text = "L&ower Limit:";
            tipBandLimitation.SetToolTip(lblLowerLimit, "Specify harmonic order's range");
            lblLowerLimit.UseCompatibleTextRendering = true;
            //
            // rdoSquare
            //
            rdoSquare.AutoSize = true;
            rdoSquare.Location = new Point(100, 60);
            rdoSquare.Name = "rdoSquare";
            rdoSquare.Size = new Size(59, 18);
            rdoSquare.TabIndex = 4;
            rdoSquare.Text = "&Square";
            rdoSquare.UseCompatibleTextRendering = true;
            rdoSquare.UseVisualStyleBackColor = true;
            rdoSquare.Visible = false;
            //
            // rdoCircle
            //
            rdoCircle.AutoSize = true;
            rdoCircle.Checked = true;
            rdoCircle.Location = new Point(30, 60);
            rdoCircle.Name = "rdoCircle";
            rdoCircle.Size = new Size(53, 18);
            rdoCircle.TabIndex = 3;
            rdoCircle.TabStop = true;
            rdoCircle.Text = "&Circle";
            rdoCircle.UseCompatibleTextRendering = true;
            rdoCircle.UseVisualStyleBackColor = true;
            rdoCircle.Visible = false;
            //
            // itmAboutVersion
            //
            itmAboutVersion.Name = "itmAboutVersion";
            itmAboutVersion.Size = new Size(222, 22);
            itmAboutVersion.Text = "&About Version Information...";
            itmAboutVersion.Click += new EventHandler(itmAboutVersion_Click);
            //
            // itmViewHelp
            //
            itmViewHelp.Name = "itmViewHelp";
            itmViewHelp.ShortcutKeys = Keys.Control | Keys.F1;
            itmViewHelp.Size = new Size(222, 22);
            itmViewHelp.Text = "&View Help...";
            itmViewHelp.Click += new EventHandler(itmViewHelp_Click);
            //
            // itmHelp
            //
            itmHelp.DropDownItems.AddRange(new ToolStripItem[] {
                itmViewHelp,
                itmAboutVersion});
            itmHelp.Name = "itmHelp";
            itmHelp.Size = new Size(44, 20);
            itmHelp.Text = "&Help";
            //
            // itmExit
            //
            itmExit.Name = "itmExit";
            itmExit.ShortcutKeys = Keys.Alt | Keys.F4;
            itmExit.Size = new Size(165, 22);
            itmExit.Text = "E&xit";
            itmExit.Click += new EventHandler(itmExit_Click);
            //
            // itmLoadImageFile
            //
            itmLoadImageFile.Name = "itmLoadImageFile";
            itmLoadImageFile.Size = new Size(165, 22);
            itmLoadImageFile.Text = "&Load Image File...";
            itmLoadImageFile.Click += new EventHandler(itmLoadImageFile_Click);
            //
            // itmFile
            //
            itmFile.DropDownItems.AddRange(new ToolStripItem[] {
                itmLoadImageFile,
                itmExit});
            itmFile.Name = "itmFile";
            itmFile.Size = new Size(37, 20);
            itmFile.Text = "&File";
            //
            // mnuMainMenu
            //
            mnuMainMenu.Items.AddRange(new ToolStripItem[] {
                itmFile,
                itmHelp});
            mnuMainMenu.Location = new Point(0, 0);
            mnuMainMenu.Name = "mnuMainMenu";
            mnuMainMenu.Size = new Size(784, 24);
            mnuMainMenu.TabIndex = 3;
            //
            // BandLimitation
            //
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(784, 561);
            Controls.Add(splMain);
            Controls.Add(mnuMainMenu);
            MinimumSize = new Size(800, 600);
            Name = "BandLimitation";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Band Limitation";
            FormClosing += new FormClosingEventHandler(BandLimitation_FormClosing);
            Load += new EventHandler(BandLimitation_Load);
            ((ISupportInitialize)picImage).EndInit();
            splMain.Panel1.ResumeLayout(false);
            splMain.Panel1.PerformLayout();
            splMain.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splMain).EndInit();
            splMain.ResumeLayout(false);
            ((ISupportInitialize)numGain).EndInit();
            ((ISupportInitialize)numUpperLimit).EndInit();
            ((ISupportInitialize)numLowerLimit).EndInit();
            mnuMainMenu.ResumeLayout(false);
            mnuMainMenu.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
