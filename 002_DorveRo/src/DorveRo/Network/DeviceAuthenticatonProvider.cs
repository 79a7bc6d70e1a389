/*
 * Authenticates a device account with Basic credentials: the username is "device-" plus the device
 * ID, and the password, kept in PlayerPrefs, comes from the server. As a factory, CreateRegistered
 * returns a provider only once a password is stored. CreateRegistrationProvider returns a provider
 * even without one, and its Register call posts the device user and then saves the returned
 * password, rebuilding the header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network.Models;
using UnityEngine;

using Trace = System.Diagnostics.Trace;

namespace DorveRo.Network
{
    public class DeviceAuthenticatonProvider : IAuthenticationProvider, IAuthenticationProviderFactory, IUserRegistrationProvider
    {
        private const string SCHEME_PREFIX = "device";
        private const string PASSWORD_KEY = "user_password";

        /// <summary>
        /// The header is built in the constructor and rebuilt in SaveCredentials, and AddHeaders
        /// only reads it; the parameterless constructor leaves all three fields null.
        /// </summary>
        private string header;
        private string password;
        private string deviceId;

        public DeviceAuthenticatonProvider()
        {
        }

        public DeviceAuthenticatonProvider(string currentDeviceId, string password)
        {
            this.deviceId = currentDeviceId;
            this.header = GetAuthenticationHeaderValue(currentDeviceId, password);
            this.password = password;
        }

        void IAuthenticationProvider.ClearSavedCredentials()
        {
            ClearSavedCredentials();
        }

        public void AddHeaders(IDictionary<string, string> headers)
        {
            // Uses Add, so the headers must not already hold Authorization.
            headers.Add(AuthenticationUtils.AuthorizationHeaderKey, this.header);
        }

        public static void ClearSavedCredentials()
        {
            ClearStoredPassword();
        }

        public IAuthenticationProvider CreateRegistered()
        {
            string password = RetrievePassword();

            // GetString returns an empty string for a missing key, so no saved password leads to
            // null here.
            if (string.IsNullOrEmpty(password))
            {
                Trace.TraceInformation("No stored password found.");
                return null;
            }

            string userDeviceId = AuthenticationUtils.GetDeviceId();
            return new DeviceAuthenticatonProvider(userDeviceId, password);
        }

        public IUserRegistrationProvider CreateRegistrationProvider()
        {
            string userDeviceId = AuthenticationUtils.GetDeviceId();
            string password = RetrievePassword();
            // The password may still be empty before registration; Register replaces both it and
            // the header through SaveCredentials.
            return new DeviceAuthenticatonProvider(userDeviceId, password);
        }

        public static string GetUsername(string currentDeviceId)
        {
            // Example: device ID "abc123" gives the username "device-abc123".
            return string.Format("{0}-{1}", SCHEME_PREFIX, currentDeviceId);
        }

        void SaveCredentials(string password)
        {
            this.password = password;
            header = GetAuthenticationHeaderValue(deviceId, password);
            StorePassword(this.password);
        }

        string GetAuthenticationHeaderValue(string currentDeviceId, string password)
        {
            var username = GetUsername(currentDeviceId);
            return AuthenticationUtils.GetAuthorizationHeaderValue(username, password);
        }

        static void ClearStoredPassword()
        {
            PlayerPrefs.DeleteKey(PASSWORD_KEY);
            PlayerPrefs.Save();
        }

        static void StorePassword(string password)
        {
            PlayerPrefs.SetString(PASSWORD_KEY, password);
            PlayerPrefs.Save();
        }

        static string RetrievePassword()
        {
            return PlayerPrefs.GetString(PASSWORD_KEY);
        }

        /// <summary>
        /// The first lambda builds the request and reads both IDs only when it runs. On success,
        /// the response password is saved before onComplete runs. The error callback returns false
        /// for every error.
        /// </summary>
        public IEnumerator Register(UsersController users, Action onComplete)
        {
            INetworkManager networkManager = Singleton<INetworkManager, NetworkManager>.Instance;

            return networkManager.PerformRequest(
                () =>
                {
                    string currentDeviceId = AuthenticationUtils.GetDeviceId();
                    string advertisingId = AuthenticationUtils.GetDeviceAdId();
                    return users.PostDeviceUser(currentDeviceId, advertisingId);
                },
                (transaction) =>
                {
                    var operation = transaction as Transaction<DeviceAccountCredentials>;
                    SaveCredentials(operation.Response.Password);
                    onComplete();
                },
                (error) => { return false; }
            );
        }
    }
}
