/*
 * Lets the user pick an input and an output folder, an enhancement method and an output image
 * format, then passes every file in the input folder to SaveImageProgress together with the
 * caller's EnhanceConfig. Folders arrive through folder-browser buttons or by drag-and-drop onto
 * two read-only text boxes. After each folder change, CheckSameDirectory enables the save button
 * only when both folders are set and resolve to different full paths. When they match, the folder
 * just chosen is cleared. Saving overwrites the shared config's AutoEnhanceMethod with the radio
 * selection before opening the progress dialog.
 */
namespace Caldafen.Application
{
    using Caldafen.Image;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class MultiLoadAndSave : Form
    {
        private Button btnClose;
        private Button btnSaveMultiImageFile;
        private RadioButton rdoAutoEnhance;
        private RadioButton rdoGammaCorrection;
        private Button btnFrom;
        private GroupBox grpSelectFolder;
        private TextBox txtTo;
        private TextBox txtFrom;
        private ComboBox cmbImageFileFormat;
        private ToolTip tipMultiLoadAndSave;
        private RadioButton rdoMixed;
        private Button btnTo;
        /// <summary>
        /// Caller's config, kept by reference; each save writes AutoEnhanceMethod into this same
        /// object.
        /// </summary>
        private EnhanceConfig config;
        private IContainer components;

        private void btnFrom_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog {
                ShowNewFolderButton = true
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectedPath = dialog.SelectedPath;
                this.txtFrom.Text = selectedPath;
                // CheckSameDirectory also returns true when either box is empty, so the check on
                // txtTo limits clearing to a real match. With From set and To empty, From is kept.
                if (this.CheckSameDirectory() && !string.IsNullOrEmpty(this.txtTo.Text))
                {
                    this.txtFrom.Text = string.Empty;
                }
            }
        }

