using System;
using System.Windows.Forms;

namespace NAVReportModifier
{
    static class Program
    {
        /// <summary>
        /// Start of the program: opens the main window
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
