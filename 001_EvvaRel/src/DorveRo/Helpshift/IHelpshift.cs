/*
 * Declares the help-desk integration: FAQ setup, remote-notification handling and callbacks that
 * take strings. OnIoCInit carries Ninject's Inject attribute, so the container calls it with a VIP
 * controller.
 */
namespace DorveRo.Helpshift
{
	public interface IHelpshift
	{
		void InitializeFAQ();
		void HandleRemoteNotification(string issueId);

		void helpshiftSessionBegan(string message);

		void alertToRateAppAction(string result);

		void didReceiveNotificationCount(string count);
		void didReceiveInAppNotificationCount(string count);

		void updateMetaData(string someString);

		void newConversationStarted(string message);

		void userRepliedToConversation(string newMessage);

		[Ninject.Inject]
		void OnIoCInit(VIPController vip);
	}
}
