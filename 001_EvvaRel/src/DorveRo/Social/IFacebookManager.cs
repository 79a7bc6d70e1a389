/*
 * Contract for the Facebook session: login, logout and reconnect, with events for login start, SDK
 * login failure, game server login and logout, and account association. It answers queries for the
 * current user, single users, invitable friends, strip friends and friend fields, and several
 * lookups come in both direct and callback forms. It also links a device account to Facebook under
 * a migration strategy and exposes the resulting credentials preview and response. The
 * ISocialServer it uses is a settable property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Social
{
    public interface IFacebookManager 
    {
        event Action OnLoginStart;
        event Action OnSdkLoginFailed;
        event Action OnGameServerLogin;
        event Action OnGameServerLogout;
        event Action OnAccountAssociated;

        string LastFacebookConnectSource { get; set; }
        string LastFacebookConnectLocation { get; set; }
        ISocialServer Server { get; set; }

        void Logout();
        void Login();
        void Reconnect();
        /// <summary>
        /// Returns an IEnumerator, and takes a function that maps an Action to an IEnumerator for
        /// showing a dialog.
        /// </summary>
        IEnumerator UpdatePermission(Func<Action, IEnumerator> showDialog);
        
        bool IsLoggedIn { get; }
        IFacebookUser CurrentUser { get; }
        IFacebookUser GetFacebookUser(long facebookId);
        void GetFacebookUser(long facebookId, Action<IFacebookUser> cb);
        List<IFacebookUser> GetFriendsForInvite(int count);
        void GetStripFriends(Action<IList<IStripFriend>> callback);
        /// <summary>
        /// Only the success callback is required, because failureCallback defaults to null.
        /// </summary>
        void GetFacebookFriends(IList<long> facebookIDs, IList<string> fields, Action<IList<Dictionary<string, string>>> successCallback, Action<string> failureCallback = null);
        void LinkDeviceAccountToFacebook(CredentialsRequest.MigrationStrategy_ migrationStrategy, Action requestFailedCallback = null);

        bool IsDeviceAccountLinkedToFacebook { get; }
        CredentialsPreview CredentialsPreview { get; }
        CredentialsResponse CredentialsResponse { get; }
    }
}
