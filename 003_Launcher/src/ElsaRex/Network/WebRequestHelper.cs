/*
 * Sends HTTP requests through HttpWebRequest and HttpClient, turning every failure into a return
 * value instead of an exception. The instance methods join BaseUrl, a path and an encoded query
 * string, read the whole body as text and report any exception as BadGateway. PostJson sends a
 * UTF-8 JSON body to a full URL and reports success as a bool. DownloadUrlList fetches a JSON
 * array of URLs, and GetUrlFromLocator probes such a list in order to pick one that answers 200.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using Newtonsoft.Json;
using OverlaySystem;

using AutoUpdaterDotNET;
using ElsaRex.Logging;
using ElsaRex.Common.TFD;

namespace ElsaRex.Network
{
    class WebRequestHelper
    {

        public string BaseUrl;
        /// <summary>
        /// Milliseconds; both Request and RequestAsync copy it into each request they create.
        /// </summary>
        public int Timeout = 5000;

        public WebRequestHelper(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        // 쿼리 스트링 인코딩
        string BuildQueryString(System.Collections.Specialized.NameValueCollection query)
        {
            System.Collections.Specialized.NameValueCollection nvc = query;
            if (nvc == null)
            {
                return string.Empty;
            }

            // Each key is repeated once per value, so {a: ["1","2"], b: ["x y"]} becomes
            // "?a=1&a=2&b=x+y". A non-null but empty collection still yields a lone "?".
            var queryString = nvc.AllKeys.SelectMany(key => nvc.GetValues(key),
                              (key, value) => string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(value))).ToArray();

            return "?" + String.Join("&", queryString);
        }

        public HttpStatusCode Request(string method, string path, out string responseText, System.Collections.Specialized.NameValueCollection query = null)
        {
            // The out parameter has to be assigned before any return, including the one in the
            // catch block.
            responseText = string.Empty;

            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + path + BuildQueryString(query));
                // Gzip or deflate bodies are decoded before the reader sees them.
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Timeout = Timeout;
                request.Method = method;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        // StreamReader picks its encoding from a byte order mark and otherwise
                        // uses UTF-8; the charset in the response header is not read.
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            responseText = reader.ReadToEnd();
                            return response.StatusCode;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // GetResponse throws WebException on 4xx and 5xx replies, so a real server error
                // also ends up here as BadGateway and the body is lost.
                return HttpStatusCode.BadGateway;
            }
        }
        public async Task<(HttpStatusCode, string)> RequestAsync(string method, string path, System.Collections.Specialized.NameValueCollection query = null)
        {
            try
            {
                string responseText = string.Empty;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + path + BuildQueryString(query));
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Timeout = Timeout;
                request.Method = method;

                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            responseText = reader.ReadToEnd();
                            return (response.StatusCode, responseText);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Unlike Request, the failure path gives no body at all; callers get an empty
                // string paired with BadGateway.
                return (HttpStatusCode.BadGateway, string.Empty);
            }
        }

        public static bool PostJson(string url, string json, out string responseText, string method = "POST")
        {
            responseText = string.Empty;

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(json);

                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // The length is the UTF-8 byte count, not the character count; an "é" in the JSON
                // counts as two bytes.
                request.ContentLength = body.Length;
                request.ContentType = "application/json";
                request.Method = method;

                // The body has to be written and its stream closed before GetResponse is called.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }


                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            responseText = reader.ReadToEnd();
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // A false return leaves responseText empty. This includes non-success HTTP
                // statuses, which make GetResponse throw.
                return false;
            }
        }

        public static string GetUrlFromLocator(string[] urls)
        {
            var select_url = string.Empty;
            using var m_HttpClient = new HttpClient();

            Func<Task> checkUrls = async () =>
            {
                // The last URL is the fallback and is never probed. For [A, B, C], if A times out
                // and B returns 200, B is chosen; if neither answers 200, C is. A one-element
                // array returns that element without any request.
                string selected = urls[urls.Length - 1];
                for (int i = 0; i < urls.Length - 1; i++)
                {
                    var url = urls[i];
                    try
                    {
                        // Each probe is cancelled after 3 seconds, so the whole scan takes at most
                        // about 3 s per probed URL.
                        using (var cts = new CancellationTokenSource(3000))
                        {
                            var res = await m_HttpClient.GetAsync(url, cts.Token);
                            if (res.StatusCode == HttpStatusCode.OK)
                            {
                                selected = url;
                                break;
                            }
                            else
                            {
                                Logger.Log_Debug(typeof(NetworkLocator), $"GetUrlFromLocator: " +
                                    $@"N{i} url status is {res.StatusCode}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log_Debug(typeof(NetworkLocator), $"GetUrlFromLocator: " +
                                $@"Error while checking N{i} url; {ex}");
                    }
                }

                // This is reached only after the loop finishes. An empty array makes urls[-1]
                // throw first, and select_url stays empty.
                select_url = selected;
            };

            // The probe runs on the thread pool (no UI context to deadlock on) and is waited for,
            // so select_url holds its answer; exceptions are logged rather than lost.
            try
            {
                Task.Run(checkUrls).Wait();
            }
            catch (Exception ex)
            {
                Logger.Log_Debug(typeof(NetworkLocator), ex.ToString());
            }

            // An empty string means the probe itself failed, for example because urls was empty or
            // null.
            return select_url;
        }

        internal static string[] DownloadUrlList(string url)
        {
            try
            {
                WebClient client = new WebClient();
                return JsonConvert.DeserializeObject<string[]>(client.DownloadString(url));
            }
            catch
            {

            }
            // A download failure and invalid JSON both give null, and so does a body holding JSON
            // null; callers must check for it.
            return null;
        }
    }
}
