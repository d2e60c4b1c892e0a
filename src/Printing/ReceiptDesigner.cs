/*
 * Draws a restaurant order slip with GDI+ onto any Graphics at a fixed width of 280 pixels.
 * DrawSiparisFisi calls the section methods in order. Each section method receives the current y,
 * draws below it and returns the y under what it drew, so the final value is the slip's total
 * height. CreatePreviewBitmap needs that height before it can size its bitmap. It gets it from
 * CalculateReceiptHeight, which runs the same drawing on a scratch bitmap, then draws again for
 * real. All fonts and pens are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using ix_printer_dev.Models;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Profesyonel restoran fişleri tasarımlayan sınıf
    /// </summary>
    public class ReceiptDesigner
    {
        #region Sabitler ve Font'lar
        
        /// <summary>
        /// All horizontal placement is worked out from these values. Content width is 280 - 5 - 5 =
        /// 270 pixels, and lines run from x 5 to x 275.
        /// </summary>
        private const int RECEIPT_WIDTH = 280; // pixel cinsinden
        private const int MARGIN_LEFT = 5;
        private const int MARGIN_RIGHT = 5;
        private const int CONTENT_WIDTH = RECEIPT_WIDTH - MARGIN_LEFT - MARGIN_RIGHT;
        
        // Font tanımları
        private static readonly Font FontTitle = new Font("Arial", 14, FontStyle.Bold);
        private static readonly Font FontSubtitle = new Font("Arial", 10, FontStyle.Bold);
        private static readonly Font FontNormal = new Font("Arial", 9, FontStyle.Regular);
        private static readonly Font FontBold = new Font("Arial", 9, FontStyle.Bold);
        private static readonly Font FontSmall = new Font("Arial", 8, FontStyle.Regular);
        private static readonly Font FontLarge = new Font("Arial", 12, FontStyle.Bold);
        private static readonly Font FontMiktar = new Font("Arial", 10, FontStyle.Bold);
        
        // Renkler (Termal yazıcılar genelde siyah-beyaz)
        private static readonly Brush BrushBlack = Brushes.Black;
        /// <summary>
        /// Shared by every instance and every call; nothing in this class disposes these pens or
        /// the fonts.
        /// </summary>
        private static readonly Pen PenBlack = new Pen(Color.Black, 1);
        private static readonly Pen PenDashed = new Pen(Color.Black, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
        private static readonly Pen PenBold = new Pen(Color.Black, 2);
        
        // Satır yükseklikleri
        private const int LINE_HEIGHT_NORMAL = 18;
        private const int LINE_HEIGHT_LARGE = 24;
        private const int LINE_HEIGHT_SMALL = 14;
        private const int SECTION_SPACING = 10;
        
        #endregion

        #region Ana Çizim Metodu
        
        /// <summary>
        /// Sipariş fişini çizer. Returns the y below the footer, the height the slip takes.
        /// </summary>
        public int DrawSiparisFisi(Graphics g, SiparisFisi fis)
        {
            // Starts 10 pixels below the top edge. The value returned by each section is passed to
            // the next one, so reordering the calls moves every later section.
            int y = SECTION_SPACING;
            
            // 1. Header
            y = DrawHeader(g, y);
            
            // 2. Fiş bilgileri
            y = DrawFisBilgileri(g, fis, y);
            
            // 3. Ayırıcı çizgi
            y = DrawSeparator(g, y, SeparatorStyle.DoubleLine);
            
            // 4. Ürünler
            y = DrawUrunler(g, fis.Urunler, y);
            
            // 5. Alt ayırıcı
            y = DrawSeparator(g, y, SeparatorStyle.DashedLine);
            
            // 6. Sipariş notu (varsa)
            if (!string.IsNullOrWhiteSpace(fis.Not))
            {
                // The note block is drawn only when the order note has visible characters.
                y = DrawSiparisNotu(g, fis.Not, y);
            }
            
            // 7. Footer
            y = DrawFooter(g, fis, y);
            return y;
        }
        
        #endregion

        #region Çizim Bölümleri
        
        /// <summary>
        /// Fiş başlığını çizer
        /// </summary>
        private int DrawHeader(Graphics g, int y)
        {
            string title = "SİPARİŞ FİŞİ";
            SizeF titleSize = g.MeasureString(title, FontTitle);
            // Centers the title across the full 280-pixel width. For example, a 150-pixel-wide
            // title starts at x = (280 - 150) / 2 = 65.
            float x = (RECEIPT_WIDTH - titleSize.Width) / 2;
            
            g.DrawString(title, FontTitle, BrushBlack, x, y);
            // The header advances y by 24 + 5 = 29, whatever the title's measured height.
            y += LINE_HEIGHT_LARGE + 5;
            
            return y;
        }
        
        /// <summary>
        /// Fiş bilgilerini çizer (Masa, Garson, Tarih)
        /// </summary>
        private int DrawFisBilgileri(Graphics g, SiparisFisi fis, int y)
        {
            // Üst çizgi
            y = DrawSeparator(g, y, SeparatorStyle.SolidLine);
            
            // Masa adı (büyük)
            y = DrawLabelValueLarge(g, "MASA:", fis.MasaAdi, y);
            
            // Garson
            y = DrawLabelValue(g, "Garson:", fis.GarsonAdi, y, FontNormal);
            
            // Tarih ve saat
            string tarihText = fis.SiparisTarihi.ToString("dd.MM.yyyy HH:mm");
            y = DrawLabelValue(g, "Tarih:", tarihText, y, FontNormal);
            
            // After the solid separator (8), table (24), waiter (18) and date (18) lines, this
            // extra 5 makes the block 73 pixels tall.
            y += 5;
            return y;
        }
        
        /// <summary>
        /// Ürün listesini çizer
        /// </summary>
        private int DrawUrunler(Graphics g, List<SiparisKalemi> urunler, int y)
        {
            // Başlık
            g.DrawString("ÜRÜNLER", FontSubtitle, BrushBlack, MARGIN_LEFT, y);
            // The heading takes 18 + 3 = 21 pixels. The items follow one after another, and an
            // empty list leaves only the heading.
            y += LINE_HEIGHT_NORMAL + 3;
            
            foreach (var urun in urunler)
            {
                y = DrawUrunKalemi(g, urun, y);
            }
            
            return y;
        }
        
        /// <summary>
        /// Tek bir ürün kalemini çizer
        /// </summary>
        private int DrawUrunKalemi(Graphics g, SiparisKalemi urun, int y)
        {
            // MİKTAR - Siyah kareli kutu içinde büyük beyaz font
            string miktarStr = FormatMiktar(urun.Miktar);
            
            // Kare boyutu
            int kareW = 30;
            // The quantity box is 30 by 18 pixels at the left margin and the current y. It is as
            // tall as one normal name line.
            int kareH = LINE_HEIGHT_NORMAL;
            int kareX = MARGIN_LEFT;
            int kareY = y;
            
            // Siyah kare kutusu çiz
            Rectangle kutu = new Rectangle(kareX, kareY, kareW, kareH);
            g.FillRectangle(BrushBlack, kutu);
            
            // Beyaz font ile miktar yaz (ortalanmış)
            SizeF miktarSize = g.MeasureString(miktarStr, FontMiktar);
            // Centers the white quantity inside the box. For example, text 12 wide gives x = 5 +
            // (30 - 12) / 2 = 14. Text wider than 30 gets a negative offset and spills past the
            // box.
            float miktarTextX = kareX + (kareW - miktarSize.Width) / 2;
            float miktarTextY = kareY + (kareH - miktarSize.Height) / 2;
            g.DrawString(miktarStr, FontMiktar, Brushes.White, miktarTextX, miktarTextY);
            
            // ÜRÜN ADI (miktarın sağında)
            int urunAdiX = MARGIN_LEFT + 35;
            // The name starts at x 40, 5 pixels right of the box, and may use 270 - 40 = 230
            // pixels. That makes it end at x 270. Each wrapped line moves y down by 18, which sets
            // where the note and extras begin.
            int urunAdiMaxW = CONTENT_WIDTH - 40;
            y = DrawWrappedText(g, urun.UrunAdi, FontBold, urunAdiX, y, urunAdiMaxW, LINE_HEIGHT_NORMAL);
            
            // Ürün notu
            if (!string.IsNullOrWhiteSpace(urun.Not))
            {
                // The item note is drawn on a single unwrapped line at the name's x. It advances y
                // by 14 pixels.
                g.DrawString($"  » {urun.Not}", FontSmall, BrushBlack, urunAdiX, y);
                y += LINE_HEIGHT_SMALL;
            }
            
            // Ekstralar
            foreach (var ekstra in urun.Ekstralar)
            {
                y = DrawEkstraUrun(g, ekstra, y);
            }
            
            // A 3-pixel gap separates items, so an item with a one-line name and nothing else
            // takes 21 pixels.
            y += 3; // Ürünler arası boşluk
            return y;
        }
        
        /// <summary>
        /// Ekstra ürünü çizer
        /// </summary>
        private int DrawEkstraUrun(Graphics g, EkstraUrun ekstra, int y)
        {
            // Extras are indented to x 45, past the item name column, and each one takes one
            // 14-pixel line.
            int x = MARGIN_LEFT + 40;
            // The count prefix appears only when the quantity is above one. For example, quantity
            // 2 with name "Peynir" gives "  + 2x Peynir", while quantity 1 gives "  + Peynir".
            string prefix = ekstra.Miktar > 1 ? $"{FormatMiktar(ekstra.Miktar)}x " : "";
            string ekstraText = $"  + {prefix}{ekstra.Ad}";
            g.DrawString(ekstraText, FontSmall, BrushBlack, x, y);
            y += LINE_HEIGHT_SMALL;
            return y;
        }
        
        /// <summary>
        /// Sipariş notunu çizer
        /// </summary>
        private int DrawSiparisNotu(Graphics g, string not, int y)
        {
            // The "NOT:" label takes one 18-pixel line. The note text below it wraps at x 10
            // within 270 - 10 = 260 pixels, using 14-pixel lines.
            g.DrawString("NOT:", FontBold, BrushBlack, MARGIN_LEFT, y);
            y += LINE_HEIGHT_NORMAL;
            
            // Not metnini wrap et
            y = DrawWrappedText(g, not, FontNormal, MARGIN_LEFT + 5, y, 
                CONTENT_WIDTH - 10, LINE_HEIGHT_SMALL);
            
            // Leaves a 10-pixel gap before the footer's separator.
            y += SECTION_SPACING;
            return y;
        }
        
        /// <summary>
        /// Fiş alt kısmını çizer
        /// </summary>
        private int DrawFooter(Graphics g, SiparisFisi fis, int y)
        {
            y = DrawSeparator(g, y, SeparatorStyle.SolidLine);
            
            // Yazdırma zamanı
            string printTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            // The footer shows the moment of drawing, not the order time. The measuring pass and
            // the real pass each read the clock separately.
            SizeF timeSize = g.MeasureString(printTime, FontSmall);
            float x = (RECEIPT_WIDTH - timeSize.Width) / 2;
            g.DrawString(printTime, FontSmall, BrushBlack, x, y);
            y += LINE_HEIGHT_SMALL;
            
            // IX Yazıcı imzası
            string imza = "~ IX Yazıcı ~";
            SizeF imzaSize = g.MeasureString(imza, FontSmall);
            float imzaX = (RECEIPT_WIDTH - imzaSize.Width) / 2;
            g.DrawString(imza, FontSmall, BrushBlack, imzaX, y);
            // The signature line advances a full 24 pixels, which leaves a bottom margin under the
            // last text.
            y += LINE_HEIGHT_LARGE;
            
            return y;
        }
        
        #endregion

        #region Yardımcı Çizim Metodları
        
        /// <summary>
        /// Label ve Value çifti çizer
        /// </summary>
        private int DrawLabelValue(Graphics g, string label, string value, int y, Font valueFont)
        {
            // The label is always drawn in the normal font. The value starts 5 pixels after the
            // measured label width, so a longer label pushes the value right. A long value is not
            // wrapped.
            g.DrawString(label, FontNormal, BrushBlack, MARGIN_LEFT, y);
            SizeF labelSize = g.MeasureString(label, FontNormal);
            g.DrawString(value, valueFont, BrushBlack, MARGIN_LEFT + labelSize.Width + 5, y);
            
            y += LINE_HEIGHT_NORMAL;
            return y;
        }
        
        /// <summary>
        /// Büyük Label ve Value çifti çizer
        /// </summary>
        private int DrawLabelValueLarge(Graphics g, string label, string value, int y)
        {
            // Same layout as DrawLabelValue, but the label and value both use the 12-point bold
            // font, with a 24-pixel step.
            g.DrawString(label, FontLarge, BrushBlack, MARGIN_LEFT, y);
            SizeF labelSize = g.MeasureString(label, FontLarge);
            g.DrawString(value, FontLarge, BrushBlack, MARGIN_LEFT + labelSize.Width + 5, y);
            
            y += LINE_HEIGHT_LARGE;
            return y;
        }
        
        /// <summary>
        /// Ayırıcı çizgi çizer
        /// </summary>
        private int DrawSeparator(Graphics g, int y, SeparatorStyle style)
        {
            // Adds 3 pixels of space above the line and 5 below it. A separator therefore takes 8
            // pixels, or 11 for DoubleLine, whose second line sits 3 pixels lower.
            y += 3;
            
            switch (style)
            {
                case SeparatorStyle.SolidLine:
                    g.DrawLine(PenBlack, MARGIN_LEFT, y, RECEIPT_WIDTH - MARGIN_RIGHT, y);
                    break;
                    
                case SeparatorStyle.DashedLine:
                    g.DrawLine(PenDashed, MARGIN_LEFT, y, RECEIPT_WIDTH - MARGIN_RIGHT, y);
                    break;
                    
                case SeparatorStyle.DoubleLine:
                    g.DrawLine(PenBlack, MARGIN_LEFT, y, RECEIPT_WIDTH - MARGIN_RIGHT, y);
                    g.DrawLine(PenBlack, MARGIN_LEFT, y + 3, RECEIPT_WIDTH - MARGIN_RIGHT, y + 3);
                    y += 3;
                    break;
                case SeparatorStyle.BoldLine:
                    g.DrawLine(PenBold, MARGIN_LEFT, y, RECEIPT_WIDTH - MARGIN_RIGHT, y);
                    break;
            }
            
            y += 5;
            return y;
        }
        
        /// <summary>
        /// Metni kelime kelime sararak çizer
        /// </summary>
        private int DrawWrappedText(Graphics g, string text, Font font, int x, int y, int maxWidth, int lineHeight)
        {
            // Null or empty text draws nothing and returns y unchanged, so callers may pass
            // optional text directly.
            if (string.IsNullOrEmpty(text))
                return y;
            
            string[] words = text.Split(' ');
            string currentLine = "";
            
            foreach (string word in words)
            {
                string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                SizeF size = g.MeasureString(testLine, font);
                
                // When adding the next word would make the line wider than maxWidth, the current
                // line is drawn and the word starts a new one. The non-empty check means a single
                // word wider than maxWidth is still placed on its own line rather than dropped.
                // For example, with maxWidth 230, words build up until the measured width first
                // goes past 230.
                if (size.Width > maxWidth && !string.IsNullOrEmpty(currentLine))
                {
                    g.DrawString(currentLine, font, BrushBlack, x, y);
                    y += lineHeight;
                    currentLine = word;
                }
                else
                {
                    currentLine = testLine;
                }
            }
            
            // Draws the last pending line. Each drawn line moves y down by lineHeight, so the
            // returned y reflects how many lines the text took.
            if (!string.IsNullOrEmpty(currentLine))
            {
                g.DrawString(currentLine, font, BrushBlack, x, y);
                y += lineHeight;
            }
            
            return y;
        }
        
        /// <summary>
        /// Miktarı metne çevirir
        /// </summary>
        private string FormatMiktar(int miktar)
        {
            // Every quantity, both for items and for extras, is turned into text here, so a change
            // of format applies to both.
            return miktar.ToString();
        }
        
        #endregion

        #region Preview ve Test
        
        /// <summary>
        /// Preview için bitmap oluşturur
        /// </summary>
        public Bitmap CreatePreviewBitmap(SiparisFisi fis)
        {
            // The bitmap is as tall as the slip measured by CalculateReceiptHeight.
            int height = CalculateReceiptHeight(fis);
            // The bitmap is exactly the slip's width and its measured height.
            Bitmap bmp = new Bitmap(RECEIPT_WIDTH, height);
            
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // White background plus anti-aliasing make the preview look like a printed slip.
                // These settings do not move any y value.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                
                DrawSiparisFisi(g, fis);
            }
            
            return bmp;
        }
        
        /// <summary>
        /// Fiş yüksekliğini hesaplar
        /// </summary>
        private int CalculateReceiptHeight(SiparisFisi fis)
        {
            // The slip is drawn once on a scratch bitmap, with the preview's text settings, and the
            // height is where the drawing ends, so wrapped names and notes are counted.
            using (Bitmap olcu = new Bitmap(RECEIPT_WIDTH, 1))
            using (Graphics g = Graphics.FromImage(olcu))
            {
                // Only the text hint is copied from the preview, because the MeasureString widths
                // that decide line breaks depend on it. Background and smoothing do not change y.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                return DrawSiparisFisi(g, fis);
            }
        }

        #endregion

        #region Enum
        
        /// <summary>
        /// The line styles DrawSeparator can draw. DoubleLine takes 3 more pixels of height than
        /// the others.
        /// </summary>
        private enum SeparatorStyle
        {
            SolidLine,
            DashedLine,
            DoubleLine,
            BoldLine
        }
        
        #endregion
    }
}
