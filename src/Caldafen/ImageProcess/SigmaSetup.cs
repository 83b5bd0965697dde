/*
 * Dialog for a single sigma value. Apply passes it to the handler given at construction under a
 * wait cursor, then enables OK, which closes the form with DialogResult.OK. Cancel closes it with
 * DialogResult.Cancel.
 */
using Caldafen.Image;
using DaldeRex;
using System;
using System.Windows.Forms;
namespace Caldafen.ImageProcess
{	public partial class SigmaSetup : Form
		{	private	SigmaChangedEventHandler	OnSigmaChanged_;
			private	void	btnApply_Click(object sender,EventArgs e)
				{	var	cursor	=	Cursor.Current;
					Cursor.Current	=	Cursors.WaitCursor;
					// If the handler throws, the cursor is still restored but OK is not enabled.
					try	{	raise_OnSigmaChanged((double)numSigma.Value);	}
					finally	{	Cursor.Current	=	cursor;	}
					btnOk.Enabled	=	true;
				}
			private void btnOk_Click(object sender, EventArgs e)
				{	DialogResult = System.Windows.Forms.DialogResult.OK;
					Close();
				}
			private void btnCancel_Click(object sender, EventArgs e)
				{	DialogResult = System.Windows.Forms.DialogResult.Cancel;
					Close();
				}
			public	SigmaSetup(SigmaChangedEventHandler OnSigmaChangedHandler)
				{	try {
						OnSigmaChanged_	=	OnSigmaChangedHandler;
						InitializeComponent();
						ViewFeature.numSigma.Set(numSigma,tipSigmaSetup);
					}	catch	{	Dispose(true);	throw;	}
				}
			public	event	SigmaChangedEventHandler	OnSigmaChanged	{	add	{	OnSigmaChanged_	+=	value;	}	remove	{	OnSigmaChanged_	-=	value;	}	}
			/// <summary>
			/// Invokes the stored delegate directly, so it expects a handler to be attached.
			/// </summary>
			public void raise_OnSigmaChanged(double sigma)	{	OnSigmaChanged_(sigma);	}
			private abstract class ViewFeature
				{	public	static	readonly	NumericUpDownFeature	numSigma;
					static	ViewFeature()
						{	var	rangeSigma	=	new RangeD(0.001,1000);
							numSigma	=	new NumericUpDownFeature(rangeSigma,1.0,3);
						}
				}
		}
}
