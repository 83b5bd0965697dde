using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Caldafen.SignalProcess;
using Xunit;

namespace Caldafen.Tests
{
    public class WaveAnalysisTests
    {
        [Fact]
        public void Debug()
        {
            var form = new Form { ClientSize = new Size(800, 600) };
            var p1 = new PictureBox { Bounds = new Rectangle(10, 10, 200, 200) };
            p1.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Red, 10, 10, 50, 50);
            form.Controls.Add(p1);
            var tab = new TabControl { Bounds = new Rectangle(250, 10, 500, 500) };
            var page = new TabPage("a");
            tab.TabPages.Add(page);
            var spl = new SplitContainer { Dock = DockStyle.Fill };
            page.Controls.Add(spl);
            var p2 = new PictureBox { Dock = DockStyle.Fill };
            p2.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Red, 10, 10, 50, 50);
            spl.Panel2.Controls.Add(p2);
            var cnt = new ToolStripContainer { Bounds = new Rectangle(10, 250, 200, 300) };
            form.Controls.Add(cnt);
            var p3 = new PictureBox { Dock = DockStyle.Fill };
            p3.Paint += (s, e) => e.Graphics.FillRectangle(Brushes.Blue, 10, 10, 50, 50);
            cnt.ContentPanel.Controls.Add(p3);
            form.Controls.Add(tab);
            form.Show();
            for (int k = 0; k < 20; k++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
            System.Diagnostics.Process.Start("import", "-window root /tmp/h5/t3.png").WaitForExit();
            form.Close();
        }
    }
}
