using System;
using System.Linq;
using System.Windows.Forms;
using LorsaVex.Shell;

namespace PelriDor
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Contains("-noBrowser")));
        }
    }
}
