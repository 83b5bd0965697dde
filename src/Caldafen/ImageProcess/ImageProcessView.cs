/*
 * Shows one image beside a color-map bar and lets the user run filters, noise generators,
 * rescaling and geometric transforms on it, with undo, redo and reset. Every result is kept in
 * imageHistory, and historyCurrent marks the entry on screen. Most commands that open a setup
 * dialog first copy the current entry into backupImage; the dialog then calls a matching
 * ...ChangedHandler for live previews, and each handler computes from backupImage and writes its
 * preview into the current history slot. On OK the slot gets backupImage back and the preview is
 * pushed through UpdateImageHistory; on cancel the slot and the display go back to backupImage.
 * Window layout comes from an XML config loaded when the handle is created, is applied in Load,
 * and is written back in FormClosing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.ImageProcess
{
    /// <summary>
    /// Represents a view for image processing, including file system, image resolution, noise reduction, 
    /// sharpness, feature detection, and other image processing capabilities 
    /// </summary>
    [MaintenanceView(true)]
    public class ImageProcessView : HelpfulForm
    {
        private ToolStripContainer cntMain;
        private SplitContainer splMain;
        /// <summary>
        /// Owns the color table and intensity thresholds that are pushed into imdImage through
        /// clbColorMapBar_OnColorMapBarChanged.
        /// </summary>
        private Caldafen.Image.ColorMapBar clbColorMapBar;
        private MenuStrip mnuMainMenu;
        private ToolStripMenuItem itmFile;
        private ToolStripMenuItem itmExit;
        private ToolStripMenuItem itmImageProcess;
        /// <summary>
        /// Displays whichever history entry is current, and raises OnPointIntensity for the status
        /// bar.
        /// </summary>
        private Caldafen.Image.ImageDisplay imdImage;
        private ToolStrip tolMain;
        private ToolTip tipImageProcess;
        private StatusStrip stsStatusBar; 
        private ToolStripMenuItem itmEdit;
        private ToolStripMenuItem itmCopy;
        private ToolStripMenuItem itmSaveAsImageFile;
        private ToolStripMenuItem itmPageSetup;
        private ToolStripSeparator sepSaveAsImageFile;
        private ToolStripMenuItem itmPrintPreview;
        private ToolStripMenuItem itmPrint;
        private ToolStripSeparator sepPrint;
        private ToolStripMenuItem itmUndo;
        private ToolStripMenuItem itmNoiseReduction1;
        private ToolStripMenuItem itmNoiseReduction2;
        private ToolStripMenuItem itmNoiseReduction3;
        private ToolStripSeparator sepAddImpulseNoise;
        private ToolStripMenuItem itmSharpness1;
        private ToolStripMenuItem itmDifferential;
        private ToolStripButton btnPointIntensityMouseMode;
        private ToolStripButton btnMoveMouseMode;
        private ToolStripSeparator tspMoveMouseMode;
        private ToolStripButton btnIncreaseFov;
        private ToolStripButton btnDecreaseFov;
        private ToolStripSeparator tspDecreaseFov;
        private ToolStripMenuItem itmRedo;
        private ToolStripSeparator sepAddBlur;
        private ToolStripMenuItem itmBinarization;
        private ToolStripMenuItem itmLoadImageFile;
        private ToolStripMenuItem itmDynamicBinarization;
        private ToolStripSeparator sepRedo;
        private ToolStripMenuItem itmResetToPrimaryImage;
        private ToolStripMenuItem itmEdgeDetection;
        private ToolStripMenuItem itmEmboss; 
        /// <summary>
        /// Status text and icon set by ShowStatusInfo; its height also sets the size of the three
        /// status icons.
        /// </summary>
        private ToolStripStatusLabel lblStatusInfo;
        private ToolStripSeparator sepDynamicBinarization;
        private ToolStripMenuItem itmConvertResolution;
        private ToolStripMenuItem itmX05;
        private ToolStripMenuItem itmX2;
        private ToolStripMenuItem itmX4;
        private ToolStripMenuItem itmDynamicContrast;
        private ToolStripMenuItem itmVariance;
        private ToolStripMenuItem itmSkewness;
        private ToolStripMenuItem itmAffineTransform;
        private ToolStripMenuItem itmSharpness2;
        private ToolStripMenuItem itmSharpness3;
        private ToolStripMenuItem itmAddGaussianNoise;
        private ToolStripMenuItem itmAddImpulseNoise;
        private ToolStripMenuItem itmBlur;
        private ToolStripButton btnShowCrossHairs;

        /// <summary>
        /// Bare file name; both the load and the save join it to the executing path with
        /// CombineExecutingPathAndFileName.
        /// </summary>
        private const string configFileName = "ImageProcessViewConfig.xml";
        /// <summary>
        /// Together with maximumPixelSize, forms the range each scaled width and height must fall
        /// in before a Convert Resolution item is enabled.
        /// </summary>
        private const int minimumPixelSize = 16;    // 16
        private const int maximumPixelSize = 2048;   // 2048
        /// <summary>
        /// Scale factors indexed by the integer value of Magnification, so this order must match
        /// the enum: index 0 is 0.5, 1 is 2 and 2 is 4.
        /// </summary>
        static readonly double[] magnificationList = { 0.5, 2, 4 };
        /// <summary>
        /// Most results UpdateImageHistory keeps after the base entry at index 0, so imageHistory
        /// holds at most 11 images.
        /// </summary>
        const int maximumHistoryCount = 10;
        /// <summary>
        /// Casts to int index magnificationList, and the loop in itmImageProcess_DropDownOpened
        /// casts its counter back to this enum.
        /// </summary>
        private enum Magnification
        {
            x05,                 // 0.5
            x2,                  // 2
            x4                   // 4
        }
        /// <summary>
        /// Primary image, from the constructor or from Load Image File; Reset To Primary Image and
        /// the SourceImage property return it, not the current history entry.
        /// </summary>
        private Caldafen.Image.SimpleImage sourceImage_;
        /// <summary>
        /// Null from the constructor until HandleCreatedHandler assigns it, so Load and FormClosing
        /// depend on the handle having been created first.
        /// </summary>
        private ImageProcessViewConfig config;
        /// <summary>
        /// Holds only static defaults: the docking panel and position of each tool strip, and the
        /// starting history index.
        /// </summary>
        private abstract class PrivateDefault
        {
            public static readonly ToolStripConfig mnuMainMenuConfig
                = new ToolStripConfig(
                    ToolStripDockingPanel.top,
                    new Point(0, 0));
            public static readonly ToolStripConfig tolMainConfig
                = new ToolStripConfig(
                    ToolStripDockingPanel.top,
                    new Point(5, 50));
            /// <summary>
            /// Index of the base image; the constructor and the reset command both set
            /// historyCurrent to it.
            /// </summary>
            public const int historyCurrent = 0;
        }

        //... Data ...
        private Caldafen.Image.SimpleImage backupImage;
        /// <summary>
        /// Spectrum of backupImage, or of its mirror-quadruple extension, computed once per
        /// Sharpness1 session so each preview only copies it.
        /// </summary>
        private Complex[] backupSpectrum;
        /// <summary>
        /// Pixel size of the data in backupSpectrum; it is larger than backupImage.PixelSize when
        /// the image was mirror-extended, and SharpnessIntensityChangedHandler uses that difference
        /// to crop.
        /// </summary>
        private Size backupPixelSize;
        /// <summary>
        /// Untyped list whose entries are all SimpleImage and are cast back on every read; index 0
        /// is the base, and later entries are successive results.
        /// </summary>
        private ArrayList imageHistory;
        /// <summary>
        /// Index of the displayed entry; Undo and Redo move it, and UpdateImageHistory sets it to
        /// the last index.
        /// </summary>
        private int historyCurrent;

        /// <summary>
        /// Error, info and warning icons are drawn once in the constructor, each a square as tall
        /// as lblStatusInfo.
        /// </summary>
        private Bitmap errorIcon;
        private Bitmap infoIcon;
        private Bitmap warningIcon;

        // === Event Response ===
        private void HandleCreatedHandler(
            object sender, 
            EventArgs e)
        {
            // If LoadConfig throws AoException, this default instance remains, so the code below
            // always finds a config object.
            this.config = new ImageProcessViewConfig();
            try
            {
                this.config = (ImageProcessViewConfig)General.LoadConfig(
                    General.CombineExecutingPathAndFileName(ImageProcessView.configFileName),
                    typeof(ImageProcessViewConfig));
                this.config.Fix();
            }
            catch (AoException)
            {
            }
            finally
            {
            }

            // Only the size is applied here; location, window state, splitter and cross-hairs wait
            // for ImageProcessView_Load.
            Size size = this.config.WindowSize;
            this.Size = size;

            // === Menu ===
            this.ToolStripConfigList = new ToolStripConfig[] {
                new ToolStripConfig(PrivateDefault.mnuMainMenuConfig, this.mnuMainMenu),
                new ToolStripConfig(PrivateDefault.tolMainConfig, this.tolMain)};
            // Both defaults go into this list, one entry per tool strip, and it is handed to
            // ReplaceConfigList with the saved list; FormClosing stores the same property back
            // into config.
            ToolStripConfig.ReplaceConfigList(this.ToolStripConfigList, config.ToolStripConfigList);
        }


        private void HandleDestroyedHandler(
            object sender, 
            EventArgs e)
        {
        }


        /// <summary>
        /// Runs after HandleCreatedHandler has filled config, applies the saved layout, then shows
        /// sourceImage_ at 1:1 to match the designer's starting button states.
        /// </summary>
        private void ImageProcessView_Load(
            object sender, 
            EventArgs e)
        {
            this.clbColorMapBar.Initialize(null);
            Point location = this.config.WindowLocation;
            this.Location = location;
            this.WindowState = this.config.WindowState;
            this.splMain.SplitterDistance = this.config.SplitterDistanceOfMain;
            this.btnShowCrossHairs.Checked = this.config.ShowCrossHairs;
            this.imdImage.ShowCrossHairs = this.config.ShowCrossHairs;
            // Starting at m1_1 matches the designer defaults: Decrease FOV and Move mouse-mode
            // disabled.
            this.imdImage.Magnification = Caldafen.Image.MagnificationRatio.m1_1;
            this.imdImage.BaseImage = this.sourceImage_;
            // Alpha is turned off and auto enhancement on before SourceImage is set, so the first
            // color map is built with these settings.
            this.clbColorMapBar.IsAlpha = false;
            this.clbColorMapBar.IsAutoEnhancement = true;
            this.clbColorMapBar.SourceImage = this.sourceImage_;
        }


        /// <summary>
        /// Copies the current window layout and cross-hair state into config and saves it;
        /// clbColorMapBar.Terminate runs first, before anything else here.
        /// </summary>
        private void ImageProcessView_FormClosing(
            object sender, 
            FormClosingEventArgs e)
        {
            this.clbColorMapBar.Terminate();
            this.config.ToolStripConfigList = this.ToolStripConfigList;
            Point location = this.Location;
            this.config.WindowLocation = location;
            this.config.WindowState = this.WindowState;
            Size size;
            size = this.Size;
            this.config.WindowSize = size;
            this.config.SplitterDistanceOfMain = this.splMain.SplitterDistance;
            this.config.ShowCrossHairs = this.btnShowCrossHairs.Checked;
            // An AoException from saving is swallowed, so the form still closes and the settings
            // are lost for that run.
            try
            {
                DaldeRex.General.SaveConfig(
                    General.CombineExecutingPathAndFileName(ImageProcessView.configFileName),
                    this.config);
            }
            catch (DaldeRex.AoException)
            {
            }
            finally
            { }
        }


        /// <summary>
        /// Applies the color table and the low/high intensity thresholds from the bar to the
        /// display; alpha is not used here.
        /// </summary>
        private void clbColorMapBar_OnColorMapBarChanged(
            Color[] colorTable, 
            DaldeRex.RangeD intensityThresholds, 
            double alpha)
        {
            this.imdImage.BaseColorTable = colorTable;
            this.imdImage.BaseIntensityThresholds = intensityThresholds;
        }


        /// <summary>
        /// Format indexes put the intensity first even though it is the third argument; for X=10,
        /// Y=20 and intensity 123.456789 the text is "Intensity= 123.46, X= 10, Y= 20" because g5
        /// keeps five significant digits.
        /// </summary>
        private void imdImage_OnPointIntensity(
            Point sourceIndex, 
            double intensity)
        {
            string message = string.Format(
                "Intensity= {2:g5}, X= {0:d}, Y= {1:d}",
                new object[] { sourceIndex.X, sourceIndex.Y, intensity });
            this.ShowStatusInfo(MessageBoxIcon.Information, message);
        }


        /// <summary>
        /// Live preview callback from NlMeansSetup; each call filters backupImage, not the previous
        /// preview, so moving the slider back and forth never stacks filters.
        /// </summary>
        private void NlMeansIntensityChangedHandler(double intensity)
        {
            // Forces a full collection before the filter allocates another image.
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage 
                = Algorithm.NlMeansFilter(
                    this.backupImage,
                    WindowSize.x3x3,
                    WindowSize.x9x9,
                    intensity);

            // Parks the preview in the current history slot; itmNoiseReduction1_Click reads it
            // from there after the dialog closes.
            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback from SharpnessSetup; it starts from the spectrum that
        /// itmSharpness1_Click computed instead of transforming the image again.
        /// </summary>
        private void SharpnessIntensityChangedHandler(double intensity)
        {
            GC.Collect();

            Caldafen.SignalProcess.FourierTransform fourierTransform
                = new Caldafen.SignalProcess.FourierTransform();
            Caldafen.Image.SimpleImage processedImage
                = new Caldafen.Image.SimpleImage();
            // Sharpen receives a copy, so backupSpectrum reaches every later call in the state
            // itmSharpness1_Click left it.
            Complex[] trialSpectrum = new Complex[this.backupSpectrum.Length];
            General.CopyArray(this.backupSpectrum, trialSpectrum);
            processedImage = fourierTransform.Sharpen(
                trialSpectrum,
                this.backupPixelSize,
                intensity);

            // === this.backupImagePixelSizeを見ないとおかしなことになる ===
            if (this.backupImage.PixelSize.Width != this.backupPixelSize.Width
                || this.backupImage.PixelSize.Height != this.backupPixelSize.Height)
            {
                // Different sizes mean the spectrum came from the mirror-quadruple extension, so
                // the result is cut back to the image's own size; a 300x200 image comes out
                // 300x200 again.
                processedImage = Caldafen.SignalProcess.FourierTransform.ExtractFromMirrorQuadruple(
                    processedImage, this.backupImage.PixelSize);
            }

            // Same parking step as the other preview handlers; the menu handler restores the slot
            // and pushes this image on OK.
            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }



        /// <summary>
        /// Preview callback from a dialog that supplies window size, sigma, a and an iteration
        /// count; each call starts from backupImage, and no menu handler in this class installs it.
        /// </summary>
        private void IterativeBackProjectionChangedHandler(
            WindowSize windowSize,
            double sigma,
            double a,
            int iterationCount)
        {
            GC.Collect();

            // The parameters go straight to Algorithm.IterativeBackProjection; the result replaces
            // the preview in the current slot.
            Caldafen.Image.SimpleImage processedImage
                = Algorithm.IterativeBackProjection(
                    this.backupImage,
                    windowSize,
                    sigma,
                    a,
                    iterationCount);

            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage; 
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback from IterativeSharpnessSetup (Sharpness2); it reruns the whole
        /// iteration from backupImage with each new parameter set.
        /// </summary>
        private void IterativeSharpnessChangedHandler(
            WindowSize windowSize,
            double sigma,
            int iterationCount)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.IterativeSharpness(
                    this.backupImage,
                    windowSize,
                    sigma,
                    iterationCount);

            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback from WienerFilterSetup (Sharpness3); it filters backupImage through
        /// FourierTransform with the given sigma and S/N ratio.
        /// </summary>
        private void WienerFilterChangedHandler(
            double sigma,
            double snRatio)
        {
            GC.Collect();

            Caldafen.SignalProcess.FourierTransform fourierTransform
                = new Caldafen.SignalProcess.FourierTransform();
            Caldafen.Image.SimpleImage processedImage
                = fourierTransform.WienerFilter(
                    this.backupImage,
                    sigma,
                    snRatio);
            // The result is replaced by its NormalizeIntensity output before it is stored or
            // shown.
            processedImage = processedImage.NormalizeIntensity();

            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Dynamic Contrast; only the window size changes between calls.
        /// </summary>
        private void DynamicContrastWindowSizeChangedHandler(WindowSize windowSize)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.DynamicContrast(this.backupImage, windowSize);

            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Variance; the output is the per-window result of
        /// Algorithm.VarianceImage, not the input pixels.
        /// </summary>
        private void VarianceWindowSizeChangedHandler(WindowSize windowSize)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.VarianceImage(
                    this.backupImage,
                    windowSize);

            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Skewness, same pattern as the variance handler.
        /// </summary>
        private void SkewnessWindowSizeChangedHandler(WindowSize windowSize)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.SkewnessImage(
                    this.backupImage,
                    windowSize);

            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Threshold callback from BinarizationView; each call builds a new Binarization over
        /// backupImage and thresholds it with the given value.
        /// </summary>
        private void BinaryThresholdChangedHandler(double threshold)
        {
            GC.Collect();

            Binarization binarization
                = new Binarization(this.backupImage);
            Caldafen.Image.SimpleImage processedImage
                = binarization.Make(threshold);
            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Dynamic Binarization; it thresholds backupImage over windows of the
        /// chosen size.
        /// </summary>
        private void DynamicBinarizationChangedHandler(
            WindowSize windowSize,
            double threshold)
        {
            GC.Collect();

            Binarization binarization
                = new Binarization(this.backupImage);
            Caldafen.Image.SimpleImage processedImage
                = binarization.MakeDynamic(threshold, windowSize);
            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            // Fixes the bar's limits to 0..1 before the new source is set;
            // itmDynamicBinarization_Click has turned auto enhancement off for this.
            this.clbColorMapBar.Limits
                = new DaldeRex.RangeD(0.0, 1.0);
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback from AffineTransformSetup; it rotates, zooms and shifts backupImage.
        /// </summary>
        private void AffineTransformChangedHandler(
            double rotationAngle,
            double zoomRatio,
            DaldeRex.PointD parallelShift)
        {
            GC.Collect();

            // The output keeps the input's pixel size, so content moved or zoomed out of the frame
            // is lost.
            Size imagePixelSize = this.backupImage.PixelSize;
            Caldafen.Image.SimpleImage processedImage
                = Algorithm.AffineTransform(
                    this.backupImage, 
                    imagePixelSize, 
                    parallelShift, 
                    zoomRatio, 
                    rotationAngle);

            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Add Gaussian Noise; it adds noise of the given sigma to backupImage
        /// each time.
        /// </summary>
        private void AddGaussianNoiseChangedHandler(double sigma)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.AddGaussianNoise(this.backupImage, sigma);

            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Add Impulse Noise; lambda and noiseIntensity pass straight to
        /// Algorithm.AddImpulseNoise.
        /// </summary>
        private void AddImpulseNoiseChangedHandler(
            double lambda,
            double noiseIntensity)
        {
            GC.Collect();

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.AddImpulseNoise(
                    this.backupImage,
                    lambda, 
                    noiseIntensity);

            this.imageHistory[this.historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }


        /// <summary>
        /// Preview callback for Blur; it is the second SigmaSetup user and applies
        /// FourierTransform.Blur to backupImage.
        /// </summary>
        private void BlurChangedHandler(double sigma)
        {
            GC.Collect();

            Caldafen.SignalProcess.FourierTransform fourierTransform
                = new Caldafen.SignalProcess.FourierTransform();
            Caldafen.Image.SimpleImage processedImage
                = fourierTransform.Blur(this.backupImage, sigma);
            this.imageHistory[historyCurrent] = processedImage;
            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.SourceImage = processedImage;
        }



        // === File ===
        private void itmSaveAsImageFile_Click(
            object sender, 
            EventArgs e)
        {
            // Saves the image at source resolution, unlike Copy, which takes the display bitmap.
            Bitmap bitmap = this.imdImage.MakeSourceSizeBitmap();
            Caldafen.Image.Variety.SaveAsImageFile(bitmap);
        }

        /// <summary>
        /// Only visible when MaintenanceViewAttribute allows it; it replaces the primary image and
        /// starts a new history.
        /// </summary>
        private void itmLoadImageFile_Click(
            object sender, 
            EventArgs e)
        {
            Caldafen.Image.SimpleImage image
                = Caldafen.Image.Variety.LoadImageFile();
            // A null result leaves the image, history and buttons unchanged.
            if (image != null)
            {
                // The loaded image becomes sourceImage_, so Reset To Primary Image returns to it
                // rather than to the constructor's image.
                this.sourceImage_ = image;
                this.imageHistory.Clear();
                this.imageHistory.Add(image);
                this.historyCurrent = 0;
                this.itmUndo.Enabled = false;
                this.itmRedo.Enabled = false;
                this.itmResetToPrimaryImage.Enabled = false;
                // Puts the toolbar back into the 1:1 state: point-intensity mode checked, Move and
                // Decrease disabled, Increase enabled, matching the magnification set below.
                this.btnPointIntensityMouseMode.Enabled = true;
                this.btnMoveMouseMode.Enabled = false;
                this.btnPointIntensityMouseMode.Checked = true;
                this.btnMoveMouseMode.Checked = false;
                this.btnIncreaseFov.Enabled = true;
                this.btnDecreaseFov.Enabled = false;
                this.imdImage.Magnification = Caldafen.Image.MagnificationRatio.m1_1;
                this.imdImage.BaseImage = sourceImage_;
                this.clbColorMapBar.IsAlpha = false;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = sourceImage_;
            }
        }

        private void itmPageSetup_Click(
            object sender, 
            EventArgs e)
        {
            this.PageSetup();
        }


        private void itmPrintPreview_Click(
            object sender, 
            EventArgs e)
        {
            this.PrintPreview();
        }


        private void itmPrint_Click(
            object sender, 
            EventArgs e)
        {
            this.Print();
        }


        private void itmExit_Click(
            object sender, 
            EventArgs e)
        {
            // Sets OK so a caller using ShowDialog sees a normal exit; Close follows.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        private void itmCopy_Click(
            object sender,
            EventArgs e)
        {
            // Copies the bitmap as displayed, at the current magnification and color map, unlike
            // Save, which uses source size.
            object dataObject = this.imdImage.MakeDisplayBitmap();
            Clipboard.SetDataObject(dataObject);
        }


        /// <summary>
        /// Steps back one entry without deleting anything, so Redo can return.
        /// </summary>
        private void itmUndo_Click(
            object sender,
            EventArgs e)
        {
            // Pre-decrement; the menu item is enabled only when historyCurrent is above 0, so the
            // index never drops below 0.
            Caldafen.Image.SimpleImage processedImage = 
                (Caldafen.Image.SimpleImage)this.imageHistory[--this.historyCurrent];

            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.IsAutoEnhancement = true;
            this.clbColorMapBar.SourceImage = processedImage;

            // Undo stays enabled until index 0, the base image, is reached.
            this.itmUndo.Enabled = this.historyCurrent != 0;
            this.itmRedo.Enabled = true;
        }


        /// <summary>
        /// Steps forward one entry; the read uses historyCurrent + 1 before the index is
        /// incremented.
        /// </summary>
        private void itmRedo_Click(
            object sender, 
            EventArgs e)
        {
            Caldafen.Image.SimpleImage processedImage =
                (Caldafen.Image.SimpleImage)this.imageHistory[this.historyCurrent + 1];

            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.IsAutoEnhancement = true;
            this.clbColorMapBar.SourceImage = processedImage;

            ++this.historyCurrent;
            this.itmUndo.Enabled = true;
            // Enabled only while entries remain past the current one: with 3 entries and
            // historyCurrent 2, 2 < 2 is false and Redo is disabled.
            this.itmRedo.Enabled = this.historyCurrent < this.imageHistory.Count - 1;
        }


        /// <summary>
        /// Drops every result and keeps only sourceImage_, so this cannot be undone.
        /// </summary>
        private void itmResetToPrimaryImage_Click(
            object sender, 
            EventArgs e)
        {
            this.imdImage.BaseImage = this.sourceImage_;
            this.clbColorMapBar.IsAutoEnhancement = true;
            this.clbColorMapBar.SourceImage = this.sourceImage_;
            this.imageHistory.Clear();
            this.imageHistory.Add(this.sourceImage_);
            this.historyCurrent = PrivateDefault.historyCurrent;
            this.itmUndo.Enabled = false;
            this.itmRedo.Enabled = false;
            this.itmResetToPrimaryImage.Enabled = false;
        }



        // === Image Process ===
        private void itmNoiseReduction1_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            // Snapshot of the current entry; every preview is computed from it, and it is put back
            // in the slot on either dialog result.
            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            // ShowDialog is modal, and NlMeansIntensityChangedHandler runs during it, overwriting
            // the current slot with each preview.
            DialogResult result = new NlMeansSetup(
                new IntensityChangedEventHandler(
                    this.NlMeansIntensityChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                // The last preview is taken from the slot, the slot gets the original back, and
                // the preview is pushed as a new entry; if the handler never ran, the slot still
                // holds backupImage and that unchanged image is pushed.
                Caldafen.Image.SimpleImage processedImage 
                    = (Caldafen.Image.SimpleImage)this.imageHistory[this.historyCurrent];
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                // On cancel the slot and the display return to the snapshot, and no history entry
                // is added.
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// One-step Gaussian filtering of the current entry, with a 7x7 window and a fixed 2.0,
        /// pushed at once with no dialog.
        /// </summary>
        private void itmNoiseReduction2_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            // The previous cursor is saved and restored after the push so the wait cursor shows
            // only while the filter runs.
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.GaussianFilter(
                    (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent],
                    WindowSize.x7x7,
                    2.0);
            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// One-step smoothing of the current entry with Algorithm.SmoothingFilter defaults, pushed
        /// at once.
        /// </summary>
        private void itmNoiseReduction3_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.SmoothingFilter(
                    (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent]);
            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Add Gaussian Noise follows the same dialog pattern as Noise Reduction1, with SigmaSetup
        /// calling AddGaussianNoiseChangedHandler.
        /// </summary>
        private void itmAddGaussianNoise_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new SigmaSetup(
                new SigmaChangedEventHandler(
                    this.AddGaussianNoiseChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                // The last noisy preview becomes a new entry and the slot goes back to the
                // snapshot, so Undo returns to the clean image.
                Caldafen.Image.SimpleImage processedImage 
                    = (Caldafen.Image.SimpleImage)this.imageHistory[this.historyCurrent];
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Add Impulse Noise, dialog pattern with ImpulseNoiseSetup and
        /// AddImpulseNoiseChangedHandler.
        /// </summary>
        private void itmAddImpulseNoise_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new ImpulseNoiseSetup(
                new ImpulseNoiseChangedEventHandler(
                    this.AddImpulseNoiseChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Blur, dialog pattern with SigmaSetup wired to BlurChangedHandler instead of the noise
        /// handler.
        /// </summary>
        private void itmBlur_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new SigmaSetup(
                new SigmaChangedEventHandler(
                    this.BlurChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// FFT-based sharpening; the spectrum is computed once here, before the dialog, and every
        /// preview reuses it.
        /// </summary>
        private void itmSharpness1_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            Caldafen.SignalProcess.FourierTransform fourierTransform
                = new Caldafen.SignalProcess.FourierTransform();
            // The 2-D FFT is run directly only when both width and height are powers of two.
            if (Caldafen.SignalProcess.FourierTransform.Is2Pow(
                this.backupImage.PixelSize.Width)
                && Caldafen.SignalProcess.FourierTransform.Is2Pow(
                    this.backupImage.PixelSize.Height))
            {
                // Both fields are set together, so backupPixelSize always describes the data in
                // backupSpectrum.
                this.backupPixelSize = this.backupImage.PixelSize;
                this.backupSpectrum = fourierTransform.Fft2D(
                    Caldafen.SignalProcess.FourierTransform.RealToComplex(
                        this.backupImage.Data),
                    this.backupPixelSize);
            }
            else
            {
                // Any other size is first extended by mirror quadrupling, and the spectrum is
                // taken of that larger image; the preview handler crops back when the sizes
                // differ.
                Caldafen.Image.SimpleImage mirrorQuadrupleImage
                    = Caldafen.SignalProcess.FourierTransform.ExtendByMirrorQuadruple(
                        this.backupImage);
                this.backupPixelSize
                    = mirrorQuadrupleImage.PixelSize;
                this.backupSpectrum
                    = fourierTransform.Fft2D(
                        Caldafen.SignalProcess.FourierTransform.RealToComplex(
                            mirrorQuadrupleImage.Data),
                        this.backupPixelSize);
            }

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new SharpnessSetup(
                new IntensityChangedEventHandler(
                    this.SharpnessIntensityChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                // Cancel restores the snapshot, but this path leaves IsAutoEnhancement as it was
                // set before the dialog.
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Sharpness2, the iterative sharpening dialog, same snapshot-preview-commit pattern.
        /// </summary>
        private void itmSharpness2_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new IterativeSharpnessSetup(
                new IterativeSharpnessChangedEventHandler(
                    this.IterativeSharpnessChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Sharpness3, the Wiener filter dialog, same pattern; previews are normalized in
        /// WienerFilterChangedHandler.
        /// </summary>
        private void itmSharpness3_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            DialogResult result = new WienerFilterSetup(
                new WienerFilterChangedEventHandler(
                    this.WienerFilterChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// One-step emboss of the current entry, pushed at once.
        /// </summary>
        private void itmEmboss_Click(
            object sender,
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.EmbossFilter(
                    (Caldafen.Image.SimpleImage)this.imageHistory[this.historyCurrent]);
            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Edge Detection runs Algorithm.LaplacianGaussFilter on the current entry and pushes the
        /// result.
        /// </summary>
        private void itmEdgeDetection_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.LaplacianGaussFilter(
                    (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent]);
            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Differential runs the plain Algorithm.LaplacianFilter on the current entry and pushes
        /// the result.
        /// </summary>
        private void itmDifferential_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage processedImage
                = Algorithm.LaplacianFilter(
                    (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent]);
            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Dynamic Contrast shares WindowSizeSetup with Variance and Skewness; only the title and
        /// the handler passed in differ.
        /// </summary>
        private void itmDynamicContrast_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            WindowSizeSetup windowSizeSetup
                = new WindowSizeSetup(
                    new WindowSizeChangedEventHandler(
                        this.DynamicContrastWindowSizeChangedHandler));
            // Title set here because the same dialog class serves three commands.
            windowSizeSetup.Text = "Dynamic Contrast Setup"; 
            DialogResult result = windowSizeSetup.ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Variance, window-size dialog pattern; the result replaces the image with local variance
        /// values.
        /// </summary>
        private void itmVariance_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            WindowSizeSetup windowSizeSetup
                = new WindowSizeSetup(
                    new WindowSizeChangedEventHandler(
                        this.VarianceWindowSizeChangedHandler));
            windowSizeSetup.Text = "Variance Setup"; 
            DialogResult result = windowSizeSetup.ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Skewness, window-size dialog pattern with SkewnessWindowSizeChangedHandler.
        /// </summary>
        private void itmSkewness_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = true;
            WindowSizeSetup windowSizeSetup
                = new WindowSizeSetup(
                    new WindowSizeChangedEventHandler(
                        this.SkewnessWindowSizeChangedHandler));
            windowSizeSetup.Text = "Skewness Setup";
            DialogResult result = windowSizeSetup.ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Binarization through BinarizationView; its dialog result is not checked, so whatever
        /// sits in the slot when it closes is pushed, and this may be backupImage unchanged.
        /// </summary>
        private void itmBinarization_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            // Auto enhancement is off and limits are fixed to 0..1, so binary output keeps the
            // same color mapping while the threshold moves.
            this.clbColorMapBar.IsAutoEnhancement = false;
            this.clbColorMapBar.Limits 
                = new DaldeRex.RangeD(0.0d, 1.0d);
            DaldeRex.RangeD dataRange
                = DaldeRex.General.GetMinAndMaxValues(this.backupImage.Data);
            // A flat image gives a zero-width range; raising the upper bound by 1 keeps it
            // non-empty, so all pixels at 5.0 give 5.0..6.0.
            if (dataRange.Difference == 0.0)
            {
                dataRange.Upper += 1.0;
            }
            // Starting threshold is the midpoint of ColorMapBar.thresholdRange, a static range,
            // not the image's data range.
            double threshold 
                = (Caldafen.Image.ColorMapBar.thresholdRange.Lower
                    + Caldafen.Image.ColorMapBar.thresholdRange.Upper) * 0.5;
            (new BinarizationView(
                this.backupImage,
                threshold,
                dataRange,
                new Caldafen.Image.ThresholdChangedEventHandler(
                    this.BinaryThresholdChangedHandler)))
                .ShowDialog();
            Caldafen.Image.SimpleImage processedImage
                = (Caldafen.Image.SimpleImage)this.imageHistory[
                    this.historyCurrent];

            this.imageHistory[this.historyCurrent] = this.backupImage;
            this.UpdateImageHistory(processedImage);
        }


        /// <summary>
        /// Dynamic Binarization; auto enhancement is turned off first, and a cancel turns it back
        /// on.
        /// </summary>
        private void itmDynamicBinarization_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            this.clbColorMapBar.IsAutoEnhancement = false;
            DialogResult result
                = new DynamicBinarizationSetup(
                    new DynamicBinarizationChangedEventHandler(
                        this.DynamicBinarizationChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.IsAutoEnhancement = true;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Runs each time the Image Process menu opens, enabling each Convert Resolution item only
        /// if its scaled size stays within minimumPixelSize..maximumPixelSize.
        /// </summary>
        private void itmImageProcess_DropDownOpened(
            object sender,
            EventArgs e)
        {
            Size imagePixelSize
                = ((Caldafen.Image.SimpleImage)this.imageHistory[
                    this.historyCurrent])
                .PixelSize;
            bool isEnabled;
            DaldeRex.Range pixelSizeRange
                = new DaldeRex.Range(
                    minimumPixelSize,
                    maximumPixelSize);
            Size pixelSize;
            int width;
            int height;
            // Loops over magnificationList by index and casts to Magnification; 1500x1000 gives
            // 750x500 for x0.5 (enabled), and 3000x2000 for x2 and 6000x4000 for x4 (both
            // disabled, above 2048).
            for (int i = 0; i < magnificationList.Length; i++)
            {
                pixelSize
                    = this.CalcScaledPixelSize(
                        imagePixelSize,
                        (Magnification)i);
                width = pixelSize.Width;
                height = pixelSize.Height;

                if (pixelSizeRange.Contains(width) && pixelSizeRange.Contains(height))
                {
                    isEnabled = true;
                }
                else
                {
                    isEnabled = false;
                }

                // Maps the loop index to its menu item; the cases cover all three enum members.
                switch (i)
                {
                    case (int)Magnification.x05:
                        this.itmX05.Enabled = isEnabled;
                        break;

                    case (int)Magnification.x2:
                        this.itmX2.Enabled = isEnabled;
                        break;

                    case (int)Magnification.x4:
                        this.itmX4.Enabled = isEnabled;
                        break;
                }
            }

        }


        /// <summary>
        /// Halves resolution: an empty image at the scaled size is allocated, then ScaleImage fills
        /// it from the current entry with Lanczos interpolation.
        /// </summary>
        private void itmX05_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage baseImage 
                = (Caldafen.Image.SimpleImage)this.imageHistory[
                    this.historyCurrent];
            // No size check here; the menu item is enabled only when
            // itmImageProcess_DropDownOpened found the size in range.
            Caldafen.Image.SimpleImage processedImage
                = new Caldafen.Image.SimpleImage(
                    this.CalcScaledPixelSize(
                        baseImage.PixelSize,
                        Magnification.x05));

            Caldafen.SignalProcess.Algorithm.ScaleImage(
                Caldafen.SignalProcess.InterpolatingMethod.lanczos,
                baseImage,
                processedImage);

            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Doubles resolution the same way, 300x200 to 600x400, pushed as a new entry.
        /// </summary>
        private void itmX2_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage baseImage 
                = (Caldafen.Image.SimpleImage)this.imageHistory[
                    this.historyCurrent];
            Caldafen.Image.SimpleImage processedImage
                = new Caldafen.Image.SimpleImage(
                    this.CalcScaledPixelSize(
                        baseImage.PixelSize,
                        Magnification.x2));

            Caldafen.SignalProcess.Algorithm.ScaleImage(
                Caldafen.SignalProcess.InterpolatingMethod.lanczos,
                baseImage,
                processedImage);

            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Quadruples resolution the same way, 300x200 to 1200x800.
        /// </summary>
        private void itmX4_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Caldafen.Image.SimpleImage baseImage
                = (Caldafen.Image.SimpleImage)this.imageHistory[
                    this.historyCurrent];
            Caldafen.Image.SimpleImage processedImage
                = new Caldafen.Image.SimpleImage(
                    this.CalcScaledPixelSize(
                        baseImage.PixelSize,
                        Magnification.x4));

            Caldafen.SignalProcess.Algorithm.ScaleImage(
                Caldafen.SignalProcess.InterpolatingMethod.lanczos,
                baseImage,
                processedImage);

            this.UpdateImageHistory(processedImage);

            Cursor.Current = cursor;
        }


        /// <summary>
        /// Affine Transform, dialog pattern; unlike most dialog commands it does not touch
        /// IsAutoEnhancement before showing the dialog.
        /// </summary>
        private void itmAffineTransform_Click(
            object sender, 
            EventArgs e)
        {
            GC.Collect();

            this.backupImage = (Caldafen.Image.SimpleImage)this.imageHistory[
                this.historyCurrent];

            DialogResult result 
                = new AffineTransformSetup(
                    new AffineTransformChangedEventHandler(
                        this.AffineTransformChangedHandler))
                .ShowDialog();
            if (result == DialogResult.OK)
            {
                Caldafen.Image.SimpleImage processedImage
                    = (Caldafen.Image.SimpleImage)this.imageHistory[
                        this.historyCurrent];

                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.UpdateImageHistory(processedImage);
            }
            else
            {
                this.imageHistory[this.historyCurrent] = this.backupImage;
                this.imdImage.BaseImage = this.backupImage;
                this.clbColorMapBar.SourceImage = this.backupImage;
            }
        }


        /// <summary>
        /// Toggles the two mode buttons so only one is checked, then switches the display to
        /// reporting intensity under the mouse.
        /// </summary>
        private void btnPointIntensityMouseMode_Click(
            object sender, 
            EventArgs e)
        {
            this.btnPointIntensityMouseMode.Checked = true;
            this.btnMoveMouseMode.Checked = false;
            this.imdImage.MouseAction = Caldafen.Image.MouseMode.PointIntensity;
        }


        /// <summary>
        /// Move mode; the button is enabled only while the magnification is above m1_1.
        /// </summary>
        private void btnMoveMouseMode_Click(
            object sender, 
            EventArgs e)
        {
            this.btnPointIntensityMouseMode.Checked = false;
            this.btnMoveMouseMode.Checked = true;
            this.imdImage.MouseAction = Caldafen.Image.MouseMode.Move;
        }


        /// <summary>
        /// Zooms in by doubling the integer value of the MagnificationRatio; if the product is not
        /// a defined member, nothing changes.
        /// </summary>
        private void btnIncreaseFov_Click(
            object sender, 
            EventArgs e)
        {
            Caldafen.Image.MagnificationRatio magnificationRatio
                = (Caldafen.Image.MagnificationRatio)((int)this.imdImage.Magnification * 2);

            if (DaldeRex.General.IsEnumMember(
                typeof(Caldafen.Image.MagnificationRatio), 
                (int)magnificationRatio))
            {
                this.imdImage.Magnification = magnificationRatio;
                this.btnDecreaseFov.Enabled = true;

                // Above 1:1 the image can be panned, so Move mode becomes available.
                if (magnificationRatio != Caldafen.Image.MagnificationRatio.m1_1)
                {
                    this.btnMoveMouseMode.Enabled = true;
                }
                // m8_1 is treated as the top step, so Increase is disabled there.
                if (magnificationRatio == Caldafen.Image.MagnificationRatio.m8_1)
                {
                    this.btnIncreaseFov.Enabled = false;
                }
            }
        }


        /// <summary>
        /// Zooms out by halving the enum's integer value (integer division); an undefined result
        /// leaves everything unchanged.
        /// </summary>
        private void btnDecreaseFov_Click(
            object sender, 
            EventArgs e)
        {
            Caldafen.Image.MagnificationRatio magnificationRatio
                = (Caldafen.Image.MagnificationRatio)((int)this.imdImage.Magnification / 2);

            if (DaldeRex.General.IsEnumMember(
                typeof(Caldafen.Image.MagnificationRatio),
                (int)magnificationRatio))
            {
                this.imdImage.Magnification = magnificationRatio;
                this.btnIncreaseFov.Enabled = true;

                // Back at 1:1 both panning and further zoom-out are disabled; any other level
                // keeps Decrease enabled.
                if(magnificationRatio == Caldafen.Image.MagnificationRatio.m1_1)
                {
                    this.btnMoveMouseMode.Enabled = false;
                    this.btnDecreaseFov.Enabled = false;
                }
                else
                {
                    this.btnDecreaseFov.Enabled = true;
                }
            }
        }


        /// <summary>
        /// Flips the button's check state and mirrors it to the display; FormClosing saves the
        /// state to config.
        /// </summary>
        private void btnShowCrossHairs_Click(
            object sender, 
            EventArgs e)
        {
            this.btnShowCrossHairs.Checked 
                = (!this.btnShowCrossHairs.Checked);
            this.imdImage.ShowCrossHairs
                = this.btnShowCrossHairs.Checked;
        }


        // === Public Class Method ===
        public ImageProcessView(Caldafen.Image.SimpleImage sourceImage)
        {
            // Config stays null until HandleCreatedHandler runs.
            this.config = null;
            this.sourceImage_ = sourceImage;

            // History starts with the given image at index 0, so the image commands have a current
            // entry before any file is loaded.
            this.imageHistory = new ArrayList();
            this.imageHistory.Add(sourceImage);
            this.historyCurrent = PrivateDefault.historyCurrent;
            this.backupImage = null;
            this.backupSpectrum = null;
            // Placeholder size until itmSharpness1_Click sets the real one together with
            // backupSpectrum.
            this.backupPixelSize = new Size(minimumPixelSize, minimumPixelSize);

            // If anything in setup throws, the form is disposed before the exception is rethrown.
            try
            {
                this.InitializeComponent();
                this.HandleCreated
                    += new EventHandler(this.HandleCreatedHandler);
                this.HandleDestroyed
                    += new EventHandler(this.HandleDestroyedHandler);
                this.OnPrintBitmap
                    += new PrintBitmapEventHandler(this.PrintBitmapHandler);
                // Load Image File shows only when the maintenance-view check on this class passes.
                this.itmLoadImageFile.Visible 
                    = MaintenanceViewAttribute.ShowMaintenanceView(this);
                // Each icon is a square the height of the status label, drawn from the matching
                // system icon.
                int statusImageSize = this.lblStatusInfo.Height;
                this.errorIcon = new Bitmap(statusImageSize, statusImageSize);
                this.warningIcon = new Bitmap(statusImageSize, statusImageSize);
                this.infoIcon = new Bitmap(statusImageSize, statusImageSize);
                Graphics graphics = Graphics.FromImage(this.errorIcon);
                Rectangle destinationRectangle
                    = new Rectangle(0, 0, statusImageSize, statusImageSize);
                graphics.DrawIcon(
                    SystemIcons.Error,
                    destinationRectangle);
                graphics = Graphics.FromImage(this.warningIcon);
                destinationRectangle
                    = new Rectangle(0, 0, statusImageSize, statusImageSize);
                graphics.DrawIcon(
                    SystemIcons.Warning,
                    destinationRectangle);
                graphics = Graphics.FromImage(this.infoIcon);
                destinationRectangle
                    = new Rectangle(0, 0, statusImageSize, statusImageSize);
                graphics.DrawIcon(
                    SystemIcons.Information,
                    destinationRectangle);
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
            finally
            { }
        }


        // === Method ===
        private Size CalcScaledPixelSize(
            Size pixelSize, 
            Magnification magnification)
        {
            Size scaledPixelSize;

            // Each side is the factor times the source side, rounded with General.Round; 300x200
            // at x0.5 gives 150x100.
            int width = DaldeRex.General.Round(
                magnificationList[(int)magnification]
                * pixelSize.Width);
            int height = DaldeRex.General.Round(
                magnificationList[(int)magnification]
                * pixelSize.Height);
            scaledPixelSize = new Size(width, height);

            return scaledPixelSize;
        }


        /// <summary>
        /// Pushes a new result, drops any redo entries past the current one, keeps the list within
        /// the cap, and refreshes the display and Edit menu.
        /// </summary>
        private void UpdateImageHistory(Caldafen.Image.SimpleImage processedImage)
        {
            // At the cap, index 1, the oldest result, is dropped and index 0, the base, is kept:
            // with 11 entries and historyCurrent 10 the list goes to 10 and back to 11 after the
            // add, with historyCurrent still 10.
            if (this.historyCurrent >= maximumHistoryCount)
            {
                this.imageHistory.RemoveAt(1);
            }
            else
            {
                // Below the cap, everything after the current entry is removed: with 5 entries and
                // historyCurrent 2, indices 3 and 4 go and the new result lands at 3.
                this.imageHistory.RemoveRange(
                    this.historyCurrent + 1,
                    this.imageHistory.Count - this.historyCurrent - 1)
                    ;
            }

            this.imageHistory.Add(processedImage);
            // The new entry is always last, so Redo is disabled and Undo enabled.
            this.historyCurrent = this.imageHistory.Count - 1;

            this.imdImage.BaseImage = processedImage;
            this.clbColorMapBar.IsAutoEnhancement = true;
            this.clbColorMapBar.SourceImage = processedImage;
            this.itmUndo.Enabled = true;
            this.itmRedo.Enabled = false;
            this.itmResetToPrimaryImage.Enabled = true;
        }


        // === Event Handle ===
        private void PrintBitmapHandler(
            PrintBitmapEventArgs e)
        {
            Bitmap printImage = this.imdImage.MakeSourceSizeBitmap();
            e.PrintImage = printImage;
        }


        /// <summary>
        /// Picks the icon for the message type; other MessageBoxIcon values keep whatever image the
        /// label already shows.
        /// </summary>
        private void ShowStatusInfo(
            MessageBoxIcon infoType,
            string info)
        {
            switch (infoType)
            {
                case MessageBoxIcon.Error:
                    {
                        // Assigned only when it differs, so repeated messages of one type do not
                        // reassign the same image.
                        if (this.lblStatusInfo.Image != this.errorIcon)
                        {
                            this.lblStatusInfo.Image = this.errorIcon;
                        }
                        break;
                    }
                case MessageBoxIcon.Warning:
                    {
                        if (this.lblStatusInfo.Image != this.warningIcon)
                        {
                            this.lblStatusInfo.Image = this.warningIcon;
                        }
                        break;
                    }
                case MessageBoxIcon.Information:
                    {
                        if (this.lblStatusInfo.Image != this.infoIcon)
                        {
                            this.lblStatusInfo.Image = this.infoIcon;
                        }
                        break;
                    }
                default:
                    // === Do Nothing ===
                    break;
            }

            // Text is set, and the label shown, for every type, including the default case.
            this.lblStatusInfo.Text = info;
            this.lblStatusInfo.Visible = true;
        }


        private void HideStatusInfo()
        {
            this.lblStatusInfo.Visible = false;
        }


        // === Designer ===
        protected void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources 
                = new System.ComponentModel.ComponentResourceManager(typeof(ImageProcessView));
            this.cntMain = new ToolStripContainer();
            this.stsStatusBar = new StatusStrip();
            this.lblStatusInfo = new ToolStripStatusLabel();
            this.splMain = new SplitContainer();
            this.imdImage = new Caldafen.Image.ImageDisplay();
            this.clbColorMapBar = new Caldafen.Image.ColorMapBar();
            this.mnuMainMenu = new MenuStrip();
            this.itmFile = new ToolStripMenuItem();
            this.itmSaveAsImageFile = new ToolStripMenuItem();
            this.itmLoadImageFile = new ToolStripMenuItem();
            this.sepSaveAsImageFile = new ToolStripSeparator();
            this.itmPageSetup = new ToolStripMenuItem();
            this.itmPrintPreview = new ToolStripMenuItem();
            this.itmPrint = new ToolStripMenuItem();
            this.sepPrint = new ToolStripSeparator();
            this.itmExit = new ToolStripMenuItem();
            this.itmEdit = new ToolStripMenuItem();
            this.itmCopy = new ToolStripMenuItem();
            this.itmUndo = new ToolStripMenuItem();
            this.itmRedo = new ToolStripMenuItem();
            this.sepRedo = new ToolStripSeparator();
            this.itmResetToPrimaryImage = new ToolStripMenuItem();
            this.itmImageProcess = new ToolStripMenuItem();
            this.itmNoiseReduction1 = new ToolStripMenuItem();
            this.itmNoiseReduction2 = new ToolStripMenuItem();
            this.itmNoiseReduction3 = new ToolStripMenuItem();
            this.itmAddGaussianNoise = new ToolStripMenuItem();
            this.itmAddImpulseNoise = new ToolStripMenuItem();
            this.sepAddImpulseNoise = new ToolStripSeparator();
            this.itmSharpness1 = new ToolStripMenuItem();
            this.itmSharpness2 = new ToolStripMenuItem();
            this.itmSharpness3 = new ToolStripMenuItem();
            this.itmEdgeDetection = new ToolStripMenuItem();
            this.itmDifferential = new ToolStripMenuItem();
            this.itmEmboss = new ToolStripMenuItem();
            this.itmBlur = new ToolStripMenuItem();
            this.sepAddBlur = new ToolStripSeparator();
            this.itmDynamicContrast = new ToolStripMenuItem();
            this.itmVariance = new ToolStripMenuItem();
            this.itmSkewness = new ToolStripMenuItem();
            this.itmBinarization = new ToolStripMenuItem();
            this.itmDynamicBinarization = new ToolStripMenuItem();
            this.sepDynamicBinarization = new ToolStripSeparator();
            this.itmConvertResolution = new ToolStripMenuItem();
            this.itmX05 = new ToolStripMenuItem();
            this.itmX2 = new ToolStripMenuItem();
            this.itmX4 = new ToolStripMenuItem();
            this.itmAffineTransform = new ToolStripMenuItem();
            this.tolMain = new ToolStrip();
            this.btnPointIntensityMouseMode = new ToolStripButton();
            this.btnMoveMouseMode = new ToolStripButton();
            this.tspMoveMouseMode = new ToolStripSeparator();
            this.btnIncreaseFov = new ToolStripButton();
            this.btnDecreaseFov = new ToolStripButton();
            this.tspDecreaseFov = new ToolStripSeparator();
            this.btnShowCrossHairs = new ToolStripButton();
            this.tipImageProcess = new ToolTip(this.components);
            this.cntMain.BottomToolStripPanel.SuspendLayout();
            this.cntMain.ContentPanel.SuspendLayout();
            this.cntMain.TopToolStripPanel.SuspendLayout();
            this.cntMain.SuspendLayout();
            this.stsStatusBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).BeginInit();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.mnuMainMenu.SuspendLayout();
            this.tolMain.SuspendLayout();
            this.SuspendLayout();
            this.cntMain.BottomToolStripPanel.Controls.Add(this.stsStatusBar);
            this.cntMain.ContentPanel.Controls.Add(this.splMain);
            this.cntMain.ContentPanel.Size = new System.Drawing.Size(584, 388);
            this.cntMain.Dock = DockStyle.Fill;
            this.cntMain.Location = new Point(0, 0);
            this.cntMain.Name = "cntMain";
            this.cntMain.Size = new System.Drawing.Size(584, 462);
            this.cntMain.TabIndex = 0;
            this.cntMain.TopToolStripPanel.Controls.Add(this.mnuMainMenu);
            this.cntMain.TopToolStripPanel.Controls.Add(this.tolMain);
            this.stsStatusBar.Dock = DockStyle.None;
            this.stsStatusBar.Items.AddRange(
                new ToolStripItem[] 
                { 
                    this.lblStatusInfo
                });
            this.stsStatusBar.Location = new Point(0, 0);
            this.stsStatusBar.Name = "stsStatusBar";
            this.stsStatusBar.Size = new System.Drawing.Size(584, 23);
            this.stsStatusBar.TabIndex = 0;
            this.lblStatusInfo.Name = "lblStatusInfo";
            this.lblStatusInfo.Size = new System.Drawing.Size(12, 18);
            this.lblStatusInfo.Text = " ";
            this.splMain.BackColor = Color.Transparent;
            this.splMain.BorderStyle = BorderStyle.Fixed3D;
            this.splMain.Dock = DockStyle.Fill;
            this.splMain.Location = new Point(0, 0);
            this.splMain.Name = "splMain";
            this.splMain.Panel1.BackColor = Color.Transparent;
            this.splMain.Panel1.Controls.Add(this.imdImage);
            this.splMain.Panel1MinSize = 200;
            this.splMain.Panel2.BackColor = Color.Transparent;
            this.splMain.Panel2.Controls.Add(this.clbColorMapBar);
            this.splMain.Panel2MinSize = 80;
            this.splMain.Size = new System.Drawing.Size(584, 388);
            this.splMain.SplitterDistance = 450;
            this.splMain.TabIndex = 0;
            this.imdImage.BackColor = Color.Transparent;
            this.imdImage.Dock = DockStyle.Fill;
            this.imdImage.Location = new Point(0, 0);
            this.imdImage.MouseAction = Caldafen.Image.MouseMode.PointIntensity;
            this.imdImage.Name = "imdImage";
            this.imdImage.Size = new System.Drawing.Size(446, 384);
            this.imdImage.TabIndex = 0;
            this.imdImage.OnPointIntensity
                += new Caldafen.Image.PointIntensityEventHandler(this.imdImage_OnPointIntensity);
            this.clbColorMapBar.BackColor = Color.Transparent;
            this.clbColorMapBar.ColorMap = Caldafen.Image.ColorMapType.Gray;
            this.clbColorMapBar.Dock = DockStyle.Fill;
            this.clbColorMapBar.Location = new Point(0, 0);
            this.clbColorMapBar.Name = "clbColorMapBar";
            this.clbColorMapBar.Size = new System.Drawing.Size(126, 384);
            this.clbColorMapBar.TabIndex = 0;
            this.clbColorMapBar.OnColorMapBarChanged
                += new Caldafen.Image.ColorMapBarChangedEventHandler(this.clbColorMapBar_OnColorMapBarChanged);
            this.mnuMainMenu.Dock = DockStyle.None;
            this.mnuMainMenu.Items.AddRange(
                new ToolStripItem[] 
                { 
                    this.itmFile,
                    this.itmEdit,
                    this.itmImageProcess
                });
            this.mnuMainMenu.Location = new Point(0, 0);
            this.mnuMainMenu.Name = "mnuMainMenu";
            this.mnuMainMenu.Size = new System.Drawing.Size(584, 26);
            this.mnuMainMenu.TabIndex = 0;
            this.itmFile.DropDownItems.AddRange(
                new ToolStripItem[] 
                { 
                    this.itmSaveAsImageFile,
                    this.itmLoadImageFile,
                    this.sepSaveAsImageFile,
                    this.itmPageSetup,
                    this.itmPrintPreview,
                    this.itmPrint,
                    this.sepPrint,
                    this.itmExit
                });
            this.itmFile.Name = "itmFile";
            this.itmFile.Size = new System.Drawing.Size(40, 22);
            this.itmFile.Text = "&File";
            this.itmSaveAsImageFile.Name = "itmSaveAsImageFile";
            this.itmSaveAsImageFile.ShortcutKeys = Keys.S | Keys.Control;
            this.itmSaveAsImageFile.Size = new System.Drawing.Size(248, 22);
            this.itmSaveAsImageFile.Text = "&Save As Image File...";
            this.itmSaveAsImageFile.Click
                += new EventHandler(this.itmSaveAsImageFile_Click);
            this.itmLoadImageFile.Name = "itmLoadImageFile";
            this.itmLoadImageFile.Size = new System.Drawing.Size(248, 22);
            this.itmLoadImageFile.Text = "&Load Image File...";
            this.itmLoadImageFile.Visible = false;
            this.itmLoadImageFile.Click
                += new EventHandler(this.itmLoadImageFile_Click);
            this.sepSaveAsImageFile.Name = "sepSaveAsImageFile";
            this.sepSaveAsImageFile.Size = new System.Drawing.Size(245, 6);
            this.itmPageSetup.Name = "itmPageSetup";
            this.itmPageSetup.Size = new System.Drawing.Size(248, 22);
            this.itmPageSetup.Text = "Page Set&up...";
            this.itmPageSetup.Click
                += new EventHandler(this.itmPageSetup_Click);
            this.itmPrintPreview.Name = "itmPrintPreview";
            this.itmPrintPreview.Size = new System.Drawing.Size(248, 22);
            this.itmPrintPreview.Text = "Print Pre&view...";
            this.itmPrintPreview.Click
                += new EventHandler(this.itmPrintPreview_Click);
            this.itmPrint.Name = "itmPrint";
            this.itmPrint.ShortcutKeys = Keys.P | Keys.Control;
            this.itmPrint.Size = new System.Drawing.Size(248, 22);
            this.itmPrint.Text = "&Print...";
            this.itmPrint.Click
                += new EventHandler(this.itmPrint_Click);
            this.sepPrint.Name = "sepPrint";
            this.sepPrint.Size = new System.Drawing.Size(245, 6);
            this.itmExit.Name = "itmExit";
            this.itmExit.ShortcutKeys = Keys.F4 | Keys.Alt;
            this.itmExit.Size = new System.Drawing.Size(248, 22);
            this.itmExit.Text = "E&xit";
            this.itmExit.Click
                += new EventHandler(this.itmExit_Click);
            this.itmEdit.DropDownItems.AddRange(
                new ToolStripItem[] 
                { 
                    this.itmCopy,
                    this.itmUndo,
                    this.itmRedo,
                    this.sepRedo,
                    this.itmResetToPrimaryImage
                });
            this.itmEdit.Name = "itmEdit";
            this.itmEdit.Size = new System.Drawing.Size(42, 22);
            this.itmEdit.Text = "&Edit";
            this.itmCopy.Name = "itmCopy";
            this.itmCopy.ShortcutKeys = Keys.C | Keys.Control;
            this.itmCopy.Size = new System.Drawing.Size(219, 22);
            this.itmCopy.Text = "&Copy";
            this.itmCopy.Click
                += new EventHandler(this.itmCopy_Click);
            this.itmUndo.Enabled = false;
            this.itmUndo.Name = "itmUndo";
            this.itmUndo.ShortcutKeys = Keys.Z | Keys.Control;
            this.itmUndo.Size = new System.Drawing.Size(219, 22);
            this.itmUndo.Text = "&Undo";
            this.itmUndo.Click
                += new EventHandler(this.itmUndo_Click);
            this.itmRedo.Enabled = false;
            this.itmRedo.Name = "itmRedo";
            this.itmRedo.ShortcutKeys = Keys.Y | Keys.Control;
            this.itmRedo.Size = new System.Drawing.Size(219, 22);
            this.itmRedo.Text = "&Redo";
            this.itmRedo.Click
                += new EventHandler(this.itmRedo_Click);
            this.sepRedo.Name = "sepRedo";
            this.sepRedo.Size = new System.Drawing.Size(216, 6);
            this.itmResetToPrimaryImage.Enabled = false;
            this.itmResetToPrimaryImage.Name = "itmResetToPrimaryImage";
            this.itmResetToPrimaryImage.Size = new System.Drawing.Size(219, 22);
            this.itmResetToPrimaryImage.Text = "Reset &To Primary Image";
            this.itmResetToPrimaryImage.Click
                += new EventHandler(this.itmResetToPrimaryImage_Click);
            this.itmImageProcess.DropDownItems.AddRange(
                new ToolStripItem[] 
                { 
                    this.itmNoiseReduction1,
                    this.itmNoiseReduction2,
                    this.itmNoiseReduction3,
                    this.itmAddGaussianNoise,
                    this.itmAddImpulseNoise,
                    this.sepAddImpulseNoise,
                    this.itmSharpness1,
                    this.itmSharpness2,
                    this.itmSharpness3,
                    this.itmEdgeDetection,
                    this.itmDifferential,
                    this.itmEmboss,
                    this.itmBlur,
                    this.sepAddBlur,
                    this.itmDynamicContrast,
                    this.itmVariance,
                    this.itmSkewness,
                    this.itmBinarization,
                    this.itmDynamicBinarization,
                    this.sepDynamicBinarization,
                    this.itmConvertResolution,
                    this.itmAffineTransform
                });
            this.itmImageProcess.Name = "itmImageProcess";
            this.itmImageProcess.Size = new System.Drawing.Size(106, 22);
            this.itmImageProcess.Text = "&Image Process";
            this.itmImageProcess.DropDownOpened
                += new EventHandler(this.itmImageProcess_DropDownOpened);
            this.itmNoiseReduction1.Name = "itmNoiseReduction1";
            this.itmNoiseReduction1.Size = new System.Drawing.Size(211, 22);
            this.itmNoiseReduction1.Text = "Noise Reduction&1...";
            this.itmNoiseReduction1.Click
                += new EventHandler(this.itmNoiseReduction1_Click);
            this.itmNoiseReduction2.Name = "itmNoiseReduction2";
            this.itmNoiseReduction2.Size = new System.Drawing.Size(211, 22);
            this.itmNoiseReduction2.Text = "Noise Reduction&2";
            this.itmNoiseReduction2.Click
                += new EventHandler(this.itmNoiseReduction2_Click);
            this.itmNoiseReduction3.Name = "itmNoiseReduction3";
            this.itmNoiseReduction3.Size = new System.Drawing.Size(211, 22);
            this.itmNoiseReduction3.Text = "Noise Reduction&3";
            this.itmNoiseReduction3.Click
                += new EventHandler(this.itmNoiseReduction3_Click);
            this.itmAddGaussianNoise.Name = "itmAddGaussianNoise";
            this.itmAddGaussianNoise.Size = new System.Drawing.Size(211, 22);
            this.itmAddGaussianNoise.Text = "Add Gaussian Noise...";
            this.itmAddGaussianNoise.Click
                += new EventHandler(this.itmAddGaussianNoise_Click);
            this.itmAddImpulseNoise.Name = "itmAddImpulseNoise";
            this.itmAddImpulseNoise.Size = new System.Drawing.Size(211, 22);
            this.itmAddImpulseNoise.Text = "Add Impulse Noise...";
            this.itmAddImpulseNoise.Click
                += new EventHandler(this.itmAddImpulseNoise_Click);
            this.sepAddImpulseNoise.Name = "sepAddImpulseNoise";
            this.sepAddImpulseNoise.Size = new System.Drawing.Size(208, 6);
            this.itmSharpness1.Name = "itmSharpness1";
            this.itmSharpness1.Size = new System.Drawing.Size(211, 22);
            this.itmSharpness1.Text = "Sharpness1...";
            this.itmSharpness1.Click
                += new EventHandler(this.itmSharpness1_Click);
            this.itmSharpness2.Name = "itmSharpness2";
            this.itmSharpness2.Size = new System.Drawing.Size(211, 22);
            this.itmSharpness2.Text = "Sharpness2...";
            this.itmSharpness2.Click
                += new EventHandler(this.itmSharpness2_Click);
            this.itmSharpness3.Name = "itmSharpness3";
            this.itmSharpness3.Size = new System.Drawing.Size(211, 22);
            this.itmSharpness3.Text = "Sharpness3...";
            this.itmSharpness3.Click
                += new EventHandler(this.itmSharpness3_Click);
            this.itmEdgeDetection.Name = "itmEdgeDetection";
            this.itmEdgeDetection.Size = new System.Drawing.Size(211, 22);
            this.itmEdgeDetection.Text = "Edge Detection";
            this.itmEdgeDetection.Click
                += new EventHandler(this.itmEdgeDetection_Click);
            this.itmDifferential.Name = "itmDifferential";
            this.itmDifferential.Size = new System.Drawing.Size(211, 22);
            this.itmDifferential.Text = "Differential";
            this.itmDifferential.Click
                += new EventHandler(this.itmDifferential_Click);
            this.itmEmboss.Name = "itmEmboss";
            this.itmEmboss.Size = new System.Drawing.Size(211, 22);
            this.itmEmboss.Text = "Emboss";
            this.itmEmboss.Click
                += new EventHandler(this.itmEmboss_Click);
            this.itmBlur.Name = "itmBlur";
            this.itmBlur.Size = new System.Drawing.Size(211, 22);
            this.itmBlur.Text = "Blur...";
            this.itmBlur.Click
                += new EventHandler(this.itmBlur_Click);
            this.sepAddBlur.Name = "sepAddBlur";
            this.sepAddBlur.Size = new System.Drawing.Size(208, 6);
            this.itmDynamicContrast.Name = "itmDynamicContrast";
            this.itmDynamicContrast.Size = new System.Drawing.Size(211, 22);
            this.itmDynamicContrast.Text = "Dynamic Contrast...";
            this.itmDynamicContrast.Click
                += new EventHandler(this.itmDynamicContrast_Click);
            this.itmVariance.Name = "itmVariance";
            this.itmVariance.Size = new System.Drawing.Size(211, 22);
            this.itmVariance.Text = "Variance...";
            this.itmVariance.Click
                += new EventHandler(this.itmVariance_Click);
            this.itmSkewness.Name = "itmSkewness";
            this.itmSkewness.Size = new System.Drawing.Size(211, 22);
            this.itmSkewness.Text = "Skewness...";
            this.itmSkewness.Click
                += new EventHandler(this.itmSkewness_Click);
            this.itmBinarization.Name = "itmBinarization";
            this.itmBinarization.Size = new System.Drawing.Size(211, 22);
            this.itmBinarization.Text = "Binarization...";
            this.itmBinarization.Click
                += new EventHandler(this.itmBinarization_Click);
            this.itmDynamicBinarization.Name = "itmDynamicBinarization";
            this.itmDynamicBinarization.Size = new System.Drawing.Size(211, 22);
            this.itmDynamicBinarization.Text = "Dynamic Binarization...";
            this.itmDynamicBinarization.Click
                += new EventHandler(this.itmDynamicBinarization_Click);
            this.sepDynamicBinarization.Name = "sepDynamicBinarization";
            this.sepDynamicBinarization.Size = new System.Drawing.Size(208, 6);
            this.itmConvertResolution.DropDownItems.AddRange(
                new ToolStripItem[] 
                { 
                    this.itmX05,
                    this.itmX2,
                    this.itmX4
                });
            this.itmConvertResolution.Name = "itmConvertResolution";
            this.itmConvertResolution.Size = new System.Drawing.Size(211, 22);
            this.itmConvertResolution.Text = "&Convert Resolution";
            this.itmX05.Name = "itmX05";
            this.itmX05.Size = new System.Drawing.Size(152, 22);
            this.itmX05.Text = "x0.&5";
            this.itmX05.Click
                += new EventHandler(this.itmX05_Click);
            this.itmX2.Name = "itmX2";
            this.itmX2.Size = new System.Drawing.Size(152, 22);
            this.itmX2.Text = "x&2";
            this.itmX2.Click
                += new EventHandler(this.itmX2_Click);
            this.itmX4.Name = "itmX4";
            this.itmX4.Size = new System.Drawing.Size(152, 22);
            this.itmX4.Text = "x&4";
            this.itmX4.Click
                += new EventHandler(this.itmX4_Click);
            this.itmAffineTransform.Name = "itmAffineTransform";
            this.itmAffineTransform.Size = new System.Drawing.Size(211, 22);
            this.itmAffineTransform.Text = "&Affine Transform...";
            this.itmAffineTransform.Click
                += new EventHandler(this.itmAffineTransform_Click);
            this.tolMain.Dock = DockStyle.None;
            this.tolMain.Items.AddRange(
                new ToolStripItem[] { 
                    this.btnPointIntensityMouseMode,
                    this.btnMoveMouseMode,
                    this.tspMoveMouseMode,
                    this.btnIncreaseFov,
                    this.btnDecreaseFov,
                    this.tspDecreaseFov,
                    this.btnShowCrossHairs
                });
            this.tolMain.Location = new Point(3, 26);
            this.tolMain.Name = "tolMain";
            this.tolMain.Size = new System.Drawing.Size(139, 25);
            this.tolMain.TabIndex = 1;
            this.btnPointIntensityMouseMode.Checked = true;
            this.btnPointIntensityMouseMode.CheckState = CheckState.Checked;
            this.btnPointIntensityMouseMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnPointIntensityMouseMode.Image
                = (System.Drawing.Image)(resources.GetObject("btnPointIntensityMouseMode.Image"));
            this.btnPointIntensityMouseMode.ImageTransparentColor = Color.Magenta;
            this.btnPointIntensityMouseMode.Name = "btnPointIntensityMouseMode";
            this.btnPointIntensityMouseMode.Size = new System.Drawing.Size(23, 22);
            this.btnPointIntensityMouseMode.ToolTipText = "Point Intensity Mouse-mode";
            this.btnPointIntensityMouseMode.Click
                += new EventHandler(this.btnPointIntensityMouseMode_Click);
            this.btnMoveMouseMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnMoveMouseMode.Enabled = false;
            this.btnMoveMouseMode.Image
                = (System.Drawing.Image)(resources.GetObject("btnMoveMouseMode.Image"));
            this.btnMoveMouseMode.ImageTransparentColor = Color.Magenta;
            this.btnMoveMouseMode.Name = "btnMoveMouseMode";
            this.btnMoveMouseMode.Size = new System.Drawing.Size(23, 22);
            this.btnMoveMouseMode.ToolTipText = "Move Mouse-mode";
            this.btnMoveMouseMode.Click
                += new EventHandler(this.btnMoveMouseMode_Click);
            this.tspMoveMouseMode.Name = "tspMoveMouseMode";
            this.tspMoveMouseMode.Size = new System.Drawing.Size(6, 25);
            this.btnIncreaseFov.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnIncreaseFov.Image
                = (System.Drawing.Image)(resources.GetObject("btnIncreaseFov.Image"));
            this.btnIncreaseFov.ImageTransparentColor = Color.Magenta;
            this.btnIncreaseFov.Name = "btnIncreaseFov";
            this.btnIncreaseFov.Size = new System.Drawing.Size(23, 22);
            this.btnIncreaseFov.ToolTipText = "Increase FOV";
            this.btnIncreaseFov.Click
                += new EventHandler(this.btnIncreaseFov_Click);
            this.btnDecreaseFov.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnDecreaseFov.Enabled = false;
            this.btnDecreaseFov.Image
                = (System.Drawing.Image)(resources.GetObject("btnDecreaseFov.Image"));
            this.btnDecreaseFov.ImageTransparentColor = Color.Magenta;
            this.btnDecreaseFov.Name = "btnDecreaseFov";
            this.btnDecreaseFov.Size = new System.Drawing.Size(23, 22);
            this.btnDecreaseFov.ToolTipText = "Decrease FOV";
            this.btnDecreaseFov.Click
                += new EventHandler(this.btnDecreaseFov_Click);
            this.tspDecreaseFov.Name = "tspDecreaseFov";
            this.tspDecreaseFov.Size = new System.Drawing.Size(6, 25);
            this.btnShowCrossHairs.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnShowCrossHairs.Image
                = (System.Drawing.Image)(resources.GetObject("btnShowCrossHairs.Image"));
            this.btnShowCrossHairs.ImageTransparentColor = Color.Magenta;
            this.btnShowCrossHairs.Name = "btnShowCrossHairs";
            this.btnShowCrossHairs.Size = new System.Drawing.Size(23, 22);
            this.btnShowCrossHairs.Text = "toolStripButton1";
            this.btnShowCrossHairs.ToolTipText = "Show Cross-hairs";
            this.btnShowCrossHairs.Click
                += new EventHandler(this.btnShowCrossHairs_Click);
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(584, 462);
            this.Controls.Add(this.cntMain);
            this.MainMenuStrip = this.mnuMainMenu;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "ImageProcessView";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Image Process";
            this.FormClosing
                += new FormClosingEventHandler(this.ImageProcessView_FormClosing);
            this.Load
                += new EventHandler(this.ImageProcessView_Load);
            this.cntMain.BottomToolStripPanel.ResumeLayout(false);
            this.cntMain.BottomToolStripPanel.PerformLayout();
            this.cntMain.ContentPanel.ResumeLayout(false);
            this.cntMain.TopToolStripPanel.ResumeLayout(false);
            this.cntMain.TopToolStripPanel.PerformLayout();
            this.cntMain.ResumeLayout(false);
            this.cntMain.PerformLayout();
            this.stsStatusBar.ResumeLayout(false);
            this.stsStatusBar.PerformLayout();
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).EndInit();
            this.splMain.ResumeLayout(false);
            this.mnuMainMenu.ResumeLayout(false);
            this.mnuMainMenu.PerformLayout();
            this.tolMain.ResumeLayout(false);
            this.tolMain.PerformLayout();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Container created in InitializeComponent; the ToolTip is registered in it, and
        /// DisposeComponents disposes it.
        /// </summary>
        private IContainer components = null;


        /// <summary>
        /// On explicit disposal the container is disposed first; base.Dispose sits in finally, so
        /// it runs even if that throws.
        /// </summary>
        protected override void Dispose(
            bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }

            return;
        }


        /// <summary>
        /// Disposes the designer container if there is one; null means InitializeComponent never
        /// created it.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }


        // === Property ===
        public Caldafen.Image.SimpleImage SourceImage
        {
            // Returns the primary image, which can differ from the image on screen after any
            // processing.
            get
            {
                return this.sourceImage_;
            }
        }
    }
}
