/*
 * Routes the File menu and toolbar commands. Image export renders the panel at its current size,
 * CSV export writes intensityList and graph as Intensity and Count columns, and page setup,
 * preview and print are passed to the base form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess;

public partial class BinarizationView
{
	private void itmSaveAsImageFile_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Caldafen.Image.Variety.SaveAsImageFile( this.MakeBitmap( this.cntMain.ContentPanel.Size ) );
	}

	private void itmSaveAsCsvFile_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		DaldeRex.General.SaveAsCsvFile( new string[]
			{
				"Intensity",
				"Count"
			}, new object[]
			{
				this.intensityList,
				this.graph
			} );
	}

	private void itmPrintPreview_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		base.PrintPreview();
	}

	private void itmPageSetup_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		base.PageSetup();
	}

	private void itmPrint_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		base.Print();
	}

	private void itmExit_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// Setting DialogResult before Close lets a caller that used ShowDialog receive OK.
		base.DialogResult = DialogResult.OK;
		base.Close();
	}
}
