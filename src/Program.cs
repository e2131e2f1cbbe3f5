/*
 * Loads the application settings before the main form opens, then runs the form on this STA
 * thread.
 */
using System;
using System.Windows.Forms;

namespace SQLMigrationUtility
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            SQLSettings.LoadSettings();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
