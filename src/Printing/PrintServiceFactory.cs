/*
 * Sends each print request either to the ESC/POS service or to the other service for the same
 * document, based on one static mode shared by the whole process. LoadMode reads the mode from
 * application settings and SetMode changes it and saves it, while setting CurrentMode changes it
 * only in memory. Every Print method creates a new service for each call and passes its arguments
 * through unchanged. The Async versions return the chosen service's task directly.
 */
using ix_printer_dev.Models;
using ix_printer_dev.Printing.EscPos;
using ix_printer_dev.Properties;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Print servisi factory - aktif moda gore dogru servisi dondurur
    /// </summary>
    public static class PrintServiceFactory
    {
        /// <summary>
        /// Shared by all callers; until LoadMode or SetMode runs, it holds the default value of the
        /// enum.
        /// </summary>
        private static PrintMode _currentMode;

        public static PrintMode CurrentMode
        {
            get => _currentMode;
            // Changes the mode for this run only; nothing is saved, so LoadMode or a restart
            // brings back the stored value.
            set => _currentMode = value;
        }

        /// <summary>
        /// Mod degistir ve ayarlara kaydet
        /// </summary>
        public static void SetMode(PrintMode mode)
        {
            // The field is set before saving, so the new mode takes effect in memory even if Save
            // throws.
            _currentMode = mode;
            // Stored as its integer value, which LoadMode casts back to PrintMode.
            Settings.Default.PrintMode = (int)mode;
            Settings.Default.Save();
        }

        /// <summary>
        /// Ayarlardan modu yukle
        /// </summary>
        public static void LoadMode()
        {
            try
            {
                // Casting an int to an enum does not check the value, so an unknown stored number
                // passes through unchanged; the catch handles only a failure to read the setting
                // and falls back to GdiPlus.
                _currentMode = (PrintMode)Settings.Default.PrintMode;
            }
            catch
            {
                _currentMode = PrintMode.GdiPlus;
            }
        }

        // ==================== SIPARIS FISI ====================
        public static bool PrintSiparisFisi(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            // The mode is read on every call, so a change through SetMode or CurrentMode applies
            // to the next print; any value other than EscPos takes the else branch.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.PrintServiceEscPos();
                // This service returns false when the send fails and throws when the printer is
                // missing.
                return service.PrintSiparisFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new PrintService();
                // The other service's bool is returned in the same way, so callers handle both
                // modes alike.
                return service.PrintSiparisFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task<bool> PrintSiparisFisiAsync(SiparisFisi fis, string yaziciAdi, YaziciModel model = YaziciModel.MM80)
        {
            // Routed in the same way as the synchronous call; the task is returned without being
            // awaited, so printing errors surface when the caller awaits it.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.PrintServiceEscPos();
                return service.PrintSiparisFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new PrintService();
                return service.PrintSiparisFisiAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== HESAP FISI ====================
        public static void PrintHesapFisi(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The void variants return nothing, so failures reach the caller only as exceptions
            // from the chosen service.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.HesapFisiServiceEscPos();
                service.PrintHesapFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new HesapFisiService();
                service.PrintHesapFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintHesapFisiAsync(HesapFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.HesapFisiServiceEscPos();
                // The task is passed through, so its completion and faults belong to the chosen
                // service.
                return service.PrintHesapFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new HesapFisiService();
                return service.PrintHesapFisiAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== E-ADISYON ====================
        public static void PrintEAdisyon(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            // The E-Adisyon layout, including the spelled-out total, is chosen here by the current
            // mode.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.EAdisyonServiceEscPos();
                service.PrintEAdisyon(fis, yaziciAdi, model);
            }
            else
            {
                var service = new EAdisyonService();
                service.PrintEAdisyon(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintEAdisyonAsync(EAdisyonFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.EAdisyonServiceEscPos();
                // The task is returned without being awaited, so an exception for a missing
                // printer or a failed send appears when it is awaited.
                return service.PrintEAdisyonAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new EAdisyonService();
                return service.PrintEAdisyonAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== IADE FISI ====================
        public static void PrintIadeFisi(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            // One service class handles the return, table-move, merge and information slips, so
            // these routers differ only in the method they call.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                service.PrintIadeFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                service.PrintIadeFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintIadeFisiAsync(IadeFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                // Each call builds a new IslemFisiServiceEscPos; no state carries over between
                // slips.
                var service = new EscPos.IslemFisiServiceEscPos();
                return service.PrintIadeFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                return service.PrintIadeFisiAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== MASA DEGISTIR ====================
        public static void PrintMasaDegistirFisi(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Same routing rule: only EscPos selects the ESC/POS service.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                service.PrintMasaDegistirFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                service.PrintMasaDegistirFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintMasaDegistirFisiAsync(MasaDegistirFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                // Returns the service's task unchanged.
                return service.PrintMasaDegistirFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                return service.PrintMasaDegistirFisiAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== MASA BIRLESTIR ====================
        public static void PrintMasaBirlestirFisi(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Same routing rule for the merge slip.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                service.PrintMasaBirlestirFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                service.PrintMasaBirlestirFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintMasaBirlestirFisiAsync(MasaBirlestirFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                // Returns the service's task unchanged.
                return service.PrintMasaBirlestirFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                return service.PrintMasaBirlestirFisiAsync(fis, yaziciAdi, model);
            }
        }

        // ==================== BILGILENDIRME ====================
        public static void PrintBilgilendirmeFisi(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            // Same routing rule for the information slip.
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                service.PrintBilgilendirmeFisi(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                service.PrintBilgilendirmeFisi(fis, yaziciAdi, model);
            }
        }

        public static System.Threading.Tasks.Task PrintBilgilendirmeFisiAsync(BilgilendirmeFisi fis, string yaziciAdi, YaziciModel model)
        {
            if (_currentMode == PrintMode.EscPos)
            {
                var service = new EscPos.IslemFisiServiceEscPos();
                // Returns the service's task unchanged, so callers await the print and its errors.
                return service.PrintBilgilendirmeFisiAsync(fis, yaziciAdi, model);
            }
            else
            {
                var service = new IslemFisiService();
                return service.PrintBilgilendirmeFisiAsync(fis, yaziciAdi, model);
            }
        }
    }
}
