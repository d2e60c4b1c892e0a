/*
 * Talks to a JSON HTTP API whose base address comes from application settings. Each public async
 * method builds a JSON body by hand, POSTs it with HttpWebRequest under a 15-second limit, and
 * hands the reply text to a matching private parser, which fills a response model from a
 * JavaScriptSerializer dictionary. Failures inside the request and parse steps come back as a
 * response object with Status false and a message, not as exceptions. The message prefix separates
 * HTTP error codes, lost connections, other exceptions and unreadable bodies. The only shared
 * state is one serializer instance that every parser uses. A static helper lists the printer names
 * installed on this machine and does not call the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ix_printer_dev.Models;

namespace ix_printer_dev.Services
{
    public class ApiService : IDisposable
    {
        /// <summary>
        /// All four parsers share this serializer. It maps JSON objects to Dictionary&lt;string,
        /// object&gt;, arrays to ArrayList and numbers to boxed numeric values, which is why the
        /// parsers test for exactly those types.
        /// </summary>
        private readonly JavaScriptSerializer _serializer;

        public ApiService()
        {
            _serializer = new JavaScriptSerializer();
        }

        /// <summary>
        /// Sends the key as yazici_key to /abone/kontrol and returns the parsed reply. On failure
        /// it returns Status false and Error true, with a message prefix that separates an HTTP
        /// error status, a transport failure and any other exception.
        /// </summary>
        public async Task<AboneKontrolResponse> AboneKontrol(string apiKey)
        {
            // The setting is joined by plain concatenation, so a base address that ends in a slash
            // gives a double slash before the path.
            var url = Properties.Settings.Default.ApiUrl + "/abone/kontrol";

            // A null or empty key becomes an empty string value, so the body is still valid JSON:
            // {"yazici_key":""}.
            var jsonBody = "{\"yazici_key\":\"" + EscapeJsonString(apiKey) + "\"}";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                // Timeout is also the delay passed to the cancellation source below, so both
                // limits are 15000 ms. ReadWriteTimeout covers each read or write on the streams.
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                var bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
                // ContentLength must be the byte count, not the character count. A body that
                // contains a two-byte UTF-8 letter such as ş is one byte longer than its string
                // length.
                request.ContentLength = bodyBytes.Length;

                // HttpWebRequest's async calls do not apply Timeout, so the request is aborted
                // once it has run that long; a server that never answers then fails like one that
                // cannot be reached.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                // The registration happens before the body is written, so the 15 seconds cover
                // connecting, uploading and waiting for the reply. A triggered Abort surfaces as a
                // WebException without a Response and lands in the connection-error branch.
                zamanAsimi.Token.Register(request.Abort);
                // The request stream has to be closed before GetResponseAsync is called, and the
                // using block guarantees that.
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                // Disposing the source once the response has been read stops its timer, so Abort
                // cannot fire on a request that has already finished.
                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var responseBody = await reader.ReadToEndAsync();
                    // The parser does not throw. A body that is not the expected JSON is turned
                    // into an error response inside the parser.
                    return ParseAboneKontrolResponse(responseBody);
                }
            }
            catch (WebException ex)
            {
                // HttpWebRequest also throws for non-success status codes. Those carry a Response
                // whose body is read and returned raw, not parsed: a 403 with body {"msg":"x"}
                // gives Msg HTTP 403: {"msg":"x"}.
                if (ex.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    using (var reader = new System.IO.StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var errorBody = await reader.ReadToEndAsync();
                        return new AboneKontrolResponse
                        {
                            Status = false,
                            Error = true,
                            Msg = $"HTTP {(int)errorResponse.StatusCode}: {errorBody}"
                        };
                    }
                }
                // No Response means the server was never reached or the request was aborted by the
                // timeout above.
                return new AboneKontrolResponse
                {
                    Status = false,
                    Error = true,
                    Msg = "Bağlantı hatası: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                // Any other failure ends here, for example a malformed URL built from the setting.
                return new AboneKontrolResponse
                {
                    Status = false,
                    Error = true,
                    Msg = "Hata: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Copies known keys one at a time. A missing key leaves that field at the model's default.
        /// A value of the wrong type makes Convert throw, and the catch then turns the result into
        /// an error while keeping the fields already filled.
        /// </summary>
        private AboneKontrolResponse ParseAboneKontrolResponse(string json)
        {
            var result = new AboneKontrolResponse();

            try
            {
                // JavaScriptSerializer throws on malformed JSON, so a body that is not JSON goes
                // straight to the catch below.
                var data = _serializer.Deserialize<Dictionary<string, object>>(json);

                // Convert.ToBoolean accepts a JSON true or false, a number (0 is false, anything
                // else true) or the strings "true" and "false". JSON null gives false, and a
                // string such as "1" throws FormatException.
                if (data.ContainsKey("status"))
                    result.Status = Convert.ToBoolean(data["status"]);

                if (data.ContainsKey("error"))
                    result.Error = Convert.ToBoolean(data["error"]);

                if (data.ContainsKey("msg"))
                {
                    var msgValue = data["msg"];
                    if (msgValue is string)
                    {
                        result.Msg = msgValue.ToString();
                    }
                    else if (msgValue is Dictionary<string, object> msgDict)
                    {
                        // An object msg is treated as lists of messages per key, and only the
                        // first element of the first non-empty list is kept:
                        // {"a":[],"b":["x","y"]} gives "x". A msg of any other type leaves Msg
                        // unset.
                        foreach (var kvp in msgDict)
                        {
                            if (kvp.Value is System.Collections.ArrayList list && list.Count > 0)
                            {
                                result.Msg = list[0].ToString();
                                break;
                            }
                        }
                    }
                }

                // A JSON null token stays null and does not become an empty string.
                if (data.ContainsKey("token"))
                    result.Token = data["token"]?.ToString();

                // data and fis_ayarlari must be JSON objects. If either is absent or has another
                // type, its property is not assigned.
                if (data.ContainsKey("data") && data["data"] is Dictionary<string, object> dataObj)
                {
                    result.Data = new AboneData();
                    if (dataObj.ContainsKey("modul_welronex"))
                        result.Data.ModulWelronex = Convert.ToInt32(dataObj["modul_welronex"]);
                    if (dataObj.ContainsKey("cari_kodu"))
                        result.Data.CariKodu = dataObj["cari_kodu"]?.ToString();
                    if (dataObj.ContainsKey("cari_no"))
                        result.Data.CariNo = Convert.ToInt32(dataObj["cari_no"]);
                    if (dataObj.ContainsKey("aboneno"))
                        result.Data.AboneNo = dataObj["aboneno"]?.ToString();
                    if (dataObj.ContainsKey("unvan"))
                        result.Data.Unvan = dataObj["unvan"]?.ToString();
                    if (dataObj.ContainsKey("vergi_dairesi"))
                        result.Data.VergiDairesi = dataObj["vergi_dairesi"]?.ToString();
                    if (dataObj.ContainsKey("vergi_no"))
                        result.Data.VergiNo = dataObj["vergi_no"]?.ToString();
                    if (dataObj.ContainsKey("adres"))
                        result.Data.Adres = dataObj["adres"]?.ToString();
                    if (dataObj.ContainsKey("telefon"))
                        result.Data.Telefon = dataObj["telefon"]?.ToString();
                }

                if (data.ContainsKey("fis_ayarlari") && data["fis_ayarlari"] is Dictionary<string, object> fisObj)
                {
                    result.FisAyarlari = new FisAyarlari();
                    if (fisObj.ContainsKey("isletme_unvani"))
                        result.FisAyarlari.IsletmeUnvani = fisObj["isletme_unvani"]?.ToString();
                    if (fisObj.ContainsKey("varsayilan_yazici"))
                        result.FisAyarlari.VarsayilanYazici = fisObj["varsayilan_yazici"]?.ToString();
                    // fis_alt_bosluk follows the same integer rules as modul_welronex above.
                    if (fisObj.ContainsKey("fis_alt_bosluk"))
                        result.FisAyarlari.FisAltBosluk = Convert.ToInt32(fisObj["fis_alt_bosluk"]);
                    if (fisObj.ContainsKey("fis_alt_aciklama"))
                        result.FisAyarlari.FisAltAciklama = fisObj["fis_alt_aciklama"]?.ToString();
                }
            }
            catch (Exception)
            {
                // Status and Error are forced here even if the body had already set them to true
                // before the failing field.
                result.Status = false;
                result.Error = true;
                result.Msg = "Sunucu yanıtı işlenemedi";
            }

            return result;
        }

        /// <summary>
        /// Sends the token and the printer names to /yazici/ekle as a JSON array and returns the
        /// parsed reply. Errors take the same shapes as in AboneKontrol.
        /// </summary>
        public async Task<YaziciEkleResponse> YazicilariEkle(string token, List<string> yazicilar)
        {
            var url = Properties.Settings.Default.ApiUrl + "/yazici/ekle";

            var yazicilarJson = new StringBuilder();
            yazicilarJson.Append("[");
            // The body is built before the try block, so a null list throws NullReferenceException
            // out of the method instead of returning an error response. An empty list is sent as
            // [].
            for (int i = 0; i < yazicilar.Count; i++)
            {
                // A comma goes before every element except the first, so names A and B give
                // ["A","B"] with no trailing comma.
                if (i > 0) yazicilarJson.Append(",");
                yazicilarJson.Append("\"" + EscapeJsonString(yazicilar[i]) + "\"");
            }
            yazicilarJson.Append("]");

            // With token t1 and the names A and B"x, the body is
            // {"token":"t1","yazicilar":["A","B\"x"]}.
            var jsonBody = "{\"token\":\"" + EscapeJsonString(token) + "\",\"yazicilar\":" + yazicilarJson.ToString() + "}";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                var bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
                request.ContentLength = bodyBytes.Length;

                // Aborted once Timeout has passed, as in AboneKontrol.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var responseBody = await reader.ReadToEndAsync();
                    return ParseYaziciEkleResponse(responseBody);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    using (var reader = new System.IO.StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var errorBody = await reader.ReadToEndAsync();
                        return new YaziciEkleResponse
                        {
                            Status = false,
                            Error = true,
                            Msg = $"HTTP {(int)errorResponse.StatusCode}: {errorBody}"
                        };
                    }
                }
                return new YaziciEkleResponse
                {
                    Status = false,
                    Error = true,
                    Msg = "Bağlantı hatası: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                return new YaziciEkleResponse
                {
                    Status = false,
                    Error = true,
                    Msg = "Hata: " + ex.Message
                };
            }
        }

        /// <summary>
        /// msg is read only when it is a string. Unlike the subscription parser, an object msg here
        /// leaves Msg unset.
        /// </summary>
        private YaziciEkleResponse ParseYaziciEkleResponse(string json)
        {
            var result = new YaziciEkleResponse();

            try
            {
                var data = _serializer.Deserialize<Dictionary<string, object>>(json);

                if (data.ContainsKey("status"))
                    result.Status = Convert.ToBoolean(data["status"]);

                if (data.ContainsKey("error"))
                    result.Error = Convert.ToBoolean(data["error"]);

                if (data.ContainsKey("msg"))
                {
                    var msgValue = data["msg"];
                    if (msgValue is string)
                    {
                        result.Msg = msgValue.ToString();
                    }
                }

                if (data.ContainsKey("data") && data["data"] is Dictionary<string, object> dataObj)
                {
                    result.Data = new YaziciEkleData();

                    if (dataObj.ContainsKey("eklenen_yazici_sayisi"))
                        result.Data.EklenenYaziciSayisi = Convert.ToInt32(dataObj["eklenen_yazici_sayisi"]);


                    // Each array element becomes its string form and JSON nulls become empty
                    // strings. The array therefore has the same length as the JSON array and holds
                    // no null entries.
                    if (dataObj.ContainsKey("yazicilar") && dataObj["yazicilar"] is System.Collections.ArrayList arrayList)
                    {
                        result.Data.Yazicilar = new string[arrayList.Count];
                        for (int i = 0; i < arrayList.Count; i++)
                            result.Data.Yazicilar[i] = arrayList[i]?.ToString() ?? "";
                    }
                }
            }
            catch (Exception)
            {
                result.Status = false;
                result.Error = true;
                result.Msg = "Sunucu yanıtı işlenemedi";
            }

            return result;
        }

        /// <summary>
        /// Asks /kuyruk/bekleyenler for up to limit waiting items (50 by default) and returns them
        /// parsed.
        /// </summary>
        public async Task<KuyrukBekleyenlerResponse> BekleyenIsleriGetir(string token, int limit = 50)
        {
            var url = Properties.Settings.Default.ApiUrl + "/kuyruk/bekleyenler";

            // limit is appended as a bare number, so token t1 with limit 20 gives
            // {"token":"t1","limit":20}. Any int is passed through without a range check.
            var jsonBody = "{\"token\":\"" + EscapeJsonString(token) + "\",\"limit\":" + limit + "}";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                var bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
                request.ContentLength = bodyBytes.Length;

                // Aborted once Timeout has passed, as in AboneKontrol.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var responseBody = await reader.ReadToEndAsync();
                    return ParseKuyrukBekleyenlerResponse(responseBody);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    using (var reader = new System.IO.StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var errorBody = await reader.ReadToEndAsync();
                        // In this method and its parser, the response is built with Status and Msg
                        // only; no path sets an Error flag.
                        return new KuyrukBekleyenlerResponse
                        {
                            Status = false,
                            Msg = $"HTTP {(int)errorResponse.StatusCode}: {errorBody}"
                        };
                    }
                }
                return new KuyrukBekleyenlerResponse
                {
                    Status = false,
                    Msg = "Bağlantı hatası: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                return new KuyrukBekleyenlerResponse
                {
                    Status = false,
                    Msg = "Hata: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Here msg of any JSON type is stored through ToString, so a numeric msg becomes its
        /// digits.
        /// </summary>
        private KuyrukBekleyenlerResponse ParseKuyrukBekleyenlerResponse(string json)
        {
            var result = new KuyrukBekleyenlerResponse();

            try
            {
                var data = _serializer.Deserialize<Dictionary<string, object>>(json);

                if (data.ContainsKey("status"))
                    result.Status = Convert.ToBoolean(data["status"]);

                if (data.ContainsKey("msg"))
                    result.Msg = data["msg"]?.ToString();

                // data must be a JSON array. Each element that is an object becomes one KuyrukItem
                // in array order. Other elements are skipped, so Data can be shorter than the
                // array.
                if (data.ContainsKey("data") && data["data"] is System.Collections.ArrayList dataArray)
                {
                    result.Data = new List<KuyrukItem>();
                    foreach (var item in dataArray)
                    {
                        if (item is Dictionary<string, object> itemDict)
                        {
                            var kuyrukItem = new KuyrukItem();
                            if (itemDict.ContainsKey("uuid"))
                                kuyrukItem.Uuid = itemDict["uuid"]?.ToString();
                            if (itemDict.ContainsKey("yztype"))
                                kuyrukItem.YzType = Convert.ToInt32(itemDict["yztype"]);
                            if (itemDict.ContainsKey("yzname"))
                                kuyrukItem.YzName = itemDict["yzname"]?.ToString();
                            if (itemDict.ContainsKey("yzmodel"))
                                kuyrukItem.YzModel = Convert.ToInt32(itemDict["yzmodel"]);
                            if (itemDict.ContainsKey("type"))
                                kuyrukItem.Type = Convert.ToInt32(itemDict["type"]);
                            if (itemDict.ContainsKey("timestamp"))
                                kuyrukItem.Timestamp = itemDict["timestamp"]?.ToString();
                            // The item's nested data object is kept as the serializer's raw
                            // dictionary, not mapped to a typed model. A non-object value leaves
                            // Data unassigned.
                            if (itemDict.ContainsKey("data") && itemDict["data"] is Dictionary<string, object> dataDict)
                                kuyrukItem.Data = dataDict;
                            result.Data.Add(kuyrukItem);
                        }
                    }
                }
            }
            catch (Exception)
            {
                result.Status = false;
                result.Msg = "Sunucu yanıtı işlenemedi";
            }

            return result;
        }

        /// <summary>
        /// Posts the given uuids to /kuyruk/onayla. IsleriGeriKoy builds the same body and both
        /// replies go through ParseKuyrukOnayResponse, so the two methods differ only in the
        /// endpoint.
        /// </summary>
        public async Task<KuyrukOnayResponse> IsleriOnayla(string token, List<string> uuids)
        {
            var url = Properties.Settings.Default.ApiUrl + "/kuyruk/onayla";

            var uuidsJson = new StringBuilder();
            uuidsJson.Append("[");
            // As with the printer list, a null uuids list throws before the try block and an empty
            // list is sent as [].
            for (int i = 0; i < uuids.Count; i++)
            {
                if (i > 0) uuidsJson.Append(",");
                uuidsJson.Append("\"" + EscapeJsonString(uuids[i]) + "\"");
            }
            uuidsJson.Append("]");

            var jsonBody = "{\"token\":\"" + EscapeJsonString(token) + "\",\"uuids\":" + uuidsJson.ToString() + "}";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                var bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
                request.ContentLength = bodyBytes.Length;

                // Aborted once Timeout has passed, as in AboneKontrol.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var responseBody = await reader.ReadToEndAsync();
                    return ParseKuyrukOnayResponse(responseBody);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    using (var reader = new System.IO.StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var errorBody = await reader.ReadToEndAsync();
                        return new KuyrukOnayResponse
                        {
                            Status = false,
                            Msg = $"HTTP {(int)errorResponse.StatusCode}: {errorBody}"
                        };
                    }
                }
                return new KuyrukOnayResponse
                {
                    Status = false,
                    Msg = "Bağlantı hatası: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                return new KuyrukOnayResponse
                {
                    Status = false,
                    Msg = "Hata: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Sends the same request as IsleriOnayla, but to /kuyruk/geri-koy.
        /// </summary>
        public async Task<KuyrukOnayResponse> IsleriGeriKoy(string token, List<string> uuids)
        {
            var url = Properties.Settings.Default.ApiUrl + "/kuyruk/geri-koy";

            var uuidsJson = new StringBuilder();
            uuidsJson.Append("[");
            for (int i = 0; i < uuids.Count; i++)
            {
                if (i > 0) uuidsJson.Append(",");
                uuidsJson.Append("\"" + EscapeJsonString(uuids[i]) + "\"");
            }
            uuidsJson.Append("]");

            var jsonBody = "{\"token\":\"" + EscapeJsonString(token) + "\",\"uuids\":" + uuidsJson.ToString() + "}";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.UserAgent = $"IX-Printer/{AppInfo.Version}";
                request.Headers.Add("Authorization", "Bearer YOUR_API_TOKEN");
                request.Timeout = 15000;
                request.ReadWriteTimeout = 15000;

                var bodyBytes = Encoding.UTF8.GetBytes(jsonBody);
                request.ContentLength = bodyBytes.Length;

                // Aborted once Timeout has passed, as in AboneKontrol.
                var zamanAsimi = new CancellationTokenSource(request.Timeout);
                zamanAsimi.Token.Register(request.Abort);
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                using (zamanAsimi)
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var responseBody = await reader.ReadToEndAsync();
                    return ParseKuyrukOnayResponse(responseBody);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)ex.Response)
                    using (var reader = new System.IO.StreamReader(errorResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var errorBody = await reader.ReadToEndAsync();
                        return new KuyrukOnayResponse
                        {
                            Status = false,
                            Msg = $"HTTP {(int)errorResponse.StatusCode}: {errorBody}"
                        };
                    }
                }
                return new KuyrukOnayResponse
                {
                    Status = false,
                    Msg = "Bağlantı hatası: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                return new KuyrukOnayResponse
                {
                    Status = false,
                    Msg = "Hata: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Reads only status and msg; any other keys in the reply are ignored.
        /// </summary>
        private KuyrukOnayResponse ParseKuyrukOnayResponse(string json)
        {
            var result = new KuyrukOnayResponse();

            try
            {
                var data = _serializer.Deserialize<Dictionary<string, object>>(json);

                if (data.ContainsKey("status"))
                    result.Status = Convert.ToBoolean(data["status"]);

                if (data.ContainsKey("msg"))
                    result.Msg = data["msg"]?.ToString();
            }
            catch (Exception)
            {
                result.Status = false;
                result.Msg = "Sunucu yanıtı işlenemedi";
            }

            return result;
        }

        /// <summary>
        /// Escapes values so they can sit between the quotes of the hand-built bodies. Null and
        /// empty input both give an empty string.
        /// </summary>
        private string EscapeJsonString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            // Backslashes are doubled first so that the backslashes added by the later
            // replacements are not doubled again: the input a"b\ becomes a\"b\\. Only these five
            // characters are escaped, and other control characters pass through unchanged.
            return str.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        }

        /// <summary>
        /// Uses neither the API nor instance state. It returns the printer names from the local
        /// print system in the order the system enumerates them.
        /// </summary>
        public static List<string> GetInstalledPrinters()
        {
            // InstalledPrinters is a non-generic collection of names, so Cast<string> is needed
            // before ToList.
            return System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList();
        }

        /// <summary>
        /// Releases nothing: JavaScriptSerializer is not disposable, and each request disposes its
        /// own streams and responses.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
