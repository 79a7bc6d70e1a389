// Stands in for the Helpshift support SDK (namespace Helpshift) as HelpshiftManager calls it. It
// reaches no service: it keeps what it is sent (the user, the FAQ settings shown, the push issues
// handed to it) and shows nothing.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		private static readonly HelpshiftSdk instance = new HelpshiftSdk();
		private readonly List<Dictionary<string, object>> faqsShown = new List<Dictionary<string, object>>();
		private readonly List<string> pushNotifications = new List<string>();

		public static HelpshiftSdk getInstance()
		{
			return instance;
		}

		public bool IsInstalled { get; private set; }
		public string UserName { get; private set; }
		public string UserEmail { get; private set; }
		public string UserIdentifier { get; private set; }
		public IList<Dictionary<string, object>> FaqsShown { get { return faqsShown; } }
		public IList<string> PushNotifications { get { return pushNotifications; } }

		public void install()
		{
			IsInstalled = true;
		}

		public void setNameAndEmail(string name, string email)
		{
			UserName = name;
			UserEmail = email;
		}

		public void setUserIdentifier(string identifier)
		{
			UserIdentifier = identifier;
		}

		public void showFAQs(Dictionary<string, object> config)
		{
			faqsShown.Add(new Dictionary<string, object>(config));
		}

		public void handlePushNotification(string issueId)
		{
			pushNotifications.Add(issueId);
		}
	}
}