        private void btnTo_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog {
                ShowNewFolderButton = true
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectedPath = dialog.SelectedPath;
                this.txtTo.Text = selectedPath;
                if (this.CheckSameDirectory() && !string.IsNullOrEmpty(this.txtFrom.Text))
                {
                    this.txtTo.Text = string.Empty;
                }
            }
        }

        private void txtFrom_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-drop data is accepted; anything else shows the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = System.Windows.Forms.DragDropEffects.All;
            }
            else
            {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
            }
        }

        private void txtFrom_DragDrop(object sender, DragEventArgs e)
        {
            string[] data = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            if (data != null)
            {
                // Only the first dropped item is used, and a file is replaced by its folder, so
                // dropping C:\in\a.jpg sets C:\in.
                string path = data[0];
                if ((System.IO.File.GetAttributes(path) & System.IO.FileAttributes.Directory) == 0)
                {
                    path = System.IO.Path.GetDirectoryName(path);
                }
                this.txtFrom.Text = path;
                if (this.CheckSameDirectory() && !string.IsNullOrEmpty(this.txtTo.Text))
                {
                    this.txtFrom.Text = string.Empty;
                }
            }
        }

        private void txtTo_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = System.Windows.Forms.DragDropEffects.All;
            }
            else
            {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
            }
        }

        private void txtTo_DragDrop(object sender, DragEventArgs e)
        {
            string[] data = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            if (data != null)
            {
                string path = data[0];
                if ((System.IO.File.GetAttributes(path) & System.IO.FileAttributes.Directory) == 0)
                {
                    path = Path.GetDirectoryName(path);
                }
                this.txtTo.Text = path;
                if (this.CheckSameDirectory() && !string.IsNullOrEmpty(this.txtFrom.Text))
                {
                    this.txtTo.Text = string.Empty;
                }
            }
        }

        private void btnSaveMultiImageFile_Click(object sender, EventArgs e)
        {
            string path = this.txtFrom.Text;
            string[] files = null;
            string message = null;
            try
            {
                // Lists top-level files only, with no extension filter. The catches must stay in
                // this order because the null-argument and path-length exceptions derive from the
                // argument and IO exceptions caught after them.
                files = System.IO.Directory.GetFiles(path);
            }
            catch (UnauthorizedAccessException exception)
            {
                message = exception.Message;
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (PathTooLongException exception2)
            {
                message = exception2.Message;
            }
            catch (ArgumentException exception3)
            {
                message = exception3.Message;
            }
            catch (DirectoryNotFoundException exception4)
            {
                message = exception4.Message;
            }
            catch (IOException exception5)
            {
                message = exception5.Message;
            }
            if (message != null)
            {
                // The captured exception text is not shown; only this fixed message is.
                MessageBox.Show("8:Failed to get the files in \"from\" folder", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else
            {
                // Auto enhance is the fallback when neither of the other two radio buttons is
                // checked.
                AutoEnhanceMethodType autoEnhance = AutoEnhanceMethodType.autoEnhance;
                if (this.rdoGammaCorrection.Checked)
                {
                    autoEnhance = AutoEnhanceMethodType.gammaCorrection;
                }
                else if (this.rdoMixed.Checked)
                {
                    autoEnhance = AutoEnhanceMethodType.mixed;
                }
                this.config.AutoEnhanceMethod = autoEnhance;
                // The combo index is cast straight to the enum, so the item order JPEG, PNG, GIFF,
                // TIFF, BMP must follow ImageFileType's numbering.
                ImageFileType imageFileType = (ImageFileType) this.cmbImageFileFormat.SelectedIndex;
                string outputFolder = this.txtTo.Text;
                // Modal: this form waits until the progress dialog closes.
                new SaveImageProgress(this.config, files, imageFileType, outputFolder).ShowDialog();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Reports OK whether or not anything was saved. The title bar has no close box because
            // ControlBox is off, so this button is the visible way to close the form.
            base.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Returns true for a match and also when either box is empty, and false only for two
        /// different folders. The save button changes state only when both boxes are set.
        /// </summary>
        private bool CheckSameDirectory()
        {
            string destinationPath = this.txtFrom.Text;
            string targetPath = this.txtTo.Text;
            if (!string.IsNullOrEmpty(destinationPath) && !string.IsNullOrEmpty(targetPath))
            {
                // Full paths are compared ignoring case, so C:\Img and c:\img count as the same
                // folder, as does a relative path that resolves to the other.
                if (string.Compare(System.IO.Path.GetFullPath(destinationPath), System.IO.Path.GetFullPath(targetPath), true) == 0)
                {
                    this.btnSaveMultiImageFile.Enabled = false;
                    MessageBox.Show("7:Same folder is selected. Select different folder.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return true;
                }
                this.btnSaveMultiImageFile.Enabled = true;
                return false;
            }
            // The button is left untouched here. Because it starts disabled, it stays disabled
            // until both folders are set.
            return true;
        }

        public MultiLoadAndSave(EnhanceConfig enhanceConfig)
        {
            this.config = enhanceConfig;
            this.InitializeComponent();
            // Index 0 selects JPEG, so the save handler never reads -1. DropDownList also stops
            // free text.
            this.cmbImageFileFormat.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns the ToolTip created in InitializeComponent and disposes it.
                IContainer components = this.components;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The folder boxes are read-only with AllowDrop set, so a path can enter only through a
        /// dialog or a drop. Save starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.btnClose = new Button();
            this.btnSaveMultiImageFile = new Button();
            this.rdoAutoEnhance = new RadioButton();
            this.rdoGammaCorrection = new RadioButton();
            this.btnFrom = new Button();
            this.grpSelectFolder = new GroupBox();
            this.txtTo = new TextBox();
            this.txtFrom = new TextBox();
            this.btnTo = new Button();
            this.cmbImageFileFormat = new ComboBox();
            this.tipMultiLoadAndSave = new ToolTip(this.components);
            this.rdoMixed = new RadioButton();
            this.grpSelectFolder.SuspendLayout();
            base.SuspendLayout();
            this.btnClose.Location = new Point(260, 280);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(100, 0x17);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "&Close";
            this.btnClose.UseCompatibleTextRendering = true;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.btnSaveMultiImageFile.Enabled = false;
            this.btnSaveMultiImageFile.Location = new Point(120, 240);
            this.btnSaveMultiImageFile.Name = "btnSaveMultiImageFile";
            this.btnSaveMultiImageFile.Size = new Size(150, 0x17);
            this.btnSaveMultiImageFile.TabIndex = 6;
            this.btnSaveMultiImageFile.Text = "&Save Multi-Image File";
            this.btnSaveMultiImageFile.UseCompatibleTextRendering = true;
            this.btnSaveMultiImageFile.UseVisualStyleBackColor = true;
            this.btnSaveMultiImageFile.Click += new EventHandler(this.btnSaveMultiImageFile_Click);
            this.rdoAutoEnhance.AutoSize = true;
            this.rdoAutoEnhance.Checked = true;
            this.rdoAutoEnhance.Location = new Point(30, 20);
            this.rdoAutoEnhance.Name = "rdoAutoEnhance";
            this.rdoAutoEnhance.Size = new Size(0x5f, 0x12);
            this.rdoAutoEnhance.TabIndex = 1;
            this.rdoAutoEnhance.TabStop = true;
            this.rdoAutoEnhance.Text = "&Auto Enhance";
            this.rdoAutoEnhance.UseCompatibleTextRendering = true;
            this.rdoAutoEnhance.UseVisualStyleBackColor = true;
            this.rdoGammaCorrection.AutoSize = true;
            this.rdoGammaCorrection.Location = new Point(170, 20);
            this.rdoGammaCorrection.Name = "rdoGammaCorrection";
            this.rdoGammaCorrection.Size = new Size(120, 0x12);
            this.rdoGammaCorrection.TabIndex = 2;
            this.rdoGammaCorrection.TabStop = true;
            this.rdoGammaCorrection.Text = "&Gamma Correction";
            this.rdoGammaCorrection.UseCompatibleTextRendering = true;
            this.rdoGammaCorrection.UseVisualStyleBackColor = true;
            this.btnFrom.Location = new Point(20, 30);
            this.btnFrom.Name = "btnFrom";
            this.btnFrom.Size = new Size(70, 0x17);
            this.btnFrom.TabIndex = 0;
            this.btnFrom.Text = "&From";
            this.btnFrom.UseCompatibleTextRendering = true;
            this.btnFrom.UseVisualStyleBackColor = true;
            this.btnFrom.Click += new EventHandler(this.btnFrom_Click);
            this.grpSelectFolder.Controls.Add(this.txtTo);
            this.grpSelectFolder.Controls.Add(this.txtFrom);
            this.grpSelectFolder.Controls.Add(this.btnTo);
            this.grpSelectFolder.Controls.Add(this.btnFrom);
            this.grpSelectFolder.Location = new Point(30, 0x4b);
            this.grpSelectFolder.Name = "grpSelectFolder";
            this.grpSelectFolder.Size = new Size(330, 0x91);
            this.grpSelectFolder.TabIndex = 4;
            this.grpSelectFolder.TabStop = false;
            this.grpSelectFolder.Text = "&Select Folder";
            this.txtTo.AllowDrop = true;
            this.txtTo.Location = new Point(100, 80);
            this.txtTo.Multiline = true;
            this.txtTo.Name = "txtTo";
            this.txtTo.ReadOnly = true;
            this.txtTo.Size = new Size(210, 50);
            this.txtTo.TabIndex = 3;
            this.tipMultiLoadAndSave.SetToolTip(this.txtTo, "Drag & Drop the folder for Output");
            this.txtTo.DragDrop += new DragEventHandler(this.txtTo_DragDrop);
            this.txtTo.DragEnter += new DragEventHandler(this.txtTo_DragEnter);
            this.txtFrom.AllowDrop = true;
            this.txtFrom.Location = new Point(100, 20);
            this.txtFrom.Multiline = true;
            this.txtFrom.Name = "txtFrom";
            this.txtFrom.ReadOnly = true;
            this.txtFrom.Size = new Size(210, 50);
            this.txtFrom.TabIndex = 1;
            this.tipMultiLoadAndSave.SetToolTip(this.txtFrom, "Drag & Drop the folder for Input");
            this.txtFrom.DragDrop += new DragEventHandler(this.txtFrom_DragDrop);
            this.txtFrom.DragEnter += new DragEventHandler(this.txtFrom_DragEnter);
            this.btnTo.Location = new Point(20, 90);
            this.btnTo.Name = "btnTo";
            this.btnTo.Size = new Size(70, 0x17);
            this.btnTo.TabIndex = 2;
            this.btnTo.Text = "&To";
            this.btnTo.UseCompatibleTextRendering = true;
            this.btnTo.UseVisualStyleBackColor = true;
            this.btnTo.Click += new EventHandler(this.btnTo_Click);
            this.cmbImageFileFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbImageFileFormat.FormattingEnabled = true;
            this.cmbImageFileFormat.Items.AddRange(new object[] { "JPEG", "PNG", "GIFF", "TIFF", "BMP" });
            this.cmbImageFileFormat.Location = new Point(40, 0xf2);
            this.cmbImageFileFormat.Name = "cmbImageFileFormat";
            this.cmbImageFileFormat.Size = new Size(70, 20);
            this.cmbImageFileFormat.TabIndex = 5;
            this.rdoMixed.AutoSize = true;
            this.rdoMixed.Location = new Point(30, 40);
            this.rdoMixed.Name = "rdoMixed";
            this.rdoMixed.Size = new Size(0x34, 0x12);
            this.rdoMixed.TabIndex = 3;
            this.rdoMixed.TabStop = true;
            this.rdoMixed.Text = "&Mixed";
            this.rdoMixed.UseCompatibleTextRendering = true;
            this.rdoMixed.UseVisualStyleBackColor = true;
            base.AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new Size(0x18a, 0x141);
            base.ControlBox = false;
            base.Controls.Add(this.rdoMixed);
            base.Controls.Add(this.cmbImageFileFormat);
            base.Controls.Add(this.grpSelectFolder);
            base.Controls.Add(this.rdoGammaCorrection);
            base.Controls.Add(this.rdoAutoEnhance);
            base.Controls.Add(this.btnSaveMultiImageFile);
            base.Controls.Add(this.btnClose);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MultiLoadAndSave";
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Multi-Load & Save";
            this.grpSelectFolder.ResumeLayout(false);
            this.grpSelectFolder.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
