/*
 * Runs a settings window that shows the stored API key in masked form, lets the user delete it,
 * switches the print mode, and sends a sample order slip to a chosen printer. The constructor
 * builds the controls, restyles them and adds hover effects. The Load event then fills the key
 * card and the mode list from stored settings. The print mode is held by PrintServiceFactory, not
 * by the form. The mode list and the test-print dialog both read CurrentMode and call SetMode, so
 * a change made in either place shows up in the other.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ix_printer_dev.Properties;
using ix_printer_dev.Printing;

namespace ix_printer_dev
{
    public partial class AyarlarForm : Form
    {
        /// <summary>
        /// DESIGN TOKENS
        /// </summary>
        private readonly Color ArkaPlan = Color.FromArgb(245, 247, 250);
        private readonly Color KartBeyaz = Color.White;
        private readonly Color BorderRenk = Color.FromArgb(226, 232, 240);

        /// <summary>
        /// TuruncuAna and TuruncuAcik are swapped on the close button by the mouse enter and leave
        /// handlers, and the leave handler restores TuruncuAna.
        /// </summary>
        private readonly Color TuruncuAna = Color.FromArgb(249, 115, 22);
        private readonly Color TuruncuAcik = Color.FromArgb(251, 146, 60);
        private readonly Color YesilBasari = Color.FromArgb(34, 197, 94);
        private readonly Color KirmiziHata = Color.FromArgb(239, 68, 68);

        private readonly Color MetinKoyu = Color.FromArgb(15, 23, 42);
        private readonly Color MetinOrta = Color.FromArgb(71, 85, 105);
        private readonly Color MetinAcik = Color.FromArgb(148, 163, 184);

        /// <summary>
        /// The three calls must stay in this order: ApplyModernTheme and SetupEventHandlers touch
        /// controls that only exist once InitializeComponent has created them.
        /// </summary>
        public AyarlarForm()
        {
            InitializeComponent();
            ApplyModernTheme();
            SetupEventHandlers();
        }

        /// <summary>
        /// Applies the colour fields to the controls at runtime. It also hooks the rounded-border
        /// painter onto both card panels. The constructor runs this once per form, so each panel
        /// gets exactly one Paint handler.
        /// </summary>
        private void ApplyModernTheme()
        {
            // Genel form
            BackColor = ArkaPlan;
            Font = new Font("Segoe UI", 9F);

            // Başlık
            lblBaslik.ForeColor = MetinKoyu;
            lblBaslik.Font = new Font("Segoe UI", 20F, FontStyle.Bold);

            // Abone kartı
            pnlKart.BackColor = KartBeyaz;
            pnlKart.Paint += DrawCardBorder;
            lblAboneKodu.ForeColor = MetinAcik;
            lblAboneKodu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            txtAboneKodu.BackColor = Color.FromArgb(248, 250, 252);
            txtAboneKodu.ForeColor = MetinKoyu;
            txtAboneKodu.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            lblDurum.ForeColor = MetinAcik;
            lblDurum.Font = new Font("Segoe UI", 9F);

            btnKoduSil.BackColor = Color.Transparent;
            btnKoduSil.ForeColor = KirmiziHata;
            btnKoduSil.FlatStyle = FlatStyle.Flat;
            btnKoduSil.FlatAppearance.BorderSize = 0;
            btnKoduSil.Cursor = Cursors.Hand;
            btnKoduSil.Font = new Font("Segoe UI", 9F);

            // Yazıcı kartı
            pnlYaziciKart.BackColor = KartBeyaz;
            pnlYaziciKart.Paint += DrawCardBorder;
            lblYazdirmaModu.ForeColor = MetinAcik;
            lblYazdirmaModu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);

            // Kapat butonu
            btnKapat.BackColor = TuruncuAna;
            btnKapat.ForeColor = Color.White;
            btnKapat.FlatStyle = FlatStyle.Flat;
            btnKapat.FlatAppearance.BorderSize = 0;
            btnKapat.Cursor = Cursors.Hand;
            btnKapat.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
        }

        /// <summary>
        /// Shared Paint handler for both card panels. It builds a rounded rectangle from four
        /// 12-pixel arcs, going clockwise from the top-left corner at 180 degrees, and CloseFigure
        /// joins the last arc back to the first.
        /// </summary>
        private void DrawCardBorder(object sender, PaintEventArgs e)
        {
            // Any sender that is not a Panel is ignored, so the handler can be attached to any
            // control without throwing.
            if (!(sender is Panel card)) return;

            using (Pen p = new Pen(BorderRenk, 1))
            {
                // Width and height are reduced by one so the right and bottom strokes fall on the
                // last visible pixel. For a 440 by 170 card the rectangle is 439 by 169, and the
                // top-right arc starts at x 427.
                Rectangle rect = new Rectangle(0, 0, card.Width - 1, card.Height - 1);
                int r = 12;

                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddArc(rect.X, rect.Y, r, r, 180, 90);
                    gp.AddArc(rect.Right - r, rect.Y, r, r, 270, 90);
                    gp.AddArc(rect.Right - r, rect.Bottom - r, r, r, 0, 90);
                    gp.AddArc(rect.X, rect.Bottom - r, r, r, 90, 90);
                    gp.CloseFigure();

                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.DrawPath(p, gp);
                }
            }
        }

        /// <summary>
        /// The hover colours are captured by the lambdas. The blue base matches the test button's
        /// designer colour, so leaving the button restores its original look.
        /// </summary>
        private void SetupEventHandlers()
        {
            btnKapat.MouseEnter += (s, e) => btnKapat.BackColor = TuruncuAcik;
            btnKapat.MouseLeave += (s, e) => btnKapat.BackColor = TuruncuAna;

            btnKoduSil.MouseEnter += (s, e) => btnKoduSil.ForeColor = Color.FromArgb(248, 113, 113);
            btnKoduSil.MouseLeave += (s, e) => btnKoduSil.ForeColor = KirmiziHata;

            // Test fişi butonu için hover
            Color maviAna = Color.FromArgb(59, 130, 246);
            Color maviAcik = Color.FromArgb(96, 165, 250);
            btnTestYazdir.MouseEnter += (s, e) => btnTestYazdir.BackColor = maviAcik;
            btnTestYazdir.MouseLeave += (s, e) => btnTestYazdir.BackColor = maviAna;
        }

        /// <summary>
        /// LoadSettings also runs again after the key is deleted, so it rebuilds the whole display
        /// each time rather than only on first show.
        /// </summary>
        private void AyarlarForm_Load(object sender, EventArgs e)
        {
            LoadSettings();
        }

        /// <summary>
        /// API Key ve diğer ayarları yükle
        /// </summary>
        private void LoadSettings()
        {
            string apiKey = Settings.Default.ApiKey;

            // A null, empty or whitespace-only key counts as no key. After deletion the key is
            // stored as an empty string, so it takes the else branch.
            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                // Kısmen gizle (örn: A1B2C3D4****)
                string goster = apiKey.Length > 4
                    ? apiKey.Substring(0, 4) + new string('*', apiKey.Length - 4)
                    : apiKey;

                // Only the first four characters stay readable. For example, a 10-character key
                // "ABCD123456" shows as "ABCD" followed by six asterisks, while a key of four
                // characters or fewer is shown whole.
                txtAboneKodu.Text = goster;
                lblDurum.Text = "API Key kayıtlı";
                lblDurum.ForeColor = YesilBasari;
                btnKoduSil.Visible = true;
            }
            else
            {
                txtAboneKodu.Text = "—";
                lblDurum.Text = "Henüz API Key girilmedi";
                lblDurum.ForeColor = MetinAcik;
                btnKoduSil.Visible = false;
            }

            // Yazdırma modu ayarları
            LoadPrintModeSettings();
        }

        /// <summary>
        /// Refills the list every time so a repeated LoadSettings call does not add duplicate
        /// entries. Item 0 stands for GdiPlus and item 1 for EscPos. Both the change handler and
        /// the test dialog depend on this order.
        /// </summary>
        private void LoadPrintModeSettings()
        {
            // Yazdırma modu
            cmbYazdirmaModu.Items.Clear();
            cmbYazdirmaModu.Items.Add("GDI+ (Profesyonel Tasarım)");
            cmbYazdirmaModu.Items.Add("ESC/POS (Hızlı)");

            // Assigning SelectedIndex raises SelectedIndexChanged. Because the index is taken from
            // CurrentMode, the handler finds no difference and does not call SetMode.
            cmbYazdirmaModu.SelectedIndex = PrintServiceFactory.CurrentMode == PrintMode.EscPos ? 1 : 0;
        }

        /// <summary>
        /// Yazdırma modu değiştirildiğinde factory'ı güncelle
        /// </summary>
        private void cmbYazdirmaModu_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any index other than 1, including -1 when nothing is selected, maps to GdiPlus.
            var selectedMode = cmbYazdirmaModu.SelectedIndex == 1 ? PrintMode.EscPos : PrintMode.GdiPlus;
            // This check skips SetMode whenever the list is set from code to the mode that is
            // already active. That happens on load and after the test dialog.
            if (PrintServiceFactory.CurrentMode != selectedMode)
            {
                PrintServiceFactory.SetMode(selectedMode);
            }
        }

        /// <summary>
        /// Nothing changes unless the user answers Yes.
        /// </summary>
        private void btnKoduSil_Click(object sender, EventArgs e)
        {
            DialogResult sonuc = MessageBox.Show(
                "Kayıtlı API Key'i silmek istediğinize emin misiniz?\n\n" +
                "Program yeniden başlatıldığında tekrar giriş yapmanız gerekecektir.",
                "API Key Sil",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (sonuc == DialogResult.Yes)
            {
                // Save persists the empty key. LoadSettings then shows the dash placeholder, hides
                // this button and rebuilds the mode list.
                Settings.Default.ApiKey = "";
                Settings.Default.Save();
                LoadSettings();
            }
        }

        private void btnKapat_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Test fişi - yazıcı, model ve mod seçilir, ardından örnek fiş yazıcıya gönderilir
        /// </summary>
        private void btnTestYazdir_Click(object sender, EventArgs e)
        {
            // Checked before the dialog is built, so with no printers installed the user only sees
            // the warning.
            var printers = PrintService.GetInstalledPrinters();

            if (printers.Length == 0)
            {
                MessageBox.Show(
                    "Sistemde yüklü yazıcı bulunamadı.",
                    "Uyarı",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The using block disposes the dialog and the controls added to it once ShowDialog
            // returns and the selections have been read.
            using (Form dialog = new Form())
            {
                dialog.Text = "Test Fişi Yazdır";
                dialog.Size = new Size(350, 310);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;

                Label lblPrinter = new Label { Text = "Yazıcı:", Location = new Point(20, 20), AutoSize = true };
                ComboBox cmbPrinter = new ComboBox
                {
                    Location = new Point(20, 45),
                    Size = new Size(290, 25),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                cmbPrinter.Items.AddRange(printers);
                // The list is never empty here because of the earlier length check. This line
                // therefore always preselects the first printer.
                if (cmbPrinter.Items.Count > 0) cmbPrinter.SelectedIndex = 0;

                Label lblModel = new Label { Text = "Yazıcı Modeli:", Location = new Point(20, 85), AutoSize = true };
                ComboBox cmbModel = new ComboBox
                {
                    Location = new Point(20, 110),
                    Size = new Size(290, 25),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                cmbModel.Items.Add("80mm (Standart)");
                cmbModel.Items.Add("58mm (Küçük)");
                cmbModel.SelectedIndex = 0;

                Label lblMode = new Label { Text = "Yazdırma Modu:", Location = new Point(20, 145), AutoSize = true };
                ComboBox cmbMode = new ComboBox
                {
                    Location = new Point(20, 170),
                    Size = new Size(290, 25),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                cmbMode.Items.Add("GDI+ (Profesyonel Tasarım)");
                cmbMode.Items.Add("ESC/POS (Hızlı)");

                // Ana sayfadaki seçili modu al
                if (PrintServiceFactory.CurrentMode == PrintMode.EscPos)
                    cmbMode.SelectedIndex = 1;
                else
                    cmbMode.SelectedIndex = 0;

                // Setting DialogResult on the buttons makes a click close the modal dialog with
                // that result. AcceptButton and CancelButton below bind Enter and Escape to the
                // same two buttons.
                Button btnPrint = new Button
                {
                    Text = "Yazdır",
                    Location = new Point(20, 215),
                    Size = new Size(135, 40),
                    BackColor = Color.FromArgb(34, 197, 94),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    DialogResult = DialogResult.OK
                };
                btnPrint.FlatAppearance.BorderSize = 0;

                Button btnCancel = new Button
                {
                    Text = "İptal",
                    Location = new Point(175, 215),
                    Size = new Size(135, 40),
                    BackColor = Color.FromArgb(107, 114, 128),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    DialogResult = DialogResult.Cancel
                };
                btnCancel.FlatAppearance.BorderSize = 0;

                dialog.Controls.AddRange(new Control[] { lblPrinter, cmbPrinter, lblModel, cmbModel, lblMode, cmbMode, btnPrint, btnCancel });
                dialog.AcceptButton = btnPrint;
                dialog.CancelButton = btnCancel;

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // This guard returns without printing or changing the mode if no printer is
                    // selected.
                    if (cmbPrinter.SelectedItem == null) return;

                    string selectedPrinter = cmbPrinter.SelectedItem.ToString();
                    // Index 1 gives MM58; anything else gives MM80. The mode choice below follows
                    // the same index-1 rule as the main mode list.
                    YaziciModel selectedModel = cmbModel.SelectedIndex == 1 ? YaziciModel.MM58 : YaziciModel.MM80;
                    string modelAdi = selectedModel == YaziciModel.MM58 ? "58mm" : "80mm";

                    // Seçilen modu kullanarak test fişi oluştur ve yazdır
                    PrintMode selectedMode = cmbMode.SelectedIndex == 1 ? PrintMode.EscPos : PrintMode.GdiPlus;
                    string modeAdi = cmbMode.SelectedIndex == 1 ? "ESC/POS" : "GDI+";

                    // Seçilen modu ayarla
                    PrintServiceFactory.SetMode(selectedMode);
                    // The window's own mode list follows, so the shown and the used mode agree.
                    cmbYazdirmaModu.SelectedIndex = selectedMode == PrintMode.EscPos ? 1 : 0;

                    // SetMode above runs outside this try block. The chosen mode therefore stays
                    // active after the dialog closes, even when printing throws.
                    try
                    {
                        // Test fişi yazdır - yazıcıya gönder
                        PrintServiceFactory.PrintSiparisFisi(CreateTestSiparisFisi(), selectedPrinter, selectedModel);

                        MessageBox.Show(
                            $"Test fişi yazıcıya gönderildi:\n{selectedPrinter} ({modelAdi})\nMod: {modeAdi}",
                            "Başarılı",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the print call is shown to the user with its message
                        // and then swallowed. The settings window stays open.
                        MessageBox.Show(
                            $"Yazdırma hatası:\n{ex.Message}",
                            "Hata",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Test için örnek sipariş fişi oluştur
        /// </summary>
        private Models.SiparisFisi CreateTestSiparisFisi()
        {
            // Builds a fixed sample order. It includes items with a note, items with extras, one
            // item with both and items with neither, so a test slip exercises each of these item
            // layouts. The order time is the current time.
            return new Models.SiparisFisi
            {
                MasaAdi = "BAHÇE 5",
                GarsonAdi = "Ahmet",
                SiparisTarihi = DateTime.Now,
                Not = "ACİL! Müşteri bekliyor",
                Urunler = new System.Collections.Generic.List<Models.SiparisKalemi>
                {
                    new Models.SiparisKalemi
                    {
                        UrunAdi = "Karışık Pizza",
                        Miktar = 2,
                        Ekstralar = new System.Collections.Generic.List<Models.EkstraUrun>
                        {
                            new Models.EkstraUrun { Ad = "Ekstra Peynir", Miktar = 2 },
                            new Models.EkstraUrun { Ad = "Sucuk", Miktar = 1 }
                        }
                    },
                    new Models.SiparisKalemi
                    {
                        UrunAdi = "Tavuk Döner",
                        Miktar = 3,
                        Not = "Az acılı"
                    },
                    new Models.SiparisKalemi
                    {
                        UrunAdi = "Adana Kebap",
                        Miktar = 2,
                        Not = "İyi pişmiş",
                        Ekstralar = new System.Collections.Generic.List<Models.EkstraUrun>
                        {
                            new Models.EkstraUrun { Ad = "Lavaş", Miktar = 3 },
                            new Models.EkstraUrun { Ad = "Acı Sos", Miktar = 2 }
                        }
                    },
                    new Models.SiparisKalemi
                    {
                        UrunAdi = "Kola",
                        Miktar = 4
                    },
                    new Models.SiparisKalemi
                    {
                        UrunAdi = "Ayran",
                        Miktar = 2
                    }
                }
            };
        }
    }
}
