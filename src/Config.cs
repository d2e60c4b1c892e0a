using ix_printer_dev.Models;

namespace ix_printer_dev
{
    /// <summary>
    /// Settings of the signed-in business for this run. LoginForm sets them after a successful
    /// sign-in; the slip services read them and fall back to their defaults while they are null.
    /// </summary>
    public static class Config
    {
        public static FisAyarlari CurrentFisAyarlari { get; set; }
    }
}
