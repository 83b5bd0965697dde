/*
 * Runs a fixed-size dialog that lets the user type a license key or skip activation. On Confirm,
 * the key is checked through the LicenseControl passed to the constructor and written to a key
 * file. Both Confirm and Skip close the form with DialogResult.OK, so callers learn the outcome
 * through the IsLicensed property. That property re-reads the saved file and re-validates it on
 * every access. File errors are caught and turned into message text instead of exceptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;


namespace DaldeRex
{
    public class LicenseActivation : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the initial value the constructor gives isLicensed_.
        /// </summary>
        private struct PrivateDefatult
        {
            public const bool isLicensed = false;
        }


        private Button btnSkip;
        private Button btnConfirm;
        private IContainer components;
        private TextBox txtLicenseKey;
        private System.Windows.Forms.Label lblLicenseKey;
        private ToolTip tipLicenseActivation;

        /// <summary>
        /// Resolved against the executable's location by General.CombineExecutingPathAndFileName in
        /// both SaveLicenseKey and LoadLicenseKey, so both work on the same file.
        /// </summary>
        private const string keyFileName = "licenseKey.txt";

        /// <summary>
        /// Written by Skip and by the IsLicensed getter; the getter returns its freshly computed
        /// value rather than this field.
        /// </summary>
        private bool isLicensed_;
        private LicenseControl control;


        #region Event handlers
        private void LicenseActivation_Load([In] object sender, [In] EventArgs e)
        {
        }

        /// <summary>
        /// Rejects any key for which the validator returns invalidCustomerNo. A valid key closes
        /// the dialog only if saving it succeeded; otherwise SaveLicenseKey has already shown an
        /// error and the dialog stays open.
        /// </summary>
        private void btnConfirm_Click([In] object sender, [In] EventArgs e)
        {
            string licenseKey = txtLicenseKey.Text;

            if (control.IsLicensed(licenseKey) == LicenseControl.invalidCustomerNo)
            {
                string msg = "1019:Invalid License key";
                MessageBox.Show(
                    msg,
                    this.Text,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly
                );
            }
            else
            {
                if (SaveLicenseKey(licenseKey))
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Closes with the same DialogResult.OK as a successful Confirm, so the result code alone
        /// does not show whether a key was accepted.
        /// </summary>
        private void btnSkip_Click([In] object sender, [In] EventArgs e)
        {
            isLicensed_ = false;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion




        #region Helper functions
        /// <summary>
        /// Returns true when no caught exception produced a message. The argument exceptions set no
        /// message, so those cases also return true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SaveLicenseKey([In] string key)
        {
            string fullPath = General.CombineExecutingPathAndFileName(keyFileName);
            StreamWriter writer = null;
            string message = null;
            try
            {
                // Overwrites any existing file, because append is false. The key is written
                // without a trailing newline, so LoadLicenseKey reads back exactly 16 characters
                // and IsLicensed's length check passes.
                writer = new StreamWriter(fullPath, false, Encoding.ASCII);
                writer.Write(key);
            }
            #region Error handling part
            catch (System.UnauthorizedAccessException e)
            {
                message = e.Message;
            }
            catch (ArgumentNullException)
            {
                // 処理なし
            }
            catch (ArgumentException)
            {
                // 処理なし
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                message = e.Message;
            }
            catch (System.IO.PathTooLongException e)
            {
                message = e.Message;
            }
            catch (System.IO.IOException e)
            {
                message = e.Message;
            }
            catch (System.Security.SecurityException e)
            {
                message = e.Message;
            }
            catch (ObjectDisposedException e)
            {
                message = e.Message;
            }
            catch (NotSupportedException e)
            {
                message = e.Message;
            }
            #endregion
            finally
            {
                // Close flushes buffered text, so an encoding failure can surface here; it is
                // ignored.
                if (writer != null)
                {
                    try { writer.Close(); }
                    #region Error handling part
                    catch (System.Text.EncoderFallbackException)
                    {
                        // 処理なし
                    }
                    #endregion
                }
            }
            if (message == null) return true;

            // Prefixes the error with code 1018 and the full path before showing it.
            message = string.Format("1018:Failed to save License key[{0:s}]:", fullPath) + message;
            MessageBox.Show(
                message,
                this.Text,
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Hand,
                System.Windows.Forms.MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly
            );
            return false;
        }

        /// <summary>
        /// Returns the whole file contents, or null on any caught failure. On the argument
        /// exceptions no message is set, but key is still null, so the result is null either way.
        /// Any newline or spaces in the file are kept in the returned text.
        /// </summary>
        private string LoadLicenseKey()
        {
            string fullPath = General.CombineExecutingPathAndFileName(keyFileName);
            StreamReader reader = null;
            string key = null;
            string message = null;
            try
            {
                reader = new StreamReader(fullPath, Encoding.ASCII);
                key = reader.ReadToEnd();
            }
            #region Error handling part
            catch (ArgumentNullException)
            {
                // 処理なし
            }
            catch (ArgumentException)
            {
                // 処理なし
            }
            catch (System.IO.FileNotFoundException e)
            {
                message = e.Message;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                message = e.Message;
            }
            catch (NotSupportedException e)
            {
                message = e.Message;
            }
            catch (OutOfMemoryException e)
            {
                message = e.Message;
            }
            catch (System.IO.IOException e)
            {
                message = e.Message;
            }
            #endregion
            finally
            {
                if (reader != null) reader.Close();
            }
            if (message == null) return key;

            return null;
        }
        #endregion




        /// <summary>
        /// If InitializeComponent throws, the finally block disposes the partly built form before
        /// the exception propagates.
        /// </summary>
        public LicenseActivation([In] LicenseControl licenseControl)
        {
            #region Auto generated code
            bool succeeded = false;
            try
            {
                isLicensed_ = PrivateDefatult.isLicensed;
                control = licenseControl;
                InitializeComponent();
                succeeded = true;
            }
            finally
            {
                if (!succeeded) Dispose(true);
            }
            #endregion
        }



        #region User code section; To protect from modification by Forms Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            #region Auto generated code

            this.components = new System.ComponentModel.Container();
            this.btnSkip = new System.Windows.Forms.Button();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.txtLicenseKey = new System.Windows.Forms.TextBox();
            this.lblLicenseKey = new System.Windows.Forms.Label();
            this.tipLicenseActivation = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();


            this.btnSkip.Location = new System.Drawing.Point(220, 70);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(75, 23);
            this.btnSkip.TabIndex = 3;
            this.btnSkip.Text = "&Skip";
            this.tipLicenseActivation.SetToolTip(this.btnSkip, "Skip, to be Freeware(Trial)");
            this.btnSkip.UseCompatibleTextRendering = true;
            this.btnSkip.UseVisualStyleBackColor = true;
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);


            this.btnConfirm.Location = new System.Drawing.Point(140, 70);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(75, 23);
            this.btnConfirm.TabIndex = 2;
            this.btnConfirm.Text = "&Confirm";
            this.tipLicenseActivation.SetToolTip(this.btnConfirm, "Confirm, to be Shareware(Purchase)");
            this.btnConfirm.UseCompatibleTextRendering = true;
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);


            this.txtLicenseKey.Location = new System.Drawing.Point(120, 30);
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.Size = new System.Drawing.Size(120, 19);
            this.txtLicenseKey.TabIndex = 1;
            this.tipLicenseActivation.SetToolTip(this.txtLicenseKey, "Enter License Key, to be Shareware");


            this.lblLicenseKey.AutoSize = true;
            this.lblLicenseKey.Location = new System.Drawing.Point(45, 33);
            this.lblLicenseKey.Name = "lblLicenseKey";
            this.lblLicenseKey.Size = new System.Drawing.Size(70, 17);
            this.lblLicenseKey.TabIndex = 0;
            this.lblLicenseKey.Text = "&License Key:";
            this.lblLicenseKey.UseCompatibleTextRendering = true;


            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(364, 111);
            this.ControlBox = false;
            this.Controls.Add(this.lblLicenseKey);
            this.Controls.Add(this.txtLicenseKey);
            this.Controls.Add(this.btnConfirm);
            this.Controls.Add(this.btnSkip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LicenseActivation";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Activation";
            this.Load += new System.EventHandler(this.LicenseActivation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

            #endregion
        }
        #endregion




        #region Properties
        /// <summary>
        /// Performs a file read and a full key search on each access rather than returning a cached
        /// value. A missing or unreadable file yields false without updating isLicensed_.
        /// </summary>
        public bool IsLicensed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                byte bt;
                string licenseKey = LoadLicenseKey();

                if (licenseKey == null)
                {
                    return false;
                }
                // A key of the wrong length, or one that is not valid hexadecimal, also ends here,
                // because IsLicensed maps those to invalidCustomerNo.
                if (control.IsLicensed(licenseKey) == LicenseControl.invalidCustomerNo)
                {
                    bt = 0;
                }
                else
                {
                    bt = 1;
                }
                isLicensed_ = (bt != 0);
                return (bt != 0);
            }
        }
        #endregion




        #region Dispose
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        #region Auto generated code
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            try
            {
                // The component container owns the tooltip, so disposing it releases the tooltip
                // too; base.Dispose always runs, even if that step throws.
                if (disposing)
                {
                    #region Auto generated code
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    #endregion
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #endregion
    }
}
