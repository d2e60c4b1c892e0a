using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using ix_printer_dev.Models;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Hesap Fişi (Kontrol Fişi) yazdırma servisi.
    /// Bu servis Windows yazıcısı üzerinden hesap fişi yazdırır.
    /// 
    /// Kağıt Genişlikleri:
    /// - 80mm: 290px (Minimum zorunlu) - Kafe, restoran için varsayılan
    /// - 58mm: 200px - Küçük kasa/müşteri fişi için
    /// 
    /// NOT: 80mm yazıcı 58mm fiş yazdırırsa sağ taraf boş kalır.
    /// </summary>
    public class HesapFisiService
    {
        private HesapFisi _hesapFisi;
        private YaziciModel _yaziciModel;
        private float _currentY;
        private int _printNumber;

        // Dinamik değerler - Yazıcı modeline göre ayarlanır
        private int RECEIPT_WIDTH;
        private int MARGIN;
        private int CONTENT_WIDTH;
        
        private Font FontUnvan;
        private Font FontMasa;
        private Font FontBaslik;
        private Font FontNormal;
        private Font FontBold;
        private Font FontKucuk;
        private Font FontToplam;
        private Font FontSayac;

        #region Yazıcı Ayarları

        // Sabit font adı - Tüm yazdırmalarda tutarlı olması için
        private const string FONT_NAME = "Segoe UI";

        // Yazıcı modeline göre fontları ve boyutları ayarla
        private void SetupPrinterSettings(YaziciModel model)
        {
            _yaziciModel = model;

            // 80 MM KÂĞIT AYARLARI (KAFE VARSAYILANI)
            if (model == YaziciModel.MM80)
            {
                RECEIPT_WIDTH = 290;
                MARGIN = 3;
                
                FontUnvan = new Font(FONT_NAME, 14, FontStyle.Bold);
                FontMasa = new Font(FONT_NAME, 12, FontStyle.Bold);
                FontBaslik = new Font(FONT_NAME, 9, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 9, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 9, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 8, FontStyle.Regular);
                FontToplam = new Font(FONT_NAME, 12, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 12, FontStyle.Bold);
            }
            // 58 MM KÂĞIT AYARLARI (KÜÇÜK KASA/MÜŞTERİ FİŞİ)
            else
            {
                RECEIPT_WIDTH = 200;
                MARGIN = 2;
                
                FontUnvan = new Font(FONT_NAME, 11, FontStyle.Bold);
                FontMasa = new Font(FONT_NAME, 10, FontStyle.Bold);
                FontBaslik = new Font(FONT_NAME, 7, FontStyle.Bold);
                FontNormal = new Font(FONT_NAME, 7, FontStyle.Regular);
                FontBold = new Font(FONT_NAME, 7, FontStyle.Bold);
                FontKucuk = new Font(FONT_NAME, 6, FontStyle.Regular);
                FontToplam = new Font(FONT_NAME, 10, FontStyle.Bold);
                FontSayac = new Font(FONT_NAME, 10, FontStyle.Bold);
            }
            
            // Example: 80 mm gives 290 - 2*3 = 284 px; 58 mm gives 200 - 2*2 = 196 px.
            CONTENT_WIDTH = RECEIPT_WIDTH - (MARGIN * 2);
        }

        private void DisposeFonts()
        {
            FontUnvan?.Dispose();
            FontMasa?.Dispose();
            FontBaslik?.Dispose();
            FontNormal?.Dispose();
            FontBold?.Dispose();
            FontKucuk?.Dispose();
            FontToplam?.Dispose();
            FontSayac?.Dispose();
        }

        // Yüklü yazıcılar arasında tam ad eşleşmesi arar (büyük/küçük harf duyarsız)
        public static bool PrinterExists(string printerName)
        {
            // The name comparison ignores case. A null name matches no installed printer and
            // returns false.
            return PrinterSettings.InstalledPrinters
                .Cast<string>()
                .Any(p => p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        /// <summary>
        /// Hesap fişini yazdır (async)
        /// </summary>
        public Task PrintHesapFisiAsync(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The whole print runs on the thread pool; exceptions such as a missing printer
            // surface through the returned Task.
            return Task.Run(() => PrintHesapFisi(fis, yaziciAdi, model));
        }

        /// <summary>
        /// Hesap fişini yazdır
        /// </summary>
        public void PrintHesapFisi(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            _hesapFisi = fis;
            // Fonts and widths are instance fields rebuilt on every call and disposed in the
            // finally block, so PrintPage is only valid while PrintHesapFisi is running on this
            // instance.
            SetupPrinterSettings(model);
            // The slip number is taken before the printer lookup, so a call that throws because
            // the printer is missing still advances that printer's counter.
            _printNumber = PrintCounter.GetNextNumber(yaziciAdi);

            try
            {
                // Yazıcı kontrolü (tam ad eşleşmesi)
                if (!PrinterExists(yaziciAdi))
                {
                    throw new Exception($"Yazıcı bulunamadı: {yaziciAdi}");
                }

                using (PrintDocument printDoc = new PrintDocument())
                {
                    printDoc.PrinterSettings.PrinterName = yaziciAdi;
                    // StandardPrintController prints without the progress dialog that
                    // PrintDocument shows by default. This matters because the async path runs on
                    // a thread-pool thread.
                    printDoc.PrintController = new StandardPrintController();
                    printDoc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    printDoc.PrintPage += PrintPage;

                    printDoc.Print();
                }
            }
            finally
            {
                DisposeFonts();
            }
        }

        /// <summary>
        /// Print sayfa olayı - Tüm çizimi burada yapıyoruz
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            System.Drawing.Graphics graphics = e.Graphics;
            // Single-bit grid-fit text and the high-speed modes avoid anti-aliased grey edges on
            // the printed slip.
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;

            // The cursor restarts at 5 px on every page event, because all layout depends on
            // _currentY.
            _currentY = 5;
            float spacing = 2;

            // Sağ üst köşede sayaç göster
            string sayacText = "#" + _printNumber;
            SizeF sayacSize = graphics.MeasureString(sayacText, FontSayac);
            // The counter is right-aligned to the same edge as the totals column, at the top Y
            // before the title advances it.
            graphics.DrawString(sayacText, FontSayac, Brushes.Black, RECEIPT_WIDTH - MARGIN - sayacSize.Width, _currentY);

            // ÜST KISIM: FİŞ UNVANI (FİŞİN EN ÜSTÜNE)
            if (!string.IsNullOrEmpty(_hesapFisi.Unvan))
            {
                // Line breaks are normalised to '\n' first, so CRLF, CR and LF titles all split
                // the same way. Empty and whitespace-only lines are skipped.
                var lines = _hesapFisi.Unvan.Replace("\r\n", "\n").Replace("\r", "\n").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        DrawCenteredText(graphics, line.Trim(), FontUnvan);
                        _currentY += FontUnvan.GetHeight(graphics) + spacing;
                    }
                }
                _currentY += 5; // Unvan ile altındaki içerik arasında boşluk
            }
            
            // MASA ADI VE TARİH
            string tarihStr = _hesapFisi.Tarih.ToString("dd.MM.yyyy HH:mm");
            DrawLeftRightText(graphics, _hesapFisi.MasaAdi ?? "", tarihStr, FontBold);
            _currentY += FontBold.GetHeight(graphics) + spacing;
            
            DrawLine(graphics, 1);
            _currentY += 3;

            // ÜRÜN BAŞLIKLARI
            DrawUrunBaslik(graphics, FontBaslik);
            _currentY += FontBaslik.GetHeight(graphics) + 2;
            DrawLine(graphics, 1);
            _currentY += 3;

            // ÜRÜNLER
            foreach (var urun in _hesapFisi.Urunler)
            {
                DrawUrunSatiri(graphics, urun, FontNormal);
                _currentY += FontNormal.GetHeight(graphics) + spacing;
            }

            DrawLine(graphics, 1);
            _currentY += 5;

            // İSKONTO VARSA
            if (_hesapFisi.IskontoTutar > 0)
            {
                // ARA TOPLAM
                DrawLeftRightText(graphics, "Ara Toplam:", FormatPara(_hesapFisi.AraToplam), FontNormal);
                _currentY += FontNormal.GetHeight(graphics) + spacing;
                
                // İSKONTO
                string iskontoLabel = _hesapFisi.IskontoYuzde > 0 
                    ? $"İndirim (%{_hesapFisi.IskontoYuzde:0}):" 
                    : "İndirim:";
                DrawLeftRightText(graphics, iskontoLabel, "-" + FormatPara(_hesapFisi.IskontoTutar), FontNormal);
                _currentY += FontNormal.GetHeight(graphics) + spacing;
                
                DrawLine(graphics, 1);
                _currentY += 3;
            }

            // GENEL TOPLAM
            DrawLeftRightText(graphics, "TOPLAM:", FormatPara(_hesapFisi.GenelToplam), FontToplam);
            _currentY += FontToplam.GetHeight(graphics) + spacing;

            // ÖDEME TİPİ
            if (!string.IsNullOrEmpty(_hesapFisi.OdemeTipi))
            {
                DrawLeftRightText(graphics, "Ödeme:", _hesapFisi.OdemeTipi, FontNormal);
                _currentY += FontNormal.GetHeight(graphics) + spacing;
            }

            // DÖVİZ KURLARI
            if (_hesapFisi.Dovizler != null && _hesapFisi.Dovizler.Count > 0)
            {
                _currentY += 4;
                DrawLine(graphics, 1);
                _currentY += 4;

                foreach (var doviz in _hesapFisi.Dovizler)
                {
                    // A currency row is still printed when its code is null, so a missing code
                    // stays visible. The rate is shown only when it is positive.
                    string kod = doviz.DovizKodu ?? "???";
                    string tutarStr = (doviz.Sembol ?? "") + doviz.Tutar.ToString("#,##0.00");
                    if (doviz.Kur > 0)
                    {
                        string kurStr = $"({doviz.Kur:#,##0.00})";
                        DrawLeftRightText(graphics, $"{kod} {kurStr}:", tutarStr, FontNormal);
                    }
                    else
                    {
                        DrawLeftRightText(graphics, $"{kod}:", tutarStr, FontNormal);
                    }
                    _currentY += FontNormal.GetHeight(graphics) + spacing;
                }
            }

            _currentY += 8;

            // ALT AÇIKLAMA (Afiyet olsun vb.)
            string altAciklama = Config.CurrentFisAyarlari?.FisAltAciklama ?? "Teşekkür ederiz";
            if (!string.IsNullOrWhiteSpace(altAciklama))
            {
                // Satır sonlarını parçala (\r\n veya \n)
                var aciklamaSatirlari = altAciklama.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                foreach (var satir in aciklamaSatirlari)
                {
                    if (!string.IsNullOrWhiteSpace(satir))
                    {
                        DrawCenteredText(graphics, satir.Trim(), FontKucuk);
                        _currentY += FontKucuk.GetHeight(graphics) + spacing;
                    }
                }
                _currentY += 3;
            }
            
            DrawLine(graphics, 1);
            _currentY += 5;
            
            // Welronex tag'i
            DrawCenteredText(graphics, "Welronex", FontBold);
            _currentY += FontBold.GetHeight(graphics);
            DrawCenteredText(graphics, "welronex.example", FontKucuk);
            _currentY += FontKucuk.GetHeight(graphics) + 5;

            // Fiş altı boşluk
            int bosluk = (Config.CurrentFisAyarlari?.FisAltBosluk ?? 3) * 20;

            // Yazıcıya sayfanın gerçek boyutunu gösteren çizgi ekle (beyaz renkte)
            using (Pen dummyPen = new Pen(System.Drawing.Color.White, 1))
            {
                // This white line is invisible on paper but extends the drawn area by bosluk, so
                // the page ends below the footer instead of at the last black pixel. With the
                // default setting of 3, bosluk = 3 * 20 = 60 px.
                graphics.DrawLine(dummyPen, RECEIPT_WIDTH / 2, _currentY, RECEIPT_WIDTH / 2, _currentY + bosluk);
            }
            _currentY += bosluk;
            
            // En alta çok küçük bir leke daha bırak
            graphics.FillRectangle(Brushes.Black, RECEIPT_WIDTH / 2, _currentY, 1, 1);
            _currentY += 5;

            // Everything is drawn on one page. The page height is set only by how far the drawing
            // reaches.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Ürün başlığı çiz (Adet, Fiyat, Toplam kolonları)
        /// Dinamik genişliğe göre otomatik ayarlanır
        /// </summary>
        private void DrawUrunBaslik(Graphics g, Font font)
        {
            // These offsets must match DrawUrunSatiri so headers sit over their columns. At 58 mm:
            // toplamX = 200 - 2 - 50 = 148, fiyatX = 145, adetBaslangicX = 145 - 68 = 77.
            float toplamX = RECEIPT_WIDTH - MARGIN - 50;  // Toplam sol pozisyonu
            float fiyatX = toplamX - 3;                   // Fiyat sağ kenarı (3px boşluk)
            float adetBaslangicX = fiyatX - 45 - 3 - 20;  // Adet sütun başlangıcı (genişlik: 20px)

            // "Ürün" başlığı - sol
            g.DrawString("Ürün", font, Brushes.Black, MARGIN, _currentY);
            
            // "Adet" başlığı - ORTALANMIŞ (sütun genişliğine göre)
            System.Drawing.SizeF adetBaslikSize = g.MeasureString("Adet", font);
            // A header wider than the 20 px cell gives a negative offset, so "Adet" starts
            // slightly left of the cell and stays centred on it.
            float adetBaslikX = adetBaslangicX + (20 - adetBaslikSize.Width) / 2;
            g.DrawString("Adet", font, Brushes.Black, adetBaslikX, _currentY);
            
            // "Fiyat" başlığı - sağ hizalı
            System.Drawing.SizeF fiyatBaslikSize = g.MeasureString("Fiyat", font);
            g.DrawString("Fiyat", font, Brushes.Black, fiyatX - fiyatBaslikSize.Width, _currentY);

            // "Toplam" başlığı - sağ hizalı
            System.Drawing.SizeF toplamBaslikSize = g.MeasureString("Toplam", font);
            g.DrawString("Toplam", font, Brushes.Black, RECEIPT_WIDTH - MARGIN - toplamBaslikSize.Width, _currentY);
        }

        /// <summary>
        /// Ürün satırı çiz (Adet, Fiyat, Toplam ile)
        /// UYARI: Bu fonksiyon DrawUrunBaslik ile uyumlu olmalıdır!
        ///
        /// Koordinatlar sağdan sola (RECEIPT_WIDTH = 290px için):
        /// - toplamX = 290 - 3 - 50 = 237
        /// - fiyatX = 237 - 3 = 234 (Fiyat sağ kenarı)
        /// - adetBaslangicX = 234 - 45 - 3 - 20 = 166 (Adet sütun başlangıcı, genişlik 20px)
        /// - Ürün adı sınırı = 166 - 3 - 3 = 160
        /// </summary>
        private void DrawUrunSatiri(Graphics g, HesapKalemi urun, Font font)
        {
            // SABİT DEĞERLER
            float toplamX = RECEIPT_WIDTH - MARGIN - 50;  // Toplam sol pozisyonu: 237
            float fiyatX = toplamX - 3;                   // Fiyat sağ kenarı: 234
            float adetBaslangicX = fiyatX - 45 - 3 - 20;  // Adet sütun başlangıcı: 166
            float adetGenislikPx = 20;                    // Adet hücresi genişliği: 20px
            // The name limit leaves 3 px before the Adet cell. At 80 mm this is 166 - 3 - 3 = 160
            // px; at 58 mm it is 77 - 2 - 3 = 72 px.
            float urunAdiMaxW = adetBaslangicX - MARGIN - 3; // Ürün adının azami genişliği

            // 1. ÜRÜN ADI - SOL HİZALI (çok satır desteği)
            string urunAdi = urun.UrunAdi ?? "";
            SizeF adSizeTest = g.MeasureString(urunAdi, font);
            float lineHeight = font.GetHeight(g); // Bir satırın yüksekliği
            
            // Ürün adı genişliği hücre genişliğini aşarsa çok satıra yay
            if (adSizeTest.Width > urunAdiMaxW)
            {
                // Word wrap - Satır satır yaz
                float adX = MARGIN;
                float adY = _currentY; // İlk satırın Y koordinatı
                string[] kelimeler = urunAdi.Split(' ');
                string satirMetni = "";
                
                foreach (string kelime in kelimeler)
                {
                    string testSatiri = string.IsNullOrEmpty(satirMetni) ? kelime : satirMetni + " " + kelime;
                    SizeF testBoyut = g.MeasureString(testSatiri, font);
                    
                    // Satır sınırını aştı, çiz ve yeni satıra geç
                    if (testBoyut.Width > urunAdiMaxW && !string.IsNullOrEmpty(satirMetni))
                    {
                        g.DrawString(satirMetni, font, Brushes.Black, adX, adY);
                        adY += lineHeight; // Sonraki satırın Y koordinatı
                        satirMetni = kelime;
                    }
                    else
                    {
                        satirMetni = testSatiri;
                    }
                }
                
                // Son satırı çiz
                if (!string.IsNullOrEmpty(satirMetni))
                {
                    g.DrawString(satirMetni, font, Brushes.Black, adX, adY);
                }
            }
            else
            {
                // Tek satır yeterli
                g.DrawString(urunAdi, font, Brushes.Black, MARGIN, _currentY);
            }

            // 2. ADET - ORTALANMIŞ HIZALI
            // Adet genişliğine göre (20px) hücre içinde ortalanır
            string adetStr = urun.Miktar.ToString();
            SizeF adetSize = g.MeasureString(adetStr, font);
            // The quantity is centred on the middle of the 20 px cell. Example: a start of 166
            // puts the centre at 176.
            float adetMerkezX = adetBaslangicX + (adetGenislikPx / 2);
            float adetCizimX = adetMerkezX - (adetSize.Width / 2);
            g.DrawString(adetStr, font, Brushes.Black, adetCizimX, _currentY);

            // 3. FİYAT - SAĞ HİZALI (fiyatX'e yaslanmış)
            // Metin genişliği kadar sola kaydırılır
            string fiyatStr = FormatParaKisa(urun.BirimFiyat);
            SizeF fiyatSize = g.MeasureString(fiyatStr, font);
            // Prices are right-aligned to fiyatX, 3 px left of the Toplam column's left position,
            // so the two columns never touch.
            g.DrawString(fiyatStr, font, Brushes.Black, fiyatX - fiyatSize.Width, _currentY);

            // 4. TOPLAM - SAĞ HİZALI (Sağ sınıra yapışık)
            // Metin genişliği kadar sola kaydırılır
            string toplamStr = FormatParaKisa(urun.Toplam);
            SizeF toplamSize = g.MeasureString(toplamStr, font);
            g.DrawString(toplamStr, font, Brushes.Black, RECEIPT_WIDTH - MARGIN - toplamSize.Width, _currentY);
            
            // Çok satırlı ise _currentY'yi güncelle
            if (adSizeTest.Width > urunAdiMaxW)
            {
                // This repeats the word-wrap loop above only to count lines. Both loops must keep
                // the same split and width test, or the next row will overlap or leave a gap.
                int satirSayisi = 1;
                string[] kelimeler = urunAdi.Split(' ');
                string satirMetni = "";
                
                foreach (string kelime in kelimeler)
                {
                    string testSatiri = string.IsNullOrEmpty(satirMetni) ? kelime : satirMetni + " " + kelime;
                    SizeF testBoyut = g.MeasureString(testSatiri, font);
                    
                    if (testBoyut.Width > urunAdiMaxW && !string.IsNullOrEmpty(satirMetni))
                    {
                        satirSayisi++;
                        satirMetni = kelime;
                    }
                    else
                    {
                        satirMetni = testSatiri;
                    }
                }
                // Only the extra lines are added here, because the caller already adds one line
                // height after each row. Example: a name wrapped to 3 lines adds 2 * lineHeight.
                _currentY += (satirSayisi - 1) * lineHeight;
            }
        }

        /// <summary>
        /// Para formatı
        /// </summary>
        private string FormatPara(decimal tutar)
        {
            return tutar.ToString("#,##0.00");
        }

        /// <summary>
        /// Para formatı - kısa versiyon
        /// </summary>
        private string FormatParaKisa(decimal tutar)
        {
            return tutar.ToString("#,##0.00");
        }

        /// <summary>
        /// Merkez hizalı metin çiz
        /// </summary>
        private void DrawCenteredText(Graphics g, string text, Font font)
        {
            SizeF textSize = g.MeasureString(text, font);
            // Centring uses the full receipt width, not CONTENT_WIDTH. Margins are symmetric, so
            // both give the same centre.
            float x = (RECEIPT_WIDTH - textSize.Width) / 2;
            g.DrawString(text, font, Brushes.Black, x, _currentY);
        }

        /// <summary>
        /// Sol sağ hizalı metin çiz
        /// </summary>
        private void DrawLeftRightText(Graphics g, string leftText, string rightText, Font font)
        {
            g.DrawString(leftText, font, Brushes.Black, MARGIN, _currentY);
            SizeF rightSize = g.MeasureString(rightText, font);
            g.DrawString(rightText, font, Brushes.Black, RECEIPT_WIDTH - MARGIN - rightSize.Width, _currentY);
        }

        /// <summary>
        /// Çizgi çiz
        /// </summary>
        private void DrawLine(Graphics g, int thickness)
        {
            using (Pen pen = new Pen(Color.Black, thickness))
            {
                g.DrawLine(pen, MARGIN, _currentY, RECEIPT_WIDTH - MARGIN, _currentY);
            }
            // DrawLine moves the cursor itself by thickness + 1, so callers add only the extra gap
            // after it.
            _currentY += thickness + 1;
        }
    }
}
