/*
 * Builds an E-Adisyon slip as one ESC/POS byte buffer and sends it raw to a named printer.
 * PrintEAdisyon first checks that the printer exists. It then writes, in order, a logo, a centered
 * title, seller details, document details, a five-column item table, totals, the grand total
 * spelled out in Turkish words, a footer and a cut. Nothing reaches the printer until the final
 * send. TutarYaziya and SayiyiYaziyaCevir do the number-to-words step, and PrintEAdisyonAsync runs
 * the same work on the thread pool.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using ix_printer_dev.Models;
using ix_printer_dev.Utils;

namespace ix_printer_dev.Printing.EscPos
{
    /// <summary>
    /// ESC/POS tabanli E-Adisyon print servisi
    /// </summary>
    public class EAdisyonServiceEscPos
    {
        /// <summary>
        /// Compares the name case-insensitively with the names the system reports, so "pos-80"
        /// finds a printer installed as "POS-80".
        /// </summary>
        public static bool PrinterExists(string printerName)
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().Any(p =>
                p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        public Task PrintEAdisyonAsync(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Task.Run moves the whole blocking print onto a thread pool thread; a missing printer
            // or a failed send shows up as a faulted task when the caller awaits it.
            return Task.Run(() => PrintEAdisyon(fis, yaziciAdi, model));
        }

        public void PrintEAdisyon(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Checked before anything else, so no counter number is requested and no buffer is
            // built for a printer that is not installed.
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // E-Adisyon için numara basılmaz
            PrintCounter.GetNextNumber(yaziciAdi);
            // The builder collects commands and text for the chosen paper model, and its
            // CharsPerLine width sets the product-name budget in the item table below.
            var builder = new EscPosBuilder(model);

            // Baslik resmi
            try
            {
                // Any failure while loading or writing the logo is swallowed by the empty catch,
                // so the slip still prints without it; the using disposes the image when the block
                // ends.
                using (var titleImg = ix_printer_dev.Properties.Resources.GibLogo)
                {
                    if (titleImg != null)
                    {
                        // Genişliğe göre ölçeklendir
                        int targetWidth = model == YaziciModel.MM80 ? 150 : 100;
                        // The 80 mm model gets 150 as the target width and every other model gets
                        // 100.
                        builder.PrintImage(titleImg, targetWidth);
                        builder.EmptyLine(1);
                    }
                }
            }
            catch { }

            // Başlık
            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine("E-Adisyon")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            builder.EmptyLine(1);
            builder.DoubleLine();

            // Firma bilgileri
            if (!string.IsNullOrEmpty(fis.Unvan))
                builder.Bold(true).TextLine(fis.Unvan).Bold(false);
            if (!string.IsNullOrEmpty(fis.Adres))
                builder.WrapText(fis.Adres, 0);
            if (!string.IsNullOrEmpty(fis.Telefon))
                builder.TextLine("Tel: " + fis.Telefon);
            if (!string.IsNullOrEmpty(fis.VergiDairesi))
                builder.TextLine("V.D: " + fis.VergiDairesi);
            if (!string.IsNullOrEmpty(fis.VergiNo))
                builder.TextLine("VKN: " + fis.VergiNo);

            builder.Line('-');

            // Belge bilgileri
            if (!string.IsNullOrEmpty(fis.BelgeNo))
            {
                builder.Bold(true);
                // Bold is switched on and off around this row, so only the document number line is
                // emphasised.
                builder.LeftRight("Belge No:", fis.BelgeNo, 1);
                builder.Bold(false);
            }
            if (!string.IsNullOrEmpty(fis.Ettn))
                builder.LeftRight("ETTN:", fis.Ettn, 1);
            // Unlike the optional fields around it, the date line always prints, and it includes
            // seconds.
            builder.LeftRight("Tarih:", fis.BelgeTarihi.ToString("dd.MM.yyyy HH:mm:ss"), 1);
            if (!string.IsNullOrEmpty(fis.MasaAdi))
                builder.LeftRight("Masa:", fis.MasaAdi, 1);

            builder.Line('-');

            // Urun tablosu
            builder.Bold(true);
            // The header labels line up with the TableRow5 columns that every item row below uses.
            builder.TableRow5("Ürün", "Ad", "Fiyat", "%", "Toplam");
            builder.Bold(false);
            builder.Line('-');

            foreach (var k in fis.Kalemler)
            {
                string urunAdi = k.UrunAdi ?? "";
                // Whole quantities print without decimals and fractional ones with at most two,
                // e.g. 2 gives "2", 1.5 gives "1.5" and 0.333 gives "0.33".
                string adet = k.Miktar % 1 == 0 ? ((int)k.Miktar).ToString() : k.Miktar.ToString("0.##");
                string fiyat = EscPosBuilder.FormatMoney(k.BirimFiyat);
                string kdv = "%" + k.KdvOrani.ToString();
                string tutar = EscPosBuilder.FormatMoney(k.Toplam);

                // Reserves 24 characters for the four numeric columns and leaves the rest for the
                // name; e.g. with 48 characters per line, names up to 24 characters fit in one
                // row.
                int maxUrunUzunluk = builder.CharsPerLine - 24;
                if (urunAdi.Length > maxUrunUzunluk)
                {
                    // A longer name is split: the first chunk goes into the table row and the rest
                    // goes onto indented lines of the same width, so a 30-character name at width
                    // 24 gives one row plus "  " and 6 characters.
                    builder.TableRow5(urunAdi.Substring(0, maxUrunUzunluk), adet, fiyat, kdv, tutar);
                    string kalanUrun = urunAdi.Substring(maxUrunUzunluk);
                    while (kalanUrun.Length > 0)
                    {
                        // Math.Min lets the last chunk be shorter than the width, and the loop
                        // ends once the remainder is empty.
                        int kesit = Math.Min(kalanUrun.Length, maxUrunUzunluk);
                        builder.TextLine("  " + kalanUrun.Substring(0, kesit));
                        kalanUrun = kalanUrun.Length > kesit ? kalanUrun.Substring(kesit) : "";
                    }
                }
                else
                {
                    builder.TableRow5(urunAdi, adet, fiyat, kdv, tutar);
                }
            }

            builder.Line('-');

            // Toplamlar
            builder.LeftRight("Ara Toplam:", EscPosBuilder.FormatMoney(fis.AraToplam), 1);

            // Tax and discount lines appear only for positive amounts, while the subtotal line
            // always prints.
            if (fis.KdvTutar > 0)
                builder.LeftRight("KDV:", EscPosBuilder.FormatMoney(fis.KdvTutar), 1);

            if (fis.IndirimTutar > 0)
                builder.LeftRight("Indirim:", "-" + EscPosBuilder.FormatMoney(fis.IndirimTutar), 1);

            builder.Line('-');

            // Genel toplam (buyuk)
            builder
                .SizeDoubleHeight()
                .Bold(true)
                .LeftRight("TOPLAM:", EscPosBuilder.FormatMoney(fis.GenelToplam), 2)
                .SizeNormal()
                .Bold(false);

            // Yaziya cevir
            builder.EmptyLine(1);
            // Spelled out from GenelToplam, the same value printed on the TOPLAM line, so the
            // figure and the words come from one source.
            string yaziyla = TutarYaziya(fis.GenelToplam);
            builder.WrapText("Yalniz: " + yaziyla, 0);

            // Alt bilgi
            builder.EmptyLine(1);
            builder.AlignRight();
            builder.TextLine("Bu fis temsilidir. Asil fisi entegratorden indiriniz.");
            builder.AlignLeft();

            // Kesim
            builder.EmptyLine(1);
            // Falls back to 3 when there is no current receipt settings object, and the value is
            // passed to Cut.
            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            builder.Cut(bosluk);

            // A false result from the raw send is turned into an exception, so callers see a send
            // failure the same way as a missing printer.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }

        /// <summary>
        /// Sayiyi yaziya cevirir (Turkce)
        /// </summary>
        private string TutarYaziya(decimal tutar)
        {
            // Spells lira and kuruş separately, as words joined without spaces: lira in million,
            // thousand and hundred groups, then " TL", then kuruş followed by "Kr" when it is
            // non-zero. E.g. 1234.56 gives lira 1234 and kurus 56, which become "Bin" + "IkiYuz" +
            // "OtuzDort" and then "BinIkiYuzOtuzDort TL ElliAltiKr".
            string[] birler = { "", "Bir", "Iki", "Uc", "Dort", "Bes", "Alti", "Yedi", "Sekiz", "Dokuz" };
            string[] onlar = { "", "On", "Yirmi", "Otuz", "Kirk", "Elli", "Altmis", "Yetmis", "Seksen", "Doksan" };

            long lira = (long)Math.Floor(tutar);
            // The cast truncates, so fractions below one kuruş are dropped; e.g. 10.999 gives 99
            // kuruş.
            int kurus = (int)((tutar - lira) * 100);

            string sonuc = "";

            if (lira == 0)
            {
                // Zero lira still prints "Sifir TL", followed by the kuruş words if there are any.
                sonuc = "Sifir";
            }
            else
            {
                // Milyon
                if (lira >= 1000000)
                {
                    int m = (int)(lira / 1000000);
                    // Unlike the thousand and hundred groups, a single million keeps its numeral,
                    // giving "BirMilyon".
                    sonuc += SayiyiYaziyaCevir(m, birler, onlar) + "Milyon";
                    lira %= 1000000;
                }

                // Bin
                if (lira >= 1000)
                {
                    int b = (int)(lira / 1000);
                    // A single thousand or hundred is written without "Bir", as "Bin" or "Yuz",
                    // which matches Turkish usage.
                    if (b == 1)
                        sonuc += "Bin";
                    else
                        sonuc += SayiyiYaziyaCevir(b, birler, onlar) + "Bin";
                    lira %= 1000;
                }

                // Yuz
                if (lira >= 100)
                {
                    int y = (int)(lira / 100);
                    if (y == 1)
                        sonuc += "Yuz";
                    else
                        sonuc += birler[y] + "Yuz";
                    lira %= 100;
                }

                // Onlar ve birler
                if (lira > 0)
                {
                    sonuc += SayiyiYaziyaCevir((int)lira, birler, onlar);
                }
            }

            sonuc += " TL";
            if (kurus > 0)
                sonuc += " " + SayiyiYaziyaCevir(kurus, birler, onlar) + "Kr";

            return sonuc;
        }

        /// <summary>
        /// Spells 0–999 recursively: the hundreds digit comes from birler, with a bare "Yuz" for
        /// one hundred, then the tens from onlar and the units from birler. Zero returns an empty
        /// string, so 200 ends after "IkiYuz". E.g. 145 gives "Yuz" + "Kirk" + "Bes".
        /// </summary>
        private string SayiyiYaziyaCevir(int sayi, string[] birler, string[] onlar)
        {
            if (sayi == 0) return "";
            if (sayi < 10) return birler[sayi];

            if (sayi >= 100)
            {
                int yuzler = sayi / 100;
                return (yuzler == 1 ? "" : birler[yuzler]) + "Yuz" + SayiyiYaziyaCevir(sayi % 100, birler, onlar);
            }

            int onlarBas = sayi / 10;
            int birlerBas = sayi % 10;

            return onlar[onlarBas] + birler[birlerBas];
        }
    }
}
