// Stands in for the older Facebook SDK surface (namespace Facebook: FB.API and FB.AppRequest with a
// plain FacebookDelegate, FBResult, FB.AccessToken) that FBAppRequestController is written against.
// It hands each call on to the sign-in stand-in, Facebook.Unity.FB, so both share one user.
using System.Collections.Generic;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public class FBResult
    {
        public FBResult(string text, string error = null)
        {
            Text = text;
            Error = error;
        }

        public string Text { get; private set; }
        public string Error { get; private set; }
    }

    public static class FB
    {
        /// <summary>The signed-in user's token, or an empty string.</summary>
        public static string AccessToken
        {
            get { return Facebook.Unity.FB.IsLoggedIn ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : string.Empty; }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
        {
            string error;
            string text = Facebook.Unity.FB.Graph(query, method.ToString(), formData, out error);
            if (callback != null)
                callback(new FBResult(text, error));
        }

        public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
        {
            string requestId;
            string error = Facebook.Unity.FB.SendAppRequest(message, to, data, title, out requestId);
            if (callback != null)
                callback(new FBResult(error == null ? MiniJSON_AOTSafe.Json.Serialize(new Dictionary<string, object> { { "request", requestId }, { "to", to } }) : null, error));
        }
    }
}
