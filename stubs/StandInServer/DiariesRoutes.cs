// Stand-in for the traders-diaries account REST server that EvtaTia's TraidersDiariesClient talks to.
// Not the real service: accounts live in memory per server instance; an unknown email does not exist,
// preparing a registration creates the account, and a login URL is given only for an existing account.
using System.Collections.Concurrent;

namespace StandInServer
{
    public static partial class StandIn
    {
        #region Diaries
        static partial void MapDiaries(WebApplication app)
        {
            var accounts = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            app.MapGet("/api/diaries/accounts/exists", (string email) => new { result = accounts.ContainsKey(email) });
            app.MapPost("/api/diaries/accounts/prepare", (string email) =>
            {
                accounts.GetOrAdd(email, _ => Guid.NewGuid().ToString("N"));
                return new { result = true };
            });
            app.MapGet("/api/diaries/accounts/login-url", (string email, HttpRequest request) =>
                accounts.TryGetValue(email, out var token)
                    ? Results.Ok(new { url = $"{request.Scheme}://{request.Host}/diaries/login?token={token}" })
                    : Results.NotFound());
        }
        #endregion
    }
}
