using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in statics and user settings, and its windows share one UI
// thread, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ix_printer_dev.Tests
{
    /// <summary>Test helpers: private members, the message loop and modal dialogs.</summary>
    internal static class Yardimci
    {
        public static T Alan<T>(object nesne, string ad)
        {
            var alan = nesne.GetType().GetField(ad, BindingFlags.Instance | BindingFlags.NonPublic);
            return (T)alan.GetValue(nesne);
        }

        /// <summary>A loopback port that nothing listens on now.</summary>
        public static int BosPort()
        {
            var dinleyici = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            dinleyici.Start();
            int port = ((System.Net.IPEndPoint)dinleyici.LocalEndpoint).Port;
            dinleyici.Stop();
            return port;
        }

        /// <summary>Pumps the message loop until the condition holds or the time runs out.</summary>
        public static bool Bekle(Func<bool> kosul, int ms = 20000)
        {
            var sure = Stopwatch.StartNew();
            while (!kosul())
            {
                if (sure.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Waits for an async call as the UI thread does, pumping messages meanwhile.</summary>
        public static T Sonuc<T>(System.Threading.Tasks.Task<T> gorev)
        {
            Assert.True(Bekle(() => gorev.IsCompleted, 60000), "the call did not finish");
            return gorev.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the action; every window that opens while it runs is handed to the handler, as a
        /// user would answer it.
        /// </summary>
        public static void Yanitla(Action eylem, Action<Form> yanit)
        {
            var gorulen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (var zamanlayici = new System.Windows.Forms.Timer { Interval = 100 })
            {
                zamanlayici.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.Visible && gorulen.Add(form)) yanit(form);
                    }
                };
                zamanlayici.Start();
                eylem();
            }
        }
    }
}
