/*
 * Shows a rendered order slip in a fixed-size dialog before it goes to the named printer. The
 * constructor stores the slip and printer name, builds the controls, then asks ReceiptDesigner for
 * a bitmap of the slip and shows it in the picture box. The form owns that bitmap and the fonts it
 * creates, and releases them in Dispose. The print button shows a summary, sets DialogResult to OK
 * and closes. The close button closes without setting a result. A static helper builds a filled-in
 * sample slip for trying the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ix_printer_dev.Models;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Yazdırma önizleme formu
    /// </summary>
    public class PrintPreviewForm : Form
    {
        private PictureBox pictureBox;
        private Button btnYazdir;
        private Button btnKapat;
        private Panel pnlButtons;
        private Label lblInfo;
        
        /// <summary>
        /// Created once in CreatePreview, shown by pictureBox and released in Dispose, so it lives
        /// as long as the form.
        /// </summary>
        private Bitmap _previewBitmap;
        private SiparisFisi _siparisFisi;
        private string _yaziciAdi;
        
        /// <summary>
        /// The fields must be set before InitializeComponents, because the info label's text reads
        /// _yaziciAdi. InitializeComponents must run before CreatePreview, because CreatePreview
        /// assigns pictureBox.Image.
        /// </summary>
        public PrintPreviewForm(SiparisFisi siparisFisi, string yaziciAdi)
        {
            _siparisFisi = siparisFisi;
            _yaziciAdi = yaziciAdi;
            
            InitializeComponents();
            CreatePreview();
        }
        
        /// <summary>
        /// Builds a fixed 350-pixel-wide dialog with three docked areas: the printer label at the
        /// top, the preview in the middle and the button bar at the bottom. The two 120-pixel
        /// buttons sit at absolute x positions 30 and 180 inside the bar.
        /// </summary>
        private void InitializeComponents()
        {
            this.Text = "Fiş Önizleme";
            this.Size = new Size(350, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.FromArgb(64, 64, 64);
            
            // Info Label
            lblInfo = new Label
            {
                Text = $"Yazıcı: {_yaziciAdi}",
                Dock = DockStyle.Top,
                Height = 30,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10),
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(45, 45, 45)
            };
            
            // Preview PictureBox
            pictureBox = new PictureBox
            {
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.CenterImage,
                BackColor = Color.White,
                Padding = new Padding(10)
            };
            
            // Buttons Panel
            pnlButtons = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 60,
                BackColor = Color.FromArgb(45, 45, 45),
                Padding = new Padding(10)
            };
            
            // Yazdır Button
            btnYazdir = new Button
            {
                Text = "Yazdır",
                Size = new Size(120, 40),
                Location = new Point(30, 10),
                BackColor = Color.FromArgb(34, 197, 94),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnYazdir.FlatAppearance.BorderSize = 0;
            // Print goes through BtnYazdir_Click, which reports OK to the caller of ShowDialog.
            btnYazdir.Click += BtnYazdir_Click;
            
            // Kapat Button
            btnKapat = new Button
            {
                Text = "Kapat",
                Size = new Size(120, 40),
                Location = new Point(180, 10),
                BackColor = Color.FromArgb(107, 114, 128),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 11),
                Cursor = Cursors.Hand
            };
            btnKapat.FlatAppearance.BorderSize = 0;
            // Closing this way leaves DialogResult unset, so a modal ShowDialog call returns
            // Cancel.
            btnKapat.Click += (s, e) => Close();
            
            pnlButtons.Controls.Add(btnYazdir);
            pnlButtons.Controls.Add(btnKapat);
            
            // The Fill control is added first. WinForms docks later-added controls first, so the
            // bottom bar and top label claim their edges and the picture box fills what remains.
            this.Controls.Add(pictureBox);
            this.Controls.Add(lblInfo);
            this.Controls.Add(pnlButtons);
        }
        
        /// <summary>
        /// Renders the slip through ReceiptDesigner and sizes the form to it. The bitmap height
        /// comes from the slip's own measured height. The form gets 150 extra pixels for the label,
        /// button bar and borders, capped at 800. For example, a 450-pixel slip gives a 600-pixel
        /// form, and a 700-pixel slip hits the 800 cap. Above the cap, CenterImage shows the middle
        /// part of the bitmap.
        /// </summary>
        private void CreatePreview()
        {
            var designer = new ReceiptDesigner();
            _previewBitmap = designer.CreatePreviewBitmap(_siparisFisi);
            pictureBox.Image = _previewBitmap;
            
            // Form boyutunu fiş boyutuna göre ayarla
            this.Height = Math.Min(_previewBitmap.Height + 150, 800);
        }
        
        /// <summary>
        /// Shows the printer name, table and waiter taken from the stored slip. Only after the
        /// message box is dismissed does it set DialogResult to OK and close the form.
        /// </summary>
        private void BtnYazdir_Click(object sender, EventArgs e)
        {
            MessageBox.Show(
                $"Yazıcıya gönderilecek: {_yaziciAdi}\n\n" +
                $"Masa: {_siparisFisi.MasaAdi}\n" +
                $"Garson: {_siparisFisi.GarsonAdi}",
                "Yazdırma",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
            
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The fonts created for the label and buttons are released with the preview bitmap.
                lblInfo.Font.Dispose();
                btnYazdir.Font.Dispose();
                btnKapat.Font.Dispose();
                // The null-conditional call covers the case where no bitmap was assigned.
                _previewBitmap?.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Test için örnek sipariş fişi oluşturur
        /// </summary>
        public static SiparisFisi CreateTestSiparisFisi()
        {
            // The sample covers every drawing branch: an order note, items with and without notes,
            // and items with one or more extras. Some extras have a quantity above one and some
            // have exactly one. The date is taken from the clock at call time.
            return new SiparisFisi
            {
                MasaAdi = "BAHÇE 5",
                GarsonAdi = "Deniz Kara",
                SiparisTarihi = DateTime.Now,
                Not = "Acele hazırlansın, müşteri bekliyor!",
                Urunler = new System.Collections.Generic.List<SiparisKalemi>
                {
                    new SiparisKalemi
                    {
                        UrunAdi = "Karışık Pizza (Büyük)",
                        Miktar = 2,
                        Ekstralar = new System.Collections.Generic.List<EkstraUrun>
                        {
                            new EkstraUrun { Ad = "Ekstra Peynir", Miktar = 2 },
                            new EkstraUrun { Ad = "Sucuk", Miktar = 1 },
                            new EkstraUrun { Ad = "Mantar", Miktar = 1 }
                        }
                    },
                    new SiparisKalemi
                    {
                        UrunAdi = "Tavuk Döner Dürüm",
                        Miktar = 3,
                        Not = "Az acılı, bol sos"
                    },
                    new SiparisKalemi
                    {
                        UrunAdi = "Adana Kebap",
                        Miktar = 2,
                        Not = "İyi pişmiş",
                        Ekstralar = new System.Collections.Generic.List<EkstraUrun>
                        {
                            new EkstraUrun { Ad = "Ekstra Lavaş", Miktar = 3 },
                            new EkstraUrun { Ad = "Acı Sos", Miktar = 2 }
                        }
                    },
                    new SiparisKalemi
                    {
                        UrunAdi = "Coca Cola 330ml",
                        Miktar = 4
                    },
                    new SiparisKalemi
                    {
                        UrunAdi = "Ayran",
                        Miktar = 2
                    },
                    new SiparisKalemi
                    {
                        UrunAdi = "Künefe",
                        Miktar = 2,
                        Ekstralar = new System.Collections.Generic.List<EkstraUrun>
                        {
                            new EkstraUrun { Ad = "Dondurma", Miktar = 2 },
                            new EkstraUrun { Ad = "Ekstra Kaymak", Miktar = 1 }
                        }
                    }
                }
            };
        }
    }
}
