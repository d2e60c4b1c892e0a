/*
 * Plain data classes with no behaviour beyond default values: print jobs and the receipt contents
 * they carry, several response shapes that pair a Status flag with a Msg text, and the
 * update-check reply that UpdateService fills field by field. Collection properties start as empty
 * lists so items can be added without a null check. The exceptions are HesapFisi.Dovizler,
 * YaziciEkleData.Yazicilar, KuyrukBekleyenlerResponse.Data and KuyrukItem.Data, which stay null
 * until set. Money amounts use decimal so sums stay exact in base ten.
 */
using System;
using System.Collections.Generic;

namespace ix_printer_dev.Models
{
    // ==================== PRINTER MODELS ====================

    public class PrintRequest
    {
        public int Type { get; set; }
        public string YzName { get; set; }
        public int YzModel { get; set; }
        public string Uuid { get; set; }
        /// <summary>
        /// A request can carry only SiparisFisi content; none of the other receipt classes below
        /// has a request wrapper.
        /// </summary>
        public SiparisFisi Data { get; set; }
    }

    public class SiparisFisi
    {
        public string MasaAdi { get; set; }
        public string GarsonAdi { get; set; }
        public DateTime SiparisTarihi { get; set; }
        public List<SiparisKalemi> Urunler { get; set; } = new List<SiparisKalemi>();
        public string Not { get; set; }
    }

    public class SiparisKalemi
    {
        public string UrunAdi { get; set; }
        public int Miktar { get; set; }
        public string Not { get; set; }
        /// <summary>
        /// Each order line holds its own extras list, so the extras of one line never mix with
        /// another's.
        /// </summary>
        public List<EkstraUrun> Ekstralar { get; set; } = new List<EkstraUrun>();
    }

    public class EkstraUrun
    {
        public string Ad { get; set; }
        /// <summary>
        /// Defaults to 1, so an extra built without a quantity counts as one.
        /// </summary>
        public int Miktar { get; set; } = 1;
    }

    public class HesapFisi
    {
        public string Unvan { get; set; }
        public string MasaAdi { get; set; }
        public DateTime Tarih { get; set; }
        public List<HesapKalemi> Urunler { get; set; } = new List<HesapKalemi>();
        public decimal AraToplam { get; set; }
        public decimal IskontoTutar { get; set; }
        public decimal IskontoYuzde { get; set; }
        public decimal GenelToplam { get; set; }
        public string OdemeTipi { get; set; }
        /// <summary>
        /// Unlike Urunler, this list has no initializer and is null until assigned, so readers must
        /// check it before iterating.
        /// </summary>
        public List<DovizBilgisi> Dovizler { get; set; }
    }

    public class DovizBilgisi
    {
        public string DovizKodu { get; set; }
        public string Sembol { get; set; }
        public decimal Kur { get; set; }
        public decimal Tutar { get; set; }
    }

    public class HesapKalemi
    {
        public string UrunAdi { get; set; }
        public int Miktar { get; set; }
        public decimal BirimFiyat { get; set; }
        public decimal Toplam { get; set; }
    }

    public class EAdisyonFisi
    {
        public string Unvan { get; set; }
        public string VergiDairesi { get; set; }
        public string VergiNo { get; set; }
        public string Adres { get; set; }
        public string Telefon { get; set; }
        public string BelgeNo { get; set; }
        public DateTime BelgeTarihi { get; set; }
        public string MasaAdi { get; set; }
        public string PersonelAdi { get; set; }
        public int MusteriSayisi { get; set; }
        public List<EAdisyonKalemi> Kalemler { get; set; } = new List<EAdisyonKalemi>();
        /// <summary>
        /// Totals are stored values, not computed from Kalemler; whoever fills the receipt must
        /// keep them in step with the lines.
        /// </summary>
        public decimal AraToplam { get; set; }
        public decimal KdvTutar { get; set; }
        public decimal IndirimTutar { get; set; }
        public decimal GenelToplam { get; set; }
        public string OdemeTipi { get; set; }
        public string OdemeDurumu { get; set; }
        public string Ettn { get; set; }
        public string Not { get; set; }
    }

