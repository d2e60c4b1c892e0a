/*
 * Runs the update check, download and hash check, and the main window's printer registration,
 * against local servers. The constructor writes a 300000-byte random file as the update package
 * and saves a ten-character ApiKey, which the update check needs. Dispose deletes the package
 * file. A new Guid in the file name gives each test its own package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ix_printer_dev.Properties;
using ix_printer_dev.Services;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class GuncellemeTests : IDisposable
    {
        private readonly string _zip = Path.Combine(Path.GetTempPath(), $"update_test_{Guid.NewGuid():N}.zip");

        public GuncellemeTests()
        {
            var bayt = new byte[300000];
            // Seed 7 makes the package bytes the same on every run.
            new Random(7).NextBytes(bayt);
            File.WriteAllBytes(_zip, bayt);
            Settings.Default.ApiKey = "abcdefgh12";
        }

        public void Dispose() => File.Delete(_zip);

        [Fact]
        public void AnaPencereAcilincaKuruluYazicilarKaydedilir()
        {
            // A fresh token keeps this run's printer list apart from any earlier one on the
            // server.
            string token = Guid.NewGuid().ToString("N");
            Settings.Default.ApiToken = token;
            using (var sunucu = new Sunucu())
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    var liste = Yardimci.Alan<ListBox>(form, "lstIslemler");
                    // Showing the form fires Load, which sends the installed printers. Bekle waits
                    // for the result line because the registration finishes asynchronously.
                    Assert.True(Yardimci.Bekle(() => liste.Items.Cast<string>().Any(s => s.Contains("Yazıcılar kaydedildi: "))));
                }
                var kayitli = sunucu.Yazicilar(token);
                Assert.Contains("Mutfak", kayitli);
                Assert.Contains("Kasa", kayitli);
            }
        }

        [Fact]
        public void YeniSurumIndirilirHashiDogrulanirYanlisHashReddedilir()
        {
            // The server offers the test file as version 20991231, above the installed version, so
            // an update must be reported.
            using (new Sunucu(_zip, "20991231"))
            using (var guncelleme = new UpdateService())
            {
                var yanit = Yardimci.Sonuc(guncelleme.CheckForUpdate());
                Assert.True(yanit.Status && yanit.UpdateAvailable, yanit.Msg);
                Assert.True(guncelleme.IsNewerVersion(yanit.Version));

                var yuzdeler = new List<int>();
                string indirilen = Yardimci.Sonuc(guncelleme.DownloadUpdate(yanit.DownloadUrl, yanit.Version, yuzdeler.Add));
                try
                {
                    Assert.Equal(File.ReadAllBytes(_zip), File.ReadAllBytes(indirilen));
                    // The progress callback ends at 100 percent once the whole file has arrived.
                    Assert.Equal(100, yuzdeler.Last());
                    Assert.True(guncelleme.VerifyHash(indirilen, yanit.Hash));
                    // Changing only the first hex digit keeps the length right, so the check fails
                    // on content alone.
                    string yanlis = (yanit.Hash[0] == '0' ? "1" : "0") + yanit.Hash.Substring(1);
                    Assert.False(guncelleme.VerifyHash(indirilen, yanlis));
                }
                finally
                {
                    File.Delete(indirilen);
                }
            }
        }

        [Fact]
        public void KuruluSurumdenYeniOlmayanSurumSunulmaz()
        {
            // Offering exactly the installed version must not count as an update.
            using (new Sunucu(_zip, AppInfo.Version))
            using (var guncelleme = new UpdateService())
            {
                var yanit = Yardimci.Sonuc(guncelleme.CheckForUpdate());
                Assert.True(yanit.Status, yanit.Msg);
                Assert.False(yanit.UpdateAvailable);
                Assert.False(guncelleme.IsNewerVersion(AppInfo.Version));
            }
        }

        [Fact]
        public void KisaAnahtarIstekGonderilmedenReddedilir()
        {
            // Port 0 gets a free port. If the service had tried to connect, Pending would turn
            // true.
            var dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            Settings.Default.UpdateUrl = $"http://127.0.0.1:{((IPEndPoint)dinleyici.LocalEndpoint).Port}/update/check";
            // A seven-character key, shorter than the ten used elsewhere, must be rejected before
            // any connection is made.
            Settings.Default.ApiKey = "abcdefg";
            try
            {
                using (var guncelleme = new UpdateService())
                {
                    var yanit = Yardimci.Sonuc(guncelleme.CheckForUpdate());
                    Assert.False(yanit.Status);
                    Assert.Equal("Güncelleme kontrolü için API Key gerekli", yanit.Msg);
                    Assert.False(dinleyici.Pending());
                }
            }
            finally
            {
                dinleyici.Stop();
            }
        }
    }
}
