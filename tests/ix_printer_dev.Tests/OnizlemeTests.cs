using System.Drawing;
using System.Windows.Forms;
using ix_printer_dev.Models;
using ix_printer_dev.Printing;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class OnizlemeTests
    {
        private static Bitmap Onizleme(PrintPreviewForm form) => (Bitmap)Yardimci.Alan<PictureBox>(form, "pictureBox").Image;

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
            var kisa = PrintPreviewForm.CreateTestSiparisFisi();
            kisa.Urunler.RemoveAt(0); // one line, three extras

            using (var form = new PrintPreviewForm(fis, "Mutfak"))
            using (var kisaForm = new PrintPreviewForm(kisa, "Mutfak"))
            {
                var bmp = Onizleme(form);
                Assert.Equal(280, bmp.Width);
                Assert.Equal(18 + 5 + 3 * 14, bmp.Height - Onizleme(kisaForm).Height);
                Assert.True(KoyuPikselVar(bmp, 0, 40), "header not drawn");
                Assert.True(KoyuPikselVar(bmp, bmp.Height - 60, bmp.Height), "footer not drawn");
            }
        }
    }
}
