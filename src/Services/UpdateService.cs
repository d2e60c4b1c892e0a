/*
 * Checks a server for a newer build, downloads the archive, checks its SHA-256 digest and installs
 * it through a batch script that extracts over the application folder and restarts the program.
 * CheckForUpdate yields Version, DownloadUrl and Hash, which feed IsNewerVersion, DownloadUpdate
 * and VerifyHash, before ApplyUpdate installs the file and ends the process. The application
 * folder is the shared state: the download, the script and the extraction target all live there.
 * CheckForUpdate reports network errors as response values, while DownloadUpdate throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ix_printer_dev.Models;

namespace ix_printer_dev.Services
{
    public class UpdateService : IDisposable
    {
        /// <summary>
        /// Reused for every reply; it reads JSON into a dictionary rather than a typed object, so
        /// keys are matched by hand in ParseUpdateCheckResponse.
        /// </summary>
        private readonly System.Web.Script.Serialization.JavaScriptSerializer _serializer;
        /// <summary>
        /// The folder the application was loaded from; the zip is saved here, update.bat is written
        /// here, and the archive is extracted over it.
        /// </summary>
        private readonly string _appDirectory;

        public UpdateService()
        {
            _serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            _appDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Uygulamanın hangi versiyonunda olduğunu ve update olup olmadığını kontrol eder.
        /// API: https://printer.example/ix/printer/update/check
        /// </summary>
        public async Task<UpdateCheckResponse> CheckForUpdate()
        {
            // Queries the UpdateUrl endpoint and posts the running build number with the printer key;
            // every failure comes back as a response with Status and UpdateAvailable false rather
            // than as an exception.
            string apiUrl = Properties.Settings.Default.UpdateUrl;
            // A missing setting becomes an empty string so the length check below rejects it
            // instead of throwing.
            string apiKey = Properties.Settings.Default.ApiKey ?? "";

            // Keys shorter than 8 characters are refused before any network traffic; for example,
            // "abc123" returns at once with Status false.
            if (string.IsNullOrWhiteSpace(apiKey) || apiKey.Length < 8)
            {
                return new UpdateCheckResponse
                {
                    Status = false,
                    UpdateAvailable = false,
                    Msg = "Güncelleme kontrolü için API Key gerekli"
                };
            }

            // JSON body: {"version": "x.x.x", "yazici_key": "key"}
            string body = $"{{\"version\":\"{AppInfo.Version}\",\"yazici_key\":\"{apiKey}\"}}";

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(apiUrl);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                // Must be set before the request stream is opened, because HttpWebRequest refuses
                // to change it after that.
                request.ContentLength = bodyBytes.Length;

                // HttpWebRequest's async calls do not apply Timeout, so the request is aborted
                // once it has run that long; a server that never answers then fails like one that
                // cannot be reached.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                // The abort timer is already running here, so a slow upload of the body also
                // counts toward the 15 seconds.
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                // Disposing the token source stops its timer, so a request that has finished is
                // not aborted afterwards.
                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string json = await reader.ReadToEndAsync();
                    return ParseUpdateCheckResponse(json);
                }
            }
            catch (WebException webEx)
            {
                // A server that answered with an error status still supplies a body, and its
                // status code and text go back in Msg, as in HTTP 401 followed by the body.
                if (webEx.Response != null)
                {
                    using (var response = (HttpWebResponse)webEx.Response)
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        string errorJson = await reader.ReadToEndAsync();
                        return new UpdateCheckResponse
                        {
                            Status = false,
                            UpdateAvailable = false,
                            Msg = $"HTTP {(int)response.StatusCode}: {errorJson}"
                        };
                    }
                }
                // Reached when there was no response at all, such as a name lookup failure or the
                // abort fired by the timer.
                return new UpdateCheckResponse
                {
                    Status = false,
                    UpdateAvailable = false,
                    Msg = $"Bağlantı hatası: {webEx.Message}"
                };
            }
            catch (Exception ex)
            {
                // Catches non-web failures such as a null or malformed UpdateUrl, which makes
                // WebRequest.Create throw.
                return new UpdateCheckResponse
                {
                    Status = false,
                    UpdateAvailable = false,
                    Msg = $"Hata: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Yeni versiyon ZIP'ini indirir.
        /// </summary>
        public async Task<string> DownloadUpdate(string downloadUrl, string newVersion, Action<int> progressCallback = null)
        {
            // Removes every character other than letters, digits, dot, underscore and hyphen, so
            // the version cannot add folders to the path: "1.2/../x" becomes "1.2..x", and null
            // gives update_.zip.
            string safeVersion = Regex.Replace(newVersion ?? "", @"[^0-9A-Za-z._-]", "");
            string fileName = $"update_{safeVersion}.zip";
            string filePath = Path.Combine(_appDirectory, fileName);

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(downloadUrl);
                request.Method = "GET";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Accept = "*/*";
                request.Timeout = 300000; // 5 dakika
                request.ReadWriteTimeout = 300000;

                // As in CheckForUpdate, but only until the response starts: reading the file
                // may take longer.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    zamanAsimi.Dispose();
                    // This is -1 when the server sends no length, and progress is then never
                    // reported.
                    long totalBytes = response.ContentLength;
                    using (var responseStream = response.GetResponseStream())
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 65536))
                    {
                        long downloadedBytes = 0;
                        byte[] buffer = new byte[65536]; // 64KB buffer
                        int bytesRead;
                        int lastProgress = -1;

                        // Reads until ReadAsync returns 0 at the end of the stream, writing each
                        // chunk before the next read.
                        while ((bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead);
                            downloadedBytes += bytesRead;

                            if (totalBytes > 0 && progressCallback != null)
                            {
                                // Multiplying before dividing keeps integer precision: 5,000 of
                                // 20,000 bytes gives 500,000 / 20,000 = 25.
                                int progress = (int)((downloadedBytes * 100) / totalBytes);
                                // Reports only when the whole percentage changes, so the callback
                                // runs once per percentage value instead of once per chunk.
                                if (progress != lastProgress)
                                {
                                    lastProgress = progress;
                                    progressCallback(progress);
                                }
                            }
                        }
                    }
                }

                // Dosya boyutu kontrolü
                var fileInfo = new FileInfo(filePath);
                // An empty body counts as a failure; the throw lands in the catch below, so the
                // caller sees "İndirme hatası: İndirilen dosya boş!".
                if (fileInfo.Length == 0)
                {
                    File.Delete(filePath);
                    throw new Exception("İndirilen dosya boş!");
                }

                return filePath;
            }
            catch (Exception ex)
            {
                // Deletes any partial file so that no broken archive is left in the application
                // folder; the first exception stays as InnerException.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                throw new Exception($"İndirme hatası: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// İndirilen dosyanın hash'ini kontrol eder (SHA256).
        /// </summary>
        public bool VerifyHash(string filePath, string expectedHash)
        {
            // A SHA-256 digest written in hex is 64 characters, so null, empty or any other length
            // fails without reading the file.
            if (string.IsNullOrEmpty(expectedHash) || expectedHash.Length != 64)
                return false;

            try
            {
                using (var sha256 = SHA256.Create())
                using (var stream = File.OpenRead(filePath))
                {
                    byte[] hashBytes = sha256.ComputeHash(stream);
                    // BitConverter gives dash-separated byte pairs; removing the dashes leaves 64
                    // hex characters that can be compared with expectedHash.
                    string actualHash = BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
                    return string.Equals(actualHash, expectedHash.ToLowerInvariant(), StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                // A missing or locked file counts as a mismatch rather than an error.
                return false;
            }
        }

        /// <summary>
        /// Yeni versiyon var mı kontrol eder.
        /// </summary>
        public bool IsNewerVersion(string newVersion)
        {
            if (string.IsNullOrEmpty(newVersion))
                return false;

            // Both values must parse as whole numbers, so "1.2" or "v5" gives false rather than an
            // exception; otherwise the larger number is newer, so remote 20 against current 19
            // gives true.
            long remote, current;
            return long.TryParse(newVersion, out remote) && long.TryParse(AppInfo.Version, out current) && remote > current;
        }

        /// <summary>
        /// Güncellemeyi uygular ve uygulamayı yeniden başlatır.
        /// </summary>
        public void ApplyUpdate(string zipPath)
        {
            string appExePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The script waits about three seconds (four pings one second apart) so that this
            // process has exited and released its files. It then extracts the zip over the folder
            // with Expand-Archive -Force. On success it deletes the zip and starts the program; on
            // failure it pauses so the message stays visible. Finally it deletes itself.
            string updateBatPath = Path.Combine(_appDirectory, "update.bat");

            // Path'leri PowerShell'in anlayacağı formatta escape et
            string zipPathEscaped = zipPath.Replace("'", "''");
            // Inside a PowerShell single-quoted string a quote is written twice, so C:\it's
            // becomes C:\it''s; the del line keeps the raw zipPath because cmd's double quotes
            // need no such escaping.
            string extractPathEscaped = _appDirectory.TrimEnd('\\').Replace("'", "''");

            // PowerShell -Command için batch dosyası için daha güvenli format
            string batContent = $@"@echo off
chcp 65001 > nul
:: IX Yazici Guncelleme - {DateTime.Now:yyyy-MM-dd HH:mm:ss}
echo Guncelleme hazirlaniyor...
ping 127.0.0.1 -n 4 > nul
echo Dosyalar guncelleniyor...
powershell -NoProfile -ExecutionPolicy Bypass -Command ""[Console]::OutputEncoding = [System.Text.Encoding]::UTF8; Expand-Archive -LiteralPath '{zipPathEscaped}' -DestinationPath '{extractPathEscaped}' -Force""
if %ERRORLEVEL% EQU 0 (
    echo Guncelleme basarili!
    del ""{zipPath}"" > nul 2>&1
    start """" ""{appExePath}""
) else (
    echo Guncelleme hatasi!
    pause
)
del ""%~f0"" > nul 2>&1
";

            // Batch dosyasını UTF-8 ile kaydet (Türkçe karakter desteği). There is no byte-order
            // mark, which cmd would read as part of "@echo off"; chcp 65001 on the second line
            // makes it read the lines after it as UTF-8.
            File.WriteAllText(updateBatPath, batContent, new System.Text.UTF8Encoding(false));

            // Runs the batch file through the shell in a visible window, so its echo lines and any
            // failure pause can be seen.
            var psi = new ProcessStartInfo
            {
                FileName = updateBatPath,
                UseShellExecute = true,
                CreateNoWindow = false,
                WindowStyle = ProcessWindowStyle.Normal,
                WorkingDirectory = _appDirectory
            };
            // The script is started before the exit below, which ends this process, and it keeps
            // running after this process has gone.
            Process.Start(psi);

            // Uygulamayı kapat
            Environment.Exit(0);
        }

        /// <summary>
        /// Copies the reply's snake_case keys onto the response one at a time, and a missing key
        /// leaves the default, false or null.
        /// </summary>
        private UpdateCheckResponse ParseUpdateCheckResponse(string json)
        {
            var response = new UpdateCheckResponse();
            try
            {
                var dict = _serializer.Deserialize<Dictionary<string, object>>(json);

                // Convert.ToBoolean accepts true, false and numbers, but a value such as "yes"
                // throws FormatException and sends the whole reply to the catch below.
                if (dict.ContainsKey("status"))
                    response.Status = Convert.ToBoolean(dict["status"]);
                if (dict.ContainsKey("update_available"))
                    response.UpdateAvailable = Convert.ToBoolean(dict["update_available"]);
                if (dict.ContainsKey("version"))
                    response.Version = dict["version"]?.ToString();
                if (dict.ContainsKey("download_url"))
                    response.DownloadUrl = dict["download_url"]?.ToString();
                if (dict.ContainsKey("hash"))
                    response.Hash = dict["hash"]?.ToString();
                if (dict.ContainsKey("msg"))
                {
                    var msgObj = dict["msg"];
                    // A msg that is an object or an array is ignored, and Msg then stays null.
                    if (msgObj is string)
                        response.Msg = msgObj.ToString();
                }
            }
            catch (Exception)
            {
                // Malformed JSON also ends up here; Version, DownloadUrl or Hash set before the
                // error are kept, while the two flags and Msg are overwritten.
                response.Status = false;
                response.UpdateAvailable = false;
                response.Msg = "Sunucu yanıtı işlenemedi";
            }
            return response;
        }

        /// <summary>
        /// Nothing to release, because neither field holds a disposable resource.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
