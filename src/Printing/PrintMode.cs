namespace ix_printer_dev.Printing
{
    public enum PrintMode
    {
        GdiPlus, // Windows printer driver üzerinden
        EscPos       // Doğrudan ESC/POS komutları
    }

    public enum YaziciModel
    {
        /// <summary>
        /// These numeric values come from YzModel in requests, so they must not change.
        /// </summary>
        MM80 = 1, // 80mm
        MM58 = 2  // 58mm
    }
}
