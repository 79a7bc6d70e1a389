// Stands in for the Facebook SDK's FB (namespace Facebook.Unity): the sign-in stand-in. Init answers
// initialised; a login call signs in one local stand-in user with the token it made for that user at
// its first login (the same user and token at every later login); LogOut signs out; nothing signs in
// by itself. Graph, app-request, share and app-event calls reach no service:
// they answer from the signed-in user's own state (profile, granted permissions, the app requests
// it sent, its posts, the events it logged).
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON_AOTSafe;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The local stand-in user that a login signs in.</summary>
        public const string StandInUserId = "100000000000001";
        public const string StandInUserName = "Local Player";

        private static readonly List<string> grantedPermissions = new List<string>();
        private static readonly List<Dictionary<string, object>> sentRequests = new List<Dictionary<string, object>>();
        private static readonly List<Dictionary<string, object>> posts = new List<Dictionary<string, object>>();
        private static readonly List<KeyValuePair<string, Dictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();
        private static int nextId;
        /// <summary>The stand-in user's token, made at its first login and kept for the later ones.</summary>
        private static string userToken;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>The app requests the user sent, posts it shared and events it logged, as sent.</summary>
        public static IList<Dictionary<string, object>> SentRequests { get { return sentRequests; } }
        public static IList<Dictionary<string, object>> Posts { get { return posts; } }
        public static IList<KeyValuePair<string, Dictionary<string, object>>> LoggedEvents { get { return loggedEvents; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // Init finishes at once in this stub and never uses onHideUnity or authResponse. The
            // SDK sets up its platform side first, and it may call onHideUnity when it shows its
            // own views.
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>Signs in the stand-in user with its token, holding the permissions asked for.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Before Init, this stub answers the callback with an error result. The SDK throws
            // instead, because its implementation object does not exist yet.
            if (!IsInitialized)
            {
                if (callback != null)
                    callback(new LoginResult(null, null, "FB.Init has not been called", false));
                return;
            }
            // No login dialog appears and the result is never cancelled. The SDK shows Facebook's
            // login, which the player can decline or cancel, and the player may grant fewer
            // permissions than were asked for.
            grantedPermissions.Clear();
            grantedPermissions.Add("public_profile");
            foreach (string permission in permissions ?? Enumerable.Empty<string>())
            {
                if (!grantedPermissions.Contains(permission))
                    grantedPermissions.Add(permission);
            }
            if (userToken == null)
                userToken = Guid.NewGuid().ToString("N");
            AccessToken token = new AccessToken(userToken, StandInUserId, DateTime.UtcNow.AddDays(60), grantedPermissions.ToList());
            AccessToken.CurrentAccessToken = token;
            if (callback != null)
            {
                string raw = Json.Serialize(new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } });
                callback(new LoginResult(token, raw, null, false));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            grantedPermissions.Clear();
        }

        /// <summary>Answers a Graph request from the signed-in user's state, at once.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string error;
            string raw = Graph(query, method.ToString(), formData, out error);
            if (callback != null)
                callback(new GraphResult(raw, error));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // This stub ignores filters, excludeIds and maxRecipients and shows no friend picker.
            // The SDK passes them to its request dialog.
            string requestId;
            string error = SendAppRequest(message, to, data, title, out requestId);
            if (callback != null)
            {
                string raw = error == null ? Json.Serialize(new Dictionary<string, object> { { "request", requestId }, { "to", (to ?? Enumerable.Empty<string>()).ToList() } }) : null;
                callback(new AppRequestResult(requestId, to, raw, error));
            }
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback = null)
        {
            // This stub ignores mediaSource and shows no share dialog; the SDK opens one that the
            // player can cancel.
            string postId = null;
            string error = null;
            if (!IsLoggedIn)
            {
                error = NotSignedIn;
            }
            else
            {
                postId = StandInUserId + "_" + (++nextId);
                posts.Add(new Dictionary<string, object>
                {
                    { "id", postId }, { "to", toId }, { "link", link == null ? null : link.ToString() }, { "name", linkName },
                    { "caption", linkCaption }, { "description", linkDescription }, { "picture", picture == null ? null : picture.ToString() }
                });
            }
            if (callback != null)
                callback(new ShareResult(postId, postId == null ? null : Json.Serialize(new Dictionary<string, object> { { "id", postId } }), error));
        }

        /// <summary>The app was not opened through a link, so the answer has no URL.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null)
                callback(new AppLinkResult(Json.Serialize(new Dictionary<string, object>())));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> entry = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            if (valueToSum.HasValue)
                entry["_valueToSum"] = valueToSum.Value;
            loggedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, entry));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> entry = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            entry["_currency"] = currency ?? "USD";
            LogAppEvent("fb_mobile_purchase", logPurchase, entry);
        }

        public static class AppEvents
        {
            public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
            {
                LogAppEvent(logEvent, valueToSum, parameters);
            }
        }

        internal const string NotSignedIn = "An active access token must be used to query information about the current user.";

        internal static string SendAppRequest(string message, IEnumerable<string> to, string data, string title, out string requestId)
        {
            requestId = null;
            if (!IsLoggedIn)
                return NotSignedIn;
            requestId = (++nextId).ToString();
            sentRequests.Add(new Dictionary<string, object>
            {
                { "id", requestId }, { "to", (to ?? Enumerable.Empty<string>()).ToList() }, { "message", message }, { "data", data }, { "title", title }
            });
            return null;
        }

        /// <summary>
        /// The Graph answer to a request: the user's profile (fields as asked), its permissions, its
        /// friends (none), the app requests it received (none: no other user sends any), batches of
        /// these, and an error for anything else or when nobody is signed in.
        /// </summary>
        internal static string Graph(string query, string method, IDictionary<string, string> formData, out string error)
        {
            error = null;
            if (!IsLoggedIn)
            {
                error = NotSignedIn;
                return ErrorBody(error);
            }
            string batch;
            if (formData != null && formData.TryGetValue("batch", out batch) && string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase))
            {
                List<object> answers = new List<object>();
                foreach (object entry in (Json.Deserialize(batch) as List<object>) ?? new List<object>())
                {
                    Dictionary<string, object> request = entry as Dictionary<string, object> ?? new Dictionary<string, object>();
                    object entryMethod, relativeUrl;
                    request.TryGetValue("method", out entryMethod);
                    request.TryGetValue("relative_url", out relativeUrl);
                    string entryError;
                    string body = Graph("/" + relativeUrl, (entryMethod as string) ?? "GET", null, out entryError);
                    answers.Add(new Dictionary<string, object> { { "code", entryError == null ? 200 : 400 }, { "body", body } });
                }
                return Json.Serialize(answers);
            }

            string path = query ?? string.Empty;
            string fields = null;
            int questionMark = path.IndexOf('?');
            if (questionMark >= 0)
            {
                foreach (string pair in path.Substring(questionMark + 1).Split('&'))
                {
                    if (pair.StartsWith("fields="))
                        fields = pair.Substring("fields=".Length);
                }
                path = path.Substring(0, questionMark);
            }
            List<string> parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts.Count > 0 && parts[0].StartsWith("v") && parts[0].Contains("."))
                parts.RemoveAt(0);
            if (parts.Count > 0 && parts[0] == StandInUserId)
                parts[0] = "me";

            if (string.Equals(method, "DELETE", StringComparison.OrdinalIgnoreCase))
            {
                // Only the user's own sent requests can be deleted; received ones never exist.
                int removed = parts.Count == 1 ? sentRequests.RemoveAll(r => (string)r["id"] == parts[0]) : 0;
                if (removed > 0)
                    return "true";
                error = "Unsupported delete request.";
                return ErrorBody(error);
            }
            if (parts.Count == 1 && parts[0] == "me")
                return Json.Serialize(Profile(fields));
            if (parts.Count == 2 && parts[0] == "me" && parts[1] == "permissions")
                return Json.Serialize(new Dictionary<string, object> { { "data", grantedPermissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
            if (parts.Count == 2 && parts[0] == "me" && (parts[1] == "friends" || parts[1] == "apprequests"))
                return Json.Serialize(new Dictionary<string, object> { { "data", new List<object>() } });
            if (parts.Count == 2 && parts[0] == "me" && parts[1] == "picture")
                return string.Empty;
            error = "Unsupported get request.";
            return ErrorBody(error);
        }

        private static Dictionary<string, object> Profile(string fields)
        {
            Dictionary<string, object> all = new Dictionary<string, object>
            {
                { "id", StandInUserId },
                { "name", StandInUserName },
                { "email", string.Empty },
                { "installed", true },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", true }, { "url", string.Empty } } } } }
            };
            if (string.IsNullOrEmpty(fields))
                return new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInUserName } };
            Dictionary<string, object> answer = new Dictionary<string, object>();
            foreach (string field in fields.Split(','))
            {
                string name = field.Split('.')[0];
                object value;
                if (all.TryGetValue(name, out value))
                    answer[name] = value;
            }
            return answer;
        }

        private static string ErrorBody(string message)
        {
            return Json.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message } } } });
        }
    }
}
