/*
 * Windows Forms window that loads a source waveform and a convolved waveform from CSV files, plots
 * them, and estimates the unconvolved signal with a frequency-domain Wiener filter. Waves arrive
 * through the three open buttons, through one two-column file, or by dropping one or two files on
 * the upper plot. Every load path ends the same way: it clears deconvWave, calls EnableButtons,
 * recomputes the source spinners with SetSourceViewRange and invalidates both pictures. The arrays
 * sourceWave, convWave and deconvWave are the shared state. The Paint handlers rebuild a bitmap
 * from them on each repaint, using the threshold spinners as the vertical range. btnDeconv fills
 * deconvWave, SetDeconvViewRange then fits the lower plot, and Save writes the three arrays as
 * columns f, m and s.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.Numerics;
using DaldeRex;
using Caldafen.SignalProcess;
///////////////////////////////////////////////////////////////////////////////
namespace Caldafen.Application
{
   ////////////////////////////////////////////////////////////////////////////
   /// <summary>
   /// 畳み込み信号を、デコンボリューションするための単純なアプリです。
   /// </summary>
   ////////////////////////////////////////////////////////////////////////////
   public class Deconvolution : Form
   {
      //////////////////////////////////////////////////////////////////////////
      [ HandleProcessCorruptedStateExceptions ]
      protected override void Dispose( bool A_0 )
      {
         // When called from Dispose(), the designer container is released first. The finally block
         // makes sure the base Form is disposed even if releasing the components throws.
         if ( A_0 ) {
            try {
               this.DisposeComponents();
            }
            finally {
               base.Dispose( true );
            }
         }
         else {
            // On this path the components container is left alone, following the dispose pattern
            // in which false means managed objects are not released.
            base.Dispose( false );
         }
      }
      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ヘルプ・マニュアルを開くメニュー・イベント・ハンドラです。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void itmViewHelp_Click
      (
         [ In ] object sender,
         [ In ] EventArgs e
      )
      {
         // Tag placed in front of the error text, so the dialog below reads like 1017:Failed to
         // open the help file: followed by the system message.
         const string msgTag = "1017";
         string msg;
         string filePath;
         System.Globalization.CultureInfo currentCulture = null;
         Win32Exception wex = null;
         ObjectDisposedException odx = null;
         System.IO.FileNotFoundException fex = null;
         // The manuals are looked up in the folder that GetExecutingPath returns, next to the
         // program.
         string executingPath = DaldeRex.General.GetExecutingPath();
         msg = null;
         try {
            filePath = null;
            currentCulture = System.Windows.Forms.Application.CurrentCulture;
            // Only an exact, case-sensitive match of the thread culture name with ja-JP picks the
            // Japanese manual. Every other culture, including a plain ja, falls back to the
            // English file.
            if ( string.Compare( System.Globalization.CultureInfo.CurrentCulture.Name, japanCulture ) == 0 ) {
               filePath = Path.Combine( executingPath, jpManualFileName );
            }
            else {
               filePath = Path.Combine( executingPath, enManualFileName );
            }
            // Process.Start with a document path asks the shell to open the file with whatever
            // program is associated with its extension. The manual is shown outside this form.
            System.Diagnostics.Process.Start( filePath );
         }
         catch ( Win32Exception ex ) {
            // Each catch only records the exception message. The single dialog after the try
            // reports all three kinds the same way.
            wex = ex;
            msg = wex.Message;
         }
         catch ( ObjectDisposedException ex ) {
            odx = ex;
            msg = odx.Message;
         }
      /////////////////////////////////////////////////////////////////////////////
      /// System.ComponentModel.Win32Exception
      ///     The process could not be started.-or-The system could not open
      ///     the process references by the System.Diagnostics.Process.StartInfo
      ///     associated with the System.Diagnostics.Process.
      /// 
      /// System.ObjectDisposedException
      ///     The System.Components.Component is null
      /// 
      /// System.IO.FileNotFoundException
      ///     The PDF file of the help manual is not found in the request folder.
      ///     -or- Acrobat reader, the default application of pdf, is not installed.
      /////////////////////////////////////////////////////////////////////////////
         catch ( System.IO.FileNotFoundException ex ) {
            fex = ex;
            msg = fex.Message;
         }
         // msg stays null when the start succeeded, so no dialog appears. Exception types other
         // than the three caught ones leave this handler.
         if ( msg != null ) {
            msg = msgTag + ":Failed to open the help file:" + msg;
            // DefaultDesktopOnly shows the box on the active desktop. No owner window is passed.
            MessageBox.Show(
               msg,
               this.Text,
               MessageBoxButtons.OK,
               MessageBoxIcon.Error,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.DefaultDesktopOnly
            );
         }
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// バージョン情報を表示するメニュー・イベント・ハンドラです。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void itmAboutVersion_Click
      (
         [ In ] object sender,
         [ In ] EventArgs e
      )
      {
         AboutVersion dlgAboutVersion = null;
         // A new AboutVersion dialog is built on every click and shown modally, so the handler
         // returns only after the user closes it.
         dlgAboutVersion = new AboutVersion();
         dlgAboutVersion.ShowDialog();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// アプリの表示ウィンドウがロードされるときのイベント・ハンドラです。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2020
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void Deconvolution_Load
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// アプリの表示ウィンドウが閉じられるときのイベント・ハンドラです。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void Deconvolution_FormClosing
      (
         [ In ] Object sender,
         [ In ] FormClosingEventArgs e
      )
      {
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// スプリッタ・パネル１のレイアウトが変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void splMain_Panel1_Layout
      (
         [ In ] Object sender,
         [ In ] LayoutEventArgs e
      )
      {
         int y1;
         int height;
         int width;

         // Panel1 is split into two stacked plots of equal height, sharing the width left of the
         // spinner column. spWidth and spHeight2 reserve twice the 3D border size on each axis.
         Size border3DSize = SystemInformation.Border3DSize;
         int spWidth = border3DSize.Width * 2;
         Size border3DSize2 = SystemInformation.Border3DSize;
         int spHeight2 = border3DSize2.Height * 2;
         Padding margin = splMain.Panel1.Margin;
         Padding margin2 = splMain.Panel1.Margin;
         // Example: a 784-pixel panel with margins of 3, a 90-pixel spinner and a Border3DSize of
         // 2x2 gives 784 - 3 - 3 - 90 - 4 = 684 pixels of plot width.
         width = splMain.Panel1.Width - margin.Left - margin2.Right - numSourceLowerThreshold.Width - spWidth;
         Padding margin3 = splMain.Panel1.Margin;
         Padding margin4 = splMain.Panel1.Margin;
         // Half of the inner height, minus the border allowance. A 376-pixel panel with margins of
         // 3 gives (376 - 6) / 2 - 4 = 181.
         height = (splMain.Panel1.Height - margin3.Top - margin4.Bottom) / 2 - spHeight2;
         Padding margin5 = splMain.Panel1.Margin;
         // y1 is the top edge of the lower plot: 3 + 181 + 4 = 188 in the same example, which
         // leaves a gap of spHeight2 under the upper plot.
         y1 = margin5.Top + height + spHeight2;
         Point location = picDeconvWave.Location;
         Point locateSourceWave = new Point(location.X, y1);
         // Only the lower picture is moved. The upper picture keeps its designer location and is
         // just resized further down.
         picDeconvWave.Location = locateSourceWave;

         Point location2 = numSourceLowerThreshold.Location;
         // The source lower spinner is placed with its bottom edge on y1, so it lines up with the
         // bottom of the upper plot.
         Point locateSourceLowerThreshold2 = new Point( location2.X, y1 - numSourceLowerThreshold.Height );
         numSourceLowerThreshold.Location = locateSourceLowerThreshold2;

         Point location3 = numDeconvUpperThreshold.Location;
         // The deconvolution upper spinner starts at y1, level with the top of the lower plot.
         Point locateDeconvUpperThreshold = new Point( location3.X, y1 );
         numDeconvUpperThreshold.Location = locateDeconvUpperThreshold;

         Padding margin6 = splMain.Panel1.Margin;
         // y1 is reused for the bottom-aligned deconvolution lower spinner, which sits one border
         // allowance above the panel's bottom margin.
         y1 = splMain.Panel1.Height - margin6.Bottom - spHeight2 - numDeconvLowerThreshold.Height;
         Point location4 = numDeconvLowerThreshold.Location;
         Point locateDeconvLowerThreshold2 = new Point( location4.X, y1 );
         numDeconvLowerThreshold.Location = locateDeconvLowerThreshold2;

         // Both pictures get the same size. picDeconvWave_Paint takes its bitmap size from
         // picSourceWaves, so the two must stay equal in size. Invalidating redraws the plots at
         // the new size.
         Size deconvSize2 = new Size( width, height );
         picSourceWaves.Size = deconvSize2;
         Size deconvSize3 = new Size( width, height );
         picDeconvWave.Size = deconvSize3;
         picSourceWaves.Invalidate();
         picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// スプリッタ・パネル２のレイアウトが変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void splMain_Panel2_Layout
      (
         [ In ] Object sender,
         [ In ] LayoutEventArgs e
      )
      {
         // Gap kept between the Exit button's right edge and the panel's right margin.
         const int exitBtnOffsetX = 70;
         Point locateExit;
         locateExit = btnExit.Location;
         Padding margin = splMain.Panel2.Margin;
         // Only X changes, so the button stays 70 pixels in from the right as the window widens. A
         // 784-pixel panel with a right margin of 3 and a 100-pixel button puts it at X = 784 - 3
         // - 70 - 100 = 611.
         Point leacateExit = new Point(
            splMain.Panel2.Width - margin.Right - exitBtnOffsetX - btnExit.Width,
            locateExit.Y
         );
         btnExit.Location = leacateExit;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフの評価範囲を変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void numSourceUpperThreshold_ValueChanged
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         decimal upper;
         decimal lower = this.numSourceLowerThreshold.Value;
         upper = this.numSourceUpperThreshold.Value;
         // Keeps upper strictly above lower. If the user sets upper to or below lower, it is
         // pushed to lower plus one increment: lower 1.00 with increment 0.01 and an entry of 0.99
         // gives 1.01. Setting Value raises ValueChanged again, and that nested call finds the
         // order restored and only invalidates.
         if ( upper <= lower ) {
            decimal increment = this.numSourceUpperThreshold.Increment;
            upper = lower + increment;
            this.numSourceUpperThreshold.Value = upper;
         }
         // The plot is redrawn on every change, because MakeSourceBitmap reads both spinner values
         // as its vertical range.
         this.picSourceWaves.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフの評価範囲を変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void numSourceLowerThreshold_ValueChanged
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         decimal lower = this.numSourceLowerThreshold.Value;
         decimal upper = this.numSourceUpperThreshold.Value;
         // Mirror of the upper handler. A lower value that reaches upper is pulled down to upper
         // minus this spinner's increment, which again raises ValueChanged once more.
         if ( lower >= upper ) {
            decimal increment = this.numSourceLowerThreshold.Increment;
            lower = upper - increment;
            this.numSourceLowerThreshold.Value = lower;
         }
         this.picSourceWaves.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフの評価範囲を変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void numDeconvUpperThreshold_ValueChanged
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         decimal upper;
         decimal lower = numDeconvLowerThreshold.Value;
         upper = numDeconvUpperThreshold.Value;
         // Same ordering rule as for the source spinners, applied to the lower plot's range.
         if ( upper <= lower ) {
            decimal increment = numDeconvUpperThreshold.Increment;
            upper = lower + increment;
            numDeconvUpperThreshold.Value = upper;
         }
         // MakeDeconvBitmap reads these two values, so the lower plot is repainted.
         picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフの評価範囲を変更されたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void numDeconvLowerThreshold_ValueChanged
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         decimal lower = numDeconvLowerThreshold.Value;
         decimal upper = numDeconvUpperThreshold.Value;
         // Lower is forced under upper by one increment, mirroring
         // numDeconvUpperThreshold_ValueChanged.
         if ( lower >= upper ) {
            decimal increment = numDeconvLowerThreshold.Increment;
            lower = upper - increment;
            numDeconvLowerThreshold.Value = lower;
         }
         picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフ・ボックスにドラッグを受けたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void picSourceWaves_DragEnter
      (
         [ In ] Object sender,
         [ In ] DragEventArgs e
      )
      {
         // Any file-list drop is accepted at this point. The directory and extension checks happen
         // only in picSourceWaves_DragDrop, so an unsuitable file is accepted by the cursor and
         // then ignored without a message.
         if ( e.Data.GetDataPresent( DataFormats.FileDrop ) )
         {
            e.Effect = DragDropEffects.All;
         }
         else
         {
            e.Effect = DragDropEffects.None;
         }
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフ・ボックスにドロップを受けたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void picSourceWaves_DragDrop
      (
         [ In ] Object sender,
         [ In ] DragEventArgs e
      )
      {
         string[] fileNames = null;
         string fileName;
         string extension;
         string sourceWaveFile = null;
         string convWaveFile = null;
         extension = null;
         double[] tmpSourceWave = null;
         double[] tmpConvWave = null;
         fileName = null;
         // Passing false asks for the file-name list without format conversion. A drop that
         // carries no such list gives null and ends the handler.
         fileNames = (string[])e.Data.GetData(
            DataFormats.FileDrop,
            false
         );
         if ( fileNames == null ) {
            return;
         }
      /////////////////////////////////////////////////////////////////////////
      /// ファイル数は、１個、又は、２個以上であることを許容する。
      /// 但し、２個以上の場合には最初の２個のファイルを採用する。
      /////////////////////////////////////////////////////////////////////////
         if ( fileNames.Length >= 2 )
         {
            // With two or more files, the first becomes the source wave and the second the
            // convolved wave; any further files are ignored. A directory, or a name whose
            // extension is not .csv (compared case-insensitively, so .CSV also passes), ends the
            // whole drop silently.
            sourceWaveFile = fileNames[ 0 ];
            if ( ( File.GetAttributes( sourceWaveFile ) & FileAttributes.Directory ) ==
                   FileAttributes.Directory )
            {
               return;
            }
            convWaveFile = fileNames[ 1 ];
            if ( ( File.GetAttributes( convWaveFile ) & FileAttributes.Directory ) ==
                   FileAttributes.Directory )
            {
               return;
            }
            extension = Path.GetExtension( sourceWaveFile );
            if ( string.Compare( csvExtension, extension, true ) != 0 )
            {
               return;
            }
            extension = Path.GetExtension( convWaveFile );
            if ( string.Compare( csvExtension, extension, true ) != 0 )
            {
               return;
            }
            // LoadWave shows its own error box and returns null on failure, so a bad source file
            // ends the handler with the held waves unchanged.
            tmpSourceWave = LoadWave( sourceWaveFile );
            if ( tmpSourceWave == null )
            {
               return;
            }
            tmpConvWave = LoadWave( convWaveFile );
            // If the second load failed, tmpConvWave is null, so both blocks below are skipped.
            // The held waves stay as they were, but the common refresh after the branch still
            // runs.
            if ( ( tmpConvWave != null ) &&
                 ( tmpConvWave.Length != tmpSourceWave.Length ) )
            {
               // Answering No keeps the previous waves untouched. Answering Yes keeps only the new
               // source wave and drops the convolved one, so sourceWave and convWave are never
               // held at different lengths.
               if ( MessageBox.Show(
                  "The waveform's length is different from the other. Continue?",
                  this.Text,
                  MessageBoxButtons.YesNo,
                  MessageBoxIcon.Warning,
                  MessageBoxDefaultButton.Button1,
                  MessageBoxOptions.DefaultDesktopOnly
               ) != DialogResult.Yes )
               {
                  return;
               }
               this.sourceWave = tmpSourceWave;
               this.convWave = null;
               // Clearing the local makes the next block skip, so the convolved wave that was just
               // rejected is not stored.
               tmpConvWave = null;
            }
            if ( ( tmpSourceWave != null ) &&
                 ( tmpConvWave != null ) )
            {
               this.sourceWave = tmpSourceWave;
               this.convWave = tmpConvWave;
            }
         }
         else
         {
            // A single file is read as two columns by LoadWaves. That method stores both waves
            // only when the whole file passes its checks.
            fileName = fileNames[ 0 ];
            if ( ( File.GetAttributes( fileName ) & FileAttributes.Directory ) ==
                   FileAttributes.Directory )
            {
               return;
            }
            extension = Path.GetExtension( fileName );
            if ( string.Compare( csvExtension, extension, true ) != 0 )
            {
               return;
            }
            LoadWaves( fileName );
         }
         // With nothing held there is nothing to plot. SetSourceViewRange below needs at least one
         // wave to compute its range.
         if ( ( sourceWave == null ) && ( convWave == null ) ) {
            return;
         }
         // Any earlier result is dropped because it came from the previous inputs. EnableButtons
         // then turns Save off until Deconv runs again.
         deconvWave = null;
         this.EnableButtons();
         this.SetSourceViewRange();
         this.picSourceWaves.Invalidate();
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフ・ボックスにドラッグを受けたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void picDeconvWave_DragEnter
      (
         [ In ] Object sender,
         [ In ] DragEventArgs e
      )
      {
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフ・ボックスにドロップを受けたときのイベント・ハンドラ
      /// です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void picDeconvWave_DragDrop
      (
         [ In ] Object sender,
         [ In ] DragEventArgs e
      )
      {
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形と畳み込み波形を１個のファイルから読み込みます。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2020
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnLoadWaves_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         OpenFileDialog openFileDialog1 = null;
         string fileName = null;
         openFileDialog1 = new OpenFileDialog();
         openFileDialog1.Filter = fileDialogFilter;
         fileName = null;
         // Cancelling the dialog skips the load. The refresh below still runs whenever waves are
         // held, and it also clears deconvWave.
         if ( openFileDialog1.ShowDialog() == DialogResult.OK )
         {
            fileName = openFileDialog1.FileName;
            // LoadWaves assigns sourceWave and convWave itself and reports its own errors.
            LoadWaves( fileName );
         }
         if ( ( sourceWave == null ) && ( convWave == null ) ) {
            return;
         }
         deconvWave = null;
         this.EnableButtons();
         this.SetSourceViewRange();
         this.picSourceWaves.Invalidate();
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形をファイルから読み込みます。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2020
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnLoadSourceWave_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         double[] waveform;
         OpenFileDialog openFileDialog1 = null;
         string fileName = null;
         waveform = null;
         openFileDialog1 = new OpenFileDialog();
         openFileDialog1.Filter = fileDialogFilter;
         fileName = null;
         if ( openFileDialog1.ShowDialog() == DialogResult.OK )
         {
            fileName = openFileDialog1.FileName;
            // LoadWave returns null after showing an error, and in that case the stored waves are
            // not touched.
            waveform = LoadWave( fileName );
            if ( waveform != null ) {
               if ( convWave != null ) {
                  // A length mismatch with a held convolved wave needs confirmation. Yes keeps the
                  // new source and drops the convolved wave; No discards the new source. This
                  // keeps both arrays equal in length whenever both are set, which btnDeconv
                  // relies on.
                  if ( waveform.Length != convWave.Length ) {
                     if ( MessageBox.Show(
                        "The waveform's length is different from the other. Continue?",
                        this.Text,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                       MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly
                     ) == DialogResult.Yes ) {
                        sourceWave = waveform;
                        convWave = null;
                     }
                  }
                  else {
                     sourceWave = waveform;
                  }
               }
               else {
                  sourceWave = waveform;
               }
            }
         }
         // Same refresh as the other load paths: result cleared, buttons updated, source range
         // recomputed and both plots repainted.
         if ( ( sourceWave == null ) && ( convWave == null ) ) {
            return;
         }
         deconvWave = null;
         this.EnableButtons();
         this.SetSourceViewRange();
         this.picSourceWaves.Invalidate();
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 畳み込み波形をファイルから読み込みます。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2020
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnLoadConvWave_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         double[] waveform;
         OpenFileDialog openFileDialog1 = null;
         string fileName = null;
         waveform = null;
         openFileDialog1 = new OpenFileDialog();
         openFileDialog1.Filter = fileDialogFilter;
         fileName = null;
         if ( openFileDialog1.ShowDialog() == DialogResult.OK )
         {
            fileName = openFileDialog1.FileName;
            waveform = LoadWave( fileName );
            if ( waveform != null ) {
               if ( sourceWave != null ) {
                  // Mirror of the source-wave rule. On a mismatch, Yes keeps the new convolved
                  // wave and drops the source; No leaves both held waves as they were.
                  if ( waveform.Length != sourceWave.Length ) {
                     if ( MessageBox.Show(
                        "The waveform's length is different from the other. Continue?",
                        this.Text,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                       MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly
                     ) == DialogResult.Yes ) {
                        convWave = waveform;
                        sourceWave = null;
                     }
                  }
                  else {
                     convWave = waveform;
                  }
               }
               else {
                  convWave = waveform;
               }
            }
         }
         if ( ( sourceWave == null ) && ( convWave == null ) ) {
            return;
         }
         // The deconvolution result is cleared because it no longer matches the new convolved
         // input.
         deconvWave = null;
         this.EnableButtons();
         this.SetSourceViewRange();
         this.picSourceWaves.Invalidate();
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 試験用の畳み込みを行います。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2019
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnConv_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         double[] cs;
         int length;
         int i;
         int index;
         int step;
         double[] cc = null;
         cs = null;
         // Builds two fixed test signals of 128 samples each. cc is a triangle that rises over
         // samples 16 to 31 and falls over 32 to 47; cs is a unit rectangle over samples 16 to 47.
         length = 128;
         cc = new double[ length ];
         cs = new double[ length ];
         index = 16;
         step = 0;
         while ( index < 32 )
         {
            // Rising edge in steps of 1/16. Sample 20 (step 4) gets 0.25 and sample 31 reaches
            // 15/16; the peak value 1.0 is written by the next loop.
            cc[ index ] = Convert.ToDouble( step ) / 16.0;
            cs[ index ] = 1.0;
            index++;
            step++;
         }
         index = 32;
         step = 0;
         while ( index < 48 )
         {
            // The falling edge starts at 1.0 on sample 32 and drops by 1/16 per sample: sample 40
            // (step 8) gets 0.5 and sample 47 gets 1/16.
            cc[ index ] = 1.0 - Convert.ToDouble( step ) / 16.0;
            cs[ index ] = 1.0;
            index++;
            step++;
         }
         for ( i = 0; i < cs.Length; i++ )
         {
            // A constant 0.1 is added to every sample of cs, so the rectangle sits on a 0.1 floor
            // with no zero samples.
            cs[ i ] += 0.1;
         }
         double[] Y = Algorithm.RotateConvolution( cc, cs );
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ウィーナー・デコンボリューションを行います。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Mar.2020
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnDeconv_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         double[] waveShare;
         int i;
         int waveLength;
         Complex E3;
         FourierTransform FT;
         int length;
         double[] v1 = null;
         Complex[] u3;
         Complex[] d = null;
         double dw;
         Cursor saveCursor = null;
         v1 = null;
         FT = null;
         d = null;
         // length comes from sourceWave alone. The load paths keep convWave the same length
         // whenever both are set, and Deconv is enabled only when both are held.
         length = sourceWave.Length;
         // The current cursor is saved and the wait cursor shown while the transforms run. The
         // saved cursor is put back before the plot is updated.
         saveCursor = Cursor.Current;
         Cursor.Current = Cursors.WaitCursor;
         Complex E1;
         Complex E2;
         Complex DSource;
         double DFilter;
         Complex EFilter;
         double DSN;
         Complex CSource;
         decimal sn = this.numSn.Value;
         // The S/N spinner is in decibels and is turned into a power ratio. The default 40 dB
         // gives dw = 10^4 and DSN = 1/dw = 0.0001, the noise term added to every denominator.
         dw = Math.Pow( 10.0, Convert.ToDouble( sn ) / 10.0 );
         DSN = 1.0 / dw;
         // The FFT size is sourceWave.Length rounded up by RoundUpToNearest2Pow. Both working
         // arrays are allocated at that size.
         waveLength = (int)FourierTransform.RoundUpToNearest2Pow(
            sourceWave.Length
         );
         v1 = new double[ waveLength ];
         waveShare = new double[ waveLength ];
         // Both inputs are brought to waveLength points by ScaleRepeatDataSeries using linear
         // interpolation over their first length samples, giving v1 from the source and waveShare
         // from the convolved wave.
         Algorithm.ScaleRepeatDataSeries(
            InterpolatingMethod.linear,
            sourceWave,
            0,
            length,
            v1
         );
         Algorithm.ScaleRepeatDataSeries(
            InterpolatingMethod.linear,
            convWave,
            0,
            length,
            waveShare
         );
         FT = new FourierTransform();
         // d holds the spectrum of the source wave and u3 the spectrum of the convolved wave. u3
         // is then overwritten bin by bin with the filtered spectrum.
         d = FT.Fft1D( FourierTransform.RealToComplex( v1 ) );
         u3 = FT.Fft1D( FourierTransform.RealToComplex( waveShare ) );
         i = 0;
         while ( i < waveLength )
         {
            DSource = d[ i ];
            CSource = u3[ i ];
            // For each bin, with D the source spectrum and C the convolved spectrum, the loop
            // computes C * conj(D) / (|D|^2 + DSN) / waveLength. DFilter is |D|^2 and EFilter is
            // conj(D).
            DFilter = DSource.Real * DSource.Real + DSource.Imaginary * DSource.Imaginary;
            EFilter = new Complex( DSource.Real, -DSource.Imaginary );
            E1 = EFilter;
            // DSN keeps the denominator above zero. For example, D = 2 with DSN 0.0001 gives 2 /
            // 4.0001, about 0.5, so the bin becomes roughly C / D. A bin where D is 0 gives 0
            // instead of a division by zero.
            E2 = DFilter + DSN;
            E1 /= E2;
            // Each bin is also divided by waveLength. The inverse transform below is applied to u3
            // as it stands, with no further scaling in this method.
            E3 = waveLength;
            Complex E = CSource * E1 / E3;
            u3[ i ] = E;
            i++;
         }
         // ComplexToReal turns the inverse transform back into real samples. The result is
         // resampled from waveLength points to the original length, so it lines up sample for
         // sample with the input waves.
         double[] P = FourierTransform.ComplexToReal( FT.IFft1D( u3 ) );
         deconvWave = new double[ length ];
         Algorithm.ScaleRepeatDataSeries(
            InterpolatingMethod.linear,
            P,
            0,
            waveLength,
            deconvWave
         );
         Cursor.Current = saveCursor;
         if ( deconvWave == null ) {
            return;
         }
         // With a result present, EnableButtons can enable Save, and SetDeconvViewRange fits the
         // lower plot's spinners to the new values.
         this.EnableButtons();
         this.SetDeconvViewRange();
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 全波形をCSVファイルに保存します。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnSaveWaves_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         double[][] waveforms = null;
         // Array order matches the column headers f, m and s from the static constructor: source,
         // convolved, deconvolved. Save is enabled only when deconvWave and sourceWave exist with
         // equal length.
         waveforms = new double[][]
         {
            sourceWave,
               convWave,
               deconvWave
         };
         Common.General.SaveAsCsvFile(
            columnHeaders,
            waveforms
         );
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// アプリを終わらせるボタン・イベント・ハンドラです。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private void btnExit_Click
      (
         [ In ] Object sender,
         [ In ] EventArgs e
      )
      {
         // DialogResult is set before Close, so a caller that opened this form with ShowDialog
         // sees OK. The File > Exit menu item uses this handler too.
         this.DialogResult = DialogResult.OK;
         this.Close();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフを描画します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void picSourceWaves_Paint
      (
         [ In ] object sender,
         [ In ] PaintEventArgs e
      )
      {
         Graphics g = null;
         Bitmap sourceBitmap = null;
         g = null;
         // Nothing is drawn until at least one input wave is loaded.
         if ( ( sourceWave == null ) && ( convWave == null ) ) {
            return;
         }
         Size drawingSize = picSourceWaves.Size;
         // A new bitmap is built on every paint from the picture size, the waves and the spinner
         // values, then copied to the origin without scaling.
         sourceBitmap = MakeSourceBitmap( drawingSize );
         g = e.Graphics;
         g.DrawImageUnscaled( sourceBitmap, 0, 0 );
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフを描画します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void picDeconvWave_Paint
      (
         [ In ] object sender,
         [ In ] PaintEventArgs e
      )
      {
         Graphics g = null;
         Bitmap deconvBitmap = null;
         g = null;
         // The lower plot stays blank until btnDeconv has produced a result.
         if ( deconvWave == null ) {
            return;
         }
         // Uses the upper picture's size. splMain_Panel1_Layout gives both pictures the same size,
         // so the bitmap fits the lower picture.
         Size picDeconvWaveSize = picSourceWaves.Size;
         deconvBitmap = MakeDeconvBitmap( picDeconvWaveSize );
         g = e.Graphics;
         g.DrawImageUnscaled( deconvBitmap, 0, 0 );
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ボタンの制限を行います。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void EnableButtons()
      {
         bool f;
         // Deconv needs both input waves; the conditional expressions just copy the boolean test.
         f = ( ( ( sourceWave != null ) && ( convWave != null ) ) )
            ? true
            : false;
         btnDeconv.Enabled = f;
         // Save needs a result and a source wave of the same length. convWave is not part of this
         // test.
         f = ( ( ( deconvWave != null ) && ( sourceWave != null ) ) )
            ? true
            : false;
         if ( f == true )
         {
            f = ( deconvWave.Length == sourceWave.Length )
               ? true
               : false;
         }
         btnSaveWaves.Enabled = f;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// １列の波形をCSVファイルから読み込みます。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private double[] LoadWave
      (
         [ In ] string fileName
      )
      {
         string errMsg = null;
         int num;
         double[] y = null;
         TextFieldParser csvData = null;
         double[] waveData;
         string[] fields;
         string[] fields2 = null;
         fields = null;
         waveData = null;
         bool f;

         errMsg = null;
         y = null;
         double[] result;
         try
         {

            ///////////////////////////////////////////////////////////////////
            /// 波形数を求める。
            ///////////////////////////////////////////////////////////////////
            csvData = new TextFieldParser( fileName, Common.General.shiftJisEncoding );
            csvData.TextFieldType = FieldType.Delimited;
            string[] delimitersFields = new string[] { comma };
            csvData.SetDelimiters( delimitersFields );
            num = 0;
            double dblData;
            while ( csvData.EndOfData == false )
            {
               fields2 = csvData.ReadFields();
               if ( fields2 == null )
               {
                  continue;
               }
               dblData = 0.0;
               if ( double.TryParse( fields2[ 0 ], out dblData ) == false )
               {
                  continue;
               }
               num++;
            }
            csvData.Close();
            csvData = null;
            // Fewer than minimumWaveLength (16) usable rows ends the load with an error. A header
            // plus 15 numbers fails; a header plus 16 passes.
            if ( num < Deconvolution.minimumWaveLength )
            {
               throw new AoException( "1:Too short waveform's length" );
            }

            ///////////////////////////////////////////////////////////////////
            /// 波形数を決定する。
            ///////////////////////////////////////////////////////////////////
            waveData = new double[ num ];

            ///////////////////////////////////////////////////////////////////
            /// 波形データを読み込む。
            ///////////////////////////////////////////////////////////////////
            num = 0;
            // The second pass reopens the file and uses the same row rule. The rows stored
            // therefore match the count from the first pass, as long as the file does not change
            // in between.
            csvData = new TextFieldParser( fileName, Common.General.shiftJisEncoding );
            csvData.TextFieldType = FieldType.Delimited;
            string[] fields3 = new string[] { comma };
            csvData.SetDelimiters( fields3 );
            while ( csvData.EndOfData == false )
            {
               fields = csvData.ReadFields();
               if ( fields == null )
               {
                  continue;
               }
               double value = 0.0;
               if ( double.TryParse( fields[ 0 ], out value ) == false )
               {
                  continue;
               }
               // Only the first column is kept; any further fields on a row are ignored.
               waveData[ num ] = value;
               num++;
            }
            csvData.Close();
            csvData = null;

            ///////////////////////////////////////////////////////////////////
            /// 全波形が０かどうかをチェックする。
            ///////////////////////////////////////////////////////////////////
            f = false;
            // A wave whose samples are all exactly 0 is rejected. A single nonzero sample is
            // enough to pass.
            foreach ( double d in waveData )
            {
               if ( d != 0 )
               {
                  f = true;
                  break;
               }
            }
            //////////////////////////////////////////////////////////////////
            /// 全波形が０の場合は、
            //////////////////////////////////////////////////////////////////
            if ( f == false )
            {
               throw new AoException( "2:Waveform not found(all zero)" );
            }

            ///////////////////////////////////////////////////////////////////
            /// エラーが無い場合
            ///////////////////////////////////////////////////////////////////
            y = waveData;
         }
         catch ( ArgumentNullException )
         {
            /////////////////////////////////////////////////////////////////////
            /// The file name is null.
            /////////////////////////////////////////////////////////////////////
         }
         catch ( ArgumentException )
         {
            /////////////////////////////////////////////////////////////////////
            /// Cannot Open the CSV data.
            /////////////////////////////////////////////////////////////////////
         }
         catch ( System.IO.FileNotFoundException ex1 )
         {
            /////////////////////////////////////////////////////////////////////
            /// Cannot find the specified CSV data.
            /////////////////////////////////////////////////////////////////////
            errMsg = ex1.Message;
         }
         catch ( PathTooLongException ex2 )
         {
            /////////////////////////////////////////////////////////////////////
            /// Path name is too long
            /////////////////////////////////////////////////////////////////////
            errMsg = ex2.Message;
         }
         catch ( NotSupportedException )
         {
            /////////////////////////////////////////////////////////////////////
            /// Filename contains a colon (:) in the middle of a string.
            /////////////////////////////////////////////////////////////////////
         }
         catch ( System.IO.IOException ex3 )
         {
            /////////////////////////////////////////////////////////////////////
            /// 入出力エラー。
            /////////////////////////////////////////////////////////////////////
            errMsg = ex3.Message;
         }
         catch ( System.Security.SecurityException ex4 )
         {
            /////////////////////////////////////////////////////////////////////
            /// セキュリティ例外。
            /////////////////////////////////////////////////////////////////////
            errMsg = ex4.Message;
         }
         catch ( MalformedLineException ex5 )
         {
            // TextFieldParser raises this for a line it cannot split into delimited fields, for
            // example one with an unbalanced quote.
            errMsg = ex5.Message;
         }
         //////////////////////////////////////////////////////////////////////
         /// AoException
         //////////////////////////////////////////////////////////////////////
         catch ( AoException ex )
         {
            // Both validation failures in the try block arrive here, with messages that start with
            // 1: or 2:.
            errMsg = ex.Message;
         }
         //////////////////////////////////////////////////////////////////////
         /// メッセージを作る。
         //////////////////////////////////////////////////////////////////////
         if ( errMsg != null )
         {
            // Catch blocks that set no message (null name, bad argument, unsupported path) return
            // null without any dialog. The others show a box such as 0:Failed to load CSV
            // file[a.csv]: followed by the message.
            errMsg = "0:Failed to load CSV file[" +
               string.Format( "{0:s}]:", fileName ) +
               errMsg;
            // The s format item has no effect on a string argument, so the file name appears
            // exactly as passed.
            MessageBox.Show(
               errMsg,
               this.Text,
               MessageBoxButtons.OK,
               MessageBoxIcon.Error,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.DefaultDesktopOnly
            );
         }
         // y stays null on every failure path. Callers test for null and leave their stored waves
         // alone in that case.
         result = y;
         return result;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ２列の波形（ソース波形と畳み込み波形）をCSVファイルから読み込みます。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void LoadWaves
      (
         [ In ] string fileName
      )
      {
         string errMsg = null;
         bool f;
         string[] fields;
         double[] waveSource;
         double[] waveConv;
         TextFieldParser csvData = null;
         string[] fields2 = null;
         waveSource = null;
         waveConv = null;
         csvData = null;
         fields = null;

         try
         {
            // Same two-pass scheme as LoadWave, but a row counts only when it has at least two
            // fields and both the first (source) and the second (convolved) parse. Rows that fail
            // either test are skipped in both passes, so the two columns stay aligned by row.
            csvData = new TextFieldParser( fileName, Common.General.shiftJisEncoding );
            csvData.TextFieldType = FieldType.Delimited;
            string[] delimitersFields = new string[] { comma };
            csvData.SetDelimiters( delimitersFields );
         ///////////////////////////////////////////////////////////////////////
         /// 波形の数を決定する。
         ///////////////////////////////////////////////////////////////////////
            double sourceValue;
            double convValue;
            int i = 0;
            while ( csvData.EndOfData == false )
            {
               fields2 = csvData.ReadFields();
               if ( fields2 == null )
               {
                  continue;
               }
               if ( fields2.Length < 2 )
               {
                  continue;
               }
               sourceValue = 0.0;
               convValue = 0.0;
               if ( double.TryParse( fields2[ 0 ], out sourceValue ) == false ||
                    double.TryParse( fields2[ 1 ], out convValue ) == false )
               {
                  continue;
               }
               i++;
            }
            csvData.Close();
            csvData = null;
            // Rows are counted as pairs, so the minimum of 16 applies to the number of pairs.
            if ( i < Deconvolution.minimumWaveLength )
            {
               throw new AoException( "1:Too short waveform's length" );
            }
         ///////////////////////////////////////////////////////////////////////
         /// 波形を格納する配列を作る。
         ///////////////////////////////////////////////////////////////////////
            waveSource = new double[ i ];
            waveConv = new double[ i ];
         ///////////////////////////////////////////////////////////////////////
         /// 波形を配列に格納する。
         ///////////////////////////////////////////////////////////////////////
            i = 0;
            // The second pass fills both arrays at the same index i for each accepted row.
            csvData = new TextFieldParser( fileName, Common.General.shiftJisEncoding );
            csvData.TextFieldType = FieldType.Delimited;
            string[] fields3 = new string[] { comma };
            csvData.SetDelimiters( fields3 );
            while ( csvData.EndOfData == false )
            {
               fields = csvData.ReadFields();
               if ( fields == null )
               {
                  continue;
               }
               if ( fields.Length < 2 )
               {
                  continue;
               }
               convValue = 0.0;
               sourceValue = 0.0;
               if ( double.TryParse( fields[ 0 ], out sourceValue ) == false ||
                    double.TryParse( fields[ 1 ], out convValue ) == false )
               {
                  continue;
               }
               waveSource[ i ] = sourceValue;
               waveConv[ i ] = convValue;
               i++;
            }
            csvData.Close();
            csvData = null;
         ///////////////////////////////////////////////////////////////////////
         /// 全波形が０かどうかをチェックする。
         ///////////////////////////////////////////////////////////////////////
            f = false;
            // Each column is checked on its own. An all-zero source column or an all-zero
            // convolved column rejects the whole file.
            foreach ( double d in waveSource )
            {
               if ( d != 0.0 )
               {
                  f = true;
                  break;
               }
            }
         ///////////////////////////////////////////////////////////////////////
         /// 全波形が０の場合は、
         ///////////////////////////////////////////////////////////////////////
            if ( f == false )
            {
               throw new AoException( "2:Waveform not found(all zero)" );
            }
            f = false;
            foreach ( double d2 in waveConv )
            {
               if ( d2 != 0.0 )
               {
                  f = true;
                  break;
               }
            }
         ///////////////////////////////////////////////////////////////////////
         /// 全波形が０の場合は、
         ///////////////////////////////////////////////////////////////////////
            if ( f == false )
            {
               throw new AoException( "2:Waveform not found(all zero)" );
            }
         ///////////////////////////////////////////////////////////////////////
         /// エラーが無い場合
         ///////////////////////////////////////////////////////////////////////
            sourceWave = waveSource;
            // Both fields are assigned together and only after every check has passed, so any
            // failure leaves the previously held waves in place.
            convWave = waveConv;
         }
         catch ( ArgumentNullException )
         {
         /////////////////////////////////////////////////////////////////////////
         /// The file name is null.
         /////////////////////////////////////////////////////////////////////////
         }
         catch ( ArgumentException )
         {
         /////////////////////////////////////////////////////////////////////////
         /// Cannot Open the CSV data.
         /////////////////////////////////////////////////////////////////////////
         }
         catch ( System.IO.FileNotFoundException ex1 )
         {
         /////////////////////////////////////////////////////////////////////////
         /// Cannot find the specified CSV data.
         /////////////////////////////////////////////////////////////////////////
            errMsg = ex1.Message;
         }
         catch ( PathTooLongException ex2 )
         {
         /////////////////////////////////////////////////////////////////////////
         /// Path name is too long
         /////////////////////////////////////////////////////////////////////////
            errMsg = ex2.Message;
         }
         catch ( NotSupportedException )
         {
         /////////////////////////////////////////////////////////////////////////
         /// Filename contains a colon (:) in the middle of a string.
         /////////////////////////////////////////////////////////////////////////
         }
         catch ( System.IO.IOException ex3 )
         {
         /////////////////////////////////////////////////////////////////////////
         /// 入出力エラー。
         /////////////////////////////////////////////////////////////////////////
            errMsg = ex3.Message;
         }
         catch ( System.Security.SecurityException ex4 )
         {
         /////////////////////////////////////////////////////////////////////////
         /// セキュリティ例外。
         /////////////////////////////////////////////////////////////////////////
            errMsg = ex4.Message;
         }
         catch ( MalformedLineException ex5 )
         {
            errMsg = ex5.Message;
         }
         //////////////////////////////////////////////////////////////////////
         /// AoException
         //////////////////////////////////////////////////////////////////////
         catch ( AoException ex )
         {
            errMsg = ex.Message;
         }
         //////////////////////////////////////////////////////////////////////
         /// メッセージを作る。
         //////////////////////////////////////////////////////////////////////
         if ( errMsg != null )
         {
            // As in LoadWave, only failures that carry a message are reported. This method returns
            // nothing, so callers find out whether it worked by checking the fields.
            errMsg = "0:Failed to load CSV file[" +
               string.Format( "{0:s}]:", fileName ) +
               errMsg;
            MessageBox.Show(
               errMsg,
               this.Text,
               MessageBoxButtons.OK,
               MessageBoxIcon.Error,
               MessageBoxDefaultButton.Button1,
               MessageBoxOptions.DefaultDesktopOnly
            );
         }
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形と畳み込み波形の値の範囲を求めます。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private RangeD GetSourceRange()
      {
         RangeD r;
         RangeD rng1;
         RangeD rng2;
         double upper;
         double lower;
         //////////////////////////////////////////////////////////////////////
         /// 波形範囲を求める。
         //////////////////////////////////////////////////////////////////////
         if ( sourceWave == null )
         {
            // When one wave is missing, the range is the other wave's range. Callers reach this
            // only after confirming that at least one wave is held.
            r = Common.General.GetMinAndMaxValues( convWave );
         }
         else if ( convWave == null )
         {
            r = Common.General.GetMinAndMaxValues( sourceWave );
         }
         else
         {
            // With both waves present, the result is the union of the two ranges: source 0..2 and
            // convolved -1..1.5 give -1..2.
            rng1 = Common.General.GetMinAndMaxValues( sourceWave );
            rng2 = Common.General.GetMinAndMaxValues( convWave );
            upper = rng1.Upper;
            lower = rng1.Lower;
            if ( rng2.Upper > upper )
            {
               upper = rng2.Upper;
            }
            if ( rng2.Lower < lower )
            {
               lower = rng2.Lower;
            }
            r = new RangeD( lower, upper );
         }
         return r;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形の値の範囲を求めます。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private RangeD GetDeconvRange()
      {
         RangeD result;
         // Called only from SetDeconvViewRange, after btnDeconv has filled deconvWave.
         RangeD range = Common.General.GetMinAndMaxValues( deconvWave );
         result = range;
         return result;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形のグラフの表示範囲を設定します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void SetSourceViewRange()
      {
         int decimalPlaces;
         double upper;
         double lower;
         double scale;
         int exponent;
         double step;
         double delta;
         int rounded;
         RangeD range = this.GetSourceRange();
         // A flat wave has zero span. Raising Upper by 1 keeps the later Log10 and the divisions
         // finite.
         if ( range.Difference == 0.0 )
         {
            range.Upper += 1.0;
         }
         // The range is padded by a quarter of its span on each side, leaving headroom above and
         // below the data.
         delta = range.Difference / 4.0;
         lower = range.Lower - delta;
         upper = range.Upper + delta;
         // The spinner increment aims at one hundredth of the padded span. For range 0..2: delta
         // 0.5, lower -0.5, upper 2.5, step 0.03.
         step = ( upper - lower ) / 100.0;
         // The cast truncates toward zero, so Log10(0.03) ≈ -1.52 becomes -1 and the exponent is
         // -2. scale is then 0.01, step/scale is 3, and if Round returns 3 the increment becomes
         // 0.03.
         exponent = (int)( Math.Log10( step ) ) - 1;
         scale = Math.Pow( 10.0, exponent );
         rounded = Common.General.Round( step / scale );
         delta = rounded * scale;
         // Decimal places follow the scale: exponent -2 shows 2 places. The count is clamped at 0
         // for larger steps; a step of 300 gives exponent 1 and 0 places.
         decimalPlaces = -exponent;
         if ( decimalPlaces < 0 )
         {
            decimalPlaces = 0;
         }
         // The bounds are first opened to the whole decimal range. This way the Value assignments
         // below cannot fall outside the old limits, which NumericUpDown rejects with an
         // exception.
         this.numSourceLowerThreshold.Minimum = decimal.MinValue;
         this.numSourceLowerThreshold.Maximum = decimal.MaxValue;
         this.numSourceUpperThreshold.Minimum = decimal.MinValue;
         this.numSourceUpperThreshold.Maximum = decimal.MaxValue;
         // Each assignment raises ValueChanged. The ordering check there compares against the
         // other spinner's current value and increment.
         this.numSourceLowerThreshold.Value = (decimal)lower;
         this.numSourceUpperThreshold.Value = (decimal)upper;
         // Then the bounds are narrowed: lower may range from lower to upper - delta, and upper
         // from lower + delta to upper. At the extremes, at least one increment separates them.
         this.numSourceLowerThreshold.Minimum = (decimal)lower;
         this.numSourceLowerThreshold.Maximum = (decimal)( upper - delta );
         this.numSourceUpperThreshold.Minimum = (decimal)( lower + delta );
         this.numSourceUpperThreshold.Maximum = (decimal)upper;
         this.numSourceLowerThreshold.Increment = (decimal)delta;
         this.numSourceUpperThreshold.Increment = (decimal)delta;
         this.numSourceLowerThreshold.DecimalPlaces = decimalPlaces;
         this.numSourceUpperThreshold.DecimalPlaces = decimalPlaces;
         this.picSourceWaves.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフの表示範囲を設定します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void SetDeconvViewRange()
      {
         int decimalPlaces;
         double upper;
         double lower;
         double scale;
         int exponent;
         double step;
         double delta;
         int rounded;
         // Same computation as SetSourceViewRange, applied to deconvWave and the lower plot's
         // spinners. A zero span is widened by 1 here too.
         RangeD range = this.GetDeconvRange();
         if ( range.Difference == 0.0 )
         {
            range.Upper += 1.0;
         }
         delta = range.Difference / 4.0;
         lower = range.Lower - delta;
         upper = range.Upper + delta;
         step = ( upper - lower ) / 100.0;
         exponent = (int)( Math.Log10( step ) ) - 1;
         scale = Math.Pow( 10.0, exponent );
         rounded = Common.General.Round( step / scale );
         delta = rounded * scale;
         decimalPlaces = -exponent;
         if ( decimalPlaces < 0 )
         {
            decimalPlaces = 0;
         }
         // Bounds are opened before the values are set and narrowed afterwards, for the same
         // reason as in SetSourceViewRange.
         this.numDeconvLowerThreshold.Minimum = decimal.MinValue;
         this.numDeconvLowerThreshold.Maximum = decimal.MaxValue;
         this.numDeconvUpperThreshold.Minimum = decimal.MinValue;
         this.numDeconvUpperThreshold.Maximum = decimal.MaxValue;
         this.numDeconvLowerThreshold.Value = (decimal)lower;
         this.numDeconvUpperThreshold.Value = (decimal)upper;
         this.numDeconvLowerThreshold.Minimum = (decimal)lower;
         this.numDeconvLowerThreshold.Maximum = (decimal)( upper - delta );
         this.numDeconvUpperThreshold.Minimum = (decimal)( lower + delta );
         this.numDeconvUpperThreshold.Maximum = (decimal)upper;
         this.numDeconvLowerThreshold.Increment = (decimal)delta;
         this.numDeconvUpperThreshold.Increment = (decimal)delta;
         this.numDeconvLowerThreshold.DecimalPlaces = decimalPlaces;
         this.numDeconvUpperThreshold.DecimalPlaces = decimalPlaces;
         this.picDeconvWave.Invalidate();
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// ソース波形と畳み込み波形のグラフのビットマップを作ります。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private Bitmap MakeSourceBitmap
      (
         [ In ] Size drawingSize
      )
      {
         int height;
         int width;
         Bitmap bitmap = null;
         IntToIntMap convIntMap = null;
         DblToIntMap drawingIntMap = null;
         Graphics g = null;
         int hergthOfWidth = 0;
         int offsetThick;
         int offsetThinX;
         int offsetThickX;
         int offsetThinY;
         int offsetThickY;
         Pen penConv = null;
         Pen penSource = null;
         g = null;
         Bitmap result;
         // The vertical scale comes from the spinners, not from the data, so moving a spinner
         // zooms the plot without changing any wave.
         decimal upperThreshold = this.numSourceUpperThreshold.Value;
         decimal lowerThreshold = this.numSourceLowerThreshold.Value;
         RangeD drawingRange = new RangeD(
            Convert.ToDouble( lowerThreshold ),
            Convert.ToDouble( upperThreshold )
         );
         // Equal thresholds would give a zero-width range; adding 1 to Upper keeps the
         // value-to-row mapping defined.
         if ( drawingRange.Difference == 0 )
         {
            drawingRange.Upper += 1;
         }
         // This is the sample count mapped across the width. When both waves exist, the convolved
         // wave's length overrides the source's; the load paths keep the two equal in that case.
         hergthOfWidth = 0;
         if ( sourceWave != null )
         {
            hergthOfWidth = sourceWave.Length;
         }
         if ( convWave != null )
         {
            hergthOfWidth = convWave.Length;
         }

         ///////////////////////////////////////////////////////////////////////
         /// 描画用ビットマップを作る。
         ///////////////////////////////////////////////////////////////////////
         width = drawingSize.Width;
         height = drawingSize.Height;
         // A new bitmap is created on every call, sized from the picture box.
         bitmap = new Bitmap( width, height );

         ///////////////////////////////////////////////////////////////////////
         /// ピクセルマップを作る。
         ///////////////////////////////////////////////////////////////////////
         convIntMap = new IntToIntMap(
            new Range( 0, hergthOfWidth - 1 ),
            new Range( 0, width - 1 )
         );

         // Values map to pixel rows 0..height-1 and are flipped below with height - 1 - row, so
         // larger values appear higher. A value mapped to row 0 lands on the bottom row, height-1.
         drawingIntMap = new DblToIntMap(
            drawingRange,
            new Range( 0, height - 1 )
         );

         ///////////////////////////////////////////////////////////////////////
         /// 描写オブジェクトを作る。
         ///////////////////////////////////////////////////////////////////////
         g = Graphics.FromImage( bitmap );

         ///////////////////////////////////////////////////////////////////////
         /// 黒で初期化する。
         ///////////////////////////////////////////////////////////////////////
         g.Clear( Color.Black );

         ///////////////////////////////////////////////////////////////////////
         /// 各波形線を作るオブジェクトを作る。
         ///////////////////////////////////////////////////////////////////////
         penSource = new Pen( Color.FromArgb( 200, Color.Cyan ) );
         // An alpha of 200 out of 255 makes both pens slightly transparent. The convolved wave is
         // drawn second, on top of the source.
         penConv = new Pen( Color.FromArgb( 200, Color.Magenta ) );

         ///////////////////////////////////////////////////////////////////////
         /// ソース波形最初の点を求める。
         ///////////////////////////////////////////////////////////////////////
         if ( sourceWave != null )
         {
            offsetThickX = convIntMap.ThickXToF( 0 );
            offsetThinX = offsetThickX;
            // The first sample only sets the starting point. The loop then draws a segment from
            // each previous point to the next one.
            offsetThickY = height - 1 - drawingIntMap.XToF( sourceWave[ 0 ] );
            offsetThinY = offsetThickY;

            //////////////////////////////////////////////////////////////////
            /// ソース波形の２番目以降の点を求める。
            //////////////////////////////////////////////////////////////////
            for ( int index = 1; index < sourceWave.Length; index++ )
            {
               offsetThickX = convIntMap.ThickXToF( index );
               offsetThickY = height - 1 - drawingIntMap.XToF( sourceWave[ index ] );
               g.DrawLine( penSource, offsetThinX, offsetThinY, offsetThickX, offsetThickY );
               offsetThinX = offsetThickX;
               offsetThinY = offsetThickY;
            }
         }

         ///////////////////////////////////////////////////////////////////////
         /// コンボ波形最初の点を求める。
         ///////////////////////////////////////////////////////////////////////
         if ( convWave != null )
         {
            // offsetThick holds X and then Y for the first point. In the loop it holds X while
            // offsetThickY holds Y.
            offsetThick = convIntMap.ThickXToF( 0 );
            offsetThinX = offsetThick;
            offsetThick = height - 1 - drawingIntMap.XToF( convWave[ 0 ] );
            offsetThinY = offsetThick;

            //////////////////////////////////////////////////////////////////
            /// コンボ波形の２番目以降の点を求める。
            //////////////////////////////////////////////////////////////////
            for ( int index = 1; index < convWave.Length; index++ )
            {
               offsetThick = convIntMap.ThickXToF( index );
               offsetThickY = height - 1 - drawingIntMap.XToF( convWave[ index ] );
               g.DrawLine( penConv, offsetThinX, offsetThinY, offsetThick, offsetThickY );
               offsetThinX = offsetThick;
               offsetThinY = offsetThickY;
            }
         }
         result = bitmap;
         return result;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// デコンボリューション波形のグラフのビットマップを作ります。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private Bitmap MakeDeconvBitmap
      (
         [ In ] Size drawingSize
      )
      {
         int height;
         int width;
         Bitmap bitmap = null;
         IntToIntMap deconvIntMap = null;
         DblToIntMap drawingIntMap = null;
         Graphics g = null;
         Pen pen = null;
         g = null;
         int offsetThickX;
         int offsetThinX;
         int offsetThickY;
         int offsetThinY;
         Bitmap result;
         decimal upperThreshold = this.numDeconvUpperThreshold.Value;
         decimal lowerThreshold = this.numDeconvLowerThreshold.Value;
         RangeD drawingRange = new RangeD(
            Convert.ToDouble( lowerThreshold ),
            Convert.ToDouble( upperThreshold )
         );
         if ( drawingRange.Difference == 0 )
         {
            drawingRange.Upper += 1;
         }
         width = drawingSize.Width;
         height = drawingSize.Height;
         bitmap = new Bitmap( width, height );
         // X maps sample indices 0..Length-1 across the bitmap width.
         deconvIntMap = new IntToIntMap(
            new Range( 0, deconvWave.Length - 1 ),
            new Range( 0, width - 1 )
         );
         drawingIntMap = new DblToIntMap(
            drawingRange,
            new Range( 0, height - 1 )
         );
         g = Graphics.FromImage( bitmap );
         g.Clear( Color.Black );
         // A single yellow polyline, built point to point the same way as the source plot.
         pen = new Pen( Color.Yellow );
         offsetThickX = deconvIntMap.ThickXToF( 0 );
         offsetThinX = offsetThickX;
         offsetThickY = height - 1 - drawingIntMap.XToF( deconvWave[ 0 ] );
         offsetThinY = offsetThickY;
         for ( int index = 1; index < deconvWave.Length; index++ )
         {
            offsetThickX = deconvIntMap.ThickXToF( index );
            offsetThickY = height - 1 - drawingIntMap.XToF( deconvWave[ index ] );
            g.DrawLine( pen, offsetThinX, offsetThinY, offsetThickX, offsetThickY );
            offsetThinX = offsetThickX;
            offsetThinY = offsetThickY;
         }
         result = bitmap;
         return result;
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// フォームを初期化します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      public Deconvolution()
      {
         Assembly assembly = null;
         System.Resources.ResourceManager resources = null;
         bool itWorks = false;

         try {
            sourceWave = null;
            convWave = null;
            deconvWave = null;

            InitializeComponent();
            // Only the upper picture accepts drops; the lower picture's drag handlers do nothing.
            picSourceWaves.AllowDrop = true;

            // Read the embedded icon image from the application's resources.
            assembly = Assembly.GetExecutingAssembly();
            // The resource set name is the assembly name plus .Main, and the icon is read from it
            // under the key ricnTitle.
            resources = new System.Resources.ResourceManager(
               assembly.GetName().Name + resourceFileName,
               assembly
            );
            Icon = (Icon)resources.GetObject( iconResourceName );
            // itWorks becomes true only after every step has succeeded. If anything throws, the
            // finally block disposes the form, and the exception then continues to the caller.
            itWorks = true;
         }
         finally {
            if ( itWorks == false ) {
               base.Dispose( true );
            }
         }
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// コンポーネントを破棄します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void DisposeComponents()
      {
         // components is created in InitializeComponent and holds the tooltip. The null test
         // covers a form whose construction failed before that point.
         if ( this.components != null ) {
            this.components.Dispose();
         }
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private void InitializeComponent()
      {
         components = new System.ComponentModel.Container();
         this.tolMain = new System.Windows.Forms.ToolStripContainer();
         this.splMain = new System.Windows.Forms.SplitContainer();
         this.numDeconvLowerThreshold = new System.Windows.Forms.NumericUpDown();
         this.numDeconvUpperThreshold = new System.Windows.Forms.NumericUpDown();
         this.numSourceLowerThreshold = new System.Windows.Forms.NumericUpDown();
         this.numSourceUpperThreshold = new System.Windows.Forms.NumericUpDown();
         this.picDeconvWave = new System.Windows.Forms.PictureBox();
         this.picSourceWaves = new System.Windows.Forms.PictureBox();
         this.btnConv = new System.Windows.Forms.Button();
         this.numSn = new System.Windows.Forms.NumericUpDown();
         this.lblSn = new System.Windows.Forms.Label();
         this.btnLoadWaves = new System.Windows.Forms.Button();
         this.btnDeconv = new System.Windows.Forms.Button();
         this.btnSaveWaves = new System.Windows.Forms.Button();
         this.btnLoadConvWave = new System.Windows.Forms.Button();
         this.btnLoadSourceWave = new System.Windows.Forms.Button();
         this.btnExit = new System.Windows.Forms.Button();
         this.mnuMainMenu = new System.Windows.Forms.MenuStrip();
         this.itmFile = new System.Windows.Forms.ToolStripMenuItem();
         this.itmExit = new System.Windows.Forms.ToolStripMenuItem();
         this.itmHelp = new System.Windows.Forms.ToolStripMenuItem();
         this.itmViewHelp = new System.Windows.Forms.ToolStripMenuItem();
         this.itmAboutVersion = new System.Windows.Forms.ToolStripMenuItem();
         this.tipDeconvolution = new System.Windows.Forms.ToolTip(this.components);
         this.tolMain.ContentPanel.SuspendLayout();
         this.tolMain.TopToolStripPanel.SuspendLayout();
         this.tolMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splMain)).BeginInit();
         this.splMain.Panel1.SuspendLayout();
         this.splMain.Panel2.SuspendLayout();
         this.splMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numDeconvLowerThreshold)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numDeconvUpperThreshold)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numSourceLowerThreshold)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numSourceUpperThreshold)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.picDeconvWave)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.picSourceWaves)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numSn)).BeginInit();
         this.mnuMainMenu.SuspendLayout();
         this.SuspendLayout();
         // 
         // tolMain
         // 
      /////////////////////////////////////////////////////////////////////////
      /// メイン・メニュー・バーを含む。
      /////////////////////////////////////////////////////////////////////////
		this.tolMain.ContentPanel.Controls.Add( this.splMain );
      this.tolMain.ContentPanel.Size = new System.Drawing.Size( 784, 537 );
      this.tolMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tolMain.Location = new System.Drawing.Point( 0, 0 );
      this.tolMain.Name = "tolMain";
      this.tolMain.Size = new System.Drawing.Size( 784, 561 );
      this.tolMain.TabIndex = 6;
      this.tolMain.Text = "toolStripContainer1";
      this.tolMain.TopToolStripPanel.Controls.Add( this.mnuMainMenu );
         // 
         // splMain
         // 
      this.splMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.splMain.IsSplitterFixed = true;
      this.splMain.Location = new System.Drawing.Point( 0, 0 );
      this.splMain.Name = "splMain";
      this.splMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
		// 
		// splMain.Panel1
		// 
      this.splMain.Panel1.Controls.Add( this.numDeconvLowerThreshold );
      this.splMain.Panel1.Controls.Add( this.numDeconvUpperThreshold );
      this.splMain.Panel1.Controls.Add( this.numSourceLowerThreshold );
      this.splMain.Panel1.Controls.Add( this.numSourceUpperThreshold );
      this.splMain.Panel1.Controls.Add( this.picDeconvWave );
      this.splMain.Panel1.Controls.Add( this.picSourceWaves );
      this.splMain.Panel1.Layout += new System.Windows.Forms.LayoutEventHandler( this.splMain_Panel1_Layout );
		// 
		// splMain.Panel2
		// 
      this.splMain.Panel2.Controls.Add( this.btnConv );
      this.splMain.Panel2.Controls.Add( this.numSn );
      this.splMain.Panel2.Controls.Add( this.lblSn );
      this.splMain.Panel2.Controls.Add( this.btnLoadWaves );
      this.splMain.Panel2.Controls.Add( this.btnDeconv );
      this.splMain.Panel2.Controls.Add( this.btnSaveWaves );
      this.splMain.Panel2.Controls.Add( this.btnLoadConvWave );
      this.splMain.Panel2.Controls.Add( this.btnLoadSourceWave );
      this.splMain.Panel2.Controls.Add( this.btnExit );
      this.splMain.Panel2.Layout += new System.Windows.Forms.LayoutEventHandler( this.splMain_Panel2_Layout );
      this.splMain.Size = new System.Drawing.Size( 784, 537 );
      this.splMain.SplitterDistance = 376;
      this.splMain.TabIndex = 0;
         // 
         // numDeconvLowerThreshold
         // 
      this.numDeconvLowerThreshold.DecimalPlaces = 3;
      this.numDeconvLowerThreshold.Increment = new decimal( new int[] { 1, 0, 0, 196608 } );
      this.numDeconvLowerThreshold.Location = new System.Drawing.Point( 3, 350 );
      this.numDeconvLowerThreshold.Maximum = new decimal( new int[] { 10000000, 0, 0, 0 } );
      this.numDeconvLowerThreshold.Minimum = new decimal( new int[] { 10000000, 0, 0, -2147483648 } );
      this.numDeconvLowerThreshold.Name = "numDeconvLowerThreshold";
      this.numDeconvLowerThreshold.Size = new System.Drawing.Size( 90, 19 );
      this.numDeconvLowerThreshold.TabIndex = 3;
      this.numDeconvLowerThreshold.ValueChanged += new System.EventHandler( this.numDeconvLowerThreshold_ValueChanged );
         // 
         // numDeconvUpperThreshold
         // 
      this.numDeconvUpperThreshold.DecimalPlaces = 3;
      this.numDeconvUpperThreshold.Increment = new decimal( new int[] { 1, 0, 0, 196608 } );
      this.numDeconvUpperThreshold.Location = new System.Drawing.Point( 3, 190 );
      this.numDeconvUpperThreshold.Maximum = new decimal( new int[] { 10000000, 0, 0, 0 } );
      this.numDeconvUpperThreshold.Minimum = new decimal( new int[] { 10000000, 0, 0, -2147483648 } );
      this.numDeconvUpperThreshold.Name = "numDeconvUpperThreshold";
      this.numDeconvUpperThreshold.Size = new System.Drawing.Size( 90, 19 );
      this.numDeconvUpperThreshold.TabIndex = 2;
      this.numDeconvUpperThreshold.Value = new decimal( new int[] { 10, 0, 0, 0 } );
      this.numDeconvUpperThreshold.ValueChanged += new System.EventHandler( this.numDeconvUpperThreshold_ValueChanged );
         // 
         // numSourceLowerThreshold
         // 
      this.numSourceLowerThreshold.DecimalPlaces = 3;
      this.numSourceLowerThreshold.Increment = new decimal( new int[] { 1, 0, 0, 196608 } );
      this.numSourceLowerThreshold.Location = new System.Drawing.Point( 3, 170 );
      this.numSourceLowerThreshold.Maximum = new decimal( new int[] { 10000000, 0, 0, 0 } );
      this.numSourceLowerThreshold.Minimum = new decimal( new int[] { 10000000, 0, 0, -2147483648 } );
      this.numSourceLowerThreshold.Name = "numSourceLowerThreshold";
      this.numSourceLowerThreshold.Size = new System.Drawing.Size( 90, 19 );
      this.numSourceLowerThreshold.TabIndex = 1;
      this.numSourceLowerThreshold.ValueChanged += new System.EventHandler( this.numSourceLowerThreshold_ValueChanged );
         // 
         // numSourceUpperThreshold
         // 
      this.numSourceUpperThreshold.DecimalPlaces = 3;
      this.numSourceUpperThreshold.Increment = new decimal( new int[] { 1, 0, 0, 196608 } );
      this.numSourceUpperThreshold.Location = new System.Drawing.Point( 3, 3 );
      this.numSourceUpperThreshold.Maximum = new decimal( new int[] { 10000000, 0, 0, 0 } );
      this.numSourceUpperThreshold.Minimum = new decimal( new int[] { 10000000, 0, 0, -2147483648 } );
      this.numSourceUpperThreshold.Name = "numSourceUpperThreshold";
      this.numSourceUpperThreshold.Size = new System.Drawing.Size( 90, 19 );
      this.numSourceUpperThreshold.TabIndex = 0;
      this.numSourceUpperThreshold.Value = new decimal( new int[] { 10, 0, 0, 0 } );
      this.numSourceUpperThreshold.ValueChanged += new System.EventHandler( this.numSourceUpperThreshold_ValueChanged );
         // 
         // picDeconvWave
         // 
      this.picDeconvWave.Location = new System.Drawing.Point( 93, 190 );
      this.picDeconvWave.Name = "picDeconvWave";
      this.picDeconvWave.Size = new System.Drawing.Size( 685, 180 );
      this.picDeconvWave.TabIndex = 1;
      this.picDeconvWave.TabStop = false;
      this.tipDeconvolution.SetToolTip( this.picDeconvWave, "Deconv.: Yellow" );
      this.picDeconvWave.DragDrop += new System.Windows.Forms.DragEventHandler( this.picDeconvWave_DragDrop );
      this.picDeconvWave.DragEnter += new System.Windows.Forms.DragEventHandler( this.picDeconvWave_DragEnter );
      this.picDeconvWave.Paint += new System.Windows.Forms.PaintEventHandler( this.picDeconvWave_Paint );
         // 
         // picSourceWaves
         // 
      this.picSourceWaves.Location = new System.Drawing.Point( 93, 3 );
      this.picSourceWaves.Name = "picSourceWaves";
      this.picSourceWaves.Size = new System.Drawing.Size( 685, 185 );
      this.picSourceWaves.TabIndex = 0;
      this.picSourceWaves.TabStop = false;
      this.tipDeconvolution.SetToolTip( this.picSourceWaves, "Source(f): Cyan, Conv(m).: Magenta" );
      this.picSourceWaves.DragDrop += new System.Windows.Forms.DragEventHandler( this.picSourceWaves_DragDrop );
      this.picSourceWaves.DragEnter += new System.Windows.Forms.DragEventHandler( this.picSourceWaves_DragEnter );
      this.picSourceWaves.Paint += new System.Windows.Forms.PaintEventHandler( this.picSourceWaves_Paint );
         // 
         // btnConv
         // 
      this.btnConv.Location = new System.Drawing.Point( 70, 120 );
      this.btnConv.Name = "btnConv";
      this.btnConv.Size = new System.Drawing.Size( 120, 23 );
      this.btnConv.TabIndex = 3;
      this.btnConv.Text = "Conv";
      this.btnConv.UseVisualStyleBackColor = true;
	  this.btnConv.Visible = false;
      this.btnConv.Click += new System.EventHandler( this.btnConv_Click );
         // 
         // numSn
         // 
      this.numSn.Location = new System.Drawing.Point( 315, 34 );
      this.numSn.Name = "numSn";
      this.numSn.Size = new System.Drawing.Size( 50, 19 );
      this.numSn.TabIndex = 5;
      this.numSn.Value = new decimal( new int[] { 40, 0, 0, 0 } );
         // 
         // lblSn
         // 
      this.lblSn.AutoSize = true;
      this.lblSn.Location = new System.Drawing.Point( 255, 36 );
      this.lblSn.Name = "lblSn";
      this.lblSn.Size = new System.Drawing.Size( 50, 12 );
      this.lblSn.TabIndex = 4;
      this.lblSn.Text = "&S/N[dB]:";
         // 
         // btnLoadWaves
         // 
      this.btnLoadWaves.Location = new System.Drawing.Point( 70, 31 );
      this.btnLoadWaves.Name = "btnLoadWaves";
      this.btnLoadWaves.Size = new System.Drawing.Size( 120, 23 );
      this.btnLoadWaves.TabIndex = 0;
      this.btnLoadWaves.Text = "Load &Waves...";
      this.tipDeconvolution.SetToolTip( this.btnLoadWaves, "Source(f): Cyan, Conv(m).: Magenta" );
      this.btnLoadWaves.UseVisualStyleBackColor = true;
      this.btnLoadWaves.Click += new System.EventHandler( this.btnLoadWaves_Click );
         // 
         // btnDeconv
         // 
      this.btnDeconv.Enabled = false;
      this.btnDeconv.Location = new System.Drawing.Point( 250, 60 );
      this.btnDeconv.Name = "btnDeconv";
      this.btnDeconv.Size = new System.Drawing.Size( 120, 23 );
      this.btnDeconv.TabIndex = 6;
      this.btnDeconv.Text = "&Deconv.";
      this.tipDeconvolution.SetToolTip( this.btnDeconv, "Wiener Deconvolution" );
      this.btnDeconv.UseVisualStyleBackColor = true;
      this.btnDeconv.Click += new System.EventHandler( this.btnDeconv_Click );
         // 
         // btnSaveWaves
         // 
      this.btnSaveWaves.Enabled = false;
      this.btnSaveWaves.Location = new System.Drawing.Point( 250, 89 );
      this.btnSaveWaves.Name = "btnSaveWaves";
      this.btnSaveWaves.Size = new System.Drawing.Size( 120, 23 );
      this.btnSaveWaves.TabIndex = 7;
      this.btnSaveWaves.Text = "&Save Waves...";
      this.btnSaveWaves.UseVisualStyleBackColor = true;
      this.btnSaveWaves.Click += new System.EventHandler( this.btnSaveWaves_Click );
         // 
         // btnLoadConvWave
         // 
      this.btnLoadConvWave.Location = new System.Drawing.Point( 70, 90 );
      this.btnLoadConvWave.Name = "btnLoadConvWave";
      this.btnLoadConvWave.Size = new System.Drawing.Size( 120, 23 );
      this.btnLoadConvWave.TabIndex = 2;
      this.btnLoadConvWave.Text = "Load &Conv. Wave...";
      this.tipDeconvolution.SetToolTip( this.btnLoadConvWave, "Conv(m): magenta" );
      this.btnLoadConvWave.UseVisualStyleBackColor = true;
      this.btnLoadConvWave.Click += new System.EventHandler( this.btnLoadConvWave_Click );
         // 
         // btnLoadSourceWave
         // 
      this.btnLoadSourceWave.Location = new System.Drawing.Point( 70, 60 );
      this.btnLoadSourceWave.Name = "btnLoadSourceWave";
      this.btnLoadSourceWave.Size = new System.Drawing.Size( 120, 23 );
      this.btnLoadSourceWave.TabIndex = 1;
      this.btnLoadSourceWave.Text = "Load &Source Wave...";
      this.tipDeconvolution.SetToolTip( this.btnLoadSourceWave, "Source(f): Cyan" );
      this.btnLoadSourceWave.UseVisualStyleBackColor = true;
      this.btnLoadSourceWave.Click += new System.EventHandler( this.btnLoadSourceWave_Click );
         // 
         // btnExit
         // 
      this.btnExit.Location = new System.Drawing.Point( 620, 110 );
      this.btnExit.Name = "btnExit";
      this.btnExit.Size = new System.Drawing.Size( 100, 23 );
      this.btnExit.TabIndex = 8;
      this.btnExit.Text = "&Exit";
      this.btnExit.UseVisualStyleBackColor = true;
      this.btnExit.Click += new System.EventHandler( this.btnExit_Click );
         // 
         // mnuMainMenu
         // 
      this.mnuMainMenu.Dock = System.Windows.Forms.DockStyle.None;
      this.mnuMainMenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.itmFile,
            this.itmHelp} );
      this.mnuMainMenu.Location = new System.Drawing.Point( 0, 0 );
      this.mnuMainMenu.Name = "mnuMainMenu";
      this.mnuMainMenu.Size = new System.Drawing.Size( 784, 24 );
      this.mnuMainMenu.TabIndex = 0;
         // 
         // itmFile
         // 
      this.itmFile.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.itmExit} );
      this.itmFile.Name = "itmFile";
      this.itmFile.Size = new System.Drawing.Size( 37, 20 );
      this.itmFile.Text = "&File";
         // 
         // itmExit
         // 
      this.itmExit.Name = "itmExit";
      this.itmExit.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4;
      this.itmExit.Size = new System.Drawing.Size( 135, 22 );
      this.itmExit.Text = "E&xit";
      this.itmExit.Click += new System.EventHandler(this.btnExit_Click);
         // 
         // itmHelp
         // 
      this.itmHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmViewHelp,
            this.itmAboutVersion});
      this.itmHelp.Name = "itmHelp";
      this.itmHelp.Size = new System.Drawing.Size( 44, 20 );
      this.itmHelp.Text = "&Help";
         // 
         // itmViewHelp
         // 
      this.itmViewHelp.Name = "itmViewHelp";
      this.itmViewHelp.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1;
      this.itmViewHelp.Size = new System.Drawing.Size( 222, 22 );
      this.itmViewHelp.Text = "&View Help...";
      this.itmViewHelp.Click += new System.EventHandler(this.itmViewHelp_Click);
         // 
         // itmAboutVersion
         // 
      this.itmAboutVersion.Name = "itmAboutVersion";
      this.itmAboutVersion.Size = new System.Drawing.Size( 222, 22 );
      this.itmAboutVersion.Text = "&About Version Information...";
      this.itmAboutVersion.Click += new System.EventHandler(this.itmAboutVersion_Click);
         // 
         // Deconvolution
         // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size( 784, 561 );
      this.Controls.Add( this.tolMain );
      this.MinimumSize = new System.Drawing.Size( 800, 600 );
      this.Name = "Deconvolution";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Deconvolution";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Deconvolution_FormClosing);
      this.Load += new System.EventHandler(this.Deconvolution_Load);
      this.tolMain.ContentPanel.ResumeLayout( false );
      this.tolMain.TopToolStripPanel.ResumeLayout( false );
      this.tolMain.TopToolStripPanel.PerformLayout();
      this.tolMain.ResumeLayout( false );
      this.tolMain.PerformLayout();
      this.splMain.Panel1.ResumeLayout( false );
      this.splMain.Panel2.ResumeLayout( false );
      this.splMain.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splMain)).EndInit();
      this.splMain.ResumeLayout( false );
      ((System.ComponentModel.ISupportInitialize)(this.numDeconvLowerThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numDeconvUpperThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSourceLowerThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSourceUpperThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.picDeconvWave)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.picSourceWaves)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numSn)).EndInit();
      this.mnuMainMenu.ResumeLayout( false );
      this.mnuMainMenu.PerformLayout();
      this.ResumeLayout(false);
      }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 保存するCSVファイルの列見出しを初期化します。
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      static Deconvolution()
      {
         // Header order matches the array order in btnSaveWaves: f for sourceWave, m for convWave,
         // s for deconvWave.
         columnHeaders = new string[]
         {
            "f",
            "m",
            "s"
         };
      }

      ///////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 明示的な既定のコンストラクタを抑制するのに役立ちます。
      /// このタイプは以降インスタンス化できません。
      /// </summary>
      ///////////////////////////////////////////////////////////////////////////
      private abstract class PrivateDefault
      {
       }

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// CSV形式のテキスト・ファイルの名前拡張子フィルターです。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const string fileDialogFilter = "CSV (*.csv)|*.csv";

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// このアプリ内のリソース・ファイルの名称です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const string resourceFileName = ".Main";

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// このアプリ内のアイコン・リソースを識別する名称です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const string iconResourceName = "ricnTitle";

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// データ件数の最低制限値です。
      /// </summary>
      /// <remarks>
      ///     Created at 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const int minimumWaveLength = 16;

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// CSVファイルの区切り文字です。
      /// </summary>
      /// <remarks>
      ///     Data : 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const string comma = ",";

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// 名前拡張子のピリオドに続く文字列です。
      /// </summary>
      /// <remarks>
      ///     Data : 15.Oct.2017
      /// </remarks>
      //////////////////////////////////////////////////////////////////////////
      private const string csvExtension = ".csv";

      //////////////////////////////////////////////////////////////////////////
      private static readonly string[] columnHeaders;
        
      //////////////////////////////////////////////////////////////////////////
      private const string japanCulture = "ja-JP";

      //////////////////////////////////////////////////////////////////////////
      private const string jpManualFileName = "Deconvolution_Manual.pdf";

      //////////////////////////////////////////////////////////////////////////
      private const string enManualFileName = "Deconvolution_Manual_en.pdf";

      //////////////////////////////////////////////////////////////////////////
      private double[] sourceWave;

      //////////////////////////////////////////////////////////////////////////
      private double[] convWave;

      //////////////////////////////////////////////////////////////////////////
      private double[] deconvWave;

      //////////////////////////////////////////////////////////////////////////
      /// <summary>
      /// Required designer variable.
      /// </summary>
      //////////////////////////////////////////////////////////////////////////
      private System.ComponentModel.IContainer components;

      //////////////////////////////////////////////////////////////////////////
      private System.Windows.Forms.ToolStripContainer tolMain;
        /// <summary>
        /// Horizontal split: Panel1 on top holds both plots and their spinners, and Panel2 below
        /// holds the buttons. The splitter is fixed, and Panel2 keeps its height when the window is
        /// resized.
        /// </summary>
        private System.Windows.Forms.SplitContainer splMain;
        private System.Windows.Forms.NumericUpDown numDeconvLowerThreshold;
        private System.Windows.Forms.NumericUpDown numDeconvUpperThreshold;
        /// <summary>
        /// The source lower and upper spinners bound the upper plot's vertical range.
        /// SetSourceViewRange resets them after each load.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numSourceLowerThreshold;
        private System.Windows.Forms.NumericUpDown numSourceUpperThreshold;
        private System.Windows.Forms.PictureBox picDeconvWave;
        /// <summary>
        /// Upper picture: source in cyan, convolved in magenta. It is the only drop target.
        /// </summary>
        private System.Windows.Forms.PictureBox picSourceWaves;
        /// <summary>
        /// Disabled until EnableButtons finds a result with the same length as the source.
        /// </summary>
        private System.Windows.Forms.Button btnSaveWaves;
        private System.Windows.Forms.Button btnLoadConvWave;
        private System.Windows.Forms.Button btnLoadSourceWave;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.MenuStrip mnuMainMenu;
        private System.Windows.Forms.ToolStripMenuItem itmFile;
        private System.Windows.Forms.ToolStripMenuItem itmExit;
        private System.Windows.Forms.ToolStripMenuItem itmHelp;
        private System.Windows.Forms.ToolStripMenuItem itmViewHelp;
        private System.Windows.Forms.ToolTip tipDeconvolution;
        /// <summary>
        /// Enabled only while both input waves are held.
        /// </summary>
        private System.Windows.Forms.Button btnDeconv;
        private System.Windows.Forms.Button btnLoadWaves;
        /// <summary>
        /// S/N in decibels, 40 by default, read by btnDeconv each time it runs.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numSn;
        private System.Windows.Forms.Label lblSn;
        /// <summary>
        /// Hidden by the designer; its handler builds the fixed test signals.
        /// </summary>
        private System.Windows.Forms.Button btnConv;
      private System.Windows.Forms.ToolStripMenuItem itmAboutVersion;
      //////////////////////////////////////////////////////////////////////////
   }
}
/////////////////////////////////////////////////////////////////////////////
/// End of File
/////////////////////////////////////////////////////////////////////////////
