/*
 * A base form that keeps toolstrip placement and prints either a bitmap or a DataGridView. On
 * handle creation it finds the derived form's ToolStripContainer by reflection. On Load it rejoins
 * the strips from ToolStripConfigList, which must be set before then. A snapshot of the strips is
 * taken when the form minimizes and restored when layout resumes, and FormClosing writes
 * placements back in the setter's original order. Printing uses one of two PrintDocuments. The
 * default document raises OnPrintBitmap once per page and prints one page. After
 * SetPrintDocumentAsDataGridView, the other document raises OnPrintDataGridView for each page and
 * spreads the table's rows over as many pages as needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace DaldeRex {
 public class HelpfulForm : Form {
  private const string configFileNameOfPageSetup = "PageSetupConfig.xml";
  private const string toolStripAffectedProperty = "Bounds";
  /// <summary>
  /// First field of exactly type ToolStripContainer on the runtime type. It is null before the
  /// handle exists and after it is destroyed, and every toolstrip routine tests it first.
  /// </summary>
  private ToolStripContainer mainContainer;
  /// <summary>
  /// Holds the strips in the order the setter received them. FormClosing uses it to undo the
  /// reordering that Array.Sort applies on Load.
  /// </summary>
  private ToolStrip[] toolStripList;
  private ToolStripConfig[] toolStripConfigList_;
  /// <summary>
  /// Set when the container's width drops to zero, so that positions saved at that moment are
  /// restored once layout resumes.
  /// </summary>
  private bool formMinimized;
  /// <summary>
  /// Created by the constructor. Once SetPrintDocumentAsDataGridView runs, it is null and
  /// printDataGridView is used instead. Every print entry point prefers this document when it is
  /// non-null.
  /// </summary>
  private PrintDocument printBitmap;
  public event PrintBitmapEventHandler OnPrintBitmap;
  private PrintDocument printDataGridView;
  public event PrintDataGridViewEventHandler OnPrintDataGridView;
  /// <summary>
  /// Index of the next table row to print, carried between PrintPage calls. It goes back to zero
  /// when a print job finishes the table.
  /// </summary>
  private int printedRowCount;
  private Container components;

  public ToolStripConfig[] ToolStripConfigList {
   get {
    return toolStripConfigList_;
   }
   // The value must not be null. Strip references are copied out before Load sorts the array, so
   // the caller's order survives the sort.
   set {
    toolStripList = new ToolStrip[value.Length];
    for (int i = 0; i < value.Length; ++i) {
     toolStripList[i] = value[i].Strip;
    }
    toolStripConfigList_ = value;
   }
  }

  /// <summary>
  /// Matching uses exact type equality, so a field typed as a ToolStripContainer subclass is
  /// skipped. Only the first match is taken and its content panel's Layout is hooked. The handle
  /// exists before Load runs, so Load can rely on mainContainer being set.
  /// </summary>
  private void HandleCreatedHandler(object sender, EventArgs e) {
   if (!DesignMode) {
    FieldInfo[] flds = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    for (int i = 0; i < flds.Length; ++i) {
     FieldInfo fld = flds[i];
     if (fld.FieldType.Equals(typeof(ToolStripContainer))) {
      this.mainContainer = (ToolStripContainer)fld.GetValue(this);
      this.mainContainer.ContentPanel.Layout +=
       MainContainerContentPanelLayoutHandler;
      break;
     }
    }
   }
  }

  /// <summary>
  /// With the reference cleared, every toolstrip handler does nothing until a new handle is
  /// created.
  /// </summary>
  private void HandleDestroyedHandler(object sender, EventArgs e) {
   this.mainContainer = null;
  }

  /// <summary>
  /// Only layout passes that affect Bounds count. The first one with zero width saves the current
  /// placements and sets the flag. Any later one while the flag is set posts the restore with
  /// BeginInvoke, so it runs after the current layout pass has finished. Example: minimize, width
  /// 0, snapshot taken; restore, width nonzero, flag set, restore queued.
  /// </summary>
  private void MainContainerContentPanelLayoutHandler(object sender, LayoutEventArgs e) {
   if (mainContainer != null && toolStripConfigList_ != null &&
    e.AffectedProperty == toolStripAffectedProperty) {
    if (mainContainer.Bounds.Width == 0 && !formMinimized) {
     ViewToToolStripConfig();
     formMinimized = true;
    } else if (formMinimized) {
     BeginInvoke(new MethodInvoker(this.ToolStripLocationChangedHandler));
    }
   }
  }

  /// <summary>
  /// Joins strips without removing them first, then clears the flag so the next minimize takes a
  /// fresh snapshot.
  /// </summary>
  private void ToolStripLocationChangedHandler() {
   if (mainContainer != null && toolStripConfigList_ != null) {
    ToolStripConfigToView(false);
    formMinimized = false;
   }
  }

  /// <summary>
  /// A zero in MaximumSize means that dimension is unlimited. Top and bottom panels are capped in
  /// height and left and right panels in width. After sorting, strips are pulled out of their
  /// panels and rejoined in sorted order.
  /// </summary>
  private void HelpfulForm_Load(object sender, EventArgs e) {
   if (mainContainer != null && toolStripConfigList_ != null) {
    Size maxSize = new Size(0, ToolStripPanelMaximumSize.topHeight);
    this.mainContainer.TopToolStripPanel.MaximumSize = maxSize;
    // Mono: without this the top panel stays one row high and hides the other rows
    this.mainContainer.TopToolStripPanel.AutoSize = false;
    maxSize.Width = ToolStripPanelMaximumSize.leftWidth;
    maxSize.Height = 0;
    this.mainContainer.LeftToolStripPanel.MaximumSize = maxSize;
    maxSize.Width = ToolStripPanelMaximumSize.rightWidth;
    this.mainContainer.RightToolStripPanel.MaximumSize = maxSize;
    maxSize.Width = 0;
    maxSize.Height = ToolStripPanelMaximumSize.bottomHeight;
    this.mainContainer.BottomToolStripPanel.MaximumSize = maxSize;
    // Relies on ToolStripConfig being comparable. The sorted order decides the order of the Join
    // calls, which affects how strips share rows.
    Array.Sort(toolStripConfigList_);
    ToolStripConfigToView(true);
   }
  }

  /// <summary>
  /// Skipped while minimized, because the layout handler already took its snapshot when the width
  /// reached zero. Example: the setter received A,B and Load sorted them B,A; the rebuilt list is
  /// A,B again.
  /// </summary>
  private void HelpfulForm_FormClosing(object sender, FormClosingEventArgs e) {
   if (mainContainer != null && toolStripConfigList_ != null &&
    WindowState != FormWindowState.Minimized) {
    ViewToToolStripConfig();
    ToolStripConfig[] newList = new ToolStripConfig[toolStripConfigList_.Length];
    int i2 = 0;
    foreach (ToolStrip strip in toolStripList) {
     foreach (ToolStripConfig config in toolStripConfigList_) {
      if (strip == config.Strip) {
       newList[i2] = config;
       ++i2;
      }
     }
    }
    toolStripConfigList_ = newList;
   }
  }

  public HelpfulForm() {
   if (DesignMode) {
    return;
   }
   InitializeComponent();
   toolStripConfigList_ = null;
   toolStripList = null;
   this.mainContainer = null;
   this.formMinimized = PrivateDefault.formMinimized;
   this.printBitmap = new PrintDocument();
   this.printDataGridView = null;
   this.printedRowCount = PrivateDefault.printedRowCount;
   this.HandleCreated += HandleCreatedHandler;
   this.HandleDestroyed += HandleDestroyedHandler;
   // Only the bitmap document is wired here. SetPrintDocumentAsDataGridView attaches the same
   // handler to the table document.
   this.printBitmap.PrintPage += PrintPageHandler;
  }

  private void DisposeComponents() {
   if (components != null) {
    components.Dispose();
   }
  }

  /// <summary>
  /// The empty body stops the form from erasing its background, so only child controls paint the
  /// client area.
  /// </summary>
  protected override void OnPaintBackground(PaintEventArgs e) {
  }

  private void InitializeComponent() {
   this.SuspendLayout();
   // 
   // This
   // 
   this.AutoScaleDimensions = new SizeF(6, 12);
   this.AutoScaleMode = AutoScaleMode.Font;
   this.ClientSize = new Size(284, 262);
   this.Name = "HelpfulForm";
   this.Text = "HelpfulForm";
   this.FormClosing += HelpfulForm_FormClosing;
   this.Load += HelpfulForm_Load;
   this.ResumeLayout(false);
  }

  /// <summary>
  /// Pass true on Load, so each strip leaves whichever panel holds it before Join places it afresh.
  /// The restore after minimizing passes false. A strip found in none of the four panels is not
  /// removed, and a config whose DockingPanel matches no case is not joined.
  /// </summary>
  private void ToolStripConfigToView(bool clearBeforeRelocation) {
   if (clearBeforeRelocation) {
    foreach (ToolStripConfig config in this.toolStripConfigList_) {
     if (this.mainContainer.TopToolStripPanel.Controls.Contains(config.Strip)) {
      mainContainer.TopToolStripPanel.Controls.Remove(config.Strip);
     } else if (this.mainContainer.BottomToolStripPanel.Controls.Contains(config.Strip)) {
      this.mainContainer.BottomToolStripPanel.Controls.Remove(config.Strip);
     } else if (this.mainContainer.LeftToolStripPanel.Controls.Contains(config.Strip)) {
      this.mainContainer.LeftToolStripPanel.Controls.Remove(config.Strip);
     } else if (this.mainContainer.RightToolStripPanel.Controls.Contains(config.Strip)) {
      this.mainContainer.RightToolStripPanel.Controls.Remove(config.Strip);
     }
    }
   }
   foreach (ToolStripConfig config in toolStripConfigList_) {
    switch (config.DockingPanel) {
     case ToolStripDockingPanel.top: {
      this.mainContainer.TopToolStripPanel.Join(config.Strip, config.Location);
      break;
     }
     case ToolStripDockingPanel.left: {
      this.mainContainer.LeftToolStripPanel.Join(config.Strip, config.Location);
      break;
     }
     case ToolStripDockingPanel.right: {
      this.mainContainer.RightToolStripPanel.Join(config.Strip, config.Location);
      break;
     }
     case ToolStripDockingPanel.bottom: {
      this.mainContainer.BottomToolStripPanel.Join(config.Strip, config.Location);
      break;
     }
    }
   }
  }

  /// <summary>
  /// A strip found in no panel keeps its previous DockingPanel, but its Location is still recorded.
  /// </summary>
  private void ViewToToolStripConfig() {
   foreach (ToolStripConfig config in toolStripConfigList_) {
    if (this.mainContainer.TopToolStripPanel.Controls.Contains(config.Strip)) {
     config.DockingPanel = ToolStripDockingPanel.top;
    } else if (this.mainContainer.BottomToolStripPanel.Controls.Contains(config.Strip)) {
     config.DockingPanel = ToolStripDockingPanel.bottom;
    } else if (this.mainContainer.LeftToolStripPanel.Controls.Contains(config.Strip)) {
     config.DockingPanel = ToolStripDockingPanel.left;
    } else if (this.mainContainer.RightToolStripPanel.Controls.Contains(config.Strip)) {
     config.DockingPanel = ToolStripDockingPanel.right;
    }
    config.Location = config.Strip.Location;
   }
  }

  /// <summary>
  /// Vertical alignment goes to LineAlignment and horizontal alignment to Alignment, and NotSet is
  /// handled like MiddleLeft. Example: TopRight falls to the default Near line alignment and then
  /// gets Far alignment. The caller owns the returned StringFormat.
  /// </summary>
  private StringFormat DataGridViewContentAlignmentToStringFormat(DataGridViewContentAlignment alignment) {
   StringFormat strFrmt = new StringFormat();
   switch (alignment) {
    case DataGridViewContentAlignment.BottomLeft:
    case DataGridViewContentAlignment.BottomCenter:
    case DataGridViewContentAlignment.BottomRight: {
     strFrmt.LineAlignment = StringAlignment.Far;
     break;
    }
    case DataGridViewContentAlignment.MiddleCenter:
    case DataGridViewContentAlignment.NotSet:
    case DataGridViewContentAlignment.MiddleLeft:
    case DataGridViewContentAlignment.MiddleRight: {
     strFrmt.LineAlignment = StringAlignment.Center;
     break;
    }
    default: {
     strFrmt.LineAlignment = StringAlignment.Near;
     break;
    }
   }
   switch (alignment) {
    case DataGridViewContentAlignment.BottomLeft:
    case DataGridViewContentAlignment.MiddleLeft:
    case DataGridViewContentAlignment.NotSet:
    case DataGridViewContentAlignment.TopLeft: {
     strFrmt.Alignment = StringAlignment.Near;
     break;
    }
    case DataGridViewContentAlignment.TopRight:
    case DataGridViewContentAlignment.MiddleRight:
    case DataGridViewContentAlignment.BottomRight: {
     strFrmt.Alignment = StringAlignment.Far;
     break;
    }
    case DataGridViewContentAlignment.BottomCenter:
    case DataGridViewContentAlignment.MiddleCenter:
    case DataGridViewContentAlignment.TopCenter: {
     strFrmt.Alignment = StringAlignment.Center;
     break;
    }
   }
   return strFrmt;
  }

  /// <summary>
  /// Clips to the area, then shrinks it by one pixel per side so border lines at the edges stay
  /// inside the clip. It draws the header row, then as many rows from startRow as fit, and returns
  /// how many rows it drew. valueFrmts is indexed by cell index, so cell order must match column
  /// order.
  /// </summary>
  private int DrawDataGridView(Graphics g, Rectangle drawingArea, DataGridView table, int startRow) {
   g.SetClip(drawingArea);
   drawingArea.Inflate(-1, -1);
   int lastIndex = table.Rows.Count - 1;
   Font headerFont = table.ColumnHeadersDefaultCellStyle.Font == null ? Control.DefaultFont :
    table.ColumnHeadersDefaultCellStyle.Font;
   SolidBrush headerBrush = new SolidBrush(table.ColumnHeadersDefaultCellStyle.ForeColor);
   StringFormat headerFrmt = DataGridViewContentAlignmentToStringFormat(
    table.ColumnHeadersDefaultCellStyle.Alignment);
   Font valueFont = table.DefaultCellStyle.Font == null ? Control.DefaultFont :
    table.DefaultCellStyle.Font;
   SolidBrush valueBrush = new SolidBrush(table.DefaultCellStyle.ForeColor);
   StringFormat[] valueFrmts = new StringFormat[table.Columns.Count];
   Pen penBlack = new Pen(Color.Black);
   int x = drawingArea.Left, y = drawingArea.Top;
   Size sz = new Size(0, 0);
   for (int i = 0; i < table.Columns.Count; ++i) {
    valueFrmts[i] = DataGridViewContentAlignmentToStringFormat(table.Columns[i].DefaultCellStyle.Alignment);
    DataGridViewColumnHeaderCell cell = table.Columns[i].HeaderCell;
    if (cell.Visible) {
     sz = cell.Size;
     if (cell != null) {
      RectangleF rect = new RectangleF(x, y, sz.Width, sz.Height);
      g.DrawString(cell.Value.ToString(), headerFont, headerBrush, rect, headerFrmt);
     }
     g.DrawRectangle(penBlack, new Rectangle(x, y, sz.Width, sz.Height));
     x += sz.Width;
    }
   }
   // Advances by the height of the last visible header cell. If no header is visible, the height
   // is zero.
   y += sz.Height;
   int rowCount = 0;
   for (int i1 = startRow; i1 <= lastIndex; ++i1) {
    DataGridViewRow row = table.Rows[i1];
    int cellCount = row.Cells.Count;
    // The fit test uses the first cell's height whether or not that cell is visible. Example:
    // bottom 1000, y 980, height 22 gives 1002 >= 1000, so the row is left for the next page.
    sz = row.Cells[0].Size;
    if (sz.Height + y >= drawingArea.Bottom) {
     break;
    }
    x = drawingArea.Left;
    for (int i2 = 0; i2 < cellCount; ++i2) {
     DataGridViewCell cell = row.Cells[i2];
     if (cell.Visible) {
      sz = cell.Size;
      if (cell != null) {
       RectangleF rect = new RectangleF(x, y, sz.Width, sz.Height);
       g.DrawString(cell.FormattedValue.ToString(), valueFont, valueBrush, rect, valueFrmts[i2]);
      }
      g.DrawRectangle(penBlack, new Rectangle(x, y, sz.Width, sz.Height));
      x += sz.Width;
     }
    }
    // Advances by the last visible cell's height, or by the first cell's height if no cell is
    // visible.
    y += sz.Height;
    ++rowCount;
   }
   return rowCount;
  }

  /// <summary>
  /// Both margin dimensions must exceed 15, or a message is shown and nothing is drawn. The bitmap
  /// branch asks a subscriber for an image sized to the margins, fits it with its aspect ratio
  /// kept, and centres it. Example: margins 600×800 and image 300×200 give width 1200, capped to
  /// 600, and height 400, offset down by 200.
  /// </summary>
  private void PrintPageHandler(object sender, PrintPageEventArgs e) {
   Graphics g = e.Graphics;
   Rectangle drawingArea = e.MarginBounds;
   int boundsWidth = drawingArea.Width;
   int boundsHeight = drawingArea.Height;
   if (boundsWidth > 15 && boundsHeight > 15) {
    drawingArea = e.MarginBounds;
    if (printBitmap != null) {
     Size sz = new Size(boundsWidth, boundsHeight);
     PrintBitmapEventArgs e2 = new PrintBitmapEventArgs(sz);
     // A subscriber must be attached and must set PrintImage. The image's dimensions are divisors
     // here.
     this.OnPrintBitmap(e2);
     int printImageWidth = e2.PrintImage.Width;
     int printImageHeight = e2.PrintImage.Height;
     int height = boundsHeight;
     int width = General.Round((printImageWidth * boundsHeight) / (double)printImageHeight);
     if (width > boundsWidth) {
      width = boundsWidth;
      height = General.Round((printImageHeight * boundsWidth) / (double)printImageWidth);
     }
     Rectangle realDrawingArea = new Rectangle(drawingArea.X + (boundsWidth - width) / 2,
      drawingArea.Y + (boundsHeight - height) / 2, width, height);
     // Draws unscaled only when the fitted size equals the image size exactly.
     if (width == printImageWidth && height == printImageHeight) {
      g.DrawImageUnscaled(e2.PrintImage, realDrawingArea);
     } else {
      g.DrawImage(e2.PrintImage, realDrawingArea);
     }
     e.HasMorePages = false;
    } else {
     PrintDataGridViewEventArgs e1 = new PrintDataGridViewEventArgs();
     // The table is requested again for every page, and printing resumes at printedRowCount.
     this.OnPrintDataGridView(e1);
     DataGridView table = e1.PrintTable;
     int rowCount = DrawDataGridView(g, drawingArea, table, printedRowCount);
     printedRowCount += rowCount;
     // Stopping when no row fit keeps a row taller than the page from producing endless blank
     // pages.
     if (rowCount != 0 && printedRowCount < table.Rows.Count) {
      e.HasMorePages = true;
     } else {
      e.HasMorePages = false;
      printedRowCount = 0;
     }
    }
   } else {
    MessageBox.Show("1003:Too narrow print bounds", this.Text,
     MessageBoxButtons.OK, MessageBoxIcon.Hand,
     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
   }
  }

  /// <summary>
  /// The document's PrintController is saved before the dialog opens and put back afterwards. An
  /// ArgumentException from the dialog is ignored silently, while an InvalidOperationException is
  /// reported.
  /// </summary>
  public void PrintPreview() {
   PrintPreviewDialog dlg = new PrintPreviewDialog();
   dlg.Document = this.printBitmap != null ? this.printBitmap : this.printDataGridView;
   // Mono leaves the preview's controller on the document: keep the one that prints
   PrintController controller = dlg.Document.PrintController;
   string excMsg = null;
   try {
    dlg.ShowDialog();
   } catch (ArgumentException) {
   } catch (InvalidOperationException e) {
    excMsg = e.Message;
   }
   dlg.Document.PrintController = controller;
   if (excMsg != null) {
    excMsg = "1002:Failed to show \"Print Preview\" dialog:" + excMsg;
    MessageBox.Show(excMsg, "Print Preview",
     MessageBoxButtons.OK, MessageBoxIcon.Hand,
     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
   }
  }

  /// <summary>
  /// Saved settings are loaded from a file beside the executable. If that throws AoException,
  /// defaults are used, and Fix runs only on loaded settings. The dialog's PageSettings come from
  /// the document, so changes apply to the document itself.
  /// </summary>
  public void PageSetup() {
   PrintDocument doc = (printBitmap != null) ? printBitmap : printDataGridView;
   PageSetupConfig pageSetup = new PageSetupConfig();
   try {
    pageSetup = (PageSetupConfig)General.LoadConfig(
     General.CombineExecutingPathAndFileName(configFileNameOfPageSetup), typeof(PageSetupConfig));
    pageSetup.Fix();
   } catch (AoException) {
   }
   PageSetupDialog dlg = new PageSetupDialog();
   dlg.Document = doc;
   // Margins is a reference type, so scaling margins here also scales pageSetup's copy until OK
   // replaces it. Example: 100 becomes 254 under the metric, non-Mono branch.
   Margins margins = pageSetup.Margins;
   if (RegionInfo.CurrentRegion.IsMetric && Type.GetType("Mono.Runtime") == null) {
    margins.Top = General.Round(margins.Top * 2.54);
    margins.Bottom = General.Round(margins.Bottom * 2.54);
    margins.Left = General.Round(margins.Left * 2.54);
    margins.Right = General.Round(margins.Right * 2.54);
   }
   dlg.PageSettings.Margins = margins;
   dlg.PageSettings.Landscape = pageSetup.Landscape;
   try {
    if (dlg.ShowDialog() == DialogResult.OK) {
     pageSetup.Margins = (Margins)dlg.PageSettings.Margins.Clone();
     pageSetup.Landscape = dlg.PageSettings.Landscape;
     try {
      General.SaveConfig(General.CombineExecutingPathAndFileName(configFileNameOfPageSetup),
       pageSetup);
     } catch (AoException) {
     }
    } else {
     // On cancel, the document's margins are divided back by 2.54, so the document keeps the
     // unscaled values. Example: 254 becomes 100.
     if (RegionInfo.CurrentRegion.IsMetric && Type.GetType("Mono.Runtime") == null) {
      margins = (Margins)dlg.PageSettings.Margins.Clone();
      margins.Top = General.Round(margins.Top / 2.54);
      margins.Bottom = General.Round(margins.Bottom / 2.54);
      margins.Left = General.Round(margins.Left / 2.54);
      margins.Right = General.Round(margins.Right / 2.54);
      dlg.PageSettings.Margins = margins;
     }
    }
   } catch (InvalidPrinterException) {
    MessageBox.Show("No printer found", "Page Setup",
     MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
   }
  }

  public void Print() {
   PrintDocument doc = (printBitmap != null) ? printBitmap : printDataGridView;
   PrintDialog dlg = new PrintDialog();
   dlg.Document = doc;
   // The page count depends on which document is current. The table document keeps printing pages
   // while rows remain.
   if (dlg.ShowDialog() == DialogResult.OK) {
    doc.Print();
   }
  }

  /// <summary>
  /// Raises OnPrintBitmap directly, so a caller can obtain the image outside a print job. Without a
  /// subscriber the call throws.
  /// </summary>
  public void raise_OnPrintBitmap(PrintBitmapEventArgs e) {
   this.OnPrintBitmap(e);
  }

  public void raise_OnPrintDataGridView(PrintDataGridViewEventArgs e) {
   this.OnPrintDataGridView(e);
  }

  /// <summary>
  /// After this, printBitmap is null, so preview, setup and print all use the table document.
  /// </summary>
  public void SetPrintDocumentAsDataGridView() {
   if (printBitmap != null) {
    printBitmap.Dispose();
   }
   printBitmap = null;
   printDataGridView = new PrintDocument();
   printDataGridView.PrintPage += PrintPageHandler;
  }

#pragma warning disable CA1063
#pragma warning disable CA2213
  /// <summary>
  /// Disposal of components sits in a try block so that base disposal still runs in finally if it
  /// throws.
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose(bool disposing) {
   if (disposing) {
    try {
     DisposeComponents();
    } finally {
     base.Dispose(true);
    }
   } else {
    base.Dispose(false);
   }
  }
#pragma warning restore CA2213
#pragma warning restore CA1063

  /// <summary>
  /// Initial values for the constructor: printing starts at row 0, and the form starts as not
  /// minimized.
  /// </summary>
  private abstract class PrivateDefault {
   public const int printedRowCount = 0;
   public const bool formMinimized = false;
  }

  /// <summary>
  /// Pixel caps applied to the four toolstrip panels on Load.
  /// </summary>
  private abstract class ToolStripPanelMaximumSize {
   public const int topHeight = 150;
   public const int leftWidth = 100;
   public const int rightWidth = 100;
   public const int bottomHeight = 100;
  }
 }
}
