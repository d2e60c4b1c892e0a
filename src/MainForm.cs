using System;
using System.Windows.Forms;
using ix_printer_dev.Printing;

namespace ix_printer_dev
{
    /// <summary>
    /// Ana pencere: ayarlar ve fiş önizleme
    /// </summary>
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        private void btnAyarlar_Click(object sender, EventArgs e)
        {
            using (var ayarlar = new AyarlarForm())
            {
                ayarlar.ShowDialog(this);
            }
        }

        private void btnOnizleme_Click(object sender, EventArgs e)
        {
            // The preview names the business's default printer when the server sent one.
            string yazici = Config.CurrentFisAyarlari?.VarsayilanYazici ?? "-";
            using (var onizleme = new PrintPreviewForm(PrintPreviewForm.CreateTestSiparisFisi(), yazici))
            {
                onizleme.ShowDialog(this);
            }
        }
    }
}
