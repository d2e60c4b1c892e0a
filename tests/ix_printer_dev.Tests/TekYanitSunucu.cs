/*
 * Starts an HttpListener on a loopback port from Yardimci.BosPort, then serves it from one
 * background thread. Each request's body is read as UTF-8 and added to Govdeler, and the fixed
 * status and body are written back. Dispose closes the listener, which ends that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ix_printer_dev.Tests
{
    /// <summary>
    /// A loopback HTTP server that answers every request with one fixed status and body and keeps
    /// the request bodies, for the error paths of the program's HTTP calls.
    /// </summary>
    public class TekYanitSunucu : IDisposable
    {
        private readonly HttpListener _dinleyici = new HttpListener();
        public string Adres { get; }
        public List<string> Govdeler { get; } = new List<string>();

        public TekYanitSunucu(int durum, string yanit)
        {
            Adres = $"http://127.0.0.1:{Yardimci.BosPort()}/";
            _dinleyici.Prefixes.Add(Adres);
            _dinleyici.Start();
            new Thread(() =>
            {
                while (_dinleyici.IsListening)
                {
                    HttpListenerContext istek;
                    // After Dispose closes the listener, GetContext throws; returning here ends
                    // the thread quietly instead of letting the exception escape it.
                    try { istek = _dinleyici.GetContext(); } catch (Exception) { return; }
                    using (var okuyucu = new StreamReader(istek.Request.InputStream, Encoding.UTF8))
                        lock (Govdeler) Govdeler.Add(okuyucu.ReadToEnd());
                    var bayt = Encoding.UTF8.GetBytes(yanit);
                    istek.Response.StatusCode = durum;
                    // Setting the length before writing sends the body unchunked.
                    istek.Response.ContentLength64 = bayt.Length;
                    istek.Response.OutputStream.Write(bayt, 0, bayt.Length);
                    istek.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _dinleyici.Close();
    }
}
