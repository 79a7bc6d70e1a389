// Stands in for the Facebook SDK's result classes (namespace Facebook.Unity) behind the result
// interfaces the parts hold, and the SDK's internal handler types that the parts' Mobile files
// name. The sign-in stand-in (FB) fills them in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    internal class ResultBase : IResult
    {
        internal ResultBase(string rawResult, string error, bool cancelled)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = MiniJSON_AOTSafe.Json.Deserialize(rawResult ?? string.Empty) as IDictionary<string, object>;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
    }

    internal class LoginResult : ResultBase, ILoginResult
    {
        internal LoginResult(AccessToken token, string rawResult, string error, bool cancelled) : base(rawResult, error, cancelled)
        {
            AccessToken = token;
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal class GraphResult : ResultBase, IGraphResult
    {
        internal GraphResult(string rawResult, string error) : base(rawResult, error, false)
        {
            ResultList = MiniJSON_AOTSafe.Json.Deserialize(rawResult ?? string.Empty) as IList<object>;
        }

        public IList<object> ResultList { get; private set; }

        /// <summary>A picture request's image; the stand-in user has no picture, so it stays null.</summary>
        public Texture2D Texture { get; internal set; }
    }

    internal class AppRequestResult : ResultBase, IAppRequestResult
    {
        internal AppRequestResult(string requestId, IEnumerable<string> to, string rawResult, string error) : base(rawResult, error, false)
        {
            RequestID = requestId;
            To = to;
        }

        public string RequestID { get; private set; }
        public IEnumerable<string> To { get; private set; }
    }

    internal class ShareResult : ResultBase, IShareResult
    {
        internal ShareResult(string postId, string rawResult, string error) : base(rawResult, error, false)
        {
            PostId = postId;
        }

        public string PostId { get; private set; }
    }

    internal class AppLinkResult : ResultBase, IAppLinkResult
    {
        internal AppLinkResult(string rawResult) : base(rawResult, null, false)
        {
            // This stub never reads Url, TargetUrl or Ref from the raw result, and Extras stays
            // empty. The SDK's AppLinkResult fills them from the result's url, target_url, ref and
            // extras entries.
            Extras = new Dictionary<string, object>();
        }

        public string Url { get; internal set; }
        public string TargetUrl { get; internal set; }
        public string Ref { get; internal set; }
        public IDictionary<string, object> Extras { get; private set; }
    }

    internal interface IFacebookResultHandler
    {
    }

    internal interface IFacebookCallbackHandler
    {
    }

    /// <summary>
    /// ResultContainer is empty in this stub. The SDK's ResultContainer carries a callback's raw
    /// result text and its parsed dictionary.
    /// </summary>
    internal class ResultContainer
    {
    }
}
