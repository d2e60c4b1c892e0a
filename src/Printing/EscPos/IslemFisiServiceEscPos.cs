/*
 * Prints four kinds of short operational slips (return, table move, table merge and information),
 * each as an ESC/POS buffer sent raw to a named printer. Every Print method follows the same
 * order: check the printer, take the next per-printer sequence number and print it right-aligned,
 * then print a large title, the date and any optional details. After that comes the slip's own
 * body, a cut and the send, which throws if it fails. Each has an Async twin that runs it through
 * Task.Run.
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
    /// ESC/POS tabanli islem fisi print servisi (iade, masa degistir, masa birlestir, bilgilendirme)
    /// </summary>
    public class IslemFisiServiceEscPos
    {
        /// <summary>
        /// Case-insensitive match against the names of the installed printers.
        /// </summary>
        public static bool PrinterExists(string printerName)
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().Any(p =>
                p.Equals(printerName, StringComparison.OrdinalIgnoreCase));
        }

        // ==================== IADE ====================

        public Task PrintIadeFisiAsync(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The return slip is printed on a thread pool thread, and failures surface when the
            // task is awaited.
            return Task.Run(() => PrintIadeFisi(fis, yaziciAdi, model));
        }

        public void PrintIadeFisi(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // A new sequence number is taken for each slip and printed as "#n".
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            builder.RightLine("#" + siraNo);

            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine("IADE FISI")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            builder.DoubleLine();
            // The date always prints; the table, staff and reason lines print only when they are
            // non-empty.
            builder.LeftRight("Tarih:", fis.Tarih.ToString("dd.MM.yyyy HH:mm"), 1);
            if (!string.IsNullOrEmpty(fis.MasaAdi))
                builder.LeftRight("Masa:", fis.MasaAdi, 1);
            if (!string.IsNullOrEmpty(fis.PersonelAdi))
                builder.LeftRight("Personel:", fis.PersonelAdi, 1);
            if (!string.IsNullOrEmpty(fis.IadeNedeni))
                builder.LeftRight("Neden:", fis.IadeNedeni, 1);
            builder.Line('-');

            builder.EmptyLine(1);
            // The heading is centered, and alignment stays centered for the product line after it,
            // returning to left only once that line is printed.
            builder.AlignCenter().Bold(true).TextLine("IADE EDILEN URUN").Bold(false).EmptyLine(1);

            // The quantity prefix appears only above one, e.g. Miktar 3 gives "3x " before the
            // name; 1 or less prints the name alone.
            string urunMetin = fis.Miktar > 1 ? $"{fis.Miktar}x {fis.UrunAdi}" : fis.UrunAdi;
            builder.SizeDouble().Bold(true).TextLine(urunMetin).SizeNormal().Bold(false).AlignLeft();

            builder.Line('-');

            // Without current settings the value given to Cut falls back to 3.
            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            builder.Cut(bosluk);

            // A failed raw send is thrown as an exception.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }

        // ==================== MASA DEGISTIR ====================

        public Task PrintMasaDegistirFisiAsync(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The table-move slip is printed on the thread pool.
            return Task.Run(() => PrintMasaDegistirFisi(fis, yaziciAdi, model));
        }

        public void PrintMasaDegistirFisi(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // A new sequence number is printed as "#n".
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            builder.RightLine("#" + siraNo);

            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine("MASA DEGISTIR")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            builder.DoubleLine();
            // The date always prints; the staff line prints only when it is non-empty.
            builder.LeftRight("Tarih:", fis.Tarih.ToString("dd.MM.yyyy HH:mm"), 1);
            if (!string.IsNullOrEmpty(fis.PersonelAdi))
                builder.LeftRight("Personel:", fis.PersonelAdi, 1);
            builder.Line('-');

            builder.EmptyLine(1);
            // The body stacks the old table, a triple-size "v" and the new table, all centered,
            // bold and double size; a null table name prints as an empty line.
            builder.AlignCenter()
                .SizeDouble().Bold(true)
                .TextLine(fis.EskiMasa ?? "")
                .EmptyLine(1)
                .SizeTriple()
                .TextLine("v")
                .SizeDouble()
                .EmptyLine(1)
                .TextLine(fis.YeniMasa ?? "")
                .SizeNormal().Bold(false)
                .AlignLeft();
            // Added after the style reset, so this blank line is in normal size.
            builder.EmptyLine(1);

            builder.Line('-');

            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            // Without current settings the value given to Cut falls back to 3.
            builder.Cut(bosluk);

            // A failed raw send is thrown as an exception.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }

        // ==================== MASA BIRLESTIR ====================

        public Task PrintMasaBirlestirFisiAsync(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The merge slip is printed on the thread pool.
            return Task.Run(() => PrintMasaBirlestirFisi(fis, yaziciAdi, model));
        }

        public void PrintMasaBirlestirFisi(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // A new sequence number is printed as "#n".
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            builder.RightLine("#" + siraNo);

            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine("MASA BIRLESTIR")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            builder.DoubleLine();
            builder.LeftRight("Tarih:", fis.Tarih.ToString("dd.MM.yyyy HH:mm"), 1);
            if (!string.IsNullOrEmpty(fis.PersonelAdi))
                builder.LeftRight("Personel:", fis.PersonelAdi, 1);
            builder.Line('-');

            builder.EmptyLine(1);
            // Both source tables are listed above the "v" and the target table below it; a null
            // source prints an empty line, so there are always two source lines.
            builder.AlignCenter()
                .SizeDouble().Bold(true)
                .TextLine(fis.KaynakMasa1 ?? "")
                .TextLine(fis.KaynakMasa2 ?? "")
                .EmptyLine(1)
                .SizeTriple()
                .TextLine("v")
                .SizeDouble()
                .EmptyLine(1)
                .TextLine(fis.HedefMasa ?? "")
                .SizeNormal().Bold(false)
                .AlignLeft();
            builder.EmptyLine(1);

            builder.Line('-');

            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            // Without current settings the value given to Cut falls back to 3.
            builder.Cut(bosluk);

            // A failed raw send is thrown as an exception.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }

        // ==================== BILGILENDIRME ====================

        public Task PrintBilgilendirmeFisiAsync(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The information slip is printed on the thread pool.
            return Task.Run(() => PrintBilgilendirmeFisi(fis, yaziciAdi, model));
        }

        public void PrintBilgilendirmeFisi(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (!PrinterExists(yaziciAdi))
                throw new Exception("Yazıcı bulunamadı: " + yaziciAdi);

            // A new sequence number is printed as "#n".
            int siraNo = PrintCounter.GetNextNumber(yaziciAdi);
            var builder = new EscPosBuilder(model);

            builder.RightLine("#" + siraNo);

            // The title is the table name, or "MASA" when the name is null.
            builder
                .AlignCenter()
                .SizeDouble()
                .Bold(true)
                .TextLine(fis.MasaAdi ?? "MASA")
                .SizeNormal()
                .Bold(false)
                .AlignLeft();

            builder.Line('-');
            builder.LeftRight("Tarih:", fis.Tarih.ToString("dd.MM.yyyy HH:mm"), 1);
            builder.Line('-');

            builder.EmptyLine(1);
            // The message prints only when it is non-empty, wrapped, centered and bold; the blank
            // lines and separators around it print either way.
            if (!string.IsNullOrEmpty(fis.Mesaj))
            {
                builder.AlignCenter().Bold(true).WrapText(fis.Mesaj, 0).Bold(false).AlignLeft();
            }
            builder.EmptyLine(1);
            builder.Line('-');

            int bosluk = ix_printer_dev.Config.CurrentFisAyarlari?.FisAltBosluk ?? 3;
            // Without current settings the value given to Cut falls back to 3.
            builder.Cut(bosluk);

            // A failed raw send is thrown as an exception.
            if (!RawPrinterHelper.SendBytesToPrinter(yaziciAdi, builder.ToArray()))
                throw new Exception("Yazıcıya gönderilemedi: " + yaziciAdi);
        }
    }
}
