/*
 * Draws the test order slip with ReceiptDesigner on a tall white page to find its lowest dark row.
 * It then opens previews for a lengthened slip, the default slip and a slip with its first product
 * removed. The test checks that the preview image is 280 wide and taller than the drawn slip, that
 * removing a product shrinks it by a fixed amount, and that the header area has ink.
 */
using System.Drawing;
using System.Windows.Forms;
using ix_printer_dev.Models;
using ix_printer_dev.Printing;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class OnizlemeTests
    {
        /// <summary>
        /// Reads the form's private picture box and casts its image to a bitmap.
        /// </summary>
        private static Bitmap Onizleme(PrintPreviewForm form) => (Bitmap)Yardimci.Alan<PictureBox>(form, "pictureBox").Image;

        /// <summary>
        /// Scans rows from y0 up to y1, excluding y1; a pixel counts as dark when its red channel
        /// is below 128.
        /// </summary>
        private static bool KoyuPikselVar(Bitmap bmp, int y0, int y1)
        {
            for (int y = y0; y < y1; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).R < 128) return true;
            return false;
        }

        [Fact]
        public void TestSiparisininOnizlemesiCizilirVeBoyuKalemlereUyar()
        {
            var fis = PrintPreviewForm.CreateTestSiparisFisi();
            // Indexes 1, so the test slip must have at least two products. A long name and a long
            // note make the slip taller.
            fis.Urunler[1].UrunAdi = "Tavuk Döner Dürüm, lavaşta, bol domatesli ve turşulu";
            fis.Not = "Acele hazırlansın, müşteri bekliyor! Servis kapıdan yapılacak, zil çalışmıyor.";
            var kisa = PrintPreviewForm.CreateTestSiparisFisi();
            kisa.Urunler.RemoveAt(0); // one line, three extras

            // The slip drawn on a page taller than any slip: its last dark row.
            int son = 0;
            using (var sayfa = new Bitmap(280, 2000))
            {
                using (var g = Graphics.FromImage(sayfa))
                {
                    g.Clear(Color.White);
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    new ReceiptDesigner().DrawSiparisFisi(g, fis);
                }
                // After the loop, son holds the lowest row with any dark pixel, or 0 if nothing
                // was drawn.
                for (int y = 0; y < sayfa.Height; y++)
                    if (KoyuPikselVar(sayfa, y, y + 1)) son = y;
            }

            using (var form = new PrintPreviewForm(fis, "Mutfak"))
            using (var kisaForm = new PrintPreviewForm(PrintPreviewForm.CreateTestSiparisFisi(), "Mutfak"))
            using (var enKisaForm = new PrintPreviewForm(kisa, "Mutfak"))
            {
                var bmp = Onizleme(form);
                Assert.Equal(280, bmp.Width);
                // The preview must be taller than the last drawn row, or the bottom of the slip
                // would be cut off.
                Assert.True(son < bmp.Height, $"drawn down to row {son}, preview is {bmp.Height} rows");
                // 18 + 3 * 14 + 3 = 63 rows: removing the first product must shrink the preview by
                // exactly this much.
                Assert.Equal(18 + 3 * 14 + 3, Onizleme(kisaForm).Height - Onizleme(enKisaForm).Height);
                Assert.True(KoyuPikselVar(bmp, 0, 40), "header not drawn");
            }
        }
    }
}
