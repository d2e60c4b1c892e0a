/*
 * Prints four kinds of operation slips on a receipt printer: a return slip, a table-move slip, a
 * table-merge slip and an information slip. Each public Print method stores its slip object in a
 * field and sizes the fonts and widths for the printer model. It then takes the next daily number
 * from PrintCounter, checks that the printer is installed, and runs a PrintDocument whose
 * PrintPage handler draws that slip from the stored field. The page handlers lay out text from top
 * to bottom by advancing the shared _currentY after each element, using the centred, left-right
 * and rule helpers. Fonts are created on each call and disposed in a finally block once printing
 * ends.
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
    /// İşlem fişleri yazdırma servisi (İade, Masa Değiştir, Masa Birleştir)
    /// </summary>
    public class IslemFisiService
    {
        private YaziciModel _yaziciModel;
        /// <summary>
        /// Vertical drawing position in page units. Each page handler resets it to 5, and every
        /// drawn element or rule then moves it down.
        /// </summary>
        private float _currentY;
        private int _printNumber;

        // Yazıcı modeline göre ayarlar
        private int RECEIPT_WIDTH;
        /// <summary>
        /// Inset from the left and right receipt edges. CONTENT_WIDTH is the width left between the
        /// two insets.
        /// </summary>
        private int MARGIN;
        /// <summary>
        /// For example, 290 - 3*2 = 284 on MM80 and 200 - 2*2 = 196 otherwise. Only the wrapped
        /// message on the information slip uses it.
        /// </summary>
        private int CONTENT_WIDTH;

        // Dinamik fontlar
        private Font FontBaslik;
        /// <summary>
        /// These fonts are created anew by SetupPrinterSettings on each print call and released by
        /// DisposeFonts. They are only usable while a print call is running.
        /// </summary>
        private Font FontNormal;
        private Font FontBold;
        private Font FontKucuk;
        private Font FontBuyuk;
        private Font FontSayac;

        private const string FONT_NAME = "Segoe UI";

        // Fiş verileri
        private IadeFisi _iadeFisi;
        /// <summary>
        /// Each print method fills only its own slip field, and the matching page handler reads it.
        /// The field must therefore be set before pd.Print() raises PrintPage.
        /// </summary>
        private MasaDegistirFisi _masaDegistir;
        private MasaBirlestirFisi _masaBirlestir;
        private BilgilendirmeFisi _bilgilendirme;

        /// <summary>
        /// Chooses widths and font sizes by model: MM80 gets a 290-unit receipt with 3-unit margins
        /// and 10-point body text, and every other model value gets the 200-unit, 2-unit-margin,
        /// 8-point layout. It must run before printing starts, because the page handlers measure
        /// and draw with these fonts.
        /// </summary>
        private void SetupPrinterSettings(YaziciModel model)
        {
            _yaziciModel = model;
            if (model == YaziciModel.MM80)
            {
                RECEIPT_WIDTH = 290;
                MARGIN = 3;
                FontBaslik = new Font(FONT_NAME, 14, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 10, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 10, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 9, FontStyle.Regular);
                FontBuyuk = new Font(FONT_NAME, 14, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 10, FontStyle.Bold);
            }
            else
            {
                RECEIPT_WIDTH = 200;
                MARGIN = 2;
                FontBaslik = new Font(FONT_NAME, 11, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 8, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 8, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 7, FontStyle.Regular);
                FontBuyuk = new Font(FONT_NAME, 11, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 8, FontStyle.Bold);
            }
            CONTENT_WIDTH = RECEIPT_WIDTH - (MARGIN * 2);
        }

        /// <summary>
        /// Called from each print method's finally block, so the fonts are released whether or not
        /// printing threw. The ?. calls skip any font that is null.
        /// </summary>
        private void DisposeFonts()
        {
            FontBaslik?.Dispose(); FontNormal?.Dispose(); FontBold?.Dispose();
            FontKucuk?.Dispose(); FontBuyuk?.Dispose(); FontSayac?.Dispose();
        }



        /// <summary>
        /// Yazıcı listede var mı kontrol eder
        /// </summary>
        public static bool PrinterExists(string printerName)
        {
            // Matches the name case-insensitively against the printers installed on this machine.
            // A name that is not listed, or null, gives false.
            return PrinterSettings.InstalledPrinters.Cast<string>().Any(p => p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        #region İade Fişi

        /// <summary>
        /// Runs the synchronous print on a thread-pool thread. Any exception, such as the
        /// missing-printer error, comes back through the returned Task.
        /// </summary>
        public Task PrintIadeFisiAsync(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            return Task.Run(() => PrintIadeFisi(fis, yaziciAdi, model));
        }

        public void PrintIadeFisi(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            _iadeFisi = fis;
            SetupPrinterSettings(model);
            // The daily number is taken before the printer check, so a call for a missing printer
            // still advances that printer's counter.
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                // Throws before any PrintDocument is created; the finally block still disposes the
                // fonts.
                if (!PrinterExists(yaziciAdi))
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");

                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = yaziciAdi;
                    // StandardPrintController prints without showing a progress dialog.
                    pd.PrintController = new StandardPrintController();
                    // Zero page margins, because the handlers place everything themselves using
                    // MARGIN.
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    pd.PrintPage += PrintIadePage;
                    // Print returns only after the page handler has drawn the page, so the finally
                    // block disposes the fonts after they have been used.
                    pd.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Draws the return slip: the title, the date, optional table and staff rows, the returned
        /// item and quantity in large type, an optional reason, and then the bottom feed gap. After
        /// each element, that element's font height plus spacing is added to _currentY.
        /// </summary>
        private void PrintIadePage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            SetupGraphics(g);
            _currentY = 5;
            float spacing = 2f;

            // Başlık
            DrawCenteredText(g, "İADE FİŞİ", FontBaslik);
            _currentY += FontBaslik.GetHeight(g) + spacing;
            // DrawLine(g, 2) already moves down 3 units; the extra 4 adds space below the rule.
            DrawLine(g, 2);
            _currentY += 4;

            // Tarih
            string tarihStr = _iadeFisi.Tarih.ToString("dd.MM.yyyy HH:mm");
            DrawLeftRightText(g, "Tarih:", tarihStr, FontNormal);
            _currentY += FontNormal.GetHeight(g) + spacing;

            // Masa
            if (!string.IsNullOrEmpty(_iadeFisi.MasaAdi))
            {
                DrawLeftRightText(g, "Masa:", _iadeFisi.MasaAdi, FontNormal);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            // Personel
            if (!string.IsNullOrEmpty(_iadeFisi.PersonelAdi))
            {
                DrawLeftRightText(g, "Personel:", _iadeFisi.PersonelAdi, FontNormal);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            DrawLine(g, 1);
            _currentY += 4;

            // İade edilen ürün
            g.DrawString("İade Edilen Ürün:", FontBold, Brushes.Black, MARGIN, _currentY);
            _currentY += FontBold.GetHeight(g) + spacing;

            // A null product name prints as "-", giving for example "- x 2".
            string urunText = $"{_iadeFisi.UrunAdi ?? "-"} x {_iadeFisi.Miktar}";
            g.DrawString(urunText, FontBuyuk, Brushes.Black, MARGIN, _currentY);
            _currentY += FontBuyuk.GetHeight(g) + spacing;

            // İade nedeni
            if (!string.IsNullOrEmpty(_iadeFisi.IadeNedeni))
            {
                _currentY += 4;
                g.DrawString("Sebep:", FontBold, Brushes.Black, MARGIN, _currentY);
                _currentY += FontBold.GetHeight(g) + spacing;
                // The reason is drawn at a point with no layout width, so it is not wrapped, and
                // _currentY advances by one FontNormal line.
                g.DrawString(_iadeFisi.IadeNedeni, FontNormal, Brushes.Black, MARGIN, _currentY);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            DrawLine(g, 1);
            _currentY += 8;


            // Fiş Alt Boşluğu
            int altBosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;
            // altBosluk is FisAltBosluk times 20, or 3 * 20 = 60 when Config.CurrentFisAyarlari is
            // null. The white line spans that gap without leaving ink. The black pixel placed at
            // its end is the lowest mark on the page, so the printed area reaches past the gap.
            using (Pen p = new Pen(Color.White, 1))
            {
                g.DrawLine(p, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + altBosluk);
            }
            _currentY += altBosluk;
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);


            // The whole slip is laid out on this single page.
            e.HasMorePages = false;
        }

        #endregion

        #region Masa Değiştir Fişi

        public Task PrintMasaDegistirFisiAsync(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            return Task.Run(() => PrintMasaDegistirFisi(fis, yaziciAdi, model));
        }

        /// <summary>
        /// Follows the same sequence as PrintIadeFisi, but stores the slip in _masaDegistir and
        /// wires up PrintMasaDegistirPage.
        /// </summary>
        public void PrintMasaDegistirFisi(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            _masaDegistir = fis;
            SetupPrinterSettings(model);
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                if (!PrinterExists(yaziciAdi))
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");

                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = yaziciAdi;
                    pd.PrintController = new StandardPrintController();
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    pd.PrintPage += PrintMasaDegistirPage;
                    pd.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Draws the old table, a down arrow and the new table, each centred in large type. A null
        /// table name prints as "-".
        /// </summary>
        private void PrintMasaDegistirPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            SetupGraphics(g);
            _currentY = 5;
            float spacing = 2f;

            // Başlık
            DrawCenteredText(g, "MASA DEĞİŞİKLİĞİ", FontBaslik);
            _currentY += FontBaslik.GetHeight(g) + spacing;
            DrawLine(g, 2);
            _currentY += 4;

            // Tarih
            string tarihStr = _masaDegistir.Tarih.ToString("dd.MM.yyyy HH:mm");
            DrawLeftRightText(g, "Tarih:", tarihStr, FontNormal);
            _currentY += FontNormal.GetHeight(g) + spacing;

            // Personel
            if (!string.IsNullOrEmpty(_masaDegistir.PersonelAdi))
            {
                DrawLeftRightText(g, "Personel:", _masaDegistir.PersonelAdi, FontNormal);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            DrawLine(g, 1);
            _currentY += 8;

            // Eski Masa -> Yeni Masa
            DrawCenteredText(g, _masaDegistir.EskiMasa ?? "-", FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + 4;

            DrawCenteredText(g, "↓", FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + 4;

            DrawCenteredText(g, _masaDegistir.YeniMasa ?? "-", FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + spacing;

            DrawLine(g, 1);
            _currentY += 8;


            // Fiş Alt Boşluğu
            int altBosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;
            using (Pen p = new Pen(Color.White, 1))
            {
                g.DrawLine(p, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + altBosluk);
            }
            _currentY += altBosluk;
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);


            e.HasMorePages = false;
        }

        #endregion

        #region Masa Birleştir Fişi

        public Task PrintMasaBirlestirFisiAsync(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            return Task.Run(() => PrintMasaBirlestirFisi(fis, yaziciAdi, model));
        }

        /// <summary>
        /// Follows the same sequence as the other print methods, storing the slip in _masaBirlestir
        /// for PrintMasaBirlestirPage.
        /// </summary>
        public void PrintMasaBirlestirFisi(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            _masaBirlestir = fis;
            SetupPrinterSettings(model);
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                if (!PrinterExists(yaziciAdi))
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");

                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = yaziciAdi;
                    pd.PrintController = new StandardPrintController();
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    pd.PrintPage += PrintMasaBirlestirPage;
                    pd.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Lists up to two source tables as bullets, skipping any that are null or empty, then
        /// draws an arrow and the target table centred in large type.
        /// </summary>
        private void PrintMasaBirlestirPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            SetupGraphics(g);
            _currentY = 5;
            float spacing = 2f;

            // Başlık
            DrawCenteredText(g, "MASA BİRLEŞTİRME", FontBaslik);
            _currentY += FontBaslik.GetHeight(g) + spacing;
            DrawLine(g, 2);
            _currentY += 4;

            // Tarih
            string tarihStr = _masaBirlestir.Tarih.ToString("dd.MM.yyyy HH:mm");
            DrawLeftRightText(g, "Tarih:", tarihStr, FontNormal);
            _currentY += FontNormal.GetHeight(g) + spacing;

            // Personel
            if (!string.IsNullOrEmpty(_masaBirlestir.PersonelAdi))
            {
                DrawLeftRightText(g, "Personel:", _masaBirlestir.PersonelAdi, FontNormal);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            DrawLine(g, 1);
            _currentY += 8;

            // Kaynak Masalar -> Hedef Masa
            g.DrawString("Birleştirilen Masalar:", FontBold, Brushes.Black, MARGIN, _currentY);
            _currentY += FontBold.GetHeight(g) + 4;

            if (!string.IsNullOrEmpty(_masaBirlestir.KaynakMasa1))
            {
                g.DrawString("  • " + _masaBirlestir.KaynakMasa1, FontNormal, Brushes.Black, MARGIN, _currentY);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }
            if (!string.IsNullOrEmpty(_masaBirlestir.KaynakMasa2))
            {
                g.DrawString("  • " + _masaBirlestir.KaynakMasa2, FontNormal, Brushes.Black, MARGIN, _currentY);
                _currentY += FontNormal.GetHeight(g) + spacing;
            }

            _currentY += 4;
            DrawCenteredText(g, "↓", FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + 4;

            g.DrawString("Hedef Masa:", FontBold, Brushes.Black, MARGIN, _currentY);
            _currentY += FontBold.GetHeight(g) + 4;
            // A null target prints as "-". An empty target draws nothing, but the height is still
            // added.
            DrawCenteredText(g, _masaBirlestir.HedefMasa ?? "-", FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + spacing;

            DrawLine(g, 1);
            _currentY += 8;


            // Fiş Alt Boşluğu
            int altBosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;
            using (Pen p = new Pen(Color.White, 1))
            {
                g.DrawLine(p, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + altBosluk);
            }
            _currentY += altBosluk;
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);


            e.HasMorePages = false;
        }

        #endregion

        #region Yardımcı Metotlar

        /// <summary>
        /// One-bit, grid-fitted text renders glyphs as solid black pixels without anti-aliased grey
        /// edges; the other settings choose the fastest drawing modes.
        /// </summary>
        private void SetupGraphics(Graphics g)
        {
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
        }

        /// <summary>
        /// Centres across the full RECEIPT_WIDTH rather than the content width, and does not move
        /// _currentY, so callers must advance it. A 90-unit-wide text on MM80 starts at x = (290 -
        /// 90) / 2 = 100. Null or empty text draws nothing.
        /// </summary>
        private void DrawCenteredText(Graphics g, string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return;
            SizeF size = g.MeasureString(text, font);
            float x = (RECEIPT_WIDTH - size.Width) / 2;
            g.DrawString(text, font, Brushes.Black, x, _currentY);
        }

        /// <summary>
        /// The left text starts at MARGIN and the right text ends at RECEIPT_WIDTH - MARGIN. For
        /// example, a 100-unit value on MM80 starts at 290 - 3 - 100 = 187. _currentY is left
        /// unchanged.
        /// </summary>
        private void DrawLeftRightText(Graphics g, string leftText, string rightText, Font font)
        {
            g.DrawString(leftText, font, Brushes.Black, MARGIN, _currentY);
            SizeF rightSize = g.MeasureString(rightText, font);
            g.DrawString(rightText, font, Brushes.Black, RECEIPT_WIDTH - MARGIN - rightSize.Width, _currentY);
        }

        /// <summary>
        /// Draws a horizontal rule between the margins at _currentY. Unlike the text helpers, it
        /// moves _currentY down by thickness + 1 itself.
        /// </summary>
        private void DrawLine(Graphics g, int thickness)
        {
            using (Pen p = new Pen(Color.Black, thickness))
            {
                g.DrawLine(p, MARGIN, _currentY, RECEIPT_WIDTH - MARGIN, _currentY);
            }
            _currentY += thickness + 1;
        }
        #endregion

        #region Bilgilendirme Fişi

        public Task PrintBilgilendirmeFisiAsync(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            return Task.Run(() => PrintBilgilendirmeFisi(fis, yaziciAdi, model));
        }

        /// <summary>
        /// Follows the same sequence as the other print methods, storing the slip in _bilgilendirme
        /// for PrintBilgilendirmePage.
        /// </summary>
        public void PrintBilgilendirmeFisi(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            _bilgilendirme = fis;
            SetupPrinterSettings(model);
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                if (!PrinterExists(yaziciAdi))
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");

                using (PrintDocument pd = new PrintDocument())
                {
                    pd.PrinterSettings.PrinterName = yaziciAdi;
                    pd.PrintController = new StandardPrintController();
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    pd.PrintPage += PrintBilgilendirmePage;
                    pd.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Puts the table name at the top in large type and falls back to "MASA" when it is null;
        /// an empty name draws nothing. Below it come the date and a centred, wrapped message.
        /// </summary>
        private void PrintBilgilendirmePage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            SetupGraphics(g);
            _currentY = 5;
            float spacing = 2f;

            // Masa Adı (Üstte kocaman)
            string masaAdi = _bilgilendirme.MasaAdi ?? "MASA";
            DrawCenteredText(g, masaAdi, FontBuyuk);
            _currentY += FontBuyuk.GetHeight(g) + spacing;
            DrawLine(g, 1);
            _currentY += 4;

            // Tarih
            string tarihStr = _bilgilendirme.Tarih.ToString("dd.MM.yyyy HH:mm");
            DrawLeftRightText(g, "Tarih:", tarihStr, FontNormal);
            _currentY += FontNormal.GetHeight(g) + spacing;

            DrawLine(g, 1);
            _currentY += 8;

            // Mesaj (Ortalı, kalın ve büyük)
            if (!string.IsNullOrEmpty(_bilgilendirme.Mesaj))
            {
                // Measuring with CONTENT_WIDTH as the wrap width gives the height of the wrapped
                // message. That height is used both for the layout rectangle and for advancing
                // _currentY.
                SizeF size = g.MeasureString(_bilgilendirme.Mesaj, FontBold, CONTENT_WIDTH);

                // The rectangle starts at MARGIN and spans CONTENT_WIDTH, and centre alignment
                // centres each wrapped line within it.
                g.DrawString(_bilgilendirme.Mesaj, FontBold, Brushes.Black,
                    new RectangleF(MARGIN, _currentY, CONTENT_WIDTH, size.Height),
                    new StringFormat { Alignment = StringAlignment.Center });

                _currentY += size.Height + spacing;
            }

            _currentY += 4;
            DrawLine(g, 1);
            _currentY += 8;


            // Fiş Alt Boşluğu
            int altBosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;
            using (Pen p = new Pen(Color.White, 1))
            {
                g.DrawLine(p, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + altBosluk);
            }
            _currentY += altBosluk;
            g.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);


            e.HasMorePages = false;
        }
        #endregion
    }
}
