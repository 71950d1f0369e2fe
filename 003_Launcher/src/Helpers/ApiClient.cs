/*
 * Sends HTTP requests to an API whose base URL comes from the MediaApi_BaseUrl setting, using
 * RestSharp for typed calls and HttpWebRequest for raw text. Each RestSharp method builds a fresh
 * client and request from BaseUrl, adds the shared key as a URL-segment parameter, appends the
 * caller's parameters in order and returns the response with its body deserialized to T. The
 * static fields are shared by every call, and the class holds no instance state.
 */
using RestSharp;
using System;
using System.Threading.Tasks;

namespace Launcher.Helpers
{
    class ApiClient
    {
        /// <summary>
        /// Read once, when the class is first used, so later changes to the setting are not seen
        /// unless this field is reassigned.
        /// </summary>
        private static string BaseUrl = Launcher.Properties.Settings.Default.MediaApi_BaseUrl;

        private static string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// RestSharp treats Timeout as milliseconds, so this is 7.5 seconds; Post, Get and GetAsync
        /// apply it.
        /// </summary>
        private static int RequestTimeout = 7500;

        public static IRestResponse<T> Post<T>(string resource, params Parameter[] parameters)
        {
            RestClient restClient = new RestClient(BaseUrl);
            restClient.Timeout = RequestTimeout;
            RestRequest restRequest = new RestRequest(resource, Method.POST);
            // UrlSegment makes RestSharp put the key in place of a {key} token in the resource
            // path, rather than sending it as a query or form value.
            restRequest.AddParameter("key", ApiKey, ParameterType.UrlSegment);
            Parameter[] array = parameters;
            foreach (Parameter parameter in array)
            {
                restRequest.AddParameter(parameter);
            }
            // Execute does not throw when the network fails, so the caller has to check
            // ResponseStatus, StatusCode and ErrorException on the result.
            return restClient.Execute<T>(restRequest);
        }

        public static async Task<IRestResponse<T>> PostJsonAsync<T>(string resource, string json)
        {
            RestClient restClient = new RestClient(BaseUrl);
            RestRequest restRequest = new RestRequest(resource, Method.POST);
            restRequest.AddParameter("key", ApiKey, ParameterType.UrlSegment);
            // The json string is sent as the raw body with the application/json content type;
            // nothing is serialized here.
            restRequest.AddParameter("application/json", json, ParameterType.RequestBody);
            return await restClient.ExecuteAsync<T>(restRequest);
        }

        public static IRestResponse<T> Get<T>(string resource, params Parameter[] parameters)
        {
            RestClient restClient = new RestClient(BaseUrl);
            restClient.Timeout = RequestTimeout;
            RestRequest restRequest = new RestRequest(resource, Method.GET);
            restRequest.AddParameter("key", ApiKey, ParameterType.UrlSegment);
            Parameter[] array = parameters;
            foreach (Parameter parameter in array)
            {
                restRequest.AddParameter(parameter);
            }
            IRestResponse<T> result = restClient.Execute<T>(restRequest);
            return result;
        }

        /// <summary>
        /// Ignores BaseUrl, the key and the timeout, and fetches url exactly as given. Unlike the
        /// RestSharp methods, GetResponse throws WebException on a non-success status or a network
        /// failure. Gzip and deflate replies are decompressed before they are read.
        /// </summary>
        public static string GetString(string url)
        {
            System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            httpWebRequest.AutomaticDecompression = (System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip);
            using (System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (System.IO.Stream stream = httpWebResponse.GetResponseStream())
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }

        public static async Task<IRestResponse<T>> GetAsync<T>(string resource, params Parameter[] parameters)
        {
            RestClient restClient = new RestClient(BaseUrl);
            restClient.Timeout = RequestTimeout;
            RestRequest restRequest = new RestRequest(resource, Method.GET);
            restRequest.AddParameter("key", ApiKey, ParameterType.UrlSegment);
            Parameter[] array = parameters;
            foreach (Parameter parameter in array)
            {
                restRequest.AddParameter(parameter);
            }
            return await restClient.ExecuteAsync<T>(restRequest);
        }
    }
}
