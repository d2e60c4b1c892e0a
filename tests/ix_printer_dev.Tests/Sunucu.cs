/*
 * Starts the Python print server on a free loopback port, waits until it accepts TCP connections
 * and points the program's API and update settings at it. IsEkle, Isler and Yazicilar talk to it
 * with JSON over HTTP. Dispose resets both settings to fixed values and stops the process. Cihaz
 * finds the stubs folder, reads the job files the printer device saves in a folder for each port
 * and decodes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Script.Serialization;
using ix_printer_dev.Properties;

namespace ix_printer_dev.Tests
{
    /// <summary>
    /// A print server stand-in (stubs/print_server.py) of the test's own, on a free port; the
    /// program's ApiUrl and UpdateUrl settings point at it while it runs.
    /// </summary>
    public class Sunucu : IDisposable
    {
        private readonly Process _surec;
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        /// <summary>
        /// Base URL of the running server, which request paths are appended to.
        /// </summary>
        public string Adres { get; }

        public Sunucu() : this(null, null) { }

        /// <summary>
        /// Release arguments are passed only when a zip path is given; the parameterless
        /// constructor passes none.
        /// </summary>
        public Sunucu(string surumZip, string surum)
        {
            int port = Yardimci.BosPort();

            string args = $"\"{Path.Combine(Cihaz.Stubs, "print_server.py")}\" --port {port}";
            if (surumZip != null) args += $" --release-zip \"{surumZip}\" --release-version {surum}";
            _surec = Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false });
            Adres = $"http://127.0.0.1:{port}";
            // Tries a loopback connection about every 20 ms, pumping messages, for up to 10 s.
            Yardimci.Bekle(() => { using (var c = new TcpClient()) { try { c.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } } }, 10000);

            Settings.Default.ApiUrl = Adres + "/ix/printer";
            Settings.Default.UpdateUrl = Adres + "/ix/printer/update/check";
        }

        private Dictionary<string, object> Iste(string yol, object govde)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                // A null body sends a GET; otherwise WebClient posts the body serialized as JSON.
                // The reply is read as UTF-8.
                string yanit = govde == null ? web.DownloadString(Adres + yol) : web.UploadString(Adres + yol, _json.Serialize(govde));
                // JavaScriptSerializer turns JSON arrays into ArrayList, which is why every caller
                // casts "data" to ArrayList.
                return _json.Deserialize<Dictionary<string, object>>(yanit);
            }
        }

        /// <summary>Puts jobs into the token's queue, as the point-of-sale side does.</summary>
        public List<string> IsEkle(string token, params object[] isler) =>
            ((System.Collections.ArrayList)Iste("/pos/isler", new { token, isler })["data"]).Cast<string>().ToList();

        /// <summary>Every job of the token with its state ('durum', 'geri_konma').</summary>
        public List<Dictionary<string, object>> Isler(string token) =>
            ((System.Collections.ArrayList)Iste("/pos/isler?token=" + token, null)["data"]).Cast<Dictionary<string, object>>().ToList();

        /// <summary>
        /// Names of the printers the server lists for the token.
        /// </summary>
        public List<string> Yazicilar(string token) =>
            ((System.Collections.ArrayList)Iste("/pos/yazicilar?token=" + token, null)["data"]).Cast<string>().ToList();

        public void Dispose()
        {
            Settings.Default.ApiUrl = "https://print-api.example/ix/printer";
            Settings.Default.UpdateUrl = "https://printer.example/ix/printer/update/check";
            // Kills the process only if it is still running, then releases its handle.
            if (!_surec.HasExited) _surec.Kill();
            _surec.Dispose();
        }
    }

    /// <summary>The thermal printer stand-in's saved jobs (stubs/printer_device.py).</summary>
    public static class Cihaz
    {
        /// <summary>
        /// TCP ports of the two devices; each device's job folder is named after its port.
        /// </summary>
        public const int Mutfak = 9100, Kasa = 9101;

        public static string Stubs
        {
            get
            {
                var dizin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dizin.FullName, "stubs"))) dizin = dizin.Parent;
                return Path.Combine(dizin.FullName, "stubs");
            }
        }

        private static string Klasor(int port) =>
            Path.Combine(Environment.GetEnvironmentVariable("IX_STUB_DIR") ?? "/tmp/ix-stubs", "printer", port.ToString());

        private static string[] Dosyalar(int port) => Directory.GetFiles(Klasor(port), "*.bin");

        /// <summary>Runs the action and returns the jobs that reach the device after it, oldest first.</summary>
        public static List<byte[]> Yakala(int port, int adet, Action eylem)
        {
            // Snapshots the existing files first, so jobs from earlier tests are ignored.
            var once = new HashSet<string>(Dosyalar(port));
            eylem();
            List<string> yeni = null;
            // Waits up to 30 s for at least adet new files, sorted by name. If the time runs out,
            // it returns whatever arrived, so the callers' counts or Single fail.
            Yardimci.Bekle(() => (yeni = Dosyalar(port).Where(f => !once.Contains(f)).OrderBy(f => f).ToList()).Count >= adet, 30000);
            return yeni.Select(File.ReadAllBytes).ToList();
        }

        /// <summary>
        /// Decodes the whole job, control bytes included, with code page 857, so slip text can be
        /// searched as a string.
        /// </summary>
        public static string EscPosMetni(byte[] is_) => Encoding.GetEncoding(857).GetString(is_);

        /// <summary>
        /// Compares at most the first four bytes with "%!PS"; a job shorter than that never
        /// matches.
        /// </summary>
        public static bool PostScript(byte[] is_) => Encoding.ASCII.GetString(is_, 0, Math.Min(4, is_.Length)) == "%!PS";
    }
}
