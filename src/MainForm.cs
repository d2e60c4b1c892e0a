using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ix_printer_dev.Printing;
using ix_printer_dev.Properties;
using ix_printer_dev.Services;
using ix_printer_dev.Utils;

namespace ix_printer_dev
{
    /// <summary>
    /// Ana pencere: açılışta yazıcıları kaydeder ve güncellemeyi denetler, bulut kuyruğundaki
    /// işleri yazdırır ve yapılanları listeler; ayarlar ve fiş önizleme buradan açılır.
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

        private async void MainForm_Load(object sender, EventArgs e)
        {
            tmrKuyruk.Start();
            tmrKuyruk_Tick(tmrKuyruk, EventArgs.Empty);
            await YazicilariKaydetAsync();
            await GuncellemeDenetleAsync();
        }

        /// <summary>
        /// Sends the printers installed on this machine to the server under the saved token.
        /// </summary>
        private async Task YazicilariKaydetAsync()
        {
            using (var api = new ApiService())
            {
                var yanit = await api.YazicilariEkle(Settings.Default.ApiToken, ApiService.GetInstalledPrinters());
                if (yanit.Status && yanit.Data != null)
                    Yaz($"Yazıcılar kaydedildi: {yanit.Data.EklenenYaziciSayisi} yeni ({string.Join(", ", yanit.Data.Yazicilar ?? new string[0])})");
                else
                    Yaz("Yazıcılar kaydedilemedi: " + yanit.Msg);
            }
        }

        /// <summary>
        /// Offers a newer version; on yes it is downloaded with progress, and applied only when
        /// its hash matches. A failed check is one line in the list.
        /// </summary>
        private async Task GuncellemeDenetleAsync()
        {
            using (var guncelleme = new UpdateService())
            {
                var yanit = await guncelleme.CheckForUpdate();
                if (!yanit.Status)
                {
                    Yaz("Güncelleme denetlenemedi: " + yanit.Msg);
                    return;
                }
                if (!yanit.UpdateAvailable || !guncelleme.IsNewerVersion(yanit.Version)) return;

                if (MessageBox.Show(this,
                        $"Yeni sürüm mevcut: {yanit.Version} (kurulu: {AppInfo.Version})\n\nŞimdi güncellemek ister misiniz?",
                        "Güncelleme", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                prgGuncelleme.Value = 0;
                prgGuncelleme.Visible = true;
                try
                {
                    string zip = await guncelleme.DownloadUpdate(yanit.DownloadUrl, yanit.Version, yuzde => prgGuncelleme.Value = yuzde);
                    if (!guncelleme.VerifyHash(zip, yanit.Hash))
                    {
                        MessageBox.Show(this, "İndirilen güncelleme doğrulanamadı, uygulanmadı.", "Güncelleme",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    guncelleme.ApplyUpdate(zip);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Güncelleme hatası:\n" + ex.Message, "Güncelleme",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    prgGuncelleme.Visible = false;
                }
            }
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
