/*
 * Talks to a Traders Diaries REST service: each public method builds a request payload,
 * RequestArranger turns it into method, query and headers, and CommonHttpClient sends it and reads
 * the reply. Each call reads the response body as text first, which also feeds optional response
 * logging, and only on a success status deserializes the typed result. Exceptions raised while
 * sending, reading or deserializing are caught, logged through the Log delegate when LogExEnabled
 * is set, and turned into a false result.
 */
using TradersDiariesMapper.Baseline.Requests;
using TradersDiariesMapper.Requests;
using System;
using System.Net.Http;
using TradersDiariesMapper.Responses;

namespace EvtaTia
{
    /// <summary>
    /// Trading Diaries client.
    /// </summary>
    public class TraidersDiariesClient
    {
        /// <summary>
        /// Bound to the base URL passed to the constructor; each request supplies only method,
        /// query and headers.
        /// </summary>
        private readonly CSCommon.Http.CommonHttpClient m_RestClient;
        private readonly RequestArranger m_RequestsArranger = new RequestArranger();

        /// <summary>
        /// Log message handler.
        /// </summary>
        public Log_Dlg Log;
        /// <summary>
        /// Both flags start false, so nothing is logged until a caller enables them and sets Log.
        /// </summary>
        public bool LogResponceEnabled = false;
        public bool LogExEnabled = false;

        #region CONSTRUCTOR
        /// <summary>
        /// Client constructor.
        /// </summary>
        /// <param name="rest_url"></param>
        public TraidersDiariesClient(string rest_url)
        {
            m_RestClient = new CSCommon.Http.CommonHttpClient(rest_url);
        }
        #endregion
        #region RESPONCE
        /// <summary>
        /// Gets responce for given request.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Http responce.</returns>
        protected HttpResponseMessage GetResponse(RequestPayload request)
        {
            // Arrange converts the payload object into the concrete HTTP method, query and headers
            // for this call.
            var request_content = m_RequestsArranger.Arrange(request);
            return m_RestClient.GetResponse(
                httpMethod: request_content.Method,
                query: request_content.Query,
                headers: request_content.Headers);
        }
        /// <summary>
        /// Gets a string from HTTP responce.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        protected string GetResponseAsString(HttpResponseMessage response)
        {
            // A null response yields an empty string and no log entry.
            if (response != null)
            {
                // The text is read before callers deserialize, so it is available to the exception
                // log even when deserializing fails.
                var responce = m_RestClient.ReadResponseMessage(response);
                OnLogResponce(responce);
                return responce;
            }
            return string.Empty;
        }
        #endregion
        #region LOG
        protected void OnLogResponce(string responce)
        {
            if (LogResponceEnabled)
            {
                Log?.Invoke("RestClient", $"Responce: {responce}");
            }
        }
        protected void OnLogEx(Exception ex, string responce = null)
        {
            if (LogExEnabled)
            {
                // With no inner exception that part prints as empty text; responce is the body
                // read before the failure, or empty if the failure came earlier.
                Log?.Invoke("RestClient", $"Exception: {ex.Message}; {ex?.InnerException} - {responce}");
            }
        }
        #endregion
        #region METHODS
        /// <summary>
        /// Checks whether account is registered.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <returns>True if account for given <paramref name="email"/> exists.</returns>
        public bool CheckAccountExists(string email)
        {
            var request = new CheckAccountRequest(email);
            HttpResponseMessage response = null;
            // Starts empty so the catch can log whatever body was read before an exception, for
            // example a body that failed to deserialize.
            string message = string.Empty;
            try
            {
                response = GetResponse(request);
                message = GetResponseAsString(response);

                // A non-success status skips deserialization and falls through to return false
                // without any exception log.
                if (response.IsSuccessStatusCode)
                {
                    var r = m_RestClient.Deserialize<ResultResponse>(response);
                    // A null deserialized object or a null Result both give false.
                    return r?.Result ?? false;
                }
            }
            catch(Exception ex)
            {
                OnLogEx(ex, message);
            }
            return false;
        }

        /// <summary>
        /// Prepares <paramref name="email"/> for registration.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <returns>True if can be registred.</returns>
        public bool PrepareRegistration(string email)
        {
            // Same request, read, deserialize and log sequence as CheckAccountExists, with a
            // registration-preparation payload.
            var request = new PrepareRegistrationRequest(email);
            HttpResponseMessage response = null;
            string message = string.Empty;
            try
            {
                response = GetResponse(request);
                message = GetResponseAsString(response);
                if (response.IsSuccessStatusCode)
                {
                    var r = m_RestClient.Deserialize<ResultResponse>(response);
                    return r?.Result ?? false;
                }
            }
            catch (Exception ex)
            {
                OnLogEx(ex, message);
            }
            return false;
        }

        /// <summary>
        /// Traders Diaries login url.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="url">url to load when registering.</param>
        /// <returns>True on success.</returns>
        public bool TryGetLoginUrl(string email, out string url)
        {
            // Set first so url is null on every path that doesn't reach deserialization.
            url = null;
            var request = new GetLoginUrlRequest(email);
            HttpResponseMessage response = null;
            string message = string.Empty;
            try
            {
                response = GetResponse(request);
                message = GetResponseAsString(response);
                if (response.IsSuccessStatusCode)
                {
                    var r = m_RestClient.Deserialize<GetLoginUrlResponse>(response);
                    // A missing Url becomes an empty string; empty or whitespace-only text counts
                    // as failure even with a success status.
                    url = r?.Url ?? "";
                    return !string.IsNullOrWhiteSpace(url);
                }
            }
            catch (Exception ex)
            {
                OnLogEx(ex, message);
            }
            return false;
        }
        #endregion


        #region F - DELEGATES
        /// <summary>
        /// Log handler delegate.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="message">Log messsge.</param>
        public delegate void Log_Dlg(string sender, string message);
        #endregion
    }
}
