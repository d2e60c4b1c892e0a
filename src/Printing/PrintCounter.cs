/*
 * Keeps a ticket number per printer that restarts each day, and persists the numbers in a JSON
 * file in the application folder. The static constructor loads the file and keeps its counts only
 * when they are stamped with today's date. Every public method takes the same lock, compares or
 * sets the date string, and works on the in-memory dictionary. Increments and full resets rewrite
 * the file before they return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace ix_printer_dev.Printing
{
    /// <summary>
    /// Günlük fiş (ticket) sayacı (JSON kalıcılık ile atomik işlemler).
    /// Sayaçlar printer-id/printer-name başına tutulur ve gün değiştiğinde sıfırlanır.
    /// </summary>
    public static class PrintCounter
    {
        /// <summary>
        /// The file sits in the application base directory, so every process started from that
        /// folder reads and writes the same file.
        /// </summary>
        private static readonly string CounterFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print_counters.json");
        private static readonly object _lock = new object();
        /// <summary>
        /// Keys are printer names compared with the default case-sensitive comparer, so names that
        /// differ only in case get separate counters.
        /// </summary>
        private static Dictionary<string, int> _counters;
        /// <summary>
        /// The yyyy-MM-dd date that the counters belong to. A mismatch with today's date drops all
        /// counts.
        /// </summary>
        private static string _lastDateStr;

        static PrintCounter()
        {
            LoadCounters();
        }

        /// <summary>
        /// Belirtilen yazıcı için bir sonraki fiş numarasını al
        /// </summary>
        public static int GetNextNumber(string printerName)
        {
            lock (_lock)
            {
                // Comparing formatted date strings detects a day change without a timer. The first
                // call after midnight starts from an empty dictionary.
                string todayStr = DateTime.Today.ToString("yyyy-MM-dd");

                // Gün değiştiyse sayaçları bellek üzerinde sıfırla
                if (_lastDateStr != todayStr)
                {
                    _counters = new Dictionary<string, int>();
                    _lastDateStr = todayStr;
                }

                if (!_counters.ContainsKey(printerName))
                    _counters[printerName] = 0;

                // The first call of the day for a printer yields 1, the next yields 2, and so on.
                _counters[printerName]++;
                int result = _counters[printerName];

                // Saving inside the lock keeps two calls in this process from writing the file at
                // once. A failed save is only logged, and the returned number still stands in
                // memory.
                SaveCounters();
                return result;
            }
        }

        /// <summary>
        /// Şu an bu yazıcı için son kullanılan numarayı oku (artırmadan!)
        /// </summary>
        public static int GetCurrentNumber(string printerName)
        {
            lock (_lock)
            {
                string todayStr = DateTime.Today.ToString("yyyy-MM-dd");

                // A day change here resets memory but does not write the file; the next increment
                // or reset saves it.
                if (_lastDateStr != todayStr)
                {
                    _counters = new Dictionary<string, int>();
                    _lastDateStr = todayStr;
                }

                // 0 means no slip has been numbered for that printer today.
                return _counters.ContainsKey(printerName) ? _counters[printerName] : 0;
            }
        }

        /// <summary>
        /// Tüm sayaçları sıfırla (yeni gün başlangıcı için)
        /// </summary>
        public static void ResetAllCounters()
        {
            lock (_lock)
            {
                _counters = new Dictionary<string, int>();
                _lastDateStr = DateTime.Today.ToString("yyyy-MM-dd");
                SaveCounters();
            }
        }

        #region Persistence

        /// <summary>
        /// Starts from an empty set for today and adopts the file's counts only when its DateStr
        /// equals today's date. An older file is ignored and is overwritten on the next save.
        /// </summary>
        private static void LoadCounters()
        {
            _counters = new Dictionary<string, int>();
            _lastDateStr = DateTime.Today.ToString("yyyy-MM-dd");

            try
            {
                if (File.Exists(CounterFilePath))
                {
                    string json = File.ReadAllText(CounterFilePath);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        var serializer = new JavaScriptSerializer();
                        var data = serializer.Deserialize<CounterData>(json);

                        if (data != null && !string.IsNullOrEmpty(data.DateStr))
                        {
                            string todayStr = DateTime.Today.ToString("yyyy-MM-dd");
                            if (data.DateStr == todayStr)
                            {
                                // Sayaçlar bugüne ait, kullan
                                _lastDateStr = data.DateStr;
                                // A file with the date but no counters section yields an empty
                                // dictionary.
                                _counters = data.Counters ?? new Dictionary<string, int>();
                            }
                            // Eski tarihli sayaçlar taşınmaz
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or parse error falls back to empty counters for today.
                System.Diagnostics.Debug.WriteLine($"?? PrintCounter.LoadCounters hatası: {ex.Message}");
                _counters = new Dictionary<string, int>();
                _lastDateStr = DateTime.Today.ToString("yyyy-MM-dd");
            }
        }

        private static void SaveCounters()
        {
            try
            {
                var data = new CounterData
                {
                    DateStr = _lastDateStr,
                    Counters = _counters
                };

                var serializer = new JavaScriptSerializer();
                string json = serializer.Serialize(data);
                // Each save replaces the whole file with the current date and all counters.
                File.WriteAllText(CounterFilePath, json);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"?? PrintCounter.SaveCounters hatası: {ex.Message}");
            }
        }

        // Basit DTO — dosya formatı:
        // { "DateStr": "2025-07-16", "Counters": { "printer-id": 12, "Mutfak Yazıcısı": 5 } }
        private class CounterData
        {
            /// <summary>
            /// Stored and compared as a yyyy-MM-dd string.
            /// </summary>
            public string DateStr { get; set; }
            public Dictionary<string, int> Counters { get; set; }
        }

        #endregion
    }
}
