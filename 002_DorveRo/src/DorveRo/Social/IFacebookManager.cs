/*
 * Declares the Facebook module's contract: login state and access token, the current user, friend
 * lookups, and feed and reward sharing. Lookups and shares return results through callbacks rather
 * than return values. GetFriendsForInvite is the exception: it returns its list directly.
 */
using System;
using System.Collections.Generic;

namespace DorveRo.Social
{
    /// <summary>
    /// IFacebookManager 1.0
    /// 
    /// Interface for the main Facebook module and access point for the module's functionality, as well as
    /// event access to the basic login/logout mechanics.
    /// </summary>
    public interface IFacebookManager
    {
        /// <summary>
        /// Login and Logout return void, so callers learn their outcome from these events or from
        /// IsLoggedIn.
        /// </summary>
        event Action         OnInitialized;
        event Action         OnLoginStart;
        event Action<string> OnLoginFailed;
        event Action         OnLoginCancelled;
        event Action         OnLogin;
        event Action         OnLogout;

        string LastFacebookConnectSource { get; set; }
        string LastFacebookConnectLocation { get; set; }

        bool IsLoggedIn { get; }

        void Logout();
        void Login();

        string            AccessToken { get; }
        IFacebookUser     CurrentUser { get; }

        void GetFacebookUser(long facebookId, Action<IFacebookUser> cb);
        List<IFacebookUser> GetFriendsForInvite(int count);
        /// <summary>
        /// Results arrive as a list of string-to-string dictionaries; failureCallback defaults to
        /// null when omitted.
        /// </summary>
        void GetFacebookFriends(IList<long> facebookIDs, IList<string> fields, Action<IList<Dictionary<string, string>>> successCallback, Action<string> failureCallback = null);

        void ShareFeed(string linkName, string linkCaption, string shareLink, string description, string image_url, Action<string> cb = null);
        void UpdateGroup();

        bool IsSharingFreeSpin { get; }
        bool IsSharingBonusGame { get; }
        void ShareReward(string rewardName, string title, string caption, string description, string image_url, bool fromWallet, Action callback = null);
        void ShareFreeSpin(string gameName, long jackpotAmount, Action callback = null);
        void ShareBonusGame(string gameName, long jackpotAmount, Action callback = null);
    }
}
