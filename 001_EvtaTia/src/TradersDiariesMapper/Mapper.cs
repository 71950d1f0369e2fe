using System;
using System.Collections.Generic;
using System.Net.Http;
using TradersDiariesMapper.Baseline.Requests;

namespace TradersDiariesMapper.Baseline.Requests
{
    /// <summary>
    /// A traders-diaries request: method, endpoint path and the account email.
    /// </summary>
    public abstract class RequestPayload
    {
        /// <summary>
        /// Path has no leading slash, so it resolves under the client's base path.
        /// </summary>
        protected RequestPayload(HttpMethod method, string path, string email)
        {
            Method = method;
            Path = path;
            Email = email;
        }

        public HttpMethod Method { get; }
        public string Path { get; }
        public string Email { get; }
    }

    /// <summary>
    /// A request made ready for <see cref="CSCommon.Http.CommonHttpClient"/>.
    /// </summary>
    public class ArrangedRequest
    {
        public HttpMethod Method { get; init; }
        public string Query { get; init; }
        public IDictionary<string, string> Headers { get; init; }
    }

    /// <summary>
    /// Turns request payloads into method, query and headers.
    /// </summary>
    public class RequestArranger
    {
        public ArrangedRequest Arrange(RequestPayload request)
        {
            return new ArrangedRequest
            {
                Method = request.Method,
                Query = $"{request.Path}?email={Uri.EscapeDataString(request.Email)}",
                Headers = new Dictionary<string, string> { ["Accept"] = "application/json" }
            };
        }
    }
}

namespace TradersDiariesMapper.Requests
{
    #region Endpoints
    public class CheckAccountRequest : RequestPayload
    {
        /// <summary>
        /// GET request against api/diaries/accounts/exists.
        /// </summary>
        public CheckAccountRequest(string email) : base(HttpMethod.Get, "api/diaries/accounts/exists", email) { }
    }

    public class PrepareRegistrationRequest : RequestPayload
    {
        /// <summary>
        /// POST request to api/diaries/accounts/prepare; the email travels in the query only.
        /// </summary>
        public PrepareRegistrationRequest(string email) : base(HttpMethod.Post, "api/diaries/accounts/prepare", email) { }
    }

    public class GetLoginUrlRequest : RequestPayload
    {
        public GetLoginUrlRequest(string email) : base(HttpMethod.Get, "api/diaries/accounts/login-url", email) { }
    }
    #endregion
}

namespace TradersDiariesMapper.Responses
{
    public class ResultResponse
    {
        public bool Result { get; set; }
    }

    public class GetLoginUrlResponse
    {
        public string Url { get; set; }
    }
}
