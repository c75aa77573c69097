using System;
using System.Windows.Forms;

namespace GSTR_Mailer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Showing the form raises Load, which runs the whole mail job.
            Application.Run(new Form1());
        }
    }
}
