/*
 * Shows a stereo image pair side by side in a Windows Forms window and can also show it full
 * screen through OpenGL and GLUT. A pair comes either from two JPEG files that carry Exif data or
 * from one MPO file, whose first and second images fill the two sides; AoTiff also saves the pair
 * back as an MPO file. Every loader ends in EnableButtons, which enables saving and full screen
 * only when both picture boxes hold an image. Full screen copies both bitmaps into native
 * bottom-up buffers, and the GLUT callbacks reach this form through the static Viewer property to
 * redraw or to step through the MPO files of the loaded directory.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Diagnostics;
using System.Globalization;

using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;

namespace Caldafen.Application
{
	public partial class StereoViewer : Form
	{
		/// <summary>
		/// Default values for instance state; screenSize stays 0 by 0 until full screen reads the
		/// size of the primary screen.
		/// </summary>
		private abstract class PrivateDefault
		{
			public const int currentMpoFileIndex = 0;
			public static readonly Size screenSize = new Size(0, 0);
		}

		private const string imageDialogFilter = "JPEG (*.jpg)|*.jpg";
		private const string jpgExtension = ".jpg";
		private const string mpoExtension = ".mpo";
		private const string mpoDialogFilter = "Multi-Picture Format (*.mpo)|*.mpo";
		private const string mpoSearchPattern = "*.mpo";
		private const string resourceFileName = ".Main";
		private const string iconResourceName = "ricnTitle";
		private const string japanCulture = "ja-JP";
		private const string jpManualFileName = "Stereo_Viewer_Manual.pdf";
		private const string enManualFileName = "Stereo_Viewer_Manual_en.pdf";

		/// <summary>
		/// LoadBitmaps clears both of these before it loads, so the size prompt in the single-side
		/// loaders never compares against the previous pair.
		/// </summary>
		private Bitmap leftBmp;
		private Bitmap rightBmp;
		/// <summary>
		/// Every .mpo path in the directory of the last MPO opened by a directory-checking load;
		/// null until then, and both navigation handlers do nothing while it is null.
		/// </summary>
		private string[] mpoFileNameList;
		/// <summary>
		/// Index into mpoFileNameList of the file on display; navigation wraps it at both ends.
		/// </summary>
		private int currentMpoFileIndex;
		/// <summary>
		/// Native buffers sized in btnFullScreen_Click, each holding one screen-sized image as
		/// bottom-up rows of three bytes per pixel, padded to multiples of four bytes; null when
		/// not allocated, which DeleteScreenMemory relies on.
		/// </summary>
		private unsafe byte* leftScan0;
		private unsafe byte* rightScan0;
		/// <summary>
		/// Both the buffer size and BitmapToScreen depend on this, so it must not change between
		/// allocating the buffers and filling them.
		/// </summary>
		private Size screenSize;

		/// <summary>
		/// Last constructed form; the GLUT callbacks and the static BitmapToScreen reach the form
		/// only through it.
		/// </summary>
		private static StereoViewer viewer_;

		private SplitContainer splMain;
	
		private MenuStrip mnuMainMenu;
	
		private ToolStripMenuItem itmFile;
	
		private ToolStripMenuItem itmLoadILeftmageFile;
	
		private ToolStripMenuItem itmExit;
	
		private ToolStripMenuItem itmHelp;
	
		private ToolStripMenuItem itmViewHelp;
	
		private ToolStripMenuItem itmAboutVersion;
	
		private IContainer components;
	
		private ToolTip tipStereoViewer;
	
		private PictureBox picRight;
	
		private PictureBox picLeft;
	
		private Button btnLoadRightImageFile;
	
		private Button btnLoadLeftImageFile;
	
		private Button btnLoadMpoFile;
	
		private Button btnFullScreen;
	
		private Button btnSaveMpoFile;
	
		private CheckBox chkExchangeLr;
	
		private Button btnExit;
		
		public unsafe StereoViewer()
		{
			AssemblyName assemblyName;
			ResourceManager resourceManager = null;
			bool initialized = false;
			// If any step before initialized is set throws, the finally disposes the half-built
			// form before the exception leaves the constructor.
			try
			{
				this.leftBmp = null;
				this.rightBmp = null;
				this.mpoFileNameList = null;
				this.currentMpoFileIndex = 0;
				this.leftScan0 = null;
				this.rightScan0 = null;
				this.screenSize = StereoViewer.PrivateDefault.screenSize;
				this.InitializeComponent();
				this.picLeft.AllowDrop = true;
				this.picRight.AllowDrop = true;
				// Must be set before full screen starts, because the GLUT callbacks and
				// BitmapToScreen read this field.
				viewer_ = this;
				assemblyName = Assembly.GetExecutingAssembly().GetName();
				// The resource base name is the assembly name followed by ".Main", and the title
				// icon is looked up under that name.
				resourceManager = new ResourceManager(assemblyName.Name + resourceFileName, Assembly.GetExecutingAssembly());
				base.Icon = (Icon) resourceManager.GetObject(iconResourceName);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public static StereoViewer Viewer
		{
			get
			{
				return viewer_;
			}
		}
		
		/// <summary>
		/// Draws the left buffer into one GL draw buffer and the right buffer into another, each
		/// starting at raster position (-1, -1), then swaps buffers; it depends on
		/// btnFullScreen_Click having filled both buffers at the current screenSize.
		/// </summary>
		public unsafe void DisplayOnScreen()
		{
			int rasterOrigin = -1;
			Module1.glDrawBuffer(0x402u);
			Module1.glRasterPos2i(rasterOrigin, rasterOrigin);
			Module1.glDrawPixels(this.screenSize.Width, this.screenSize.Height, 0x1907u, 0x1401u, (void*)this.leftScan0);
			Module1.glDrawBuffer(0x403u);
			Module1.glRasterPos2i(rasterOrigin, rasterOrigin);
			Module1.glDrawPixels(this.screenSize.Width, this.screenSize.Height, 0x1907u, 0x1401u, (void*)this.rightScan0);
			Module1.glutSwapBuffers();
			// Keeps the form reachable until the native calls above have finished.
			GC.KeepAlive(this);
		}
		
		public void KeyboardDown(byte keyCode)
		{
			// Code 27 destroys the current GLUT window, which matches the "Esc to exit Full
			// Screen" tooltip; any other key is ignored.
			if (keyCode == 27)
			{
				Module1.glutDestroyWindow(Module1.glutGetWindow());
			}
			GC.KeepAlive(this);
		}
		
		public unsafe void SpecialKeyDown(int keyCode)
		{
			int specialKey = keyCode;
			// Code 100 steps back through the MPO list and 102 steps forward, wrapping at either
			// end; for example, with three files, stepping back from index 0 gives index 2.
			switch (specialKey) {
			case 100:
				if (this.mpoFileNameList == null)
				{
					break;
				}
				this.currentMpoFileIndex = this.currentMpoFileIndex - 1;
				if (this.currentMpoFileIndex < 0)
				{
					this.currentMpoFileIndex = this.mpoFileNameList.Length - 1;
				}
				// Passing false keeps the directory list and the index unchanged.
				this.LoadBitmaps(this.mpoFileNameList[this.currentMpoFileIndex], false);
				// A redraw happens only when both sides loaded; otherwise the buffers keep the
				// earlier pair on screen.
				if (!((this.leftBmp != null) && (this.rightBmp != null)))
				{
					break;
				}
				// The new pair is converted into the existing buffers, which still fit because
				// screenSize has not changed.
				StereoViewer.BitmapToScreen(this.leftBmp, this.leftScan0);
				StereoViewer.BitmapToScreen(this.rightBmp, this.rightScan0);
				this.DisplayOnScreen();
				break;
			case 102:
				if (this.mpoFileNameList == null)
				{
					break;
				}
				this.currentMpoFileIndex = this.currentMpoFileIndex + 1;
				// Moving forward past the last file wraps to index 0, for example from index 2 of
				// three files.
				if (this.currentMpoFileIndex >= this.mpoFileNameList.Length)
				{
					this.currentMpoFileIndex = 0;
				}
				this.LoadBitmaps(this.mpoFileNameList[this.currentMpoFileIndex], false);
				if (!((this.leftBmp != null) && (this.rightBmp != null)))
				{
					break;
				}
				StereoViewer.BitmapToScreen(this.leftBmp, this.leftScan0);
				StereoViewer.BitmapToScreen(this.rightBmp, this.rightScan0);
				this.DisplayOnScreen();
				break;
			}
		}
		
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// On explicit disposal the component container is released first, and base disposal
			// still runs if that throws.
			if (disposing)
			{
				try
				{
					this.ReleaseComponents();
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
		}
		
		/// <summary>
		/// Builds the window: the upper panel holds the menu and the two picture boxes, and the
		/// lower panel has a fixed size and holds the buttons. The Layout handlers move these
		/// controls whenever the panels resize, and KeyPreview lets StereoViewer_KeyDown see the
		/// arrow keys before the focused control does.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.splMain = new SplitContainer();
			this.picRight = new PictureBox();
			this.picLeft = new PictureBox();
			this.mnuMainMenu = new MenuStrip();
			this.itmFile = new ToolStripMenuItem();
			this.itmLoadILeftmageFile = new ToolStripMenuItem();
			this.itmExit = new ToolStripMenuItem();
			this.itmHelp = new ToolStripMenuItem();
			this.itmViewHelp = new ToolStripMenuItem();
			this.itmAboutVersion = new ToolStripMenuItem();
			this.chkExchangeLr = new CheckBox();
			this.btnFullScreen = new Button();
			this.btnSaveMpoFile = new Button();
			this.btnLoadRightImageFile = new Button();
			this.btnLoadLeftImageFile = new Button();
			this.btnLoadMpoFile = new Button();
			this.btnExit = new Button();
			this.tipStereoViewer = new ToolTip(this.components);
			((ISupportInitialize) this.splMain).BeginInit();
			this.splMain.Panel1.SuspendLayout();
			this.splMain.Panel2.SuspendLayout();
			this.splMain.SuspendLayout();
			((ISupportInitialize) this.picRight).BeginInit();
			((ISupportInitialize) this.picLeft).BeginInit();
			this.mnuMainMenu.SuspendLayout();
			base.SuspendLayout();
			this.splMain.BorderStyle = BorderStyle.Fixed3D;
			this.splMain.Dock = DockStyle.Fill;
			this.splMain.FixedPanel = FixedPanel.Panel2;
			this.splMain.IsSplitterFixed = true;
			Point splMainLocation = new Point(0, 0);
			this.splMain.Location = splMainLocation;
			this.splMain.Name = "splMain";
			this.splMain.Orientation = Orientation.Horizontal;
			this.splMain.Panel1.Controls.Add(this.picRight);
			this.splMain.Panel1.Controls.Add(this.picLeft);
			this.splMain.Panel1.Controls.Add(this.mnuMainMenu);
			this.splMain.Panel1.Layout += this.splitContainer1_Panel1_Layout;
			this.splMain.Panel2.Controls.Add(this.chkExchangeLr);
			this.splMain.Panel2.Controls.Add(this.btnFullScreen);
			this.splMain.Panel2.Controls.Add(this.btnSaveMpoFile);
			this.splMain.Panel2.Controls.Add(this.btnLoadRightImageFile);
			this.splMain.Panel2.Controls.Add(this.btnLoadLeftImageFile);
			this.splMain.Panel2.Controls.Add(this.btnLoadMpoFile);
			this.splMain.Panel2.Controls.Add(this.btnExit);
			this.splMain.Panel2.Layout += this.splitContainer1_Panel2_Layout;
			Size splMainSize = new Size(784, 561);
			this.splMain.Size = splMainSize;
			this.splMain.SplitterDistance = 400;
			this.splMain.TabIndex = 0;
			this.picRight.Dock = DockStyle.Right;
			Point picRightLocation = new Point(580, 24);
			this.picRight.Location = picRightLocation;
			this.picRight.Name = "picRight";
			Size picRightSize = new Size(200, 372);
			this.picRight.Size = picRightSize;
			this.picRight.SizeMode = PictureBoxSizeMode.Zoom;
			this.picRight.TabIndex = 2;
			this.picRight.TabStop = false;
			this.tipStereoViewer.SetToolTip(this.picRight, "Drag & Drop JPEG file");
			this.picRight.DragDrop += this.picRight_DragDrop;
			this.picRight.DragEnter += this.picRight_DragEnter;
			this.picLeft.Dock = DockStyle.Left;
			Point picLeftLocation = new Point(0, 24);
			this.picLeft.Location = picLeftLocation;
			this.picLeft.Name = "picLeft";
			Size picLeftSize = new Size(200, 372);
			this.picLeft.Size = picLeftSize;
			this.picLeft.SizeMode = PictureBoxSizeMode.Zoom;
			this.picLeft.TabIndex = 1;
			this.picLeft.TabStop = false;
			this.tipStereoViewer.SetToolTip(this.picLeft, "Drag & Drop JPEG file");
			this.picLeft.DragDrop += this.picLeft_DragDrop;
			this.picLeft.DragEnter += this.picLeft_DragEnter;
			this.mnuMainMenu.Items.AddRange(new ToolStripItem[] { this.itmFile, this.itmHelp });
			Point mnuMainMenuLocation = new Point(0, 0);
			this.mnuMainMenu.Location = mnuMainMenuLocation;
			this.mnuMainMenu.Name = "mnuMainMenu";
			Size mnuMainMenuSize = new Size(780, 24);
			this.mnuMainMenu.Size = mnuMainMenuSize;
			this.mnuMainMenu.TabIndex = 0;
			this.mnuMainMenu.Text = "menuStrip1";
			this.itmFile.DropDownItems.AddRange(new ToolStripItem[] { this.itmLoadILeftmageFile, this.itmExit });
			this.itmFile.Name = "itmFile";
			Size itmFileSize = new Size(37, 20);
			this.itmFile.Size = itmFileSize;
			this.itmFile.Text = "&File";
			this.itmLoadILeftmageFile.Name = "itmLoadILeftmageFile";
			Size itmLoadILeftmageFileSize = new Size(195, 22);
			this.itmLoadILeftmageFile.Size = itmLoadILeftmageFileSize;
			this.itmLoadILeftmageFile.Text = "Load &MPO Image File...";
			this.itmLoadILeftmageFile.Click += this.itmLoadILeftmageFile_Click;
			this.itmExit.Name = "itmExit";
			this.itmExit.ShortcutKeys = Keys.F4 | Keys.Alt;
			Size itmExitSize = new Size(195, 22);
			this.itmExit.Size = itmExitSize;
			this.itmExit.Text = "E&xit";
			this.itmExit.Click += this.itmExit_Click;
			this.itmHelp.DropDownItems.AddRange(new ToolStripItem[] { this.itmViewHelp, this.itmAboutVersion });
			this.itmHelp.Name = "itmHelp";
			Size itmHelpSize = new Size(44, 20);
			this.itmHelp.Size = itmHelpSize;
			this.itmHelp.Text = "&Help";
			this.itmViewHelp.Name = "itmViewHelp";
			this.itmViewHelp.ShortcutKeys = Keys.F1 | Keys.Control;
			Size itmViewHelpSize = new Size(222, 22);
			this.itmViewHelp.Size = itmViewHelpSize;
			this.itmViewHelp.Text = "&View Help...";
			this.itmViewHelp.Click += this.itmViewHelp_Click;
			this.itmAboutVersion.Name = "itmAboutVersion";
			Size itmAboutVersionSize = new Size(222, 22);
			this.itmAboutVersion.Size = itmAboutVersionSize;
			this.itmAboutVersion.Text = "&About Version Information...";
			this.itmAboutVersion.Click += this.itmAboutVersion_Click;
			this.chkExchangeLr.AutoSize = true;
			Point chkExchangeLrLocation = new Point(330, 24);
			this.chkExchangeLr.Location = chkExchangeLrLocation;
			this.chkExchangeLr.Name = "chkExchangeLr";
			Size chkExchangeLrSize = new Size(117, 16);
			this.chkExchangeLr.Size = chkExchangeLrSize;
			this.chkExchangeLr.TabIndex = 7;
			this.chkExchangeLr.Text = "&Exchange( L<->R)";
			this.tipStereoViewer.SetToolTip(this.chkExchangeLr, "Refered when loding mpo(multi- picture format file");
			this.chkExchangeLr.UseVisualStyleBackColor = true;
			this.chkExchangeLr.Click += this.chkExchangeLr_Click;
			this.btnFullScreen.Enabled = false;
			Point btnFullScreenLocation = new Point(330, 105);
			this.btnFullScreen.Location = btnFullScreenLocation;
			this.btnFullScreen.Name = "btnFullScreen";
			Size btnFullScreenSize = new Size(130, 23);
			this.btnFullScreen.Size = btnFullScreenSize;
			this.btnFullScreen.TabIndex = 6;
			this.btnFullScreen.Text = "&Full Screen(3D)";
			this.tipStereoViewer.SetToolTip(this.btnFullScreen, "Esc to exit Full Screen");
			this.btnFullScreen.UseCompatibleTextRendering = true;
			this.btnFullScreen.UseVisualStyleBackColor = true;
			this.btnFullScreen.Click += btnFullScreen_Click;
			this.btnSaveMpoFile.Enabled = false;
			Point btnSaveMpoFileLocation = new Point(330, 70);
			this.btnSaveMpoFile.Location = btnSaveMpoFileLocation;
			this.btnSaveMpoFile.Name = "btnSaveMpoFile";
			Size btnSaveMpoFileSize = new Size(130, 23);
			this.btnSaveMpoFile.Size = btnSaveMpoFileSize;
			this.btnSaveMpoFile.TabIndex = 5;
			this.btnSaveMpoFile.Text = "&Save MPO File";
			this.btnSaveMpoFile.UseCompatibleTextRendering = true;
			this.btnSaveMpoFile.UseVisualStyleBackColor = true;
			this.btnSaveMpoFile.Click += btnSaveMpoFile_Click;
			Point btnLoadRightImageFileLocation = new Point(560, 20);
			this.btnLoadRightImageFile.Location = btnLoadRightImageFileLocation;
			this.btnLoadRightImageFile.Name = "btnLoadRightImageFile";
			Size btnLoadRightImageFileSize = new Size(130, 23);
			this.btnLoadRightImageFile.Size = btnLoadRightImageFileSize;
			this.btnLoadRightImageFile.TabIndex = 3;
			this.btnLoadRightImageFile.Text = "Load &Right Image File";
			this.btnLoadRightImageFile.UseCompatibleTextRendering = true;
			this.btnLoadRightImageFile.UseVisualStyleBackColor = true;
			this.btnLoadRightImageFile.Click += btnLoadRightImageFile_Click;
			Point btnLoadLeftImageFileLocation = new Point(90, 20);
			this.btnLoadLeftImageFile.Location = btnLoadLeftImageFileLocation;
			this.btnLoadLeftImageFile.Name = "btnLoadLeftImageFile";
			Size btnLoadLeftImageFileSize = new Size(130, 23);
			this.btnLoadLeftImageFile.Size = btnLoadLeftImageFileSize;
			this.btnLoadLeftImageFile.TabIndex = 1;
			this.btnLoadLeftImageFile.Text = "Load &Left Image File";
			this.btnLoadLeftImageFile.UseCompatibleTextRendering = true;
			this.btnLoadLeftImageFile.UseVisualStyleBackColor = true;
			this.btnLoadLeftImageFile.Click += btnLoadLeftImageFile_Click;
			Point btnLoadMpoFileLocation = new Point(330, 45);
			this.btnLoadMpoFile.Location = btnLoadMpoFileLocation;
			this.btnLoadMpoFile.Name = "btnLoadMpoFile";
			Size btnLoadMpoFileSize = new Size(130, 23);
			this.btnLoadMpoFile.Size = btnLoadMpoFileSize;
			this.btnLoadMpoFile.TabIndex = 4;
			this.btnLoadMpoFile.Text = "Load &MPO File";
			this.btnLoadMpoFile.UseCompatibleTextRendering = true;
			this.btnLoadMpoFile.UseVisualStyleBackColor = true;
			this.btnLoadMpoFile.Click += btnLoadMpoFile_Click;
			Point btnExitLocation = new Point(640, 120);
			this.btnExit.Location = btnExitLocation;
			this.btnExit.Name = "btnExit";
			Size btnExitSize = new Size(100, 23);
			this.btnExit.Size = btnExitSize;
			this.btnExit.TabIndex = 0;
			this.btnExit.Text = "E&xit";
			this.btnExit.UseCompatibleTextRendering = true;
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += btnExit_Click;
			this.AutoScaleMode = AutoScaleMode.None;
			Size ClientSize = new Size(784, 561);
			base.ClientSize = ClientSize;
			base.Controls.Add(this.splMain);
			this.KeyPreview = true;
			base.MainMenuStrip = this.mnuMainMenu;
			Size MinimumSize = new Size(800, 600);
			base.MinimumSize = MinimumSize;
			base.Name = "StereoViewer";
			base.StartPosition = FormStartPosition.CenterScreen;
			base.Text = "Stereo Viewer";
			base.FormClosing += StereoViewer_FormClosing;
			base.Load += this.StereoViewer_Load;
			base.KeyDown += StereoViewer_KeyDown;
			this.splMain.Panel1.ResumeLayout(false);
			this.splMain.Panel1.PerformLayout();
			this.splMain.Panel2.ResumeLayout(false);
			this.splMain.Panel2.PerformLayout();
			((ISupportInitialize) this.splMain).EndInit();
			this.splMain.ResumeLayout(false);
			((ISupportInitialize) this.picRight).EndInit();
			((ISupportInitialize) this.picLeft).EndInit();
			this.mnuMainMenu.ResumeLayout(false);
			this.mnuMainMenu.PerformLayout();
			base.ResumeLayout(false);
		}
		
		private void StereoViewer_Load(object sender, EventArgs e)
		{
		}
		
		private void StereoViewer_FormClosing(object sender, FormClosingEventArgs e)
		{
			// DeleteScreenMemory skips null buffers, so this works whether or not full screen was
			// ever shown.
			this.DeleteScreenMemory();
		}
		
		private void splitContainer1_Panel1_Layout(object sender, LayoutEventArgs e)
		{
			// Splits the width evenly between the two boxes and keeps a 20-pixel margin at the
			// right. For example, a panel 780 wide with zero margins gives availableWidth 760, so
			// each box is 380 wide and the right box is placed at x = 780 - 380 - 20 = 380.
			int availableWidth = this.splMain.Panel1.Width - this.splMain.Panel1.Margin.Left - this.splMain.Panel2.Margin.Right - 20;
			int pictureWidth = availableWidth / 2;
			this.picLeft.Width = pictureWidth;
			this.picRight.Width = pictureWidth;
			int rightPictureX = this.splMain.Panel1.Width - pictureWidth - 20;
			Point location = this.picRight.Location;
			Point newLocation = new Point(rightPictureX, location.Y);
			this.picRight.Location = newLocation;
		}
		
		private void splitContainer1_Panel2_Layout(object sender, LayoutEventArgs e)
		{
			// Centres the left and right load buttons at one third and two thirds of the width,
			// and the middle column at one half. For example, with width 780 and 130-pixel
			// buttons, the left button goes to 260 - 65 = 195, the right to 455 and the middle
			// column to 390 - 65 = 325.
			int width = this.splMain.Panel2.Width - this.splMain.Panel2.Margin.Left - this.splMain.Panel2.Margin.Right;
			int halfWidth = width / 2;
			int thirdWidth = width / 3;
			int halfButtonWidth = this.btnLoadLeftImageFile.Width / 2;
			int buttonX = this.splMain.Panel2.Margin.Left + thirdWidth - halfButtonWidth;
			Point location = this.btnLoadLeftImageFile.Location;
			Point newLocation = new Point(buttonX, location.Y);
			this.btnLoadLeftImageFile.Location = newLocation;
			buttonX += thirdWidth;
			location = this.btnLoadRightImageFile.Location;
			Point rightButtonLocation = new Point(buttonX, location.Y);
			this.btnLoadRightImageFile.Location = rightButtonLocation;
			buttonX = this.splMain.Panel2.Margin.Left + halfWidth - halfButtonWidth;
			location = this.chkExchangeLr.Location;
			Point exchangeLocation = new Point(buttonX, location.Y);
			newLocation = exchangeLocation;
			this.chkExchangeLr.Location = newLocation;
			location = this.btnLoadMpoFile.Location;
			Point loadMpoLocation = new Point(buttonX, location.Y);
			newLocation = loadMpoLocation;
			this.btnLoadMpoFile.Location = newLocation;
			location = this.btnSaveMpoFile.Location;
			newLocation.Y = location.Y;
			this.btnSaveMpoFile.Location = newLocation;
			location = this.btnFullScreen.Location;
			newLocation.Y = location.Y;
			this.btnFullScreen.Location = newLocation;
			// Places the exit button 100 pixels plus its own width in from the right; for example,
			// with width 780 and a 100-pixel button, x = 580.
			int left = width - 100 - this.btnExit.Width;
			newLocation = this.btnExit.Location;
			newLocation.X = left;
			this.btnExit.Location = newLocation;
		}
		
		private void picLeft_DragEnter(object sender, DragEventArgs e)
		{
			// Accepts any file drop here; the extension is checked only when the drop happens.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.All;
				return;
			}
			e.Effect = DragDropEffects.None;
		}
		
		private void picLeft_DragDrop(object sender, DragEventArgs e)
		{
			string fileName = null;
			string extension = null;
			// Only the first dropped path is used; folders are ignored, and of the rest only .jpg
			// and .mpo, compared without regard to case, lead to a load.
			string[] droppedFiles = (string[]) e.Data.GetData(DataFormats.FileDrop, false);
			if (droppedFiles == null)
			{
				return;
			}
			fileName = droppedFiles[0];
			if ((File.GetAttributes(fileName) & FileAttributes.Directory) == FileAttributes.Directory)
			{
				return;
			}
			extension = Path.GetExtension(fileName);
			if (string.Compare(".jpg", extension, true) == 0)
			{
				this.LoadLeftBitmap(fileName);
				return;
			}
			if (string.Compare(".mpo", extension, true) == 0)
			{
				// An MPO dropped here fills both sides and enumerates its directory, whichever box
				// received it.
				this.LoadBitmaps(fileName, true);
			}
		}
		
		private void picRight_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.All;
				return;
			}
			e.Effect = DragDropEffects.None;
		}
		
		private void picRight_DragDrop(object sender, DragEventArgs e)
		{
			string fileName = null;
			string extension = null;
			string[] droppedFiles = (string[]) e.Data.GetData(DataFormats.FileDrop, false);
			if (droppedFiles == null)
			{
				return;
			}
			fileName = droppedFiles[0];
			if ((File.GetAttributes(fileName) & FileAttributes.Directory) == FileAttributes.Directory)
			{
				return;
			}
			extension = Path.GetExtension(fileName);
			if (string.Compare(".jpg", extension, true) == 0)
			{
				this.LoadRightBitmap(fileName);
				return;
			}
			if (string.Compare(".mpo", extension, true) == 0)
			{
				// As on the left box, an MPO dropped here replaces both sides.
				this.LoadBitmaps(fileName, true);
			}
		}
		
		private void btnLoadLeftImageFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = null;
			string fileName = null;
			openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "JPEG (*.jpg)|*.jpg";
			fileName = null;
			// Cancelling the dialog leaves the current images untouched.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				fileName = openFileDialog.FileName;
				this.LoadLeftBitmap(fileName);
			}
		}
		
		private void btnLoadRightImageFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = null;
			string fileName = null;
			openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "JPEG (*.jpg)|*.jpg";
			fileName = null;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				fileName = openFileDialog.FileName;
				this.LoadRightBitmap(fileName);
			}
		}

		/// <summary>
		/// The checkbox state is read only when LoadBitmaps runs, so toggling it does not swap
		/// images that are already shown.
		/// </summary>
		private void chkExchangeLr_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Returns true only when SearchApp1 reports a match; a read error or a missing match shows
		/// a message box and returns false.
		/// </summary>
		private bool IsExif(string fileName)
		{
			AoTiff aoTiff = null;
			bool hasExif = false;
			try
			{
				aoTiff = new AoTiff();
				aoTiff.OpenReadMode(fileName);
				hasExif = aoTiff.SearchApp1();
			}
			catch (AoException ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return false;
			}
			if (!hasExif)
			{
				MessageBox.Show("0:Exif information not found for JPEG file", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
			return hasExif;
		}

		private bool LoadLeftBitmap(string fileName)
		{
			bool result;
			Bitmap bitmap = null;
			try
			{
				try
				{
					bitmap = Variety.LoadImageFile(fileName);
					if (bitmap != null)
					{
						// The Exif check runs after decoding, so a file that decoded but has no
						// match is still rejected.
						if (!this.IsExif(fileName))
						{
							result = false;
							return result;
						}
						if (this.rightBmp != null)
						{
							Size rightSize = this.rightBmp.Size;
							Size bitmapSize = bitmap.Size;
							// When the sizes differ the user is asked; answering Yes drops the
							// right image so that the pair never holds two different sizes.
							if (!bitmapSize.Equals(rightSize))
							{
								if (MessageBox.Show("The image size is different between the left and the right. Continue to load?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.No)
								{
									result = false;
									return result;
								}
								this.rightBmp = null;
								this.picRight.Image = null;
							}
						}
						this.leftBmp = bitmap;
						this.picLeft.Image = this.leftBmp;
					}
					// This is also reached when LoadImageFile returns null, so true means that no
					// failure was reported, not that an image was stored.
					return true;
				}
				catch (AoException ex)
				{
					MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				}
				result = false;
			}
			finally
			{
				// Runs on every exit, including the early returns, so the button states always
				// follow the picture boxes.
				this.EnableButtons();
			}
			return result;
		}

		private bool LoadRightBitmap(string fileName)
		{
			bool result;
			Bitmap bitmap = null;
			try
			{
				try
				{
					bitmap = Variety.LoadImageFile(fileName);
					if (bitmap != null)
					{
						// Same steps as LoadLeftBitmap, with the sides swapped.
						if (!this.IsExif(fileName))
						{
							result = false;
							return result;
						}
						if (this.leftBmp != null)
						{
							Size leftSize = this.leftBmp.Size;
							Size bitmapSize = bitmap.Size;
							if (!bitmapSize.Equals(leftSize))
							{
								if (MessageBox.Show("The image size is different between the left and the right. Continue to load?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.No)
								{
									result = false;
									return result;
								}
								this.leftBmp = null;
								this.picLeft.Image = null;
							}
						}
						this.rightBmp = bitmap;
						this.picRight.Image = this.rightBmp;
					}
					return true;
				}
				catch (AoException ex)
				{
					MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				}
				result = false;
			}
			finally
			{
				this.EnableButtons();
			}
			return result;
		}

		/// <summary>
		/// Loads the first image of the MPO file through the single-side loader for one side, then
		/// reads the second image with AoTiff into the other side. When checkMpoFilesInDirectory is
		/// true it also lists the directory's .mpo files for navigation. It returns false when
		/// either image fails, and true even when only the directory listing fails.
		/// </summary>
		private bool LoadBitmaps(string fileName, bool checkMpoFilesInDirectory)
		{
			string fileNamePath;
			Bitmap bitmap;
			AoTiff aoTiff = null;
			string errorMessage = null;
			this.rightBmp = null;
			this.leftBmp = null;
			this.picRight.Image = null;
			this.picLeft.Image = null;
			// When checked, the first image goes to the left and the second to the right; when
			// unchecked, the first goes to the right and the second to the left.
			if (this.chkExchangeLr.Checked)
			{
				if (!this.LoadLeftBitmap(fileName))
				{
					this.picRight.Image = null;
					this.picLeft.Image = null;
					return false;
				}
			}
			else if (!this.LoadRightBitmap(fileName))
			{
				this.picRight.Image = null;
				this.picLeft.Image = null;
				return false;
			}
			aoTiff = new AoTiff();
			bitmap = null;
			fileNamePath = null;
			try
			{
				aoTiff.OpenReadMode(fileName);
				bitmap = aoTiff.GetSecondImage();
				if (this.chkExchangeLr.Checked)
				{
					Size leftSize = this.leftBmp.Size;
					Size secondSize = bitmap.Size;
					if (!secondSize.Equals(leftSize))
					{
						// Raised as AoException so that the catch below clears both boxes and
						// reports the mismatch.
						throw new AoException("1:Different image size between the left and the right");
					}
					this.rightBmp = bitmap;
					this.picRight.Image = this.rightBmp;
				}
				else
				{
					Size rightSize = this.rightBmp.Size;
					Size secondSize = bitmap.Size;
					if (!secondSize.Equals(rightSize))
					{
						throw new AoException("1:Different image size between the left and the right");
					}
					this.leftBmp = bitmap;
					this.picLeft.Image = this.leftBmp;
				}
				if (checkMpoFilesInDirectory)
				{
					fileNamePath = Path.GetDirectoryName(fileName);
					this.mpoFileNameList = Directory.GetFiles(fileNamePath, "*.mpo");
					this.currentMpoFileIndex = 0;
					for (int i = 0; i < this.mpoFileNameList.Length; i++)
					{
						// The match compares full paths with case sensitivity; if nothing matches,
						// the index stays 0.
						if (string.Compare(this.mpoFileNameList[i], fileName, false) == 0)
						{
							this.currentMpoFileIndex = i;
						}
					}
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				// Directory listing errors are collected and reported after the finally block; the
				// pair already loaded stays, and the method still returns true.
				errorMessage = ex.Message;
			}
			catch (ArgumentNullException)
			{
			}
			catch (ArgumentException ex)
			{
				// ArgumentNullException is caught above this base type, and it shows no message.
				errorMessage = ex.Message;
			}
			catch (PathTooLongException ex)
			{
				errorMessage = ex.Message;
			}
			catch (DirectoryNotFoundException ex)
			{
				errorMessage = ex.Message;
			}
			catch (IOException ex)
			{
				errorMessage = ex.Message;
			}
			catch (AoException ex)
			{
				// A size mismatch or a read failure clears both boxes, and EnableButtons in the
				// finally block then disables save and full screen.
				this.picRight.Image = null;
				this.picLeft.Image = null;
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return false;
			}
			finally
			{
				this.EnableButtons();
			}
			if (errorMessage != null)
			{
				// The listing error is reported with the prefix "2:" and a fixed text in front of
				// the exception message.
				errorMessage = "2:Failed to enumerate MPO files:" + errorMessage;
				MessageBox.Show(errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
			return true;
		}

		private void btnLoadMpoFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = null;
			string fileName = null;
			openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Multi-Picture Format (*.mpo)|*.mpo";
			fileName = null;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				fileName = openFileDialog.FileName;
				// Passing true enumerates the chosen file's directory so the arrow keys can
				// navigate it.
				this.LoadBitmaps(fileName, true);
			}
		}

		private void btnSaveMpoFile_Click(object sender, EventArgs e)
		{
			AoTiff aoTiff = null;
			SaveFileDialog saveFileDialog = null;
			string fileName = null;
			saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "Multi-Picture Format (*.mpo)|*.mpo";
			fileName = null;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				fileName = saveFileDialog.FileName;
			}
			else
			{
				return;
			}
			try
			{
				aoTiff = new AoTiff();
				// Memory is sized from the right image; the right image is written first and the
				// left second, which is the same order LoadBitmaps reads with the exchange box
				// unchecked.
				Size imageSize = this.rightBmp.Size;
				aoTiff.AllocMpfMemory(imageSize);
				aoTiff.WriteFirstImage(this.rightBmp);
				aoTiff.WriteSecondImage(this.leftBmp);
				aoTiff.OpenWriteMode(fileName);
				aoTiff.WriteMpfFile();
			}
			catch (AoException ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
		}
		
		private unsafe void btnFullScreen_Click(object sender, EventArgs e)
		{
			int bufferSize;
			// Frees the buffers of any earlier full-screen session before allocating new ones at
			// the current screen size.
			this.DeleteScreenMemory();
			this.screenSize = Screen.PrimaryScreen.Bounds.Size;
			// Each row is rounded up to a multiple of four bytes; for example, a width of 1366
			// gives 4098 bytes, and (4098 + 3) & ~3 = 4100, so a 1366 by 768 screen needs 4100 *
			// 768 bytes per buffer.
			bufferSize = ((this.screenSize.Width * 3 + 3) & ~3) * this.screenSize.Height;
			this.leftScan0 = (byte*) Module1.@new((uint) bufferSize);
			this.rightScan0 = (byte*) Module1.@new((uint) bufferSize);
			StereoViewer.BitmapToScreen(this.leftBmp, this.leftScan0);
			StereoViewer.BitmapToScreen(this.rightBmp, this.rightScan0);
			// The GLUT window is set up before the callbacks are registered.
			Module1.glutInitDisplayMode(0x102u);
			Module1.glutCreateWindow(this.Text);
			Module1.glutFullScreen();
			// The callbacks capture nothing and go through the static Viewer property instead.
			Module1.glutDisplayFunc(() => StereoViewer.Viewer.DisplayOnScreen());
			Module1.glutKeyboardFunc((key, x, y) => StereoViewer.Viewer.KeyboardDown(key));
			Module1.glutSpecialFunc((key, x, y) => StereoViewer.Viewer.SpecialKeyDown(key));
			// Runs GLUT's event loop on this thread, so this click handler does not return while
			// the loop runs.
			Module1.glutMainLoop();
		}

		private static unsafe void BitmapToScreen(Bitmap bitmap, byte* scan0)
		{
			Size size = viewer_.screenSize;
			int stride = (size.Width * 3 + 3) & ~3;
			// Scales the image to fit inside the screen while keeping its aspect ratio, then
			// centres it on black. For example, a 4000 by 3000 image on a 1920 by 1080 screen
			// gives ratio min(0.48, 0.36) = 0.36, so it is drawn at 1440 by 1080 at x offset 240.
			double ratio = Math.Min((double) size.Width / bitmap.Width, (double) size.Height / bitmap.Height);
			int width = (int) (bitmap.Width * ratio);
			int height = (int) (bitmap.Height * ratio);
			Bitmap screen = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(screen);
			g.Clear(Color.Black);
			g.DrawImage(bitmap, new Rectangle((size.Width - width) / 2, (size.Height - height) / 2, width, height));
			g.Dispose();
			BitmapData data = screen.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < size.Height; y++)
			{
				// Rows are copied from the bottom of the bitmap upward to match glDrawPixels'
				// bottom-up row order, and each destination row starts at y * stride.
				byte* src = (byte*) data.Scan0 + (size.Height - 1 - y) * data.Stride;
				byte* dst = scan0 + y * stride;
				for (int x = 0; x < size.Width * 3; x += 3)
				{
					// GDI+ stores 24-bit pixels in blue-green-red byte order, so the first and
					// third bytes are swapped during the copy.
					dst[x] = src[x + 2];
					dst[x + 1] = src[x + 1];
					dst[x + 2] = src[x];
				}
			}
			screen.UnlockBits(data);
			screen.Dispose();
		}
		
		private void StereoViewer_KeyDown(object sender, KeyEventArgs e)
		{
			// Does nothing until an MPO directory list exists.
			if (this.mpoFileNameList == null)
			{
				return;
			}
			Keys keyCode = e.KeyCode;
			// Left or 4 steps back and Right or 6 steps forward, wrapping as in SpecialKeyDown;
			// this updates only the picture boxes and not the full-screen buffers.
			if (keyCode == Keys.Left || keyCode == Keys.D4)
			{
				this.currentMpoFileIndex = this.currentMpoFileIndex - 1;
				if (this.currentMpoFileIndex < 0)
				{
					this.currentMpoFileIndex = this.mpoFileNameList.Length - 1;
				}
				this.LoadBitmaps(this.mpoFileNameList[this.currentMpoFileIndex], false);
			}
			else if (keyCode == Keys.Right || keyCode == Keys.D6)
			{
				this.currentMpoFileIndex = this.currentMpoFileIndex + 1;
				if (this.currentMpoFileIndex >= this.mpoFileNameList.Length)
				{
					this.currentMpoFileIndex = 0;
				}
				this.LoadBitmaps(this.mpoFileNameList[this.currentMpoFileIndex], false);
			}
		}
		
		private void itmLoadILeftmageFile_Click(object sender, EventArgs e)
		{
			// The menu item runs the same path as the MPO load button.
			this.btnLoadMpoFile_Click(this, EventArgs.Empty);
		}
		
		private void itmExit_Click(object sender, EventArgs e)
		{
			// The menu item runs the same path as the exit button.
			this.btnExit_Click(this, EventArgs.Empty);
		}
		
		private void itmViewHelp_Click(object sender, EventArgs e)
		{
			string executingPath = null;
			string errorMessage = null;
			string manualPath = null;
			executingPath = General.GetExecutingPath();
			errorMessage = null;
			try
			{
				// Only the exact, case-sensitive culture name "ja-JP" selects the Japanese manual;
				// every other culture gets the English one.
				if (string.Compare(CultureInfo.CurrentCulture.Name, "ja-JP", false) == 0)
				{
					manualPath = Path.Combine(executingPath, "Stereo_Viewer_Manual.pdf");
				}
				else
				{
					manualPath = Path.Combine(executingPath, "Stereo_Viewer_Manual_en.pdf");
				}
				// Any failure of one of the three caught types becomes a single message box below.
				Process.Start(manualPath);
			}
			catch (Win32Exception ex)
			{
				errorMessage = ex.Message;
			}
			catch (ObjectDisposedException ex)
			{
				errorMessage = ex.Message;
			}
			catch (FileNotFoundException ex)
			{
				errorMessage = ex.Message;
			}
			if (errorMessage != null)
			{
				// The error is shown with the prefix "1017:" in front of the exception message.
				errorMessage = "1017:Failed to open the help file:" + errorMessage;
				MessageBox.Show(errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
		}
		
		private void itmAboutVersion_Click(object sender, EventArgs e)
		{
			AboutVersion aboutVersion = null;
			aboutVersion = new AboutVersion();
			aboutVersion.ShowDialog();
		}
		
		private void btnExit_Click(object sender, EventArgs e)
		{
			// Sets OK before closing; FormClosing then frees the screen memory.
			base.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		private void EnableButtons()
		{
			bool imagesLoaded;
			// Reads the picture boxes rather than leftBmp and rightBmp, so the button states
			// follow what is displayed.
			if (this.picLeft.Image != null && this.picRight.Image != null)
			{
				imagesLoaded = true;
			}
			else
			{
				imagesLoaded = false;
			}
			this.btnSaveMpoFile.Enabled = imagesLoaded;
			this.btnFullScreen.Enabled = imagesLoaded;
		}
		
		private void ReleaseComponents()
		{
			// Disposes the designer container, which holds the tooltip.
			if (this.components != null)
			{
				IContainer container = this.components;
				if (container != null)
				{
					container.Dispose();
				}
			}
		}

		private unsafe void DeleteScreenMemory()
		{
			// Each non-null buffer is passed to Module1.ib and its field is set to null, so later
			// calls, such as closing after full screen, skip buffers that were already handled.
			if (this.rightScan0 != null)
			{
				Module1.ib((void*) this.rightScan0);
				this.rightScan0 = null;
			}
			if (this.leftScan0 != null)
			{
				Module1.ib((void*) this.leftScan0);
				this.leftScan0 = null;
			}
			GC.KeepAlive(this);
		}
	}
}
