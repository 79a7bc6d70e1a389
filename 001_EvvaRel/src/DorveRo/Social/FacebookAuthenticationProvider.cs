/*
 * Supplies authentication by Facebook access token: the factory methods read the token from the
 * FacebookManager singleton and build an instance holding it, which then adds an Authorization
 * header to requests or registers the user through UsersController. A "HasRegistered" flag kept in
 * PlayerPrefs links these paths: Register sets it, ClearSavedCredentials clears it, and on the
 * Facebook platform CreateRegistered returns null until it is set. Either factory method logs and
 * returns null when the token is null or empty.
 */
namespace DorveRo.Social
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;
    using DorveRo.Network;

    public class FacebookAuthenticationProvider
      : IAuthenticationProviderFactory,
        IAuthenticationProvider,
        IUserRegistrationProvider
    {

        private string facebookAccessToken;
        /// <summary>
        /// Built once in the public constructor as "Facebook " followed by the token, so a token
        /// "abc" gives "Facebook abc".
        /// </summary>
        private string header;

        internal FacebookAuthenticationProvider()
        {

        }

        public FacebookAuthenticationProvider(string facebookAccessToken)
        {
            this.facebookAccessToken = facebookAccessToken;
            header =
              string.Format("{0} {1}", "Facebook", facebookAccessToken);
        }

        public void AddHeaders(IDictionary<string, string> headers)
        {
            // On a Dictionary, Add throws if an "Authorization" key is already present, so the
            // passed headers should not already carry one.
            headers.Add("Authorization", header);
        }

        public IAuthenticationProvider CreateRegistered()
        {
            // On other platforms the flag is not checked, so a provider is built whenever a token
            // exists.
            if(AuthenticationUtils.ClientPlatform == PlatformType.Facebook && !HasRegistered)
            {
                return null;
            }
            string fbToken =
              ((FacebookManager)global::Singleton<IFacebookManager, FacebookManager>.Instance).AccessToken;
            if (!string.IsNullOrEmpty(fbToken))
            {
                return new FacebookAuthenticationProvider(fbToken);
            }
            Trace.TraceInformation("FacebookAuthenticationProvider can't " +
              "build a new instance because the access token is not " +
              "available.");
            return null;
        }

        public IUserRegistrationProvider CreateRegistrationProvider()
        {
            // if we're not on Facebook, don't provide this authentication provider.
            if (AuthenticationUtils.ClientPlatform != PlatformType.Facebook)
            {
                return null;
            }

            string fbToken =
              ((FacebookManager)global::Singleton<IFacebookManager, FacebookManager>.Instance).AccessToken;
            if (!string.IsNullOrEmpty(fbToken))
            {
                return new FacebookAuthenticationProvider(fbToken);
            }
            Trace.TraceInformation("FacebookAuthenticationProvider can't " +
              "build a new instance because the access token is not " +
              "available.");
            return null;
        }

        private bool HasRegistered
        {
            get
            {
                // A missing key reads as 0, so a fresh install counts as unregistered.
                return PlayerPrefs.GetInt("HasRegistered", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("HasRegistered", (value ? 1 : 0));
                // Save writes the flag to disk right away rather than waiting for the application
                // to exit.
                PlayerPrefs.Save();
            }
        }

        public IEnumerator Register(
          UsersController users,
          Action onComplete)
        {
            // The flag is set when the request enumerator is created, before any response arrives.
            HasRegistered = true;
            return Singleton<INetworkManager, NetworkManager>.Instance.
              PerformRequest(
                () => users.PutFacebookUser(facebookAccessToken),
                (transaction) =>
                {
                    // onComplete runs only from the success callback; on failure the error
                    // callback just logs a warning.
                    onComplete();
                },
                (transaction) =>
                {
                    Trace.TraceWarning("Registration failed. Maybe account has already migrated?");
                    return false;
                },
              false,
              true);
        }

        public void ClearSavedCredentials()
        {
            HasRegistered = false;
        }
    }
}
