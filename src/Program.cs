/*
 * Starts the Windows Forms application with visual styles and runs F_main as its main form until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace CV_MONITOR
{
    static class Program
    {
        /// <summary>
        /// Główny punkt wejścia aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must be called before any window is created, otherwise Windows Forms throws an
            // exception.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new F_main());
        }
    }
}
