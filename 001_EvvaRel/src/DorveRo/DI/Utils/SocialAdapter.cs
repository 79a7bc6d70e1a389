/*
 * Adapts the Facebook manager singleton to ISocialManager. The constructor subscribes to the
 * singleton's login and logout callbacks, which are relayed as EventHandler events with this
 * adapter as sender. Dispose removes those subscriptions.
 */
using DorveRo.Social;
using System;

namespace DorveRo.DI.Utils {
    public class SocialAdapter : IDisposable, ISocialManager {
       
        private IFacebookManager _facebookManager;

        public SocialAdapter() {
            Singleton<IFacebookManager, FacebookManager>.Instance.OnLogin  += FacebookLogin;
            Singleton<IFacebookManager, FacebookManager>.Instance.OnLogout += FacebookLogout;
        }

        public event EventHandler OnLogin;
        public event EventHandler OnLogout;
        
        private object objectLock = new object();
        /// <summary>
        /// These explicit interface accessors add and remove handlers under a lock; subscribing
        /// through the public events skips that lock.
        /// </summary>
        event EventHandler ISocialManager.OnLogin {
            add { lock (objectLock) { OnLogin += value; } }
            remove { lock (objectLock) { OnLogin -= value; } }
        }
        event EventHandler ISocialManager.OnLogout {
            add { lock (objectLock) { OnLogout += value; } }
            remove { lock (objectLock) { OnLogout -= value; } }
        }

        public bool IsLoggedIntoFacebook {
            get { return Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn; }
        }

        /// <summary>
        /// Without this call the singleton keeps a reference to the adapter, so the adapter stays
        /// alive and keeps relaying events.
        /// </summary>
        public void Dispose() {
            Singleton<IFacebookManager, FacebookManager>.Instance.OnLogin  -= FacebookLogin;
            Singleton<IFacebookManager, FacebookManager>.Instance.OnLogout -= FacebookLogout;
        }

        private void FacebookLogin() {
            // The event is null when there are no subscribers, so this check avoids a
            // NullReferenceException.
            if(OnLogin != null) {
                OnLogin(this, new EventArgs());
            }
        }

        private void FacebookLogout() {
            if(OnLogout != null) {
                OnLogout(this, new EventArgs());
            }
        }
    }
}
