/*
 * Sends the built-in test order slip straight to the Mutfak printer through PrintServiceFactory,
 * first in ESC/POS mode and then in GDI+ mode, and captures the one job each print produces on the
 * device.
 */
using System.Linq;
using ix_printer_dev.Printing;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class YazdirmaTests
    {
        [Fact]
        public void SiparisFisiHerIkiModdaMutfakYazicisinaUlasir()
        {
            var fis = PrintPreviewForm.CreateTestSiparisFisi();

            PrintServiceFactory.CurrentMode = PrintMode.EscPos;
            // The print call must return true, and exactly one new job must reach port 9100.
            var escPos = Cihaz.Yakala(Cihaz.Mutfak, 1, () => Assert.True(PrintServiceFactory.PrintSiparisFisi(fis, "Mutfak", YaziciModel.MM80))).Single();
            // The job must begin with a fixed five-byte ESC/POS preamble.
            Assert.Equal(new byte[] { 0x1B, 0x40, 0x1B, 0x74, 0x25 }, escPos.Take(5));
            string metin = Cihaz.EscPosMetni(escPos);
            Assert.Contains("BAHÇE 5", metin);
            // Items print as quantity, two spaces and name. Extras print as "   -> " with the
            // count and name, and notes as "   > " with the text.
            Assert.Contains("2  Karışık Pizza (Büyük)", metin);
            Assert.Contains("   -> 2 Ekstra Peynir", metin);
            Assert.Contains("   > Az acılı, bol sos", metin);

            PrintServiceFactory.CurrentMode = PrintMode.GdiPlus;
            var gdi = Cihaz.Yakala(Cihaz.Mutfak, 1, () => Assert.True(PrintServiceFactory.PrintSiparisFisi(fis, "Mutfak", YaziciModel.MM80))).Single();
            // The same slip in GDI+ mode reaches the device as PostScript.
            Assert.True(Cihaz.PostScript(gdi));
        }
    }
}
