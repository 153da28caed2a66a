using System;
using System.Windows.Forms;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    internal static class Program
    {
        /// <summary>
        /// Runs the service runner window; the first argument may name a configuration file.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new FormMain(args));
        }
    }
}
