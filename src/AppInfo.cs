/*
 * Constants for the build number, which update checks compare numerically, and the application
 * name.
 */
namespace ix_printer_dev
{
    public static class AppInfo
    {
        public const string Version = "20260422";
        public const string AppName = "Welronex Yazıcı";
    }
}
