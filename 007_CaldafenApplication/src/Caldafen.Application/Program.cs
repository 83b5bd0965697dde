using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.Application
{
    /// <summary>
    /// Caldafenの起動：第1引数で名付けたウィンドウを作って実行します。
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 起動できるウィンドウの名前
        /// </summary>
        public static readonly string[] windowNames =
        {
            "LicenseActivation",
        };


        /// <summary>
        /// 名前のウィンドウを作ります。引数が足りないときや名前が不明なときはnullを返します。
        /// </summary>
        /// <param name="args">WINDOW [FILE]</param>
        /// <returns>作ったウィンドウ</returns>
        public static Form CreateWindow([In] string[] args)
        {
            if (args.Length == 0)
            {
                return null;
            }
            switch (args[0])
            {
                case "LicenseActivation":
                    return new LicenseActivation(new LicenseControl(0));
                default:
                    return null;
            }
        }


        [STAThread]
        public static int Main([In] string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            Form window = CreateWindow(args);
            if (window == null)
            {
                Console.Error.WriteLine("usage: Caldafen.exe WINDOW [FILE]");
                Console.Error.WriteLine("WINDOW: " + string.Join(", ", windowNames));
                return 1;
            }
            System.Windows.Forms.Application.Run(window);
            return 0;
        }
    }
}
