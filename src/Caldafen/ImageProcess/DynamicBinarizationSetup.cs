/*
 * Lets the user choose a square window size and a threshold for dynamic binarization and sends
 * both to the DynamicBinarizationChangedEventHandler passed to the constructor. A track bar and a
 * numeric box show the same threshold. Each one's ValueChanged handler copies its value into the
 * other, and the onlyViewUpdate flag stops that copy from echoing back. Apply turns the selected
 * list index into a WindowSize, raises the handler and then enables OK. OK and Cancel close the
 * dialog with the matching DialogResult.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess
{
    //--------------------------------------------------------------------------------------------------------------------------------------------------------

    public class DynamicBinarizationSetup : Form
    {
        private Button btnCancel;
        private Button btnOk;
        private Button btnApply;
        private NumericUpDown numThreshold;
        private ToolTip tipDynamicBinarizationSetup;
        private TrackBar trkThreshold;
        private ComboBox cmbWindowSize;
        private Label lblWindowSize;

        /// <summary>
        /// Set only from the constructor argument; the event that wraps it is private, so outside
        /// code cannot add subscribers.
        /// </summary>
        private DynamicBinarizationChangedEventHandler OnDynamicBinarizationChanged_;

        /// <summary>
        /// True while one threshold control is being written from the other, or while the
        /// constructor sets defaults; both ValueChanged handlers return at once while it is set.
        /// </summary>
        private bool onlyViewUpdate;

        private IContainer components;

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        private event DynamicBinarizationChangedEventHandler OnDynamicBinarizationChanged
        {
            add
            {
                OnDynamicBinarizationChanged_ += value;
            }
            remove
            {
                OnDynamicBinarizationChanged_ -= value;
            }
        }

        private void raise_OnDynamicBinarizationChanged( [In] WindowSize windowSize, [In] double threshold )
        {
            // There is no null check here, so the constructor's handler must not be null by the
            // time Apply is clicked.
            OnDynamicBinarizationChanged_( windowSize, threshold );
        }

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        private abstract class PrivateDefault
        {
            public const bool onlyViewUpdate = false;
        }

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        private abstract class ViewFeature
        {
            public static readonly NumericUpDownFeature numThreshold =
                new NumericUpDownFeature( ColorMapBar.thresholdRange, 0.01, 2 );

            /// <summary>
            /// Built from the numeric feature, so GetValue and SetValue convert track bar positions
            /// on the same threshold scale as the numeric box.
            /// </summary>
            public static readonly TrackBarFeature trkThreshold = new TrackBarFeature( numThreshold );
            /// <summary>
            /// Index 3 in the list is the "9x9" entry.
            /// </summary>
            public const int defaultIndexOfWindowSize = 3;
            public const double defaultThreshold = 50;
        }

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        private void cmbWindowSize_SelectedIndexChanged( [In] object sender, [In] EventArgs e )
        {

        }

        /// <summary>
        /// For example, dragging the bar sets the flag and writes the converted value into
        /// numThreshold. That control's own ValueChanged then returns early instead of writing back
        /// to the bar.
        /// </summary>
        private void trkThreshold_ValueChanged( [In] object sender, [In] EventArgs e )
        {
            if ( onlyViewUpdate )
                return;

            onlyViewUpdate = true;
            decimal threshold = (decimal)ViewFeature.trkThreshold.GetValue( trkThreshold );
            numThreshold.Value = threshold;
            onlyViewUpdate = false;
        }

        private void numThreshold_ValueChanged( [In] object sender, [In] EventArgs e )
        {
            if ( onlyViewUpdate )
                return;

            onlyViewUpdate = true;
            decimal threshold = numThreshold.Value;
            ViewFeature.trkThreshold.SetValue( trkThreshold, (double)threshold );
            onlyViewUpdate = false;
        }

        private void btnApply_Click( [In] object sender, [In] EventArgs e )
        {
            Cursor before = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            int windowSizeValue = cmbWindowSize.SelectedIndex;
            // The list holds odd sizes starting at 3x3 in steps of 2, so index i gives edge length
            // 2i + 3. Index 0 gives 3, index 3 gives 9, and the last index, 23, gives 49.
            WindowSize windowSize = (WindowSize)(windowSizeValue * 2 + 3);
            decimal threshold = numThreshold.Value;
            raise_OnDynamicBinarizationChanged( windowSize, (double)threshold );

            Cursor.Current = before;

            // OK becomes usable only after at least one Apply.
            btnOk.Enabled = true;
        }

        private void btnCancel_Click( [In] object sender, [In] EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
            Close( );
        }

        private void btnOk_Click( [In] object sender, [In] EventArgs e )
        {
            DialogResult = DialogResult.OK;
            Close( );
        }

        public DynamicBinarizationSetup( [In] DynamicBinarizationChangedEventHandler OnDynamicBinarizationChangedHandler )
        {
            bool isOK = false;

            try
            {
                OnDynamicBinarizationChanged_ = OnDynamicBinarizationChangedHandler;

                onlyViewUpdate = false;

                InitializeComponent( );

                cmbWindowSize.SelectedIndex = ViewFeature.defaultIndexOfWindowSize;

                // Keeps both sync handlers quiet while the features and defaults are applied; both
                // controls are then set explicitly below.
                onlyViewUpdate = true;

                // The features are applied before the default of 50 is assigned. The designer's
                // Maximum of 30 would make NumericUpDown reject 50 if that range were left as is.
                ViewFeature.numThreshold.Set( numThreshold, tipDynamicBinarizationSetup );
                ViewFeature.trkThreshold.Set( trkThreshold );

                decimal threshold = (decimal)ViewFeature.defaultThreshold;
                numThreshold.Value = threshold;
                ViewFeature.trkThreshold.SetValue( trkThreshold, ViewFeature.defaultThreshold );

                onlyViewUpdate = false;

                isOK = true;
            }
            finally
            {
                // On a failed construction, the partly built form is disposed through base.Dispose
                // before the exception continues.
                if ( !isOK )
                {
                    base.Dispose( true );
                }
            }
        }

        private void DisposeComponents( )
        {
            IContainer container = components;
            if ( container != null )
            {
                container.Dispose( );
            }
        }

        private void InitializeComponent( )
        {
            components = new Container( );
            btnCancel = new Button( );
            btnOk = new Button( );
            btnApply = new Button( );
            numThreshold = new NumericUpDown( );
            trkThreshold = new TrackBar( );
            tipDynamicBinarizationSetup = new ToolTip( components );
            cmbWindowSize = new ComboBox( );
            lblWindowSize = new Label( );
            ( (ISupportInitialize)numThreshold ).BeginInit( );
            ( (ISupportInitialize)trkThreshold ).BeginInit( );
            SuspendLayout( );
            //
            // btnCancel
            //
            btnCancel.Location = new Point( 120, 125 );
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size( 100, 23 );
            btnCancel.TabIndex = 5;
            btnCancel.Text = "&Cancel";
            btnCancel.UseCompatibleTextRendering = true;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler( btnCancel_Click );
            //
            // btnOk
            //
            btnOk.Enabled = false;
            btnOk.Location = new Point( 225, 125 );
            btnOk.Name = "btnOk";
            btnOk.Size = new Size( 100, 23 );
            btnOk.TabIndex = 6;
            btnOk.Text = "&OK";
            btnOk.UseCompatibleTextRendering = true;
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler( btnOk_Click );
            //
            // btnApply
            //
            btnApply.Location = new Point( 200, 80 );
            btnApply.Name = "btnApply";
            btnApply.Size = new Size( 100, 23 );
            btnApply.TabIndex = 4;
            btnApply.Text = "&Apply";
            btnApply.UseCompatibleTextRendering = true;
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += new EventHandler( btnApply_Click );
            //
            // numThreshold
            //
            numThreshold.DecimalPlaces = 1;
            numThreshold.Increment = new decimal( new int[] { 1, 0, 0, 65536 } );
            numThreshold.Location = new Point( 230, 50 );
            numThreshold.Maximum = new decimal( new int[] { 30, 0, 0, 0 } );
            numThreshold.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
            numThreshold.Name = "numThreshold";
            numThreshold.Size = new Size( 70, 19 );
            numThreshold.TabIndex = 3;
            numThreshold.Value = new decimal( new int[] { 10, 0, 0, 0 } );
            numThreshold.ValueChanged += new EventHandler( numThreshold_ValueChanged );
            //
            // trkThreshold
            //
            trkThreshold.AutoSize = false;
            trkThreshold.Location = new Point( 20, 50 );
            trkThreshold.Name = "trkThreshold";
            trkThreshold.Size = new Size( 200, 30 );
            trkThreshold.TabIndex = 2;
            tipDynamicBinarizationSetup.SetToolTip( trkThreshold, "Threshold Level(%)" );
            trkThreshold.ValueChanged += new EventHandler( trkThreshold_ValueChanged );
            //
            // cmbWindowSize
            //
            cmbWindowSize.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbWindowSize.FormattingEnabled = true;
            cmbWindowSize.Items.AddRange( new object[] {
                "3x3",
                "5x5",
                "7x7",
                "9x9",
                "11x11",
                "13x13",
                "15x15",
                "17x17",
                "19x19",
                "21x21",
                "23x23",
                "25x25",
                "27x27",
                "29x29",
                "31x31",
                "33x33",
                "35x35",
                "37x37",
                "39x39",
                "41x41",
                "43x43",
                "45x45",
                "47x47",
                "49x49" } );
            cmbWindowSize.Location = new Point( 100, 20 );
            cmbWindowSize.Name = "cmbWindowSize";
            cmbWindowSize.Size = new Size( 90, 20 );
            cmbWindowSize.TabIndex = 1;
            cmbWindowSize.SelectedIndexChanged += new EventHandler( cmbWindowSize_SelectedIndexChanged );
            //
            // lblWindowSize
            //
            lblWindowSize.AutoSize = true;
            lblWindowSize.Location = new Point( 20, 23 );
            lblWindowSize.Name = "lblWindowSize";
            lblWindowSize.Size = new Size( 70, 12 );
            lblWindowSize.TabIndex = 0;
            lblWindowSize.Text = "&Window Size:";
            //
            // DynamicBinarizationSetup
            //
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size( 344, 162 );
            ControlBox = false;
            Controls.Add( lblWindowSize );
            Controls.Add( cmbWindowSize );
            Controls.Add( btnCancel );
            Controls.Add( btnOk );
            Controls.Add( btnApply );
            Controls.Add( numThreshold );
            Controls.Add( trkThreshold );
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "DynamicBinarizationSetup";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Dynamic Binarization Setup";
            ( (ISupportInitialize)numThreshold ).EndInit( );
            ( (ISupportInitialize)trkThreshold ).EndInit( );
            ResumeLayout( false );
            PerformLayout( );
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool A_0 )
        {
            // With disposing true, the container holding the tooltip is released, then base
            // disposal runs in a finally block so it still happens if that throws.
            if ( A_0 )
            {
                try
                {
                    DisposeComponents( );
                }
                finally
                {
                    base.Dispose( true );
                }
            }
            else
            {
                base.Dispose( false );
            }
        }
    }
}
