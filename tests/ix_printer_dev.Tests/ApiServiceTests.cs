/*
 * Checks how ApiService turns server answers into result objects and what it sends, using a local
 * server that gives one fixed status and body to every request. Each test first points
 * Settings.Default.ApiUrl at that server through Sunucu. xUnit runs Dispose after each test, which
 * stops the server and restores the setting, so no test sees another's server.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ix_printer_dev.Properties;
using ix_printer_dev.Services;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class ApiServiceTests : IDisposable
    {
        private TekYanitSunucu _sunucu;
        private readonly ApiService _api = new ApiService();

        /// <summary>
        /// Must run before any call in a test, because it sets the API base; the trailing slash is
        /// trimmed from the server address first.
        /// </summary>
        private void Sunucu(int durum, string yanit)
        {
            _sunucu = new TekYanitSunucu(durum, yanit);
            Settings.Default.ApiUrl = _sunucu.Adres.TrimEnd('/');
        }

        public void Dispose()
        {
            _sunucu?.Dispose();
            Settings.Default.ApiUrl = "https://print-api.example/ix/printer";
        }

        [Fact]
        public void HttpHatasindaSunucununGovdesiMsgdeKalir()
        {
            // A 401 body is not parsed. Msg keeps the raw body after the status, and both the
            // sign-in check and the queue fetch report it the same way.
            Sunucu(401, "{\"msg\":\"Yetkisiz\"}");
            var giris = Yardimci.Sonuc(_api.AboneKontrol("abcdefgh12"));
            Assert.False(giris.Status);
            Assert.True(giris.Error);
            Assert.Equal("HTTP 401: {\"msg\":\"Yetkisiz\"}", giris.Msg);
            Assert.Equal("HTTP 401: {\"msg\":\"Yetkisiz\"}", Yardimci.Sonuc(_api.BekleyenIsleriGetir("t")).Msg);
        }

        [Fact]
        public void NesneBicimliMsgdenIlkMesajYalnizcaGiristeAlinir()
        {
            // When msg is an object of lists, the sign-in check takes the first text of the first
            // list, while the printer registration leaves Msg null.
            Sunucu(200, "{\"status\":false,\"error\":true,\"msg\":{\"yazici_key\":[\"Anahtar geçersiz\",\"İkinci\"]}}");
            Assert.Equal("Anahtar geçersiz", Yardimci.Sonuc(_api.AboneKontrol("abcdefgh12")).Msg);
            Assert.Null(Yardimci.Sonuc(_api.YazicilariEkle("t", new List<string>())).Msg);
        }

        [Fact]
        public void CozulemeyenYanitOkunurBirHataVerir()
        {
            // A body that is not JSON gives a fixed message instead of an exception, for every
            // call shown.
            Sunucu(200, "<html>bakım</html>");
            var yanit = Yardimci.Sonuc(_api.AboneKontrol("abcdefgh12"));
            Assert.False(yanit.Status);
            Assert.Equal("Sunucu yanıtı işlenemedi", yanit.Msg);
            Assert.Equal("Sunucu yanıtı işlenemedi", Yardimci.Sonuc(_api.IsleriOnayla("t", new List<string> { "u" })).Msg);
        }

        [Fact]
        public void BosListeIstekGondermedenHataVerir()
        {
            Sunucu(200, "{\"status\":true}");
            // A null list throws before any body reaches the server, which the empty Govdeler
            // below confirms.
            Assert.Throws<NullReferenceException>(() => Yardimci.Sonuc(_api.YazicilariEkle("t", null)));
            Assert.Throws<NullReferenceException>(() => Yardimci.Sonuc(_api.IsleriGeriKoy("t", null)));
            Assert.Empty(_sunucu.Govdeler);
        }

        [Fact]
        public void GonderilenJsondaTirnakVeTersBoluKacirilir()
        {
            Sunucu(200, "{\"status\":true}");
            // The quote, backslash and tab must come back unchanged when the sent JSON is decoded;
            // JavaScriptSerializer returns arrays as ArrayList.
            const string anahtar = "a\"b\\c\td";
            Yardimci.Sonuc(_api.AboneKontrol(anahtar));
            Yardimci.Sonuc(_api.YazicilariEkle("t\"1", new List<string> { "Mutfak \"Üst\"", "C:\\Kasa" }));

            var json = new JavaScriptSerializer();
            Assert.Equal(anahtar, json.Deserialize<Dictionary<string, object>>(_sunucu.Govdeler[0])["yazici_key"]);
            var yazicilar = json.Deserialize<Dictionary<string, object>>(_sunucu.Govdeler[1]);
            Assert.Equal("t\"1", yazicilar["token"]);
            Assert.Equal(new object[] { "Mutfak \"Üst\"", "C:\\Kasa" }, ((System.Collections.ArrayList)yazicilar["yazicilar"]).ToArray());
        }
    }
}
