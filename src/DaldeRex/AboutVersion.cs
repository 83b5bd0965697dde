/*
 * Shows a fixed-size About dialog. The constructor builds three controls in InitializeComponent,
 * and the Load handler then fills them from the executing assembly's product attribute and
 * version. The OK button is also the accept button; it sets DialogResult.OK and closes the form.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DaldeRex
{
    /// <summary>
    /// 製品名とバージョンを示すダイアログ（Help→About）です。
    /// </summary>
    public class AboutVersion : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblProductName;
        private System.Windows.Forms.Label lblVersion;
        private Button btnOk;


        #region Event handlers
        private void AboutVersion_Load([In] object sender, [In] EventArgs e)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                assembly, typeof(AssemblyProductAttribute));
            // Falls back to the assembly's simple name when no AssemblyProductAttribute is
            // present.
            string productName = (product != null) ? product.Product : assembly.GetName().Name;

            this.Text = "About " + productName;
            lblProductName.Text = productName;
            lblVersion.Text = "Version " + assembly.GetName().Version.ToString();
        }

        private void btnOk_Click([In] object sender, [In] EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion


        public AboutVersion()
        {
            InitializeComponent();
        }


        #region User code section; To protect from modification by Forms Designer
        private void InitializeComponent()
        {
            this.lblProductName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();


            this.lblProductName.AutoSize = true;
            this.lblProductName.Location = new System.Drawing.Point(30, 25);
            this.lblProductName.Name = "lblProductName";
            this.lblProductName.TabIndex = 0;
            this.lblProductName.UseCompatibleTextRendering = true;


            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(30, 50);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.TabIndex = 1;
            this.lblVersion.UseCompatibleTextRendering = true;


            this.btnOk.Location = new System.Drawing.Point(200, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseCompatibleTextRendering = true;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);


            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(300, 115);
            this.Controls.Add(this.lblProductName);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutVersion";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.AboutVersion_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
