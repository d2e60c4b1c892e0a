/*
 * Sends raw bytes straight to a Windows spooler queue through winspool, marking them as RAW data
 * so the driver passes them on unchanged. SendBytesToPrinter opens the printer, starts a document
 * and a page, writes the whole buffer, and then ends the page and the document and closes the
 * printer in reverse order. Every other method builds a short ESC/POS byte sequence and hands it
 * to SendBytesToPrinter, so each call is a separate spool job. Spooler failures come back as false
 * rather than as exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Ham yazıcı komutları için P/Invoke
    /// </summary>
    public static class RawPrinterHelper
    {
        /// <summary>
        /// The sequential ANSI layout matches DOC_INFO_1A, which is why StartDocPrinter is called
        /// with level 1; pOutputFile is left null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// dwWritten reports how many bytes the spooler accepted.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Byte dizisini yazıcıya gönder
        /// </summary>
        public static bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            IntPtr hPrinter = IntPtr.Zero;
            DOCINFOA docInfo = new DOCINFOA
            {
                pDocName = "RAW Document",
                pDataType = "RAW"
            };
            bool success = false;

            // The name is normalized to Unicode Form C before ANSI marshaling. If opening fails,
            // nothing else is called and the method returns false.
            if (OpenPrinter(printerName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, docInfo))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // The array is copied to CoTaskMem because WritePrinter takes a raw
                        // pointer; that memory is freed right after the write.
                        IntPtr pUnmanagedBytes = Marshal.AllocCoTaskMem(bytes.Length);
                        Marshal.Copy(bytes, 0, pUnmanagedBytes, bytes.Length);
                        int dwWritten;
                        success = WritePrinter(hPrinter, pUnmanagedBytes, bytes.Length, out dwWritten);
                        Marshal.FreeCoTaskMem(pUnmanagedBytes);
                        // Each End or Close call runs only when its matching Start or Open
                        // succeeded, which keeps the spooler calls paired.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }

            // The result reflects only WritePrinter's return value, so it is false when any
            // earlier step failed.
            return success;
        }

        /// <summary>
        /// Türkçe karakterler için kod sayfası (PC857 Türkçe - CP857)
        /// </summary>
        public static bool SetTurkishCodePage(string printerName)
        {
            // ESC 't' 37 - Code Page PC857 (Türkçe)
            byte[] cmd = new byte[] { 0x1B, 0x74, 0x25 };
            // This is a separate job that only selects code page 37, using the same bytes as
            // EscPosBuilder's TurkishCodePage.
            return SendBytesToPrinter(printerName, cmd);
        }

        /// <summary>
        /// Yazıcıyı başlat ve kod sayfası ayarla
        /// </summary>
        public static bool InitializePrinter(string printerName)
        {
            byte[] init = new byte[] 
            { 
                0x1B, 0x40,         // ESC @ - Initialize
                0x1B, 0x74, 0x25    // ESC t 37 - Turkish CP857
            };
            // ESC @ resets the printer's modes and the code page is selected again afterwards, in
            // the same order as EscPosBuilder.Initialize.
            return SendBytesToPrinter(printerName, init);
        }

        /// <summary>
        /// Kesme komutu gönder
        /// </summary>
        public static bool SendCutCommand(string printerName)
        {
            byte[] cut = new byte[] 
            { 
                0x1B, 0x64, 0x05,   // ESC d 5 - Feed 5 lines
                0x1D, 0x56, 0x42, 0x00  // GS V 66 0 - Partial Cut
            };
            // The feed is fixed at 5 lines before the GS V 66 0 cut.
            return SendBytesToPrinter(printerName, cut);
        }
        
        /// <summary>
        /// Belirli satır ilerlet ve kes
        /// </summary>
        public static bool FeedAndCut(string printerName, int lines = 5)
        {
            byte[] cut = new byte[]
            {
                0x1B, 0x64, (byte)lines,  // ESC d n - Feed n lines
                0x1D, 0x56, 0x42, 0x00    // GS V 66 0 - Partial Cut
            };
            // lines becomes the n byte of ESC d, so the default of 5 sends the same bytes as
            // SendCutCommand.
            return SendBytesToPrinter(printerName, cut);
        }
    }
}
