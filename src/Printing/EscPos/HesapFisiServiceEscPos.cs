/*
 * Builds a customer bill as an ESC/POS buffer and sends it raw to a named printer. PrintHesapFisi
 * checks the printer and takes the next per-printer sequence number for the header. It then writes
 * the business name, table and time, a four-column item table, optional discount lines, the grand
 * total, the payment type and a configurable footer before cutting. PrintHesapFisiAsync runs the
 * same work on the thread pool.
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
    /// ESC/POS tabanli hesap fisi print servisi
    /// </summary>
    public class HesapFisiServiceEscPos
    {
        /// <summary>
        /// Case-insensitive match against the names of the installed printers.
        /// </summary>
        public static bool PrinterExists(string printerName)
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().Any(p =>
                p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        public Task PrintHesapFisiAsync(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Runs the blocking print on the thread pool, and its exceptions surface through the
            // returned task.
            return Task.Run(() => PrintHesapFisi(fis, yaziciAdi, model));
        }

        public void PrintHesapFisi(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // The number comes from PrintCounter, keyed by printer name, and is printed
            // right-aligned as "#n" on the first line.
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            // Fiş no (üstten sağa)
            builder
                .AlignRight()
                .Bold(true)
                .Text("#" + siraNo)
                .Bold(false)
                .AlignLeft()
                .EmptyLine(1);

            // Unvan büyük basılır
            if (!string.IsNullOrEmpty(fis.Unvan))
            {
                builder
                    .AlignCenter()
                    .SizeDoubleHeight()
                    .Bold(true);
                // Lone CR and CRLF are first turned into LF, so a single split handles every
                // line-ending style. Empty and whitespace-only lines are dropped, and each
                // remaining line is trimmed and printed centered, bold and double height.
                foreach (var satir in fis.Unvan.Replace("\r\n", "\n").Replace("\r", "\n").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(satir))
                        builder.TextLine(satir.Trim());
                }
                // Resets size, weight and alignment so that everything after the title prints in
                // normal style.
                builder.SizeNormal().Bold(false).AlignLeft();
                builder.EmptyLine(1);
            }

            // Bos satir
            builder.EmptyLine(1);

            // Masa + tarih (kalın)
            builder.Bold(true);
            // A null table name leaves the left side empty, and the date omits seconds.
            builder.LeftRight(fis.MasaAdi ?? "", fis.Tarih.ToString("dd.MM.yyyy HH:mm"), 1);
            builder.Bold(false);

            // Cizgi
            builder.Line('-');

            // Header (kalın)
            builder.Bold(true);
            // The header labels match the TableRow4 columns used for each item.
            builder.TableRow4("Ürün", "Adet", "Fiyat", "Toplam");
            builder.Bold(false);
            builder.Line('-');

            // Urunler
            foreach (var item in fis.Urunler)
            {
                string urunAdi = item.UrunAdi ?? "";
                // The quantity uses its default ToString, with no trimming of decimals.
                string miktarStr = item.Miktar.ToString();
                string fiyatStr = EscPosBuilder.FormatMoney(item.BirimFiyat);
                string toplamStr = EscPosBuilder.FormatMoney(item.Toplam);

                // Reserves 22 characters for quantity, price and total; a longer name goes into
                // the row as its first chunk and continues on "  "-indented lines of at most the
                // same width.
                int maxUrunUzunluk = builder.CharsPerLine - 22;
                if (urunAdi.Length > maxUrunUzunluk)
                {
                    builder.TableRow4(urunAdi.Substring(0, maxUrunUzunluk), miktarStr, fiyatStr, toplamStr);
                    string kalanUrun = urunAdi.Substring(maxUrunUzunluk);
                    while (kalanUrun.Length > 0)
                    {
                        int kesit = Math.Min(kalanUrun.Length, maxUrunUzunluk);
                        builder.TextLine("  " + kalanUrun.Substring(0, kesit));
                        kalanUrun = kalanUrun.Length > kesit ? kalanUrun.Substring(kesit) : "";
                    }
                }
                else
                {
                    builder.TableRow4(urunAdi, miktarStr, fiyatStr, toplamStr);
                }
            }

            // Alt cizgi
            builder.Line('-');

            // Toplam
            if (fis.IskontoTutar > 0)
            {
                // Subtotal and discount lines print only when there is a discount; otherwise the
                // grand total follows the item table directly.
                builder
                    .LeftRight("Ara Toplam:", EscPosBuilder.FormatMoney(fis.AraToplam), 1);

                // The percent appears in the label only when it is positive and is formatted
                // without decimals, e.g. 10 gives "Indirim (%10):"; otherwise the label is just
                // "Indirim:".
                string iskontoLabel = fis.IskontoYuzde > 0 ? $"Indirim (%{fis.IskontoYuzde:0}):" : "Indirim:";
                builder
                    .LeftRight(iskontoLabel, "-" + EscPosBuilder.FormatMoney(fis.IskontoTutar), 1);

                builder.Line('-');
            }

            // Genel toplam (büyük)
            builder
                .SizeDoubleHeight()
                .Bold(true)
                .LeftRight("TOPLAM:", EscPosBuilder.FormatMoney(fis.GenelToplam), 2)
                .SizeNormal()
                .Bold(false);

            // Odeme tipi
            if (!string.IsNullOrEmpty(fis.OdemeTipi))
            {
                // The payment line is optional and sits directly under the grand total.
                builder.LeftRight("Ödeme:", fis.OdemeTipi, 1);
            }

            // Alt aciklama mesaji (ayarlardan gelir)
            builder.EmptyLine(2);
            builder.AlignCenter();
            // The default text applies only when there are no current settings or the setting is
            // null; a configured empty or whitespace value prints no message.
            string altAciklama = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltAciklama ?? "Teşekkür ederiz";
            if (!string.IsNullOrWhiteSpace(altAciklama))
            {
                // "\r\n" is listed first, so a Windows line break counts as one separator; blank
                // pieces are skipped and each kept line is trimmed and centered.
                var ozelLines = altAciklama.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                foreach (var ol in ozelLines)
                {
                    if (!string.IsNullOrWhiteSpace(ol))
                        builder.TextLine(ol.Trim());
                }
            }
            builder.EmptyLine(1);
            builder.Line('-');
            // These fixed lines print after a separator no matter what the settings say.
            builder.Bold(true).CenteredLine("Welronex").Bold(false);
            builder.CenteredLine("welronex.example");
            builder.AlignLeft();

            // Kesim
            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            // Without current settings the value given to Cut falls back to 3.
            builder.Cut(bosluk);

            // A failed raw send becomes an exception rather than a return value.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }
    }
}
