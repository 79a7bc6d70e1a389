/*
 * Authenticates requests with a fixed token: the Authorization header is built once in the
 * constructor, and nothing is persisted.
 */
using System.Collections.Generic;

namespace DorveRo.Network
{
    public class TokenAuthenticationProvider : IAuthenticationProvider
    {
        const string Scheme = "Token";
        string header;

        public TokenAuthenticationProvider(string token)
        {
            // Example: token "abc" gives "Token abc".
            header = string.Format("{0} {1}", Scheme, token);
        }

        public void AddHeaders(IDictionary<string, string> headers)
        {
            // Uses Add, so the headers must not already hold Authorization.
            headers.Add(AuthenticationUtils.AuthorizationHeaderKey, header);
        }

        public void ClearSavedCredentials()
        {
        }
    }
}
