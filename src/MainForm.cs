using System;
using System.Windows.Forms;
using ix_printer_dev.Printing;
using ix_printer_dev.Utils;

namespace ix_printer_dev
{
    /// <summary>
    /// Ana pencere: bulut kuyruğundaki işleri yazdırır ve yapılanları listeler; ayarlar ve fiş
    /// önizleme buradan açılır.
    /// </summary>
    public partial class MainForm : Form
    {
        private readonly KuyrukIsleyici _kuyruk = new KuyrukIsleyici();
        /// <summary>
        /// Set while a queue pass runs, so a timer tick never starts a second one beside it.
        /// </summary>
        private bool _kuyrukCalisiyor;
        private string _sonSatir;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            tmrKuyruk.Start();
            tmrKuyruk_Tick(tmrKuyruk, EventArgs.Empty);
        }

        private async void tmrKuyruk_Tick(object sender, EventArgs e)
        {
            if (_kuyrukCalisiyor) return;
            _kuyrukCalisiyor = true;
            try
            {
                foreach (var satir in await _kuyruk.IsleAsync())
                    Yaz(satir);
            }
            catch (Exception ex)
            {
                Yaz("Kuyruk hatası: " + ex.Message);
            }
            finally
            {
                _kuyrukCalisiyor = false;
            }
        }

        /// <summary>
        /// Adds a timed line to the list. A line equal to the one before it, such as the same
        /// connection error on every poll, is not repeated.
        /// </summary>
        private void Yaz(string satir)
        {
            if (satir == _sonSatir) return;
            _sonSatir = satir;
            lstIslemler.Items.Add($"{DateTime.Now:HH:mm:ss}  {satir}");
            lstIslemler.TopIndex = lstIslemler.Items.Count - 1;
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
