/*
 * Dialog where the user sets a lambda and a noise intensity. Apply sends both values to a
 * caller-supplied handler, and then OK or Cancel closes the form with that result. OK stays
 * disabled until Apply has run the handler without throwing.
 */
using Caldafen.Image;
using DaldeRex;
using System;
using System.Windows.Forms;
namespace Caldafen.ImageProcess
{	public partial class ImpulseNoiseSetup : Form
		{	private	ImpulseNoiseChangedEventHandler	OnImpulseNoiseChanged_;
			private	void	btnApply_Click(object sender,EventArgs e)
				{	var	cursor	=	Cursor.Current;
					Cursor.Current	=	Cursors.WaitCursor;
					// The wait cursor is restored in finally even if the handler throws. In that
					// case the next line is skipped, so OK stays disabled.
					try	{	raise_OnImpulseNoiseChanged((double)numLambda.Value,(double)numNoiseIntensity.Value);	}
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
			public	ImpulseNoiseSetup(ImpulseNoiseChangedEventHandler OnImpulseNoiseChangedHanlder)
				{	try {
						OnImpulseNoiseChanged_	=	OnImpulseNoiseChangedHanlder;
						InitializeComponent();
						ViewFeature.numLambda.Set(numLambda,tipImpulseNoiseSetup);
						ViewFeature.numNoiseIntensity.Set(numNoiseIntensity,tipImpulseNoiseSetup);
					}	catch	{	Dispose(true);	throw;	}
				}
			public	event	ImpulseNoiseChangedEventHandler	OnImpulseNoiseChanged	{	add	{	OnImpulseNoiseChanged_	+=	value;	}	remove	{	OnImpulseNoiseChanged_	-=	value;	}	}
			/// <summary>
			/// Calls the stored delegate directly, so a handler must be attached through the
			/// constructor or the event.
			/// </summary>
			public void raise_OnImpulseNoiseChanged(double lambda,double noiseIntensity)	{	OnImpulseNoiseChanged_(lambda,noiseIntensity);	}
			private abstract class ViewFeature
				{	public	static	readonly	NumericUpDownFeature	numLambda;
					public	static	readonly	NumericUpDownFeature	numNoiseIntensity;
					/// <summary>
					/// Limits and decimals match the designer's: lambda 0.1 to 1000000 with one
					/// place, intensity 0.001 to 1000 with three.
					/// </summary>
					static	ViewFeature()
						{	var	rangeLambda	=	new RangeD(0.1,1000000);
							numLambda	=	new NumericUpDownFeature(rangeLambda,1.0,1);
							var	rangeNoiseIntensity	=	new RangeD(0.001,1000);
							numNoiseIntensity	=	new NumericUpDownFeature(rangeNoiseIntensity,1.0,3);
						}
				}
		}
}
