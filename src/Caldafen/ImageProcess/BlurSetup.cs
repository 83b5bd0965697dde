/*
 * Lets the user pick a sigma between 0.1 and 50 and push it to a SigmaChangedEventHandler. The
 * constructor stores the caller's handler as the first subscriber. Apply raises the handler with
 * the current value and only then enables OK. OK and Cancel close the dialog with the matching
 * DialogResult.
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

    public class BlurSetup : Form
    {
        private Label lblSigma;
        private NumericUpDown numSigma;
        private Button btnApply;
        private Button btnCancel;
        private ToolTip tipBlurSetup;
        private Button btnOk;

        private SigmaChangedEventHandler OnSigmaChanged_;

        /// <summary>
        /// Owns the tooltip, which is created with this container, and is released by
        /// DisposeComponents.
        /// </summary>
        private IContainer components;

        //--------------------------------------------------------------------------------------------------------------------------------------------------------

        private abstract class ViewFeature
        {
            public static readonly NumericUpDownFeature numSigma;

            //----------------------------------------------------------------------------------------------------------------------------------------------------

            static ViewFeature( )
            {
                // Built once by the static constructor and shared by every dialog instance.
                RangeD sigmaRange = new RangeD( 0.1, 50 );
                numSigma = new NumericUpDownFeature( sigmaRange, 0.01, 2 );
            }
        }

        /// <summary>
        /// Subscribers run synchronously on the UI thread, so the wait cursor stays up while they
        /// work.
        /// </summary>
        private void btnApply_Click( [In] object sender, [In] EventArgs e )
        {
            Cursor before = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            decimal sigma = numSigma.Value;
            raise_OnSigmaChanged( (double)sigma );

            Cursor.Current = before;

            // The designer starts OK disabled, so the dialog can close with OK only after at least
            // one Apply.
            btnOk.Enabled = true;
        }

        private void btnOk_Click( [In] object sender, [In] EventArgs e )
        {
            DialogResult = DialogResult.OK;
            Close( );
        }

        private void btnCancel_Click( [In] object sender, [In] EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
            Close( );
        }

        public BlurSetup( [In] SigmaChangedEventHandler OnSigmaChangedHandler )
        {
            // If setup throws, isOK stays false and the finally block disposes the partly built
            // form before the exception propagates; that call goes to base.Dispose, so
            // DisposeComponents does not run on this path.
            bool isOK = false;

            try
            {
                OnSigmaChanged_ = OnSigmaChangedHandler;

                InitializeComponent( );

                // Has to follow InitializeComponent, which creates numSigma and tipBlurSetup.
                ViewFeature.numSigma.Set( numSigma, tipBlurSetup );

                isOK = true;
            }
            finally
            {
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
            lblSigma = new Label( );
            numSigma = new NumericUpDown( );
            btnApply = new Button( );
            btnCancel = new Button( );
            btnOk = new Button( );
            tipBlurSetup = new ToolTip( components );
            ( (ISupportInitialize)numSigma ).BeginInit( );
            SuspendLayout( );
            //
            // lblSigma
            //
            lblSigma.AutoSize = true;
            lblSigma.Location = new Point( 25, 22 );
            lblSigma.Name = "lblSigma";
            lblSigma.Size = new Size( 34, 12 );
            lblSigma.TabIndex = 1;
            lblSigma.Text = "σ(&S):";
            //
            // numSigma
            //
            numSigma.DecimalPlaces = 2;
            numSigma.Increment = new decimal( new int[] { 1, 0, 0, 131072 } );
            numSigma.Location = new Point( 170, 20 );
            numSigma.Maximum = new decimal( new int[] { 50, 0, 0, 0 } );
            numSigma.Minimum = new decimal( new int[] { 1, 0, 0, 65536 } );
            numSigma.Name = "numSigma";
            numSigma.Size = new Size( 60, 19 );
            numSigma.TabIndex = 2;
            numSigma.Value = new decimal( new int[] { 1, 0, 0, 0 } );
            //
            // btnApply
            //
            btnApply.Location = new Point( 135, 49 );
            btnApply.Name = "btnApply";
            btnApply.Size = new Size( 100, 23 );
            btnApply.TabIndex = 0;
            btnApply.Text = "&Apply";
            btnApply.UseCompatibleTextRendering = true;
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += new EventHandler( btnApply_Click );
            //
            // btnCancel
            //
            btnCancel.Location = new Point( 40, 90 );
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size( 100, 23 );
            btnCancel.TabIndex = 3;
            btnCancel.Text = "&Cancel";
            btnCancel.UseCompatibleTextRendering = true;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler( btnCancel_Click );
            //
            // btnOk
            //
            btnOk.Enabled = false;
            btnOk.Location = new Point( 145, 90 );
            btnOk.Name = "btnOk";
            btnOk.Size = new Size( 100, 23 );
            btnOk.TabIndex = 4;
            btnOk.Text = "&OK";
            btnOk.UseCompatibleTextRendering = true;
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler( btnOk_Click );
            //
            // BlurSetup
            //
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size( 264, 127 );
            ControlBox = false;
            Controls.Add( lblSigma );
            Controls.Add( numSigma );
            Controls.Add( btnApply );
            Controls.Add( btnCancel );
            Controls.Add( btnOk );
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BlurSetup";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Blur Setup";
            ( (ISupportInitialize)numSigma ).EndInit( );
            ResumeLayout( false );
            PerformLayout( );
        }

        public event SigmaChangedEventHandler OnSigmaChanged
        {
            add
            {
                OnSigmaChanged_ += value;
            }
            remove
            {
                OnSigmaChanged_ -= value;
            }
        }

        public void raise_OnSigmaChanged( [In] double sigma )
        {
            // The delegate is invoked without a null check, so at least one subscriber must be
            // attached when Apply is clicked.
            OnSigmaChanged_( sigma );
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool A_0 )
        {
            // With disposing true the container is released first, and the finally block makes
            // sure base disposal still runs if that throws.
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
