/*
 * Checks rules of the printing and update code that need no real printer. These cover daily
 * per-printer slip numbers, ESC/POS bytes and column layout, amounts written in words, version
 * comparison, hash checks and an empty download. Where a rule lives in a private member, such as
 * the counter load, the counter date or the e-adisyon word conversion, the test reaches it by
 * reflection. ESC/POS results are compared after the five bytes each builder starts with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ix_printer_dev.Models;
using ix_printer_dev.Printing;
using ix_printer_dev.Properties;
using ix_printer_dev.Services;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class PrintCounterTests
    {
        private static readonly string Dosya = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print_counters.json");
        /// <summary>
        /// A new Guid name gives each test a printer with no earlier count, although the counters
        /// are shared and saved to a file.
        /// </summary>
        private static string Yeni() => "Yazici-" + Guid.NewGuid().ToString("N");
        private static void Yukle() => typeof(PrintCounter).GetMethod("LoadCounters", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        [Fact]
        public void NumaralarYaziciBasinaSayilirVeGunDegisinceSifirlanir()
        {
            string a = Yeni(), b = Yeni();
            // Each printer counts on its own from 1, and GetCurrentNumber reads the count without
            // advancing it.
            Assert.Equal(1, PrintCounter.GetNextNumber(a));
            Assert.Equal(2, PrintCounter.GetNextNumber(a));
            Assert.Equal(1, PrintCounter.GetNextNumber(b));
            Assert.Equal(2, PrintCounter.GetCurrentNumber(a));

            // Setting the stored date to a past day makes the next call see a new day, which
            // resets every printer: a starts again at 1 and b reads 0.
            typeof(PrintCounter).GetField("_lastDateStr", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "2000-01-01");
            Assert.Equal(1, PrintCounter.GetNextNumber(a));
            Assert.Equal(0, PrintCounter.GetCurrentNumber(b));
        }

        [Fact]
        public void DosyadanYuklenirkenBugununSayaclariKalirBaskaGununkilerDuser()
        {
            string a = Yeni();
            PrintCounter.GetNextNumber(a);
            PrintCounter.GetNextNumber(a);
            // The two numbers were already written to the file. Reloading today's file therefore
            // keeps a at 2, and the next number is 3.
            Yukle();
            Assert.Equal(2, PrintCounter.GetCurrentNumber(a));
            Assert.Equal(3, PrintCounter.GetNextNumber(a));

            // A file from another day is loaded with its counters dropped, so the 41 does not
            // survive.
            File.WriteAllText(Dosya, "{\"DateStr\":\"2000-01-01\",\"Counters\":{\"" + a + "\":41}}");
            Yukle();
            Assert.Equal(0, PrintCounter.GetCurrentNumber(a));
        }
    }

    public class EscPosBuilderTests
    {
        private static readonly Encoding Cp857 = Encoding.GetEncoding(857);

        /// <summary>The builder's text after its init and code page bytes.</summary>
        private static string Metin(EscPosBuilder b) => Cp857.GetString(b.ToArray().Skip(5).ToArray());

        [Fact]
        public void BaslangicVeKodSayfasiBaytlariIleBaslar()
        {
            // ESC @ resets the printer and ESC t selects the code page. Text after that is encoded
            // as code page 857, one byte per Turkish letter.
            Assert.Equal(new byte[] { 0x1B, 0x40, 0x1B, 0x74, 0x25 }, new EscPosBuilder(YaziciModel.MM58).ToArray());
            Assert.Equal(new byte[] { 0x80, 0x9F, 0xA6, 0x8D }, new EscPosBuilder(YaziciModel.MM80).Text("ÇşĞı").ToArray().Skip(5));
        }

        [Fact]
        public void LeftRightSatiriDoldururVeEnAzBirBoslukBirakir()
        {
            // On 80 mm a line is 48 columns: 3 + 42 + 3. With the extra argument 2 on 58 mm the
            // line is 16 columns. Text too long for the line still keeps one space between its
            // parts.
            Assert.Equal("Sol" + new string(' ', 42) + "Sağ\n", Metin(new EscPosBuilder(YaziciModel.MM80).LeftRight("Sol", "Sağ")));
            Assert.Equal("Sol" + new string(' ', 10) + "Sağ\n", Metin(new EscPosBuilder(YaziciModel.MM58).LeftRight("Sol", "Sağ", 2)));
            Assert.Equal(new string('x', 30) + " " + new string('y', 30) + "\n",
                Metin(new EscPosBuilder(YaziciModel.MM80).LeftRight(new string('x', 30), new string('y', 30))));
        }

        [Fact]
        public void TabloSatirlariKagidaGoreKolonGenisligiKullanir()
        {
            string ad = "Karışık Izgara Tabağı Büyük Boy";
            // The four number columns take 22 characters. The name therefore gets 26 of 48 columns
            // on 80 mm and 10 of 32 on 58 mm, and is cut to fit. In the five-column row the
            // numbers take 24, leaving 24 and 8 for the name.
            Assert.Equal(ad.Substring(0, 26) + "   2   10.00     20.00\n", Metin(new EscPosBuilder(YaziciModel.MM80).TableRow4(ad, "2", "10.00", "20.00")));
            Assert.Equal(ad.Substring(0, 10) + "   2   10.00     20.00\n", Metin(new EscPosBuilder(YaziciModel.MM58).TableRow4(ad, "2", "10.00", "20.00")));
            Assert.Equal("Pide".PadRight(24) + "   1  10.00 %10    10.00\n", Metin(new EscPosBuilder(YaziciModel.MM80).TableRow5("Pide", "1", "10.00", "%10", "10.00")));
            Assert.Equal("Pide".PadRight(8) + "   1  10.00 %10    10.00\n", Metin(new EscPosBuilder(YaziciModel.MM58).TableRow5("Pide", "1", "10.00", "%10", "10.00")));
        }

        [Fact]
        public void WrapTextKelimeSinirlarindaBoler()
        {
            // Words are joined up to the width of 7, and a longer word goes on its own line uncut.
            Assert.Equal("bir iki\nüç dört\nbeşaltıyedi\n", Metin(new EscPosBuilder(YaziciModel.MM80).WrapText("bir iki üç dört beşaltıyedi", 7)));
            Assert.Equal("kısa\n", Metin(new EscPosBuilder(YaziciModel.MM58).WrapText("kısa")));
        }

        [Fact]
        public void ParaVeMiktarBicimlenir()
        {
            var onceki = Thread.CurrentThread.CurrentCulture;
            // The formats follow the current culture, so the test pins tr-TR. Money gets a
            // grouping dot, a decimal comma and two places; quantities drop trailing zeros.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                Assert.Equal("1.234,50", EscPosBuilder.FormatMoney(1234.5m));
                Assert.Equal("0,00", EscPosBuilder.FormatMoney(0m));
                Assert.Equal("3", EscPosBuilder.FormatQuantity(3.00m));
                Assert.Equal("1,25", EscPosBuilder.FormatQuantity(1.25m));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = onceki;
            }
        }

        [Fact]
        public void KesmeOnceIstenenSatirKadarIlerletir()
        {
            // ESC d feeds the given number of lines before GS V cuts. 300 does not fit in a byte
            // and is capped at 255.
            Assert.Equal(new byte[] { 0x1B, 0x64, 0x04, 0x1D, 0x56, 0x42, 0x00 }, new EscPosBuilder(YaziciModel.MM80).Cut(4).ToArray().Skip(5));
            Assert.Equal(new byte[] { 0x1B, 0x64, 0xFF, 0x1D, 0x56, 0x42, 0x00 }, new EscPosBuilder(YaziciModel.MM80).Cut(300).ToArray().Skip(5));
        }

        [Fact]
        public void ResimdeKoyuPikselBasilirSaydamZeminBosKalir()
        {
            using (var resim = new System.Drawing.Bitmap(10, 1)) // transparent throughout
            {
                // Ten pixels wide needs two bytes a row. Pixel 1 sets bit 0x40 of the first byte,
                // pixel 8 sets the top bit of the second, and transparent pixels stay 0.
                resim.SetPixel(1, 0, System.Drawing.Color.Black);
                resim.SetPixel(8, 0, System.Drawing.Color.FromArgb(40, 40, 40));
                // Centred, GS v 0 with 2 bytes a row and 1 row, the row's bits, then left again.
                Assert.Equal(new byte[] { 0x1B, 0x61, 0x01, 0x1D, 0x76, 0x30, 0x00, 2, 0, 1, 0, 0x40, 0x80, 0x1B, 0x61, 0x00 },
                    new EscPosBuilder(YaziciModel.MM80).PrintImage(resim).ToArray().Skip(5));
            }
        }
    }

    public class TutarYaziylaTests
    {
        /// <summary>
        /// Each amount is paired with its ESC/POS text, which uses only ASCII letters, and its GDI
        /// text, which keeps Turkish letters. 1100.999 gives 99 kuruş, so digits past two places
        /// are cut rather than rounded. 0.5 shows zero lira as a word.
        /// </summary>
        private static readonly (decimal Tutar, string EscPos, string Gdi)[] Tutarlar =
        {
            (1100.999m, "BinYuz TL DoksanDokuzKr", "BinYüz TL DoksanDokuzKr"),
            (0.5m, "Sifir TL ElliKr", "Sıfır TL ElliKr"),
            (2305017.1m, "IkiMilyonUcYuzBesBinOnYedi TL OnKr", "İkiMilyonÜçYüzBeşBinOnYedi TL OnKr"),
        };

        [Fact]
        public void EscPosEAdisyonuToplamiYaziylaBasar()
        {
            // The mode is set here so these amounts go through the ESC/POS path, whatever mode an
            // earlier test left.
            PrintServiceFactory.CurrentMode = PrintMode.EscPos;
            foreach (var t in Tutarlar)
            {
                var fis = new EAdisyonFisi { MasaAdi = "Masa 1", BelgeTarihi = DateTime.Now, GenelToplam = t.Tutar };
                // Cihaz.Yakala collects what the print sends to the Mutfak device, and exactly one
                // job is expected.
                var is_ = Cihaz.Yakala(Cihaz.Mutfak, 1, () => PrintServiceFactory.PrintEAdisyon(fis, "Mutfak", YaziciModel.MM80)).Single();
                Assert.Contains("Yalniz: " + t.EscPos + "\n", Cihaz.EscPosMetni(is_));
            }
        }

        [Fact]
        public void GdiEAdisyonuToplamiYaziyaCevirir()
        {
            // TutarYaziya is private, so it is called by reflection on a fresh EAdisyonService.
            var yontem = typeof(EAdisyonService).GetMethod("TutarYaziya", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var t in Tutarlar)
                Assert.Equal(t.Gdi, yontem.Invoke(new EAdisyonService(), new object[] { t.Tutar }));
        }
    }

    public class UpdateServiceKuralTests
    {
        [Fact]
        public void SurumlerTamSayiOlarakKarsilastirilir()
        {
            var g = new UpdateService();
            // Versions are compared as whole numbers, and these two neighbours bracket the
            // installed one. Text that is not a whole number, empty text and null are never newer.
            Assert.True(g.IsNewerVersion("20260423"));
            Assert.False(g.IsNewerVersion("20260422"));
            Assert.False(g.IsNewerVersion("2027.01.01"));
            Assert.False(g.IsNewerVersion(""));
            Assert.False(g.IsNewerVersion(null));
        }

        [Fact]
        public void HashUzunluguYanlisVeyaDosyaYoksaDogrulanmaz()
        {
            var g = new UpdateService();
            string dosya = Path.GetTempFileName();
            File.WriteAllText(dosya, "abc");
            const string hash = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad"; // SHA-256 of "abc"
            try
            {
                // The hex is compared without regard to case. A wrong length or a missing file
                // gives false instead of an exception.
                Assert.True(g.VerifyHash(dosya, hash.ToUpperInvariant()));
                Assert.False(g.VerifyHash(dosya, hash + "0"));
                Assert.False(g.VerifyHash(dosya, hash.Substring(1)));
                Assert.False(g.VerifyHash(dosya + ".yok", hash));
            }
            finally
            {
                File.Delete(dosya);
            }
        }

        [Fact]
        public void BosIndirmeDosyayiSilerVeHataVerir()
        {
            using (var sunucu = new TekYanitSunucu(200, ""))
            {
                // An empty body is an error. The file the download saves as update_20991231.zip in
                // the program folder must be gone afterwards.
                var hata = Assert.Throws<Exception>(() => Yardimci.Sonuc(new UpdateService().DownloadUpdate(sunucu.Adres + "update.zip", "20991231")));
                Assert.Equal("İndirme hatası: İndirilen dosya boş!", hata.Message);
                Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update_20991231.zip")));
            }
        }
    }
}
