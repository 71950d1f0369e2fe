using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace CSCommon.Http
{
    /// <summary>
    /// Synchronous HTTP client over a base URL; response bodies are buffered so they can be read more than once.
    /// </summary>
    public class CommonHttpClient
    {
        private readonly HttpClient m_Client;

        #region CONSTRUCTOR
        public CommonHttpClient(string baseUrl)
        {
            m_Client = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/") };
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Sends a request to <paramref name="query"/> (relative to the base URL) and buffers the whole response.
        /// </summary>
        public HttpResponseMessage GetResponse(HttpMethod httpMethod, string query, IDictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(httpMethod, query);
            foreach (var header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return m_Client.Send(request, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Reads the response body as a string.
        /// </summary>
        public string ReadResponseMessage(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the JSON response body as <typeparamref name="T"/>.
        /// </summary>
        public T Deserialize<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(ReadResponseMessage(response));
        }
        #endregion
    }
}
