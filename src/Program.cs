using System;
using System.Windows.Forms;
using ix_printer_dev.Printing;

namespace ix_printer_dev
{
    internal static class Program
    {
        /// <summary>
        /// The main window opens only after the sign-in dialog returns OK.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Kaydedilmiş yazdırma modunu yükle
            PrintServiceFactory.LoadMode();

            using (var login = new LoginForm())
            {
                if (login.ShowDialog() != DialogResult.OK) return;
            }

            Application.Run(new MainForm());
        }
    }
}
