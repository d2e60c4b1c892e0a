/*
 * Queues slip jobs on a local print server under a fresh token, runs one pass of KuyrukIsleyici
 * and then checks three things: the bytes that reach the printer device files, the pass's result
 * lines, and each job's server state. Fisler holds the data for each slip kind together with the
 * texts its printout must contain. The ESC/POS theory prints each kind alone. The GDI test spreads
 * all seven kinds over two printers. The failure test mixes a good job with three jobs that cannot
 * print and checks that only the good one is marked done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ix_printer_dev.Printing;
using ix_printer_dev.Properties;
using ix_printer_dev.Utils;
using Xunit;

namespace ix_printer_dev.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets its
    /// own server process, its own token and a fresh constructor run.
    /// </summary>
    public class KuyrukTests : IDisposable
    {
        /// <summary>
        /// Timestamp in ISO form, shared by the slips; slips 1 and 7 expect it rendered as
        /// day.month.year hour:minute.
        /// </summary>
        private const string Tarih = "2026-12-14T12:30:00";
        private readonly Sunucu _sunucu = new Sunucu();
        /// <summary>
        /// A random 32-hex-digit token, so each test's queue on the server holds only that test's
        /// jobs.
        /// </summary>
        private readonly string _token = Guid.NewGuid().ToString("N");

        /// <summary>Each slip kind's data, keyed by Type, with texts the slip must show.</summary>
        private static readonly Dictionary<int, (object Veri, string[] Metinler)> Fisler = new Dictionary<int, (object, string[])>
        {
            // The key is sent as the job's type. A bare Tarih inside an anonymous object creates a
            // member of that name. Expected texts follow the data, for example Miktar 2 with
            // Lahmacun gives "2  Lahmacun" and the extra Limon with Miktar 3 gives "   -> 3
            // Limon".
            [1] = (new { MasaAdi = "BAHÇE 5", GarsonAdi = "Deniz", SiparisTarihi = Tarih, Urunler = new[] { new { UrunAdi = "Lahmacun", Miktar = 2, Not = "Acısız", Ekstralar = new[] { new { Ad = "Limon", Miktar = 3 } } } } },
                   new[] { "BAHÇE 5", "Garson: Deniz", "14.12.2026 12:30", "2  Lahmacun", "   > Acısız", "   -> 3 Limon" }),
            [2] = (new { Unvan = "Köşe Lokantası", MasaAdi = "Masa 4", Tarih, Urunler = new[] { new { UrunAdi = "Pide", Miktar = 2, BirimFiyat = 110.25m, Toplam = 220.50m } }, AraToplam = 220.50m, IskontoTutar = 20m, IskontoYuzde = 10m, GenelToplam = 200.50m, OdemeTipi = "Nakit" },
                   new[] { "Köşe Lokantası", "Masa 4", "Pide", EscPosBuilder.FormatMoney(220.50m), "Indirim (%10):", "-" + EscPosBuilder.FormatMoney(20m), "TOPLAM:", EscPosBuilder.FormatMoney(200.50m), "Nakit" }),
            [3] = (new { Unvan = "Köşe Lokantası", BelgeNo = "EA2026000001", BelgeTarihi = Tarih, MasaAdi = "Bahçe 2", Kalemler = new[] { new { UrunAdi = "Künefe", Miktar = 1, BirimFiyat = 245.50m, KdvOrani = 10, Toplam = 245.50m } }, AraToplam = 245.50m, GenelToplam = 245.50m },
                   new[] { "E-Adisyon", "EA2026000001", "Bahçe 2", "Künefe", "%10", "Yalniz: IkiYuzKirkBes TL ElliKr" }),
            [4] = (new { MasaAdi = "Masa 7", Tarih, PersonelAdi = "Ali", IadeNedeni = "Soğuk geldi", UrunAdi = "Çorba", Miktar = 3 },
                   new[] { "IADE FISI", "Masa 7", "Ali", "Soğuk geldi", "3x Çorba" }),
            [5] = (new { Tarih, PersonelAdi = "Ayşe", EskiMasa = "Masa 3", YeniMasa = "Teras 1" },
                   new[] { "MASA DEGISTIR", "Ayşe", "Masa 3", "Teras 1" }),
            [6] = (new { Tarih, PersonelAdi = "Ayşe", KaynakMasa1 = "Masa 5", KaynakMasa2 = "Masa 6", HedefMasa = "Salon 1" },
                   new[] { "MASA BIRLESTIR", "Masa 5", "Masa 6", "Salon 1" }),
            [7] = (new { MasaAdi = "Masa 9", Mesaj = "Tatlılar hazır", Tarih },
                   new[] { "Masa 9", "Tatlılar hazır", "14.12.2026 12:30" }),
        };

        public KuyrukTests()
        {
            // Matches the program's token setting to the token the jobs are queued under in every
            // test.
            Settings.Default.ApiToken = _token;
        }

        public void Dispose() => _sunucu.Dispose();

        /// <summary>
        /// Builds one job in the shape IsEkle posts: printer name, yzmodel fixed at 1, slip kind
        /// and payload.
        /// </summary>
        private static object Is(int tip, string yazici, object veri) => new { yzname = yazici, yzmodel = 1, type = tip, data = veri };

        /// <summary>
        /// Runs one processing pass and pumps messages until it finishes, returning one result line
        /// per handled job.
        /// </summary>
        private List<string> BirTur() => Yardimci.Sonuc(new KuyrukIsleyici().IsleAsync());

        /// <summary>
        /// Fetches all of the token's jobs and picks this uuid's job; Single throws if it is
        /// missing or appears twice.
        /// </summary>
        private Dictionary<string, object> Durum(string uuid) => _sunucu.Isler(_token).Single(i => (string)i["uuid"] == uuid);

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        public void EscPosFisiKendiVerisiyleYazdirilirVeOnaylanir(int tip)
        {
            // The mode is static, so each test sets it before printing.
            PrintServiceFactory.CurrentMode = PrintMode.EscPos;
            string uuid = _sunucu.IsEkle(_token, Is(tip, "Mutfak", Fisler[tip].Veri)).Single();

            List<string> satirlar = null;
            // satirlar is set inside the action because Yakala returns the device bytes, not the
            // pass's lines. Single fails if more than one new job reached port 9100.
            string metin = Cihaz.EscPosMetni(Cihaz.Yakala(Cihaz.Mutfak, 1, () => satirlar = BirTur()).Single());

            foreach (var beklenen in Fisler[tip].Metinler)
                Assert.Contains(beklenen, metin);
            // Exactly one result line, ending with the printer name and the printed state.
            Assert.EndsWith("→ Mutfak: yazdırıldı", Assert.Single(satirlar));
            Assert.Equal("onaylandi", Durum(uuid)["durum"]);
        }

        [Fact]
        public void YediFisGdiModundaDogruYaziciyaPostScriptOlarakUlasir()
        {
            PrintServiceFactory.CurrentMode = PrintMode.GdiPlus;
            // Odd keys 1, 3, 5 and 7 go to Mutfak and even keys 2, 4 and 6 go to Kasa, which gives
            // 4 and 3 jobs.
            var uuidler = _sunucu.IsEkle(_token, Fisler.Select(f => Is(f.Key, f.Key % 2 == 1 ? "Mutfak" : "Kasa", f.Value.Veri)).ToArray());

            List<byte[]> kasa = null;
            // Nested captures: the outer one snapshots Mutfak, the inner one snapshots Kasa and
            // runs the pass. The inner one then waits for 3 new Kasa files and the outer one for 4
            // Mutfak files.
            var mutfak = Cihaz.Yakala(Cihaz.Mutfak, 4, () => kasa = Cihaz.Yakala(Cihaz.Kasa, 3, () => BirTur()));

            Assert.Equal(4, mutfak.Count(Cihaz.PostScript));
            Assert.Equal(3, kasa.Count(Cihaz.PostScript));
            Assert.All(uuidler, u => Assert.Equal("onaylandi", Durum(u)["durum"]));
        }

        /// <summary>Runs a CUPS admin command (cupsreject, cupsaccept) on a queue.</summary>
        private static void Cups(string komut, string yazici)
        {
            // PATH is extended with /usr/sbin and /sbin so the command is found in either.
            var islem = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                "sh", $"-c 'PATH=$PATH:/usr/sbin:/sbin {komut} {yazici}'") { UseShellExecute = false });
            islem.WaitForExit();
            // A nonzero exit fails the test before any job is queued or run.
            Assert.Equal(0, islem.ExitCode);
        }

        [Fact]
        public void YazdirilamayanIslerGeriKonurDigerleriOnaylanir()
        {
            PrintServiceFactory.CurrentMode = PrintMode.EscPos;
            // One job that prints, one for a printer that does not exist, one with kind 9, which
            // has no entry in Fisler, and one for Kasa, which is about to refuse jobs.
            var uuidler = _sunucu.IsEkle(_token,
                Is(7, "Mutfak", Fisler[7].Veri),
                Is(7, "Yok", Fisler[7].Veri),
                Is(9, "Mutfak", Fisler[7].Veri),
                Is(4, "Kasa", Fisler[4].Veri));

            // The spooler refuses the raw job: the slip is not printed, so it is not confirmed.
            List<string> satirlar;
            // The finally block reaccepts Kasa even when the pass throws, so later tests can still
            // print there.
            Cups("cupsreject", "Kasa");
            try { satirlar = BirTur(); }
            finally { Cups("cupsaccept", "Kasa"); }

            Assert.Equal("onaylandi", Durum(uuidler[0])["durum"]);
            foreach (var uuid in uuidler.Skip(1))
            {
                // Each failed job goes back to pending with a put-back count of 1.
                Assert.Equal("bekliyor", Durum(uuid)["durum"]);
                Assert.Equal(1, Durum(uuid)["geri_konma"]);
            }
            Assert.Contains("Bilgilendirme → Yok: yazdırılamadı, Yazıcı bulunamadı: Yok", satirlar);
            // A kind with no name is reported as "Tip" and its number.
            Assert.Contains("Tip 9 → Mutfak: yazdırılamadı, bilinmeyen fiş tipi", satirlar);
            Assert.Contains("İade fişi → Kasa: yazdırılamadı, Yazıcıya gönderilemedi: Kasa", satirlar);

            // Still pending: the next pass tries them again.
            Assert.Equal(3, BirTur().Count);
        }
    }
}