    public class EAdisyonKalemi
    {
        public string UrunAdi { get; set; }
        /// <summary>
        /// A decimal here, unlike the int quantities on order and bill lines, so fractional amounts
        /// such as 0.5 can be held.
        /// </summary>
        public decimal Miktar { get; set; }
        /// <summary>
        /// Defaults to "Adet" when the sender gives no unit.
        /// </summary>
        public string Birim { get; set; } = "Adet";
        public decimal BirimFiyat { get; set; }
        /// <summary>
        /// A whole-number rate beside the decimal KdvTutar amount; the class derives neither
        /// KdvTutar nor Toplam from it.
        /// </summary>
        public int KdvOrani { get; set; }
        public decimal KdvTutar { get; set; }
        public decimal Toplam { get; set; }
    }

    public class IadeFisi
    {
        public string MasaAdi { get; set; }
        public DateTime Tarih { get; set; }
        public string PersonelAdi { get; set; }
        public string IadeNedeni { get; set; }
        public string UrunAdi { get; set; }
        public int Miktar { get; set; }
    }

    public class MasaDegistirFisi
    {
        public DateTime Tarih { get; set; }
        public string PersonelAdi { get; set; }
        public string EskiMasa { get; set; }
        public string YeniMasa { get; set; }
    }

    public class MasaBirlestirFisi
    {
        public DateTime Tarih { get; set; }
        public string PersonelAdi { get; set; }
        public string KaynakMasa1 { get; set; }
        public string KaynakMasa2 { get; set; }
        public string HedefMasa { get; set; }
    }

    public class BilgilendirmeFisi
    {
        public string MasaAdi { get; set; }
        public string Mesaj { get; set; }
        public DateTime Tarih { get; set; }
    }

    // ==================== LOCAL API MODELS ====================

    public class AboneKontrolResponse
    {
        /// <summary>
        /// Status and Error are separate flags that can be set independently, so checking one says
        /// nothing about the other.
        /// </summary>
        public bool Status { get; set; }
        public bool Error { get; set; }
        public string Token { get; set; }
        public AboneData Data { get; set; }
        public string Msg { get; set; }
        public FisAyarlari FisAyarlari { get; set; }
    }

    public class AboneData
    {
        public int ModulWelronex { get; set; }
        public string CariKodu { get; set; }
        public int CariNo { get; set; }
        public string AboneNo { get; set; }
        public string Unvan { get; set; }
        public string VergiDairesi { get; set; }
        public string VergiNo { get; set; }
        public string Adres { get; set; }
        public string Telefon { get; set; }
    }

    public class FisAyarlari
    {
        public string IsletmeUnvani { get; set; }
        public string VarsayilanYazici { get; set; }
        public int FisAltBosluk { get; set; }
        public string FisAltAciklama { get; set; }
    }

    public class YaziciEkleResponse
    {
        public bool Status { get; set; }
        public bool Error { get; set; }
        public YaziciEkleData Data { get; set; }
        public string Msg { get; set; }
    }

    public class YaziciEkleData
    {
        public int EklenenYaziciSayisi { get; set; }
        public string[] Yazicilar { get; set; }
    }

    // ==================== UPDATE MODELS ====================

    public class UpdateCheckResponse
    {
        /// <summary>
        /// ParseUpdateCheckResponse sets this from the "status" key, and UpdateService leaves it
        /// and UpdateAvailable false on any failed request or unreadable reply.
        /// </summary>
        public bool Status { get; set; }
        public bool UpdateAvailable { get; set; }
        /// <summary>
        /// IsNewerVersion compares this with AppInfo.Version as a whole number, so a value with
        /// dots or letters never counts as newer.
        /// </summary>
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// VerifyHash accepts this only as a 64-character hexadecimal SHA-256 digest, in either
        /// letter case.
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// Taken from the reply only when its "msg" value is a plain string; UpdateService's
        /// failure paths also put their error text here.
        /// </summary>
        public string Msg { get; set; }
    }

    // ==================== KUYRUK MODELS ====================

    public class KuyrukBekleyenlerResponse
    {
        public bool Status { get; set; }
        public List<KuyrukItem> Data { get; set; }
        public string Msg { get; set; }
    }

    public class KuyrukItem
    {
        public string Uuid { get; set; }
        public int YzType { get; set; }
        public string YzName { get; set; }
        public int YzModel { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// An untyped payload whose values arrive as object, so consumers must cast or convert each
        /// entry themselves.
        /// </summary>
        public Dictionary<string, object> Data { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses it into a DateTime.
        /// </summary>
        public string Timestamp { get; set; }
    }

    public class KuyrukOnayResponse
    {
        public bool Status { get; set; }
        public string Msg { get; set; }
    }
}
