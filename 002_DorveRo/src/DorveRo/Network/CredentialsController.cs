/*
 * Builds credential requests at the base path: an email and password login, a Facebook token login
 * with a chosen migration strategy, and a preview fetched with a Facebook token.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
    public class CredentialsController : ApiController
    {
        public CredentialsController(string path) : base(path)
        {
        }

        public Transaction<CredentialsResponse> PostCredentials(string emailAddress, string password)
        {
            // The email and password form always sends MigrateNone.
            var request = new CredentialsRequest
            {
                EmailAddress = emailAddress,
                Password = password,
                MigrationStrategy = CredentialsRequest.MigrationStrategy_.MigrateNone
            };
            // GetPath with no parts targets the base path itself.
            var uploadRequest = RequestBuilder.Post(GetPath(), request);
            return new Transaction<CredentialsResponse>(uploadRequest, null, true);
        }

        public Transaction<CredentialsResponse> PostCredentials(string facebookAccessToken, CredentialsRequest.MigrationStrategy_ migrationStrategy, IAuthenticationProvider deviceAuthenticationProvider)
        {
            var request = new CredentialsRequest
            {
                FacebookAccessToken = facebookAccessToken,
                MigrationStrategy = migrationStrategy,
            };
            var uploadRequest = RequestBuilder.Post(GetPath(), request);
            // Passes the caller's device provider to this transaction through
            // AuthenticationProviderOverride.
            return new Transaction<CredentialsResponse>(uploadRequest, null, true)
            {
                AuthenticationProviderOverride = deviceAuthenticationProvider
            };
        }

        public Transaction<TCredentialsPreview> GetCredentialsPreview<TCredentialsPreview>(string facebookAccessToken, IAuthenticationProvider deviceAuthenticationProvider)
            where TCredentialsPreview : CredentialsPreviewBase, new()
        {
            // The token is formatted straight into the last path part; for example, base
            // "credentials" gives "credentials/preview?facebookAccessToken=<token>".
            // TCredentialsPreview needs a parameterless constructor.
            var request = RequestBuilder.Get(GetPath(string.Format("preview?facebookAccessToken={0}", facebookAccessToken)));
            return new Transaction<TCredentialsPreview>(request, null, true)
            {
                AuthenticationProviderOverride = deviceAuthenticationProvider
            };
        }
    }
}
