namespace Caldafen.Application
{
    partial class SaveImageProgress
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.prgProgress = new System.Windows.Forms.ProgressBar();
            this.btnStop = new System.Windows.Forms.Button();
            this.lblSlash = new System.Windows.Forms.Label();
            this.lblCurrentCount = new System.Windows.Forms.Label();
            this.lblTotalCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // prgProgress
            // 
            this.prgProgress.Location = new System.Drawing.Point(20, 40);
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.Size = new System.Drawing.Size(250, 23);
            this.prgProgress.TabIndex = 4;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(100, 80);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(90, 23);
            this.btnStop.TabIndex = 0;
            this.btnStop.Text = "&Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblSlash
            // 
            this.lblSlash.Location = new System.Drawing.Point(140, 20);
            this.lblSlash.Name = "lblSlash";
            this.lblSlash.Size = new System.Drawing.Size(10, 15);
            this.lblSlash.TabIndex = 2;
            this.lblSlash.Text = "/";
            this.lblSlash.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSlash.UseCompatibleTextRendering = true;
            // 
            // lblCurrentCount
            // 
            this.lblCurrentCount.Location = new System.Drawing.Point(70, 20);
            this.lblCurrentCount.Name = "lblCurrentCount";
            this.lblCurrentCount.Size = new System.Drawing.Size(60, 15);
            this.lblCurrentCount.TabIndex = 1;
            this.lblCurrentCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblCurrentCount.UseCompatibleTextRendering = true;
            // 
            // lblTotalCount
            // 
            this.lblTotalCount.Location = new System.Drawing.Point(160, 20);
            this.lblTotalCount.Name = "lblTotalCount";
            this.lblTotalCount.Size = new System.Drawing.Size(60, 15);
            this.lblTotalCount.TabIndex = 3;
            this.lblTotalCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTotalCount.UseCompatibleTextRendering = true;
            // 
            // SaveImageProgress
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(294, 121);
            this.ControlBox = false;
            this.Controls.Add(this.lblTotalCount);
            this.Controls.Add(this.lblCurrentCount);
            this.Controls.Add(this.lblSlash);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.prgProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveImageProgress";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Saving...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaveImageProgress_FormClosing);
            this.Load += new System.EventHandler(this.SaveImageProgress_Load);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.ProgressBar prgProgress;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblSlash;
        private System.Windows.Forms.Label lblCurrentCount;
        private System.Windows.Forms.Label lblTotalCount;
    }
}
