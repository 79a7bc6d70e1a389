/*
 * Authenticates requests with an email address and password, and also serves as the factory that
 * restores those credentials from PlayerPrefs. A factory instance's Create reads the stored pair
 * and builds a configured provider, or returns null if either value is missing. A configured
 * provider computes its Authorization header value once, at construction, and adds it with the
 * device profile headers to each request. It can also save or clear its credentials in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
namespace DorveRo.Network
{
	internal class EmailAuthenticationProvider : IAuthenticationProvider, IAuthenticationProviderFactory
	{
		const string SCHEME_PREFIX = "email";
		const string EMAIL_ADDRESS_KEY = "user_username";
		const string PASSWORD_KEY = "user_password";
		string AuthenticationHeaderValue { get; set; }
		DeviceProfile DeviceProfile { get; set; }
		string EmailAddress { get; set; }
		string Password { get; set; }
		internal EmailAuthenticationProvider()
		{
		}
		public EmailAuthenticationProvider(string emailAddress, string password,
			DeviceProfile deviceProfile)
		{
			// The header value is fixed here, so later changes to EmailAddress or Password would
			// not reach AddHeaders.
			AuthenticationHeaderValue = GetAuthenticationHeaderValue(
				emailAddress, password);
			DeviceProfile = deviceProfile;
			EmailAddress = emailAddress;
			Password = password;
		}
		public AuthenticationType AuthenticationType
		{
			get { return AuthenticationType.Email; }
		}
		public void AddHeaders(IDictionary<string, string> headers)
		{
			// Add throws if the dictionary already holds an "Authorization" key.
			headers.Add("Authorization", AuthenticationHeaderValue);
			AuthenticationUtils.AddDeviceProfileHeaders(DeviceProfile, headers);
		}
		public void ClearSavedCredentials()
		{
			ClearCredentialsStatic();
		}
		public static void ClearCredentialsStatic()
		{
			PlayerPrefs.DeleteKey(EMAIL_ADDRESS_KEY);
			PlayerPrefs.DeleteKey(PASSWORD_KEY);
			// Save writes the deletions to disk now instead of waiting for the application to
			// quit.
			PlayerPrefs.Save();
		}
		public IAuthenticationProvider Create(DeviceProfile deviceProfile)
		{
			string emailAddress = RetrieveEmailAddress();
			// PlayerPrefs.GetString returns an empty string for a missing key, so this check also
			// catches credentials that were never stored.
			if (string.IsNullOrEmpty(emailAddress))
			{
				Trace.TraceInformation("No stored email address found.");
				return null;
			}
			string password = RetrievePassword();
			if (string.IsNullOrEmpty(password))
			{
				Trace.TraceInformation("No stored password found.");
				return null;
			}
			return new EmailAuthenticationProvider(emailAddress, password, deviceProfile);
		}
		public void OnInitialized(Action cb)
		{
			// If it's email, then we're ready to roll when the client is ready to roll.
			cb();
		}
		public static string GetUsername(string emailAddress)
		{
			return string.Format("{0}-{1}", SCHEME_PREFIX, emailAddress);
		}
		public void SaveCredentials()
		{
			StoreEmailAddress(EmailAddress);
			StorePassword(Password);
		}
		private string GetAuthenticationHeaderValue(string emailAddress, string password)
		{
			return AuthenticationUtils.GetAuthorizationHeaderValue(
				GetUsername(emailAddress), password);
		}
		private static void StoreEmailAddress(string emailAddress)
		{
			PlayerPrefs.SetString(EMAIL_ADDRESS_KEY, emailAddress);
			PlayerPrefs.Save();
		}
		private static void StorePassword(string password)
		{
			PlayerPrefs.SetString(PASSWORD_KEY, password);
			PlayerPrefs.Save();
		}
		private static string RetrieveEmailAddress()
		{
			return PlayerPrefs.GetString(EMAIL_ADDRESS_KEY);
		}
		private static string RetrievePassword()
		{
			return PlayerPrefs.GetString(PASSWORD_KEY);
		}
		public class Exception : System.ApplicationException
		{
			public Exception(string message) : base(message)
			{
			}
		}
	}
}
