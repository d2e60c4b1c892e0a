/*
 * Prints an order slip by drawing it through the GDI+ printing pipeline, not by sending ESC/POS
 * bytes. PrintSiparisFisi stores the slip, builds fonts and widths for the printer model, takes
 * the next counter value, and then runs a PrintDocument whose PrintPage handler draws everything
 * from the top down. The drawing helpers share one Y cursor field, _currentY: each helper draws at
 * it and the caller advances it afterwards, so the order of calls is the vertical order on paper.
 * Fonts are created for each print and disposed in a finally block once Print returns. The async
 * variant only wraps the sync one in a thread-pool task.
 */
using ix_printer_dev.Models;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Ana yazdırma servisi
    /// </summary>
    public class PrintService
    {
        /// <summary>
        /// The slip, model, cursor and counter are instance state set by PrintSiparisFisi and read
        /// later by the PrintPage handler, so each call overwrites what the previous call left.
        /// </summary>
        private SiparisFisi _siparisFisi;
        private YaziciModel _yaziciModel;
        /// <summary>
        /// Vertical position, in page units, of the next element; it is reset to 5 at the start of
        /// each page.
        /// </summary>
        private float _currentY;
        private int _printNumber; // Yazdırma sayacı (#1, #2, #3...)

        // Yazıcı modeline göre ayarlanan ölçüler
        private int RECEIPT_WIDTH;
        /// <summary>
        /// MARGIN is applied on both sides; CONTENT_WIDTH is derived from it in
        /// SetupPrinterSettings.
        /// </summary>
        private int MARGIN;
        private int CONTENT_WIDTH;

        // Font boyutları - Genişlik için optimize
        // Arial yerine Segoe UI kullanıyoruz (Daha modern ve okunabilir, Türkçe desteği tam)
        private Font FontMasa;
        /// <summary>
        /// These fonts stay null until SetupPrinterSettings runs; each print replaces them and
        /// DisposeFonts releases them.
        /// </summary>
        private Font FontBilgi;
        private Font FontBilgiBold;
        private Font FontUrun;
        private Font FontEkstra;
        private Font FontNot;
        private Font FontNotBaslik;
        private Font FontSayac;

        // Global font ismi
        private const string FONT_NAME = "Segoe UI";

        /// <summary>
        /// Yazıcı modeline göre font boyutlarını ayarla
        /// </summary>
        private void SetupPrinterSettings(YaziciModel model)
        {
            _yaziciModel = model;
            // Any model other than MM80 takes the 58mm branch.
            if (model == YaziciModel.MM80)
            {
                // 80mm Termal - Geniş alan var, rahat fontlar
                RECEIPT_WIDTH = 290;
                MARGIN = 8;
                FontMasa = new Font(FONT_NAME, 20F, FontStyle.Bold); // Masa numarası daha büyük
                FontBilgi = new Font(FONT_NAME, 10F, FontStyle.Regular);
                FontBilgiBold = new Font(FONT_NAME, 10F, FontStyle.Bold);
                FontUrun = new Font(FONT_NAME, 14F, FontStyle.Bold); // Ürünler okunaklı
                FontEkstra = new Font(FONT_NAME, 12F, FontStyle.Regular);
                FontNot = new Font(FONT_NAME, 11F, FontStyle.Italic);
                FontNotBaslik = new Font(FONT_NAME, 11F, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 14F, FontStyle.Bold);
            }
            else
            {
                // 58mm Termal - Sınırlı alan
                RECEIPT_WIDTH = 200;
                MARGIN = 5;
                FontMasa = new Font(FONT_NAME, 14F, FontStyle.Bold);
                FontBilgi = new Font(FONT_NAME, 8F, FontStyle.Regular);
                FontBilgiBold = new Font(FONT_NAME, 8F, FontStyle.Bold);
                FontUrun = new Font(FONT_NAME, 11F, FontStyle.Bold);
                FontEkstra = new Font(FONT_NAME, 10F, FontStyle.Regular);
                FontNot = new Font(FONT_NAME, 9F, FontStyle.Italic);
                FontNotBaslik = new Font(FONT_NAME, 9F, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 11F, FontStyle.Bold);
            }

            // At 80mm this gives 290 - 2*8 = 274; at 58mm it gives 200 - 2*5 = 190.
            CONTENT_WIDTH = RECEIPT_WIDTH - (MARGIN * 2);
        }

        /// <summary>
        /// Font objelerini temizle (Memory leak önleme)
        /// </summary>
        private void DisposeFonts()
        {
            // The null-conditional calls let this run even when a font was never created.
            FontMasa?.Dispose();
            FontBilgi?.Dispose();
            FontBilgiBold?.Dispose();
            FontUrun?.Dispose();
            FontEkstra?.Dispose();
            FontNot?.Dispose();
            FontNotBaslik?.Dispose();
            FontSayac?.Dispose();
        }

        /// <summary>
        /// Kurulu yazıcıları listele
        /// </summary>
        public static string[] GetInstalledPrinters()
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
        }

        /// <summary>
        /// Yazıcının var olup olmadığını kontrol et
        /// </summary>
        public static bool PrinterExists(string printerName)
        {
            // The match is ordinal and ignores case, so a name that differs from the installed one
            // only in letter case still counts as present.
            return PrinterSettings.InstalledPrinters.Cast<string>()
                .Any(p => p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sipariş fişi yazdır (async)
        /// </summary>
        public Task<bool> PrintSiparisFisiAsync(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            // An exception from the sync method surfaces as a faulted task rather than a false
            // result.
            return Task.Run(() => PrintSiparisFisi(fis, yaziciAdi, model));
        }

        /// <summary>
        /// Sipariş fişi yazdır (sync)
        /// </summary>
        public bool PrintSiparisFisi(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            // These fields must be set before Print, because the PrintPage handler reads the slip,
            // the fonts and the widths.
            _siparisFisi = fis;
            SetupPrinterSettings(model);
            // GetNextNumber is keyed by the printer name, and the result appears on the slip as #n
            // at the top right.
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                if (!PrinterExists(yaziciAdi))
                {
                    // A missing printer throws instead of returning false, so this method either
                    // returns true or throws; the finally block still disposes the fonts.
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");
                }

                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = yaziciAdi;
                    // StandardPrintController prints without the progress dialog that the default
                    // WinForms controller shows.
                    pd.PrintController = new StandardPrintController();
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);

                    // Kağıt boyutu (80mm: 302, 58mm: 210 genişlik, 1200 yükseklik)
                    int paperWidth = (model == YaziciModel.MM80) ? 302 : 210;
                    // PaperSize values are in hundredths of an inch: 302 is about 3.02 in wide and
                    // 1200 gives a 12 in page, which is more than the drawn content needs.
                    pd.DefaultPageSettings.PaperSize = new PaperSize("Receipt", paperWidth, 1200);
                    // Print raises PrintPage synchronously, so the fonts are still alive while the
                    // handler draws and are only disposed afterwards in finally.
                    pd.PrintPage += PrintPage_SiparisFisi;
                    pd.Print();
                }

                return true;
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Sipariş fişi sayfa çizimi
        /// </summary>
        private void PrintPage_SiparisFisi(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            
            // Keskin yazı için 1-bit anti-aliasing (termal yazıcı optimizasyonu)
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
            
            // The starting offset of 5 keeps the first row off the top edge.
            _currentY = 5;

            // Satır aralığı
            float spacing = 2;

            // === YAZDIRMA SAYACI (sağ üst köşe) ===
            string counter = $"#{_printNumber}";
            // The counter is drawn at the same Y as the table name and the cursor is not advanced,
            // so both share the top row. Its right edge sits at RECEIPT_WIDTH - MARGIN, for
            // example 282 at 80mm.
            SizeF counterSize = g.MeasureString(counter, FontSayac);
            g.DrawString(counter, FontSayac, Brushes.Black,
                RECEIPT_WIDTH - MARGIN - counterSize.Width, _currentY);

            // === MASA BİLGİSİ (TAM ORTALI) ===
            string masaAdi = _siparisFisi.MasaAdi ?? "MASA ?";
            // DrawCenteredText does not move the cursor, so the caller advances it by the font
            // height.
            DrawCenteredText(g, masaAdi, FontMasa);
            _currentY += FontMasa.GetHeight(g) + spacing;

            // === GARSON VE TARİH BİLGİSİ ===
            string garsonText = "Garson: " + (_siparisFisi.GarsonAdi ?? "-");
            string tarih = _siparisFisi.SiparisTarihi.ToString("dd.MM.yyyy HH:mm");

            // The cursor advances by FontBilgi's height only; the bold font has the same point
            // size in both models.
            DrawLeftRightText(g, garsonText, tarih, FontBilgiBold, FontBilgi);
            _currentY += FontBilgi.GetHeight(g) + spacing;

            DrawLine(g);
            // The extra 2 units leave a gap under the rule before the first product.
            _currentY += spacing + 2;

            // === ÜRÜNLER ===
            foreach (var urun in _siparisFisi.Urunler)
            {
                DrawUrunSatiri(g, urun, spacing);
            }

            DrawLine(g);
            _currentY += 10;

            // === KESİM PAYI ===
            int feed = Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            // Each configured feed line becomes 20 units; a missing config gives 3 * 20 = 60.
            int cutYTot = feed * 20; // 3 * 20 = 60px

            // Kesim payı için görünmez (beyaz) dikey çizgi
            using (Pen cutPen = new Pen(Color.White, 1))
            {
                // White on white paper leaves no visible mark across the cut gap.
                g.DrawLine(cutPen, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + cutYTot);
            }

            // After the gap, a 1x1 black dot is drawn at the new Y, so the drawn content reaches
            // the end of the gap.
            _currentY += cutYTot;

            // Kesim payının sonunu belirleyen 1 piksellik nokta
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, (_currentY), 1, 1);

            _currentY += 5f;
            
            // The whole slip is drawn on this single page.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Ürün satırını çiz (Not ve ekstralar ile)
        /// </summary>
        private void DrawUrunSatiri(Graphics g, SiparisKalemi urun, float spacing)
        {
            // Miktar - Ürün adı (büyük, kalın)
            string miktarStr = FormatMiktar(urun.Miktar);
            // A null name becomes empty, so a quantity of 2 prints as "2  ".
            string urunAdi = urun.UrunAdi ?? "";
            // For example, quantity 2 and name "Ayran" give "2  Ayran".
            string satir = $"{miktarStr}  {urunAdi}";

            // Çok satırlı desteği için MeasureString kullan
            SizeF urunSize = g.MeasureString(satir, FontUrun, CONTENT_WIDTH);
            // Measuring with CONTENT_WIDTH wraps long names, and the rectangle uses the measured
            // height, so every wrapped line is drawn and the cursor moves past all of them.
            g.DrawString(satir, FontUrun, Brushes.Black, new RectangleF(MARGIN, _currentY, CONTENT_WIDTH, urunSize.Height));
            _currentY += urunSize.Height + spacing;

            // Not varsa - > ile gösterilecek
            if (!string.IsNullOrWhiteSpace(urun.Not))
            {
                string notText = $"   > {urun.Not}";
                // The note is drawn at a point without a layout rectangle, so unlike the product
                // line it stays on one line.
                g.DrawString(notText, FontNot, Brushes.Black, MARGIN, _currentY);
                _currentY += FontNot.GetHeight(g) + spacing;
            }

            // Ekstralar - Miktarı 1'den büyükse miktar ile: 2 Bacon
            if (urun.Ekstralar != null)
            {
                foreach (var ekstra in urun.Ekstralar)
                {
                    string ekstraText;
                    // Only quantities above 1 are shown: 2 gives "   -> 2 Bacon", while 1 or 0.5
                    // gives "   -> Bacon".
                    if (ekstra.Miktar > 1)
                    {
                        string miktarEkstra = FormatMiktar(ekstra.Miktar);
                        ekstraText = $"   -> {miktarEkstra} {ekstra.Ad}";
                    }
                    else
                    {
                        ekstraText = $"   -> {ekstra.Ad}";
                    }
                    g.DrawString(ekstraText, FontEkstra, Brushes.Black, MARGIN, _currentY);
                    _currentY += FontEkstra.GetHeight(g) + spacing;
                }
            }

            // Ürünler arası boşluk
            _currentY += spacing + 2;
        }

        /// <summary>
        /// Ortalanmış metin yaz
        /// </summary>
        private void DrawCenteredText(Graphics g, string text, Font font)
        {
            // On empty text nothing is drawn, but the caller still advances the cursor.
            if (string.IsNullOrEmpty(text)) return;

            SizeF size = g.MeasureString(text, font);
            // The text is centred on the full receipt width: a 100-unit-wide name at 80mm starts
            // at (290 - 100) / 2 = 95.
            float x = (RECEIPT_WIDTH - size.Width) / 2;
            g.DrawString(text, font, Brushes.Black, x, _currentY);
        }

        /// <summary>
        /// Sol-sağ metin yaz
        /// </summary>
        private void DrawLeftRightText(Graphics g, string left, string right, Font leftFont, Font rightFont)
        {
            if (!string.IsNullOrEmpty(left))
            {
                g.DrawString(left, leftFont, Brushes.Black, MARGIN, _currentY);
            }

            if (!string.IsNullOrEmpty(right))
            {
                // The text is measured so its right edge ends exactly at the right margin.
                SizeF rightSize = g.MeasureString(right, rightFont);
                g.DrawString(right, rightFont, Brushes.Black, RECEIPT_WIDTH - MARGIN - rightSize.Width, _currentY);
            }
        }

        /// <summary>
        /// Yatay çizgi çiz
        /// </summary>
        private void DrawLine(Graphics g)
        {
            using (Pen pen = new Pen(Color.Black, 1))
            {
                // The rule runs from margin to margin, for example from 8 to 282 at 80mm.
                g.DrawLine(pen, MARGIN, _currentY, RECEIPT_WIDTH - MARGIN, _currentY);
            }
        }

        /// <summary>
        /// Miktarı formatla (tam sayılar ondalıksız, diğerleri tek ondalık ile)
        /// </summary>
        private string FormatMiktar(decimal miktar)
        {
            // Whole values go through an int cast, so 3.00 prints as "3"; other values keep one
            // decimal, so 0.33 prints as "0.3".
            if (miktar == Math.Floor(miktar))
            {
                return ((int)miktar).ToString();
            }

            return miktar.ToString("0.#");
        }
    }
}
