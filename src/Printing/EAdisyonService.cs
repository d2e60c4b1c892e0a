/*
 * Renders an e-receipt ("E-Adisyon") to an installed Windows printer through System.Drawing
 * printing and sizes the layout for either an 80 mm or a 58 mm roll. PrintEAdisyon stores the
 * receipt and builds the fonts and widths for the chosen model, then checks the printer and runs a
 * PrintDocument whose PrintPage handler draws the logo, header, business and document details,
 * item table, totals and the amount in words. The drawing helpers all share the running vertical
 * position _currentY: each section draws at it and then moves it down. The fonts exist only for
 * one print call and are disposed in its finally block.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using ix_printer_dev.Models;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// E-Adisyon (E-Fatura) fiş yazdırma servisi
    /// </summary>
    public class EAdisyonService
    {
        /// <summary>
        /// The receipt being printed, set by PrintEAdisyon and read by PrintPage during
        /// doc.Print().
        /// </summary>
        private EAdisyonFisi _eAdisyon;
        /// <summary>
        /// The model chosen for the current call; PrintPage reads it to size the logo and the
        /// footer font.
        /// </summary>
        private YaziciModel _yaziciModel;
        /// <summary>
        /// Vertical drawing cursor in page units. PrintPage resets it to 5 and every section
        /// advances it, so the order of the draw calls decides where each element lands.
        /// </summary>
        private float _currentY;

        #region Font Tanımları

        /// <summary>
        /// Created fresh on every SetupPrinterSettings call and released by DisposeFonts; they are
        /// null before the first print and hold disposed objects after one.
        /// </summary>
        private Font FontUnvan, FontBaslik, FontNormal, FontBold, FontKucuk, FontToplam, FontSayac, FontBelgeNo;
        private const string FONT_NAME = "Segoe UI";

        /// <summary>Yazıcı modeline göre yapılandırır</summary>
        private void SetupPrinterSettings(YaziciModel model)
        {
            _yaziciModel = model;

            // Any model other than MM80 falls into the 58 mm branch, which uses narrower widths
            // and fonts about two points smaller.
            if (model == YaziciModel.MM80)
            {
                RECEIPT_WIDTH = 290;
                MARGIN = 3;
                FontUnvan = new Font(FONT_NAME, 12, FontStyle.Bold);
                FontBaslik = new Font(FONT_NAME, 9, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 8, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 8, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 7, FontStyle.Regular);
                FontToplam = new Font(FONT_NAME, 11, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 10, FontStyle.Bold);
                FontBelgeNo = new Font(FONT_NAME, 9, FontStyle.Bold);
            }
            else // 58mm
            {
                RECEIPT_WIDTH = 200;
                MARGIN = 2;
                FontUnvan = new Font(FONT_NAME, 10, FontStyle.Bold);
                FontBaslik = new Font(FONT_NAME, 7, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 6, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 6, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 5, FontStyle.Regular);
                FontToplam = new Font(FONT_NAME, 9, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 8, FontStyle.Bold);
                FontBelgeNo = new Font(FONT_NAME, 7, FontStyle.Bold);
            }
            // For example, MM80 gives 290 - 2*3 = 284 and 58 mm gives 200 - 2*2 = 196.
            // DrawLeftWrappedText wraps against this value.
            CONTENT_WIDTH = RECEIPT_WIDTH - (MARGIN * 2);
        }

        /// <summary>Font kaynaklarini serbest birakir</summary>
        private void DisposeFonts()
        {
            // The null-conditional calls let this run even if SetupPrinterSettings was never
            // reached.
            FontUnvan?.Dispose();
            FontBaslik?.Dispose();
            FontNormal?.Dispose();
            FontBold?.Dispose();
            FontKucuk?.Dispose();
            FontToplam?.Dispose();
            FontSayac?.Dispose();
            FontBelgeNo?.Dispose();
        }

        /// <summary>Yazıcının kurulu olup olmadığını kontrol eder (büyük/küçük harf duyarsız)</summary>
        public static bool PrinterExists(string printerName)
        {
            // Compares against every name in InstalledPrinters, ignoring case, so "pos-80" matches
            // an installed "POS-80".
            return System.Drawing.Printing.PrinterSettings.InstalledPrinters
                .Cast<string>()
                .Any(p => p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Public Metodlar

        /// <summary>E-Adisyon fişini yazdır (async)</summary>
        public Task PrintEAdisyonAsync(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Runs the synchronous print on a thread-pool thread. It uses the same instance fields
            // as a direct PrintEAdisyon call.
            return Task.Run(() => PrintEAdisyon(fis, yaziciAdi, model));
        }

        /// <summary>E-Adisyon fişini yazdır (sync)</summary>
        public void PrintEAdisyon(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The receipt, layout and fonts are set before the try block, so the finally block can
            // always dispose the fonts that were just created.
            _eAdisyon = fis;
            SetupPrinterSettings(model);
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                // A missing printer raises a plain Exception with the name in its message. The
                // finally block still disposes the fonts.
                if (!PrinterExists(yaziciAdi))
                {
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");
                }

                // doc.Print() returns only after PrintPage has run, so the fonts are still alive
                // while the page is drawn and are disposed only afterwards.
                using (PrintDocument doc = new PrintDocument())
                {
                    doc.PrinterSettings.PrinterName = yaziciAdi;
                    // StandardPrintController sends the job without the progress dialog that the
                    // default controller shows.
                    doc.PrintController = new StandardPrintController();
                    // Zero margins let the hard-coded MARGIN values set the only horizontal inset.
                    doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    doc.PrintPage += PrintPage;
                    doc.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        #endregion

        #region Yardımcı Fonksiyonlar

        /// <summary>Para formatlama</summary>
        private string FormatPara(decimal tutar)
        {
            // Uses the current culture's separators; for example, 1234.5 prints as "1,234.50"
            // under an English culture and as "1.234,50" under Turkish.
            return tutar.ToString("#,##0.00");
        }

        /// <summary>Kısa para formatı (fiyatlar için)</summary>
        private string FormatParaKisa(decimal tutar)
        {
            // Produces the same output as FormatPara. Item prices and line totals go through this
            // method, and receipt totals go through FormatPara.
            return tutar.ToString("#,##0.00");
        }

        /// <summary>Tutarı yazıya çevir (E-Fatura standardı)</summary>
        private string TutarYaziya(decimal tutar)
        {
            // Index i holds the word for i in ones or tens, and index 0 is empty so that a zero
            // digit adds nothing.
            string[] birler = { "", "Bir", "İki", "Üç", "Dört", "Beş", "Altı", "Yedi", "Sekiz", "Dokuz" };
            string[] onlar = { "", "On", "Yirmi", "Otuz", "Kırk", "Elli", "Altmış", "Yetmiş", "Seksen", "Doksan" };

            // Splits the amount into whole lira and kuruş. The cast truncates any fraction below
            // one kuruş, so 12.349 gives 34 kuruş rather than 35.
            long tamKisim = (long)Math.Floor(tutar);
            int kurusKisim = (int)((tutar - tamKisim) * 100);

            string sonuc = "";

            // The words are joined with no spaces, which follows the concatenated written-amount
            // style. Worked example: 1250.75 gives "Bin" (1000, with no "Bir"), then "İkiYüz"
            // (200) and "Elli" (50), giving "BinİkiYüzElli TL YetmişBeşKr".
            if (tamKisim == 0)
            {
                sonuc = "Sıfır";
            }
            else
            {
                // Milyonlar basamagi
                if (tamKisim >= 1000000)
                {
                    // Any count of millions from 1 to 999 is spelled by SayiyiYaziyaCevir, so
                    // 2,000,000 becomes "İkiMilyon". Unlike thousands, one million keeps its
                    // "Bir".
                    int milyon = (int)(tamKisim / 1000000);
                    sonuc += SayiyiYaziyaCevir(milyon, birler, onlar) + "Milyon";
                    tamKisim %= 1000000;
                }

                // Binler basamagi
                if (tamKisim >= 1000)
                {
                    int binler = (int)(tamKisim / 1000);
                    // One thousand is written as just "Bin", never "BirBin". Other counts from 2
                    // to 999 are spelled in full, so 345,000 becomes "ÜçYüzKırkBeşBin".
                    if (binler == 1)
                        sonuc += "Bin";
                    else
                        sonuc += SayiyiYaziyaCevir(binler, birler, onlar) + "Bin";
                    tamKisim %= 1000;
                }

                // Yüzler basamagi
                if (tamKisim >= 100)
                {
                    // At this point tamKisim is below 1000, so yuzler is 1 to 9. A single hundred
                    // is written as "Yüz", without "Bir".
                    int yuzler = (int)(tamKisim / 100);
                    if (yuzler == 1)
                        sonuc += "Yüz";
                    else
                        sonuc += birler[yuzler] + "Yüz";
                    tamKisim %= 100;
                }

                // Onlar ve birler basamagi
                if (tamKisim > 0)
                {
                    // The remaining part is 1 to 99, so only the tens and ones path of the helper
                    // runs.
                    sonuc += SayiyiYaziyaCevir((int)tamKisim, birler, onlar);
                }
            }

            // " TL" is always added, even for zero, which gives "Sıfır TL".
            sonuc += " TL";

            // Kuruş
            if (kurusKisim > 0)
            {
                // Kuruş is written only when it is non-zero. For example, 25.50 becomes "YirmiBeş
                // TL ElliKr".
                sonuc += " " + SayiyiYaziyaCevir(kurusKisim, birler, onlar) + "Kr";
            }

            return sonuc;
        }

        /// <summary>Sayıyı yazıya çevir</summary>
        private string SayiyiYaziyaCevir(int sayi, string[] birler, string[] onlar)
        {
            // Returns an empty string for zero, so callers can append the result without checking.
            // This also covers the empty remainder in the hundreds recursion; for example, 300
            // gives "ÜçYüz".
            if (sayi == 0) return "";
            if (sayi < 10) return birler[sayi];
            // Handles 100 to 999 by writing the hundreds and then recursing on the remainder; for
            // example, 345 gives "Üç" + "Yüz" + "KırkBeş".
            if (sayi >= 100)
            {
                int yuzler = sayi / 100;
                return (yuzler == 1 ? "" : birler[yuzler]) + "Yüz" + SayiyiYaziyaCevir(sayi % 100, birler, onlar);
            }

            // For 10 to 99; for example, 47 gives onlar[4] + birler[7] = "KırkYedi", and 40 gives
            // "Kırk" + "" = "Kırk".
            int onlarBasamagi = sayi / 10;
            int birlerBasamagi = sayi % 10;

            return onlar[onlarBasamagi] + birler[birlerBasamagi];
        }

        #endregion

        #region Çizim Fonksiyonları

        /// <summary>Sola hizalı, gerekirse satır kaydırarak metin çiz</summary>
        private void DrawLeftWrappedText(Graphics g, string text, Font font)
        {
            // Text that fits is drawn in one line. Otherwise it is word-wrapped at spaces, and
            // each drawn line advances _currentY by one font height.
            SizeF textSize = g.MeasureString(text, font);
            float availableWidth = CONTENT_WIDTH;

            if (textSize.Width <= availableWidth)
            {
                g.DrawString(text, font, Brushes.Black, MARGIN, _currentY);
                _currentY += font.GetHeight(g);
            }
            else
            {
                string[] words = text.Split(' ');
                string currentLine = "";

                foreach (string word in words)
                {
                    string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                    float testWidth = g.MeasureString(testLine, font).Width;

                    // A line is flushed only when adding the next word overflows and the line
                    // already holds something. A single word wider than the content width is
                    // therefore drawn alone on its own line and runs past the margin.
                    if (testWidth > availableWidth && !string.IsNullOrEmpty(currentLine))
                    {
                        g.DrawString(currentLine, font, Brushes.Black, MARGIN, _currentY);
                        _currentY += font.GetHeight(g);
                        currentLine = word;
                    }
                    else
                    {
                        currentLine = testLine;
                    }
                }

                // Draws the last partial line, which the loop never flushes.
                if (!string.IsNullOrEmpty(currentLine))
                {
                    g.DrawString(currentLine, font, Brushes.Black, MARGIN, _currentY);
                    _currentY += font.GetHeight(g);
                }
            }
        }

        /// <summary>Merkezlenmiş metin çiz</summary>
        private void DrawCenteredText(Graphics g, string text, Font font)
        {
            SizeF textSize = g.MeasureString(text, font);
            // Centres across the full receipt width, not the content width. This method does not
            // advance _currentY; the caller must add the line height itself.
            float x = (RECEIPT_WIDTH - textSize.Width) / 2;
            g.DrawString(text, font, Brushes.Black, x, _currentY);
        }

        /// <summary>Sol ve sağ hizalı metin çiz</summary>
        private void DrawLeftRightText(Graphics g, string leftText, string rightText, Font font)
        {
            // The left text starts at MARGIN and the right text ends at RECEIPT_WIDTH - MARGIN.
            // Neither is clipped, and _currentY is left for the caller to advance.
            g.DrawString(leftText, font, Brushes.Black, MARGIN, _currentY);
            SizeF rightSize = g.MeasureString(rightText, font);
            g.DrawString(rightText, font, Brushes.Black, RECEIPT_WIDTH - MARGIN - rightSize.Width, _currentY);
        }

        /// <summary>Çizgi çiz</summary>
        private void DrawLine(Graphics g, int thickness)
        {
            // Draws a rule across the content width at the current Y. The pen is disposed right
            // after use.
            using (Pen pen = new Pen(Color.Black, thickness))
            {
                g.DrawLine(pen, MARGIN, _currentY, RECEIPT_WIDTH - MARGIN, _currentY);
            }
            // Moves the cursor past the rule; for example, a thickness of 2 advances it by 3.
            _currentY += thickness + 1;
        }

        #endregion

        #region Event Handler

        private int _printNumber;
        /// <summary>
        /// Set by SetupPrinterSettings before printing; all horizontal positions come from these
        /// three values.
        /// </summary>
        private int RECEIPT_WIDTH;
        private int MARGIN;
        private int CONTENT_WIDTH;

        /// <summary>Sayfa yazdırma event handler</summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            // Single-bit grid-fitted text turns off anti-aliasing, so glyphs are drawn in solid
            // black pixels on a monochrome printer.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;

            // Each page starts 5 units from the top. lineSpacing is the gap added after most text
            // lines.
            _currentY = 5;
            float lineSpacing = 2;

            // ============ GİB LOGOSU ============
            try
            {
                // Any failure in loading or drawing the logo is swallowed, and the receipt prints
                // without it.
                using (var gibLogoBmp = ix_printer_dev.Properties.Resources.GibLogo)
                {
                    if (gibLogoBmp != null)
                    {
                        // Scales the logo to a target width of 100 units (80 mm) or 70 units (58
                        // mm). For example, a 200×80 bitmap on 80 mm gives a scale of 0.5 and a
                        // size of 100×40.
                        int logoWidth = _yaziciModel == YaziciModel.MM80 ? 100 : 70;
                        float logoScale = (float)logoWidth / gibLogoBmp.Width;
                        int logoHeight = (int)(gibLogoBmp.Height * logoScale);
                        // A bitmap narrower than the target is never enlarged; it keeps its own
                        // size.
                        if (logoScale > 1)
                        {
                            logoScale = 1;
                            logoWidth = gibLogoBmp.Width;
                            logoHeight = gibLogoBmp.Height;
                        }
                        // Centred across the receipt; for example, a 100-unit logo on a 290 width
                        // starts at x = 95.
                        float logoX = (RECEIPT_WIDTH - logoWidth) / 2f;
                        g.DrawImage(gibLogoBmp, logoX, _currentY, logoWidth, logoHeight);
                        _currentY += logoHeight + 5;
                    }
                }
            }
            catch { }

            // ============ ÜST BAŞLIK ============
            DrawCenteredText(g, "E-Adisyon", FontUnvan);
            // DrawCenteredText leaves the cursor in place, so the title's height is added here.
            _currentY += FontUnvan.GetHeight(g) + lineSpacing;

            // Başlık altı boşluk
            _currentY += 8;

            // ============ ÇİZGİ ============
            DrawLine(g, 2);
            _currentY += 3;

            // ============ İŞLETME BİLGİLERİ ============
            if (!string.IsNullOrEmpty(_eAdisyon.Unvan))
            {
                // The business name is drawn on a single line with no wrapping, unlike the address
                // below it.
                g.DrawString(_eAdisyon.Unvan, FontBold, Brushes.Black, MARGIN, _currentY);
                _currentY += FontBold.GetHeight(g) + lineSpacing;
            }

            // The address can be long, so it goes through DrawLeftWrappedText, which advances the
            // cursor itself; only the extra spacing is added here.
            if (!string.IsNullOrEmpty(_eAdisyon.Adres))
            {
                DrawLeftWrappedText(g, _eAdisyon.Adres, FontKucuk);
                _currentY += lineSpacing;
            }

            if (!string.IsNullOrEmpty(_eAdisyon.Telefon))
            {
                g.DrawString($"Tel: {_eAdisyon.Telefon}", FontKucuk, Brushes.Black, MARGIN, _currentY);
                _currentY += FontKucuk.GetHeight(g) + lineSpacing;
            }

            if (!string.IsNullOrEmpty(_eAdisyon.VergiDairesi))
            {
                g.DrawString($"V.D: {_eAdisyon.VergiDairesi}", FontKucuk, Brushes.Black, MARGIN, _currentY);
                // No lineSpacing is added here, so the VKN line sits directly under the tax office
                // line.
                _currentY += FontKucuk.GetHeight(g);
            }
            if (!string.IsNullOrEmpty(_eAdisyon.VergiNo))
            {
                g.DrawString($"VKN: {_eAdisyon.VergiNo}", FontKucuk, Brushes.Black, MARGIN, _currentY);
                _currentY += FontKucuk.GetHeight(g) + lineSpacing;
            }

            // ============ ÇİZGİ ============
            DrawLine(g, 1);
            _currentY += 3;

            // ============ BELGE BİLGİLERİ ============
            if (!string.IsNullOrEmpty(_eAdisyon.BelgeNo))
            {
                // The label sits at the left margin and the value is right-aligned. A long value
                // can run into the label because nothing is clipped.
                DrawLeftRightText(g, "Belge No:", _eAdisyon.BelgeNo, FontBold);
                _currentY += FontBold.GetHeight(g) + lineSpacing;
            }

            if (!string.IsNullOrEmpty(_eAdisyon.Ettn))
            {
                DrawLeftRightText(g, "ETTN:", _eAdisyon.Ettn, FontKucuk);
                _currentY += FontKucuk.GetHeight(g) + lineSpacing;
            }

            // The date line is always printed, unlike the optional fields around it.
            string tarihStr = _eAdisyon.BelgeTarihi.ToString("dd.MM.yyyy HH:mm:ss");
            DrawLeftRightText(g, "Tarih:", tarihStr, FontNormal);
            _currentY += FontNormal.GetHeight(g) + lineSpacing;

            if (!string.IsNullOrEmpty(_eAdisyon.MasaAdi))
            {
                DrawLeftRightText(g, "Masa:", _eAdisyon.MasaAdi, FontNormal);
                _currentY += FontNormal.GetHeight(g) + lineSpacing;
            }

            // ============ ÇİZGİ ============
            DrawLine(g, 1);
            _currentY += 3;

            // ============ ÜRÜN BAŞLIĞI ============
            DrawUrunBaslik(g, FontBaslik);
            _currentY += FontBaslik.GetHeight(g) + 2;
            DrawLine(g, 1);
            _currentY += 3;

            // ============ ÜRÜN LİSTESİ ============
            foreach (var kalem in _eAdisyon.Kalemler)
            {
                // DrawUrunSatiri advances the cursor only for wrapped name lines beyond the first;
                // the first line's height is added here.
                DrawUrunSatiri(g, kalem, FontNormal);
                _currentY += FontNormal.GetHeight(g) + lineSpacing;
            }

            // ============ ÇİZGİ ============
            DrawLine(g, 1);
            _currentY += 5;

            // ============ TOPLAM BİLGİLERİ ============
            DrawLeftRightText(g, "Ara Toplam:", FormatPara(_eAdisyon.AraToplam), FontNormal);
            _currentY += FontNormal.GetHeight(g) + lineSpacing;

            // The tax and discount lines appear only for positive amounts. The subtotal above and
            // the grand total below are always printed.
            if (_eAdisyon.KdvTutar > 0)
            {
                DrawLeftRightText(g, "KDV:", FormatPara(_eAdisyon.KdvTutar), FontNormal);
                _currentY += FontNormal.GetHeight(g) + lineSpacing;
            }

            if (_eAdisyon.IndirimTutar > 0)
            {
                DrawLeftRightText(g, "İndirim:", $"-{FormatPara(_eAdisyon.IndirimTutar)}", FontNormal);
                _currentY += FontNormal.GetHeight(g) + lineSpacing;
            }

            // ============ ÇİZGİ ============
            DrawLine(g, 1);
            _currentY += 3;

            // ============ GENEL TOPLAM ============
            DrawLeftRightText(g, "TOPLAM:", FormatPara(_eAdisyon.GenelToplam), FontToplam);
            // The grand total uses the largest font after the title; the amount in words below is
            // spelled from this same value.
            _currentY += FontToplam.GetHeight(g) + lineSpacing;

            _currentY += 3;

            // ============ YALNIZ YAZISI ============
            string yalnizYazi = TutarYaziya(_eAdisyon.GenelToplam);
            g.DrawString($"Yalnız: {yalnizYazi}", FontKucuk, Brushes.Black, MARGIN, _currentY);
            _currentY += FontKucuk.GetHeight(g) + lineSpacing;

            // ============ ALT NOT ============
            _currentY += 5;
            // A one-off font smaller than FontKucuk (5 pt or 4 pt), created and disposed within
            // this page.
            int notFontSize = _yaziciModel == YaziciModel.MM80 ? 5 : 4;
            using (Font notFont = new Font(FONT_NAME, notFontSize, FontStyle.Regular))
            {
                string altNot = "Bu fiş temsilidir. Asıl fişi entegratörden indiriniz.";
                SizeF notSize = g.MeasureString(altNot, notFont);
                // The footer note is right-aligned to the content edge.
                float notX = RECEIPT_WIDTH - MARGIN - notSize.Width;
                g.DrawString(altNot, notFont, Brushes.Black, notX, _currentY);
                _currentY += notFont.GetHeight(g) + 5;
            }

            // ============ KAĞIT KESME BOŞLUĞU ============
            _currentY += 5;
            // The blank feed is FisAltBosluk × 20 units, falling back to 3 (60 units) when the
            // settings or the value are null.
            int altBosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;
            // A white pen leaves no visible mark on white paper; the gap it spans adds blank space
            // to the receipt.
            using (Pen cizgiPen = new Pen(Color.White, 1))
            {
                g.DrawLine(cizgiPen, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + altBosluk);
            }
            _currentY += altBosluk;

            // A single black pixel below the blank gap gives the page an inked point at its
            // bottom, so the drawn content reaches to the end of the gap.
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);
            _currentY += 5;

            // Only one page is ever produced, however long the item list is.
            e.HasMorePages = false;
        }

        /// <summary>Ürün başlık satırını çiz</summary>
        private void DrawUrunBaslik(Graphics g, Font font)
        {
            // 5 sütun yapısı: Ürün Adı (esnek) | Ad (20) | Fiyat (40) | % (25) | Toplam (50)
            float colToplamWidth = 50;
            // Columns are laid out from the right edge leftward. On 80 mm, rightEdge 287 gives a
            // tax column at 206, a price column at 163 and a quantity column at 143; on 58 mm
            // these are 198, 117, 74 and 54.
            float colKdvWidth = 25;
            float colFiyatWidth = 40;
            float colAdetWidth = 20;
            float colGap = 3;
            // These widths must stay equal to those in DrawUrunSatiri, or the headers will not
            // line up over their values.
            float rightEdge = RECEIPT_WIDTH - MARGIN;
            
            // Sabit pozisyonlar
            float colKdvStart = rightEdge - colToplamWidth - colGap - colKdvWidth - colGap;
            float colFiyatStart = colKdvStart - colFiyatWidth - colGap;
            float colAdetStart = colFiyatStart - colAdetWidth;
            
            // BAŞLIK ÇİZİMİ
            g.DrawString("Ürün", font, Brushes.Black, MARGIN, _currentY);
            
            SizeF adSize = g.MeasureString("Ad", font);
            // Each header is centred in its column's width. "Toplam" is right-aligned to match the
            // line totals.
            g.DrawString("Ad", font, Brushes.Black, colAdetStart + (colAdetWidth - adSize.Width) / 2, _currentY);
            
            SizeF fiyatSize = g.MeasureString("Fiyat", font);
            g.DrawString("Fiyat", font, Brushes.Black, colFiyatStart + (colFiyatWidth - fiyatSize.Width) / 2, _currentY);
            
            SizeF kdvSize = g.MeasureString("%", font);
            g.DrawString("%", font, Brushes.Black, colKdvStart + (colKdvWidth - kdvSize.Width) / 2, _currentY);
            
            SizeF toplamSize = g.MeasureString("Toplam", font);
            g.DrawString("Toplam", font, Brushes.Black, rightEdge - toplamSize.Width, _currentY);
        }

        /// <summary>Ürün satırı çiz</summary>
        private void DrawUrunSatiri(Graphics g, EAdisyonKalemi kalem, Font font)
        {
            // 5 sütun yapısı: Ürün Adı (esnek) | Ad (20) | Fiyat (40) | % (25) | Toplam (50)
            float colToplamWidth = 50;
            // The column constants repeat those of DrawUrunBaslik and must be changed in both
            // places together.
            float colKdvWidth = 25;
            float colFiyatWidth = 40;
            float colAdetWidth = 20;
            float colGap = 3;
            float rightEdge = RECEIPT_WIDTH - MARGIN;
            
            // Sabit pozisyonlar
            float colKdvStart = rightEdge - colToplamWidth - colGap - colKdvWidth - colGap;
            float colFiyatStart = colKdvStart - colFiyatWidth - colGap;
            float colAdetStart = colFiyatStart - colAdetWidth;
            
            // Ürün adı alanı = soldan başlayıp adet sütununa kadar
            float colProductWidth = colAdetStart - MARGIN - colGap;
            
            // Ürün adı
            string urunAdi = kalem.UrunAdi ?? "";
            // The name may take up colProductWidth, the space left of the quantity column minus
            // MARGIN and one gap: 143 - 3 - 3 = 137 on 80 mm, or 54 - 2 - 3 = 49 on 58 mm.
            SizeF textSize = g.MeasureString(urunAdi, font);
            
            // Wrapped name lines move a local lineY downward, so the numeric columns below are
            // still drawn on the first line at _currentY.
            float lineHeight = font.GetHeight(g);
            
            // ÜRÜN ADI - wrap gerekirse
            if (textSize.Width <= colProductWidth)
            {
                g.DrawString(urunAdi, font, Brushes.Black, MARGIN, _currentY);
            }
            else
            {
                float lineY = _currentY;
                string[] words = urunAdi.Split(' ');
                string currentLine = "";
                
                foreach (string word in words)
                {
                    string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                    float testWidth = g.MeasureString(testLine, font).Width;
                    
                    // This uses the same flushing rule as DrawLeftWrappedText: a single word wider
                    // than the column stays on its own line and overflows into the quantity
                    // column.
                    if (testWidth > colProductWidth && !string.IsNullOrEmpty(currentLine))
                    {
                        g.DrawString(currentLine, font, Brushes.Black, MARGIN, lineY);
                        lineY += lineHeight;
                        currentLine = word;
                    }
                    else
                    {
                        currentLine = testLine;
                    }
                }
                
                if (!string.IsNullOrEmpty(currentLine))
                {
                    g.DrawString(currentLine, font, Brushes.Black, MARGIN, lineY);
                }
            }
            
            // ADET - Ad sütununun merkezi
            string adetStr = kalem.Miktar % 1 == 0 ? ((int)kalem.Miktar).ToString() : kalem.Miktar.ToString("0.##");
            // Whole quantities print without decimals; for example, 2.0 shows as "2" and 2.5 shows
            // as "2.5" (with the culture's decimal separator). The text is then centred in the
            // 20-unit column.
            SizeF adetSize = g.MeasureString(adetStr, font);
            g.DrawString(adetStr, font, Brushes.Black, colAdetStart + (colAdetWidth - adetSize.Width) / 2, _currentY);
            
            // FİYAT - Fiyat sütununun merkezi
            string fiyatStr = FormatParaKisa(kalem.BirimFiyat);
            SizeF fiyatSize = g.MeasureString(fiyatStr, font);
            g.DrawString(fiyatStr, font, Brushes.Black, colFiyatStart + (colFiyatWidth - fiyatSize.Width) / 2, _currentY);
            
            // KDV ORANI - % sütununun merkezi
            string kdvStr = "%" + kalem.KdvOrani.ToString();
            // The tax rate is drawn with a leading percent sign and centred in the 25-unit column.
            SizeF kdvSize = g.MeasureString(kdvStr, font);
            g.DrawString(kdvStr, font, Brushes.Black, colKdvStart + (colKdvWidth - kdvSize.Width) / 2, _currentY);
            
            // TOPLAM - sağa hizalı
            string toplamStr = FormatParaKisa(kalem.Toplam);
            SizeF toplamSize = g.MeasureString(toplamStr, font);
            // Line totals are right-aligned to rightEdge, so their right ends line up with the
            // "Toplam" header.
            g.DrawString(toplamStr, font, Brushes.Black, rightEdge - toplamSize.Width, _currentY);
            
            // Kaydırılan ürün adı satırları kadar ilerle
            if (textSize.Width > colProductWidth)
            {
                // Re-runs the same wrapping loop to count the lines drawn above. It must match
                // that loop exactly, or the next item will overlap this one or leave a gap.
                int extraLines = 1;
                string[] words = urunAdi.Split(' ');
                string tempLine = "";
                foreach (var word in words)
                {
                    string testLine = string.IsNullOrEmpty(tempLine) ? word : tempLine + " " + word;
                    if (g.MeasureString(testLine, font).Width > colProductWidth && !string.IsNullOrEmpty(tempLine))
                    {
                        extraLines++;
                        tempLine = word;
                    }
                    else
                    {
                        tempLine = testLine;
                    }
                }
                // Only the extra lines are added here, because the caller adds one line height per
                // item; for example, a name wrapped to three lines adds two line heights here.
                _currentY += (extraLines - 1) * lineHeight;
            }
        }

        #endregion
    }
}
