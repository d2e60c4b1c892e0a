using System;
using System.Collections.Generic;
using System.Text;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// ESC/POS komut builder - Termal yazıcı için
    /// 80mm: 48 karakter/satır, 58mm: 32 karakter/satır
    /// </summary>
    public class EscPosBuilder
    {
        /// <summary>
        /// Accumulates the command stream; nothing is sent until ToArray is called and the caller
        /// forwards the bytes.
        /// </summary>
        private readonly List<byte> _buffer;
        private readonly Encoding _encoding;
        private readonly int _charsPerLine;
        private readonly YaziciModel _model;

        // ESC/POS Komutları
        private static class Cmd
        {
            public static readonly byte[] Init = new byte[] { 0x1B, 0x40 };           // ESC @
            public static readonly byte[] TurkishCodePage = new byte[] { 0x1B, 0x74, 0x25 }; // ESC t 37 (PC857 Turkish)

            // Alignment
            public static readonly byte[] AlignLeft = new byte[] { 0x1B, 0x61, 0x00 };   // ESC a 0
            public static readonly byte[] AlignCenter = new byte[] { 0x1B, 0x61, 0x01 }; // ESC a 1
            public static readonly byte[] AlignRight = new byte[] { 0x1B, 0x61, 0x02 };  // ESC a 2

            // Text size (GS ! n)
            public static readonly byte[] SizeNormal = new byte[] { 0x1D, 0x21, 0x00 };     // 1x1
            public static readonly byte[] SizeDoubleHeight = new byte[] { 0x1D, 0x21, 0x01 }; // 1x2
            public static readonly byte[] SizeDoubleWidth = new byte[] { 0x1D, 0x21, 0x10 };  // 2x1
            public static readonly byte[] SizeDouble = new byte[] { 0x1D, 0x21, 0x11 };       // 2x2
            public static readonly byte[] SizeTriple = new byte[] { 0x1D, 0x21, 0x22 };       // 3x3
            public static readonly byte[] SizeQuad = new byte[] { 0x1D, 0x21, 0x33 };         // 4x4

            // Bold/Underline
            public static readonly byte[] BoldOn = new byte[] { 0x1B, 0x45, 0x01 };       // ESC E 1
            public static readonly byte[] BoldOff = new byte[] { 0x1B, 0x45, 0x00 };      // ESC E 0
            public static readonly byte[] UnderlineOn = new byte[] { 0x1B, 0x2D, 0x01 };  // ESC - 1
            public static readonly byte[] UnderlineOff = new byte[] { 0x1B, 0x2D, 0x00 }; // ESC - 0
            public static readonly byte[] ItalicOn = new byte[] { 0x1B, 0x34 };           // ESC 4
            public static readonly byte[] ItalicOff = new byte[] { 0x1B, 0x35 };          // ESC 5

            // Line feed
            public static readonly byte[] LineFeed = new byte[] { 0x0A };                  // LF
            public static readonly byte[] CarriageReturn = new byte[] { 0x0D };            // CR

            // Cut
            public static readonly byte[] PartialCut = new byte[] { 0x1D, 0x56, 0x01 };   // GS V 1
            public static readonly byte[] FullCut = new byte[] { 0x1D, 0x56, 0x00 };      // GS V 0
            public static readonly byte[] FeedAndCut = new byte[] { 0x1D, 0x56, 0x42, 0x00 }; // GS V 66 0
        }

        public EscPosBuilder(YaziciModel model)
        {
            _model = model;
            _buffer = new List<byte>(1024);

            // Türkçe karakter desteği için CP857 (IBM857 Turkish) - ESC/POS standardı
            // ESC t 37 komutu CP857'ye ayarlar
            _encoding = Encoding.GetEncoding(857);
            _charsPerLine = (model == YaziciModel.MM80) ? 48 : 32;
            // Every new builder already starts with init and code page, so calling Initialize
            // again adds the sequence a second time.
            Initialize();
        }

        #region Temel Komutlar

        /// <summary>
        /// Yazıcıyı başlat ve Türkçe kod sayfasını ayarla
        /// </summary>
        public EscPosBuilder Initialize()
        {
            _buffer.AddRange(Cmd.Init);
            _buffer.AddRange(Cmd.TurkishCodePage);
            return this;
        }
        
        /// <summary>
        /// Stilleri sıfırla (boyut, bold, underline, align left)
        /// </summary>
        public EscPosBuilder ResetStyle()
        {
            _buffer.AddRange(Cmd.SizeNormal);
            _buffer.AddRange(Cmd.BoldOff);
            _buffer.AddRange(Cmd.UnderlineOff);
            _buffer.AddRange(Cmd.AlignLeft);
            return this;
        }

        /// <summary>
        /// Hizalama: Sol
        /// </summary>
        public EscPosBuilder AlignLeft()
        {
            _buffer.AddRange(Cmd.AlignLeft);
            return this;
        }

        /// <summary>
        /// Hizalama: Orta
        /// </summary>
        public EscPosBuilder AlignCenter()
        {
            _buffer.AddRange(Cmd.AlignCenter);
            return this;
        }

        /// <summary>
        /// Hizalama: Sağ
        /// </summary>
        public EscPosBuilder AlignRight()
        {
            _buffer.AddRange(Cmd.AlignRight);
            return this;
        }

        #endregion

        #region Boyut Komutları

        /// <summary>
        /// Normal boyut (1x1)
        /// </summary>
        public EscPosBuilder SizeNormal()
        {
            _buffer.AddRange(Cmd.SizeNormal);
            return this;
        }

        /// <summary>
        /// Çift yükseklik (1x2)
        /// </summary>
        public EscPosBuilder SizeDoubleHeight()
        {
            _buffer.AddRange(Cmd.SizeDoubleHeight);
            return this;
        }

        /// <summary>
        /// Çift genişlik (2x1)
        /// </summary>
        public EscPosBuilder SizeDoubleWidth()
        {
            _buffer.AddRange(Cmd.SizeDoubleWidth);
            return this;
        }

        /// <summary>
        /// Çift boyut (2x2)
        /// </summary>
        public EscPosBuilder SizeDouble()
        {
            _buffer.AddRange(Cmd.SizeDouble);
            return this;
        }

        /// <summary>
        /// Üçlü boyut (3x3)
        /// </summary>
        public EscPosBuilder SizeTriple()
        {
            _buffer.AddRange(Cmd.SizeTriple);
            return this;
        }

        /// <summary>
        /// Dörtlü boyut (4x4)
        /// </summary>
        public EscPosBuilder SizeQuad()
        {
            _buffer.AddRange(Cmd.SizeQuad);
            return this;
        }

        /// <summary>
        /// Özel boyut: width ve height 0-7 arası (0=1x, 1=2x, 2=3x, ..., 7=8x)
        /// </summary>
        public EscPosBuilder SetSize(int width, int height)
        {
            width = Math.Min(7, Math.Max(0, width));
            height = Math.Min(7, Math.Max(0, height));
            // The high nibble is the width and the low nibble the height multiplier; width 1,
            // height 2 gives 0x12, i.e. 2x wide and 3x tall.
            byte size = (byte)((width << 4) | height);
            _buffer.Add(0x1D);
            _buffer.Add(0x21);
            _buffer.Add(size);
            return this;
        }

        #endregion

        #region Stil Komutları

        /// <summary>
        /// Bold (kalın) açık/kapalı
        /// </summary>
        public EscPosBuilder Bold(bool on = true)
        {
            _buffer.AddRange(on ? Cmd.BoldOn : Cmd.BoldOff);
            return this;
        }

        /// <summary>
        /// Altı çizili açık/kapalı
        /// </summary>
        public EscPosBuilder Underline(bool on = true)
        {
            _buffer.AddRange(on ? Cmd.UnderlineOn : Cmd.UnderlineOff);
            return this;
        }

        #endregion

        #region Metin Yazdırma

        /// <summary>
        /// Normal metin yaz (satır sonu yok)
        /// </summary>
        public EscPosBuilder Text(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                byte[] bytes = _encoding.GetBytes(text);
                _buffer.AddRange(bytes);
            }
            return this;
        }

        /// <summary>
        /// Satır sonu ile metin yaz
        /// </summary>
        public EscPosBuilder TextLine(string text = "")
        {
            Text(text);
            _buffer.AddRange(Cmd.LineFeed);
            return this;
        }

        /// <summary>
        /// Ortalanmış metin yaz
        /// </summary>
        public EscPosBuilder CenteredText(string text)
        {
            // Alignment is switched back to left after the text; since alignment applies per line,
            // text without a line feed may still print left-aligned.
            AlignCenter();
            Text(text);
            AlignLeft();
            return this;
        }

        /// <summary>
        /// Ortalanmış metin yaz (satır sonu ile)
        /// </summary>
        public EscPosBuilder CenteredLine(string text)
        {
            AlignCenter();
            TextLine(text);
            AlignLeft();
            return this;
        }

        /// <summary>
        /// Sol ve sağ hizalı metin (dinamik boşluk)
        /// </summary>
        public EscPosBuilder LeftRight(string left, string right, int multiplier = 1)
        {
            // multiplier is the width scale in use; 48 chars at 2x width leave 24 columns. Zero
            // throws DivideByZeroException.
            int effectiveWidth = _charsPerLine / multiplier;
            // Lengths count .NET chars, assuming one CP857 byte per char for alignment.
            int leftLen = left?.Length ?? 0;
            int rightLen = right?.Length ?? 0;
            int spaces = effectiveWidth - leftLen - rightLen;
            // At least one space is kept, so too-long texts simply run on and wrap on the printer.
            if (spaces < 1) spaces = 1;

            Text(left ?? "");
            Text(new string(' ', spaces));
            Text(right ?? "");
            _buffer.AddRange(Cmd.LineFeed);
            return this;
        }

        /// <summary>
        /// Sağa hizalı metin yaz
        /// </summary>
        public EscPosBuilder RightAligned(string text)
        {
            AlignRight();
            Text(text);
            AlignLeft();
            return this;
        }

        /// <summary>
        /// Sağa hizalı metin yaz (satır sonu ile)
        /// </summary>
        public EscPosBuilder RightLine(string text)
        {
            AlignRight();
            TextLine(text);
            AlignLeft();
            return this;
        }

        #endregion

        #region Çizgi ve Boşluk

        /// <summary>
        /// Karakter ile dolu çizgi çiz (tam genişlik)
        /// </summary>
        public EscPosBuilder Line(char character = '-')
        {
            // The line fills exactly _charsPerLine, so it must be sent at normal size or it wraps.
            TextLine(new string(character, _charsPerLine));
            return this;
        }

        /// <summary>
        /// Çift çizgi çiz
        /// </summary>
        public EscPosBuilder DoubleLine()
        {
            return Line('=');
        }

        /// <summary>
        /// Noktalı çizgi çiz
        /// </summary>
        public EscPosBuilder DottedLine()
        {
            return Line('.');
        }

        /// <summary>
        /// Yıldızlı çizgi çiz
        /// </summary>
        public EscPosBuilder StarLine()
        {
            return Line('*');
        }

        /// <summary>
        /// Boş satır ekle
        /// </summary>
        public EscPosBuilder EmptyLine(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                _buffer.AddRange(Cmd.LineFeed);
            }
            return this;
        }

        /// <summary>
        /// Satır ilerletme (feed)
        /// </summary>
        public EscPosBuilder Feed(int lines)
        {
            _buffer.Add(0x1B);  // ESC
            _buffer.Add(0x64);  // d
            // Clamped to the single-byte range 0–255 that ESC d accepts.
            _buffer.Add((byte)Math.Min(255, Math.Max(0, lines)));
            return this;
        }

        #endregion

        #region Kesme

        /// <summary>
        /// Kağıt kesme (önce feed yapar)
        /// </summary>
        public EscPosBuilder Cut(int feedLines = 5)
        {
            Feed(feedLines);
            // Feed adds blank lines first; the cut command itself also feeds (function B) before
            // cutting, so the total margin is more than feedLines.
            _buffer.AddRange(Cmd.FeedAndCut);
            return this;
        }

        /// <summary>
        /// Kağıt kesme (feed yapmadan)
        /// </summary>
        public EscPosBuilder CutOnly()
        {
            _buffer.AddRange(Cmd.FullCut);
            return this;
        }

        /// <summary>
        /// Kısmi kesme
        /// </summary>
        public EscPosBuilder PartialCut(int feedLines = 5)
        {
            Feed(feedLines);
            _buffer.AddRange(Cmd.PartialCut);
            return this;
        }

        #endregion

        #region Tablo Desteği

        /// <summary>
        /// Tablo satırı yaz (4 kolon - HESAP FİŞİ için)
        /// </summary>
        public EscPosBuilder TableRow4(string col1, string col2, string col3, string col4)
        {
            // Kolonlar: ÜRÜNLER(kalan), ADET(4), FİYAT(8), TOPLAM(10)
            // 80mm: 48 char, 58mm: 32 char
            int total = _charsPerLine;
            int c2 = 4;  // ADET
            int c3 = 8;  // FİYAT
            int c4 = 10; // TOPLAM
            // 48 − 22 leaves 26 columns for the name on 80 mm and 32 − 22 leaves 10 on 58 mm.
            int c1 = total - c2 - c3 - c4; // ÜRÜNLER = kalan

            string s1 = TruncateOrPad(col1, c1, false);
            string s2 = TruncateOrPad(col2, c2, true);
            string s3 = TruncateOrPad(col3, c3, true);
            string s4 = TruncateOrPad(col4, c4, true);

            TextLine(s1 + s2 + s3 + s4);
            return this;
        }

        /// <summary>
        /// Tablo satırı yaz (5 kolon - KDV oranlı E-Adisyon için)
        /// </summary>
        public EscPosBuilder TableRow5(string col1, string col2, string col3, string col4, string col5)
        {
            // Kolonlar: ÜRÜNLER(kalan), ADET(4), BİRİM(7), KDV(4), TOPLAM(9)
            int total = _charsPerLine;
            int c2 = 4;  // ADET
            int c3 = 7;  // BİRİM  
            int c4 = 4;  // KDV
            int c5 = 9;  // TOPLAM
            // 48 − 24 leaves 24 name columns on 80 mm and 8 on 58 mm.
            int c1 = total - c2 - c3 - c4 - c5; // ÜRÜNLER

            string s1 = TruncateOrPad(col1, c1, false);
            string s2 = TruncateOrPad(col2, c2, true);
            string s3 = TruncateOrPad(col3, c3, true);
            string s4 = TruncateOrPad(col4, c4, true);
            string s5 = TruncateOrPad(col5, c5, true);

            TextLine($"{s1}{s2}{s3}{s4}{s5}");
            return this;
        }

        /// <summary>
        /// Uzun ürün adlarını birden fazla satıra böl ve yaz (Uygulamalı wordwrap)
        /// </summary>
        public EscPosBuilder WrapText(string text, int maxWidth = 0)
        {
            if (maxWidth <= 0) maxWidth = _charsPerLine;
            if (string.IsNullOrEmpty(text) || text.Length <= maxWidth)
            {
                TextLine(text ?? "");
                return this;
            }

            // Splitting only on single spaces: one word longer than maxWidth is printed whole on
            // its own line and wraps on the printer.
            var words = text.Split(' ');
            string currentLine = "";

            foreach (var word in words)
            {
                if (string.IsNullOrEmpty(currentLine))
                {
                    currentLine = word;
                }
                else if ((currentLine + " " + word).Length <= maxWidth)
                {
                    currentLine += " " + word;
                }
                else
                {
                    TextLine(currentLine);
                    currentLine = word;
                }
            }

            if (!string.IsNullOrEmpty(currentLine))
            {
                TextLine(currentLine);
            }

            return this;
        }

        /// <summary>
        /// Metni belirtilen genişliğe göre kırp veya boşlukla doldur
        /// </summary>
        private string TruncateOrPad(string text, int width, bool rightAlign)
        {
            text = text ?? "";
            if (text.Length > width)
            {
                // Longer text is cut silently with no ellipsis, so the columns always stay
                // aligned.
                return text.Substring(0, width);
            }

            return rightAlign ? text.PadLeft(width) : text.PadRight(width);
        }

        /// <summary>
        /// Satır başına karakter sayısı
        /// </summary>
        public int CharsPerLine => _charsPerLine;

        #endregion

        #region Byte Çıkış

        /// <summary>
        /// Byte dizisini al
        /// </summary>
        public byte[] ToArray()
        {
            return _buffer.ToArray();
        }

        /// <summary>
        /// Buffer'ı temizle ve yeni işlem için hazırla
        /// </summary>
        public EscPosBuilder Clear()
        {
            _buffer.Clear();
            return this;
        }

        #endregion

        #region Yardımcı Metodlar

        /// <summary>
        /// Para formatla (2 ondalık)
        /// </summary>
        public static string FormatMoney(decimal amount)
        {
            return amount.ToString("#,##0.00");
        }

        /// <summary>
        /// Miktar formatla
        /// </summary>
        public static string FormatQuantity(decimal quantity)
        {
            if (quantity == Math.Floor(quantity))
            {
                return ((int)quantity).ToString();
            }
            // Keeps up to two decimals, unlike PrintService's one (1.25 → "1.25").
            return quantity.ToString("0.##");
        }

        #endregion

        #region Görsel Yazdırma (QR Kod / Resim)

        /// <summary>
        /// Bitmap görselini ESC/POS raster formatında yazdır
        /// GS v 0 komutu ile basım
        /// </summary>
        public EscPosBuilder PrintImage(System.Drawing.Bitmap image, int maxWidth = 0)
        {
            if (image == null) return this;
            
            // Yazıcı genişliğine göre max pixel
            int printerMaxWidth = (_model == YaziciModel.MM80) ? 384 : 256;
            if (maxWidth <= 0 || maxWidth > printerMaxWidth)
                maxWidth = printerMaxWidth;
            
            // Resmi yeniden boyutlandır
            var resized = ResizeImage(image, maxWidth);
            
            // Siyah-beyaz'a çevir
            var monochrome = ConvertToMonochrome(resized);
            
            int width = monochrome.Width;
            int height = monochrome.Height;
            
            // Bytes per row (8 pixel = 1 byte)
            int bytesPerRow = (width + 7) / 8;
            
            // Ortala
            _buffer.AddRange(Cmd.AlignCenter);
            
            // GS v 0 komutu (Raster bitmap)
            _buffer.Add(0x1D);  // GS
            _buffer.Add(0x76);  // v
            _buffer.Add(0x30);  // 0
            _buffer.Add(0x00);  // Mode (0 = normal)
            _buffer.Add((byte)(bytesPerRow % 256));     // xL
            _buffer.Add((byte)(bytesPerRow / 256));     // xH
            _buffer.Add((byte)(height % 256));          // yL
            // Low/high byte pairs let heights up to 65535 rows; a 300-row image gives yL 44, yH 1.
            _buffer.Add((byte)(height / 256));          // yH
            
            // Her satır için pixel verisi
            for (int y = 0; y < height; y++)
            {
                for (int xByte = 0; xByte < bytesPerRow; xByte++)
                {
                    byte b = 0;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int x = xByte * 8 + bit;
                        if (x < width)
                        {
                            var pixel = monochrome.GetPixel(x, y);
                            // Siyah pixel = 1
                            if (pixel.R == 0)
                            {
                                // Bit 7 is the leftmost pixel of each byte, matching the raster
                                // format's most-significant-bit-first order.
                                b |= (byte)(0x80 >> bit);
                            }
                        }
                    }
                    _buffer.Add(b);
                }
            }
            
            _buffer.AddRange(Cmd.AlignLeft);
            
            resized.Dispose();
            monochrome.Dispose();
            
            return this;
        }
        
        /// <summary>
        /// Resmi belirtilen genişliğe göre yeniden boyutlandır
        /// </summary>
        private System.Drawing.Bitmap ResizeImage(System.Drawing.Bitmap original, int maxWidth)
        {
            // Narrower images are copied at their own size and never scaled up, so the source
            // bitmap is never disposed here.
            if (original.Width <= maxWidth)
                return new System.Drawing.Bitmap(original);
            
            double ratio = (double)maxWidth / original.Width;
            // Height keeps the aspect ratio: 800×600 scaled to 384 wide gives 288 rows.
            int newHeight = (int)(original.Height * ratio);
            
            var resized = new System.Drawing.Bitmap(maxWidth, newHeight);
            using (var g = System.Drawing.Graphics.FromImage(resized))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(original, 0, 0, maxWidth, newHeight);
            }
            
            return resized;
        }
        
        /// <summary>
        /// Resmi siyah-beyaza dönüştür (threshold kullanarak)
        /// </summary>
        private System.Drawing.Bitmap ConvertToMonochrome(System.Drawing.Bitmap original)
        {
            var monochrome = new System.Drawing.Bitmap(original.Width, original.Height);
            
            for (int y = 0; y < original.Height; y++)
            {
                for (int x = 0; x < original.Width; x++)
                {
                    var pixel = original.GetPixel(x, y);
                    
                    // Gri ton hesapla (luminance)
                    int gray = (int)(pixel.R * 0.299 + pixel.G * 0.587 + pixel.B * 0.114);
                    
                    // Threshold: 128'den küçükse siyah, değilse beyaz. A mostly transparent pixel
                    // is background, paper white, whatever its colour values.
                    var newColor = gray < 128 && pixel.A >= 128 ? System.Drawing.Color.Black : System.Drawing.Color.White;
                    monochrome.SetPixel(x, y, newColor);
                }
            }
            
            return monochrome;
        }

        #endregion
    }
}
