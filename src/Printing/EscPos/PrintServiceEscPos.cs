/*
 * Builds an order slip as an ESC/POS buffer: a right-aligned sequence number, the table name in
 * large type, the waiter and time, then each item in large bold type with its note and extras, and
 * finally a cut. Unlike the other ESC/POS services here, a failed send is returned as false
 * instead of being thrown, though a missing printer still throws.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using ix_printer_dev;
using ix_printer_dev.Models;
using ix_printer_dev.Utils;

namespace ix_printer_dev.Printing.EscPos
{
    /// <summary>
    /// ESC/POS tabanli siparis fisi print servisi
    /// </summary>
    public class PrintServiceEscPos
    {
        /// <summary>
        /// Returns the names of the installed printers in the order the system reports them.
        /// </summary>
        public static string[] GetInstalledPrinters()
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
        }

        public static bool PrinterExists(string printerName)
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().Any(p =>
                p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        public System.Threading.Tasks.Task<bool> PrintSiparisFisiAsync(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            // The bool from the synchronous call becomes the result of the task.
            return System.Threading.Tasks.Task.Run(() => PrintSiparisFisi(fis, yaziciAdi, model));
        }

        public bool PrintSiparisFisi(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // A new sequence number is printed right-aligned as "#n".
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            // Fiş no
            builder
                .AlignRight()
                .Bold(true)
                .Text("#" + siraNo)
                .Bold(false)
                .AlignLeft()
                .EmptyLine(1);

            // Masa adi
            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine(fis.MasaAdi ?? "MASA ?")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            // Garson + tarih
            builder.Bold(true);
            // A null waiter name prints as "-".
            string sol = "Garson: " + (fis.GarsonAdi ?? "-");
            string sag = fis.SiparisTarihi.ToString("dd.MM.yyyy HH:mm");
            builder.LeftRight(sol, sag, 1);
            builder.Bold(false);

            // Cizgi
            builder.Line('-');

            // Urunler
            foreach (var urun in fis.Urunler)
            {
                // The quantity, two spaces and the name are wrapped in double-height bold, so a
                // long name continues on further lines.
                string urunMetin = EscPosBuilder.FormatQuantity(urun.Miktar) + "  " + urun.UrunAdi;

                builder
                    .SizeDoubleHeight()
                    .Bold(true)
                    .WrapText(urunMetin, 0)
                    .SizeNormal()
                    .Bold(false);

                // Not
                if (!string.IsNullOrWhiteSpace(urun.Not))
                    builder.TextLine("   > " + urun.Not);

                // Ekstralar
                if (urun.Ekstralar != null)
                {
                    foreach (var ek in urun.Ekstralar)
                    {
                        // An extra shows its quantity only above one, e.g. Miktar 2 gives "   -> 2
                        // " followed by the name; a null Ekstralar list is skipped.
                        string ekMetin = ek.Miktar > 1 ? "   -> " + EscPosBuilder.FormatQuantity(ek.Miktar) + " " + ek.Ad : "   -> " + ek.Ad;
                        builder.TextLine(ekMetin);
                    }
                }

                builder.EmptyLine(1);
            }

            // Alt cizgi
            builder.Line('-');

            // Kesim
            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            builder.Cut(bosluk);

            // Returns the send result directly, so a send failure arrives as false rather than as
            // an exception.
            return RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray());
        }
    }
}
