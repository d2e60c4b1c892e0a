using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ix_printer_dev.Models;
using ix_printer_dev.Printing;
using ix_printer_dev.Properties;
using ix_printer_dev.Services;

namespace ix_printer_dev.Utils
{
    /// <summary>
    /// Bulut yazdırma kuyruğu: bekleyen işleri alır, her birini Type'ının fişi olarak yazdırır,
    /// yazdırılanları onaylar, yazdırılamayanları kuyruğa geri koyar.
    /// </summary>
    public class KuyrukIsleyici
    {
        /// <summary>
        /// Type numbers follow the factory's order, starting at 1.
        /// </summary>
        private static readonly string[] TurAdlari =
        {
            "Sipariş fişi", "Hesap fişi", "E-adisyon", "İade fişi", "Masa değiştir", "Masa birleştir", "Bilgilendirme"
        };

        private readonly JavaScriptSerializer _serializer = new JavaScriptSerializer();

        /// <summary>
        /// One pass over the queue with the saved token. Returns one line per job for the main
        /// window, or one line when the queue could not be fetched.
        /// </summary>
        public async Task<List<string>> IsleAsync()
        {
            var satirlar = new List<string>();
            string token = Settings.Default.ApiToken;

            using (var api = new ApiService())
            {
                var bekleyenler = await api.BekleyenIsleriGetir(token);
                if (!bekleyenler.Status)
                {
                    satirlar.Add("Kuyruk alınamadı: " + bekleyenler.Msg);
                    return satirlar;
                }
                // A null Data means there is nothing to print.
                if (bekleyenler.Data == null) return satirlar;

                var yazdirilan = new List<string>();
                var geriKonan = new List<string>();
                foreach (var kuyrukIsi in bekleyenler.Data)
                {
                    string tur = kuyrukIsi.Type >= 1 && kuyrukIsi.Type <= TurAdlari.Length ? TurAdlari[kuyrukIsi.Type - 1] : $"Tip {kuyrukIsi.Type}";
                    try
                    {
                        string masa = await YazdirAsync(kuyrukIsi);
                        yazdirilan.Add(kuyrukIsi.Uuid);
                        satirlar.Add($"{tur} ({masa}) → {kuyrukIsi.YzName}: yazdırıldı");
                    }
                    catch (Exception ex)
                    {
                        geriKonan.Add(kuyrukIsi.Uuid);
                        satirlar.Add($"{tur} → {kuyrukIsi.YzName}: yazdırılamadı, {ex.Message}");
                    }
                }

                if (yazdirilan.Count > 0)
                {
                    var onay = await api.IsleriOnayla(token, yazdirilan);
                    if (!onay.Status) satirlar.Add("Onay gönderilemedi: " + onay.Msg);
                }
                if (geriKonan.Count > 0)
                {
                    var geri = await api.IsleriGeriKoy(token, geriKonan);
                    if (!geri.Status) satirlar.Add("İşler kuyruğa geri konamadı: " + geri.Msg);
                }
            }

            return satirlar;
        }

        /// <summary>
        /// Prints the job in the current print mode and returns its table(s) for the log line.
        /// Any failure throws, so the job is handed back.
        /// </summary>
        private async Task<string> YazdirAsync(KuyrukItem kuyrukIsi)
        {
            string yazici = kuyrukIsi.YzName;
            var model = (YaziciModel)kuyrukIsi.YzModel;

            switch (kuyrukIsi.Type)
            {
                case 1:
                    var siparis = Donustur<SiparisFisi>(kuyrukIsi);
                    if (!await PrintServiceFactory.PrintSiparisFisiAsync(siparis, yazici, model))
                        throw new Exception("yazıcı işi kabul etmedi");
                    return siparis.MasaAdi;
                case 2:
                    var hesap = Donustur<HesapFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintHesapFisiAsync(hesap, yazici, model);
                    return hesap.MasaAdi;
                case 3:
                    var eAdisyon = Donustur<EAdisyonFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintEAdisyonAsync(eAdisyon, yazici, model);
                    return eAdisyon.MasaAdi;
                case 4:
                    var iade = Donustur<IadeFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintIadeFisiAsync(iade, yazici, model);
                    return iade.MasaAdi;
                case 5:
                    var degistir = Donustur<MasaDegistirFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintMasaDegistirFisiAsync(degistir, yazici, model);
                    return $"{degistir.EskiMasa} → {degistir.YeniMasa}";
                case 6:
                    var birlestir = Donustur<MasaBirlestirFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintMasaBirlestirFisiAsync(birlestir, yazici, model);
                    return $"{birlestir.KaynakMasa1} + {birlestir.KaynakMasa2} → {birlestir.HedefMasa}";
                case 7:
                    var bilgi = Donustur<BilgilendirmeFisi>(kuyrukIsi);
                    await PrintServiceFactory.PrintBilgilendirmeFisiAsync(bilgi, yazici, model);
                    return bilgi.MasaAdi;
                default:
                    throw new Exception("bilinmeyen fiş tipi");
            }
        }

        /// <summary>
        /// The job's Data keys are the model's property names.
        /// </summary>
        private T Donustur<T>(KuyrukItem kuyrukIsi)
        {
            return _serializer.ConvertToType<T>(kuyrukIsi.Data);
        }
    }
}
