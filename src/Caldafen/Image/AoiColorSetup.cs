/*
 * Keeps the four AOI colors in the shared static AoiColorList, which is loaded from an XML file
 * beside the executable when the class is first used. The dialog shows each color as a button
 * background, and clicking a button opens a color picker. Cancel discards the picks. OK copies the
 * button colors into AoiColorList and saves them. Code reading AoiColorList sees the new colors at
 * once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// AOI 1～4 の色の設定ダイアログ。OK で AoiColorList を更新し、AoiColorConfig に保存します。
    /// </summary>
    public class AoiColorSetup : Form
    {
        /// <summary>
        /// 構成ファイル名
        /// </summary>
        private const string configFileName = "AoiColorConfig.xml";

        /// <summary>
        /// AOI 1～4 の色（構成ファイルから読み込む）
        /// </summary>
        public static Color[] AoiColorList;

        static AoiColorSetup()
        {
            AoiColorConfig config = new AoiColorConfig();
            // If LoadConfig throws AoException, config is still the fresh AoiColorConfig and its
            // defaults are used. If Fix throws, the loaded config is kept as read.
            try
            {
                config = (AoiColorConfig)General.LoadConfig(General.CombineExecutingPathAndFileName(configFileName), typeof(AoiColorConfig));
                config.Fix();
            }
            catch (AoException)
            {
            }
            // The order here matches the button order, so index i is AOI i + 1.
            AoiColorList = new Color[]
            {
                Color.FromArgb(config.Aoi1Color),
                Color.FromArgb(config.Aoi2Color),
                Color.FromArgb(config.Aoi3Color),
                Color.FromArgb(config.Aoi4Color)
            };
        }

        private Button[] btnAoiColors;
        private Button btnOk;
        private Button btnCancel;
        private ToolTip tipAoiColorSetup;

        public AoiColorSetup()
        {
            InitializeComponent();
            for (int i = 0; i < btnAoiColors.Length; ++i)
            {
                // The buttons start from the current shared colors, and only OK writes them back,
                // so Cancel leaves AoiColorList unchanged.
                btnAoiColors[i].BackColor = AoiColorList[i];
            }
        }

        /// <summary>
        /// AOI の色のボタンで色を選ぶ。
        /// </summary>
        private void btnAoiColor_Click([In] object sender, [In] EventArgs e)
        {
            Button button = (Button)sender;
            Color color = button.BackColor;
            // A picked color only recolors the button until OK; if the dialog returns false, the
            // button keeps its color.
            if (Variety.ShowColorDialog(ref color))
            {
                button.BackColor = color;
            }
        }

        /// <summary>
        /// 選んだ色を AoiColorList にして構成ファイルに保存する。
        /// </summary>
        private void btnOk_Click([In] object sender, [In] EventArgs e)
        {
            for (int i = 0; i < btnAoiColors.Length; ++i)
            {
                AoiColorList[i] = btnAoiColors[i].BackColor;
            }

            AoiColorConfig config = new AoiColorConfig();
            config.Aoi1Color = AoiColorList[0].ToArgb();
            config.Aoi2Color = AoiColorList[1].ToArgb();
            config.Aoi3Color = AoiColorList[2].ToArgb();
            config.Aoi4Color = AoiColorList[3].ToArgb();
            // A failed save is ignored. The new colors still apply for this process but are not
            // stored in the file.
            try
            {
                General.SaveConfig(General.CombineExecutingPathAndFileName(configFileName), config);
            }
            catch (AoException)
            {
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click([In] object sender, [In] EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnAoiColors = new System.Windows.Forms.Button[4];
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tipAoiColorSetup = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnAoiColors
            // 
            for (int i = 0; i < this.btnAoiColors.Length; ++i)
            {
                Button button = new System.Windows.Forms.Button();
                button.Location = new System.Drawing.Point(20 + 80 * i, 20);
                button.Name = "btnAoi" + (i + 1) + "Color";
                button.Size = new System.Drawing.Size(70, 23);
                button.TabIndex = i;
                button.Text = "AOI " + (i + 1);
                this.tipAoiColorSetup.SetToolTip(button, "AOI " + (i + 1) + " Color");
                button.Click += new System.EventHandler(this.btnAoiColor_Click);
                this.btnAoiColors[i] = button;
                this.Controls.Add(button);
            }
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(230, 60);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(125, 60);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // AoiColorSetup
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(350, 95);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AoiColorSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AOI Color Setup";
            this.ResumeLayout(false);
        }
    }
}
