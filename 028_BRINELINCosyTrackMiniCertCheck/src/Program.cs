/*
 * Entry point: sets visual styles and text rendering defaults, then runs Form1's message loop
 * until the form closes.
 */
using System;
using System.Windows.Forms;

namespace BRINELIN.CosyTrack.MiniCertCheck
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
