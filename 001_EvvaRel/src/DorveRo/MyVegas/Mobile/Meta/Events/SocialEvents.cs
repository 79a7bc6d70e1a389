/*
 * String constants naming social events, shared by the code that raises them and the code that
 * listens for them.
 */
namespace DorveRo.MyVegas.Mobile.Meta.Events
{
	public class SocialEvents
	{
		public const string getAllFriendsEvent		= "GetFriends";
		/// <summary>
		/// Field names and values differ here (getFriendEvent holds "RetrieveFriend"), so search by
		/// value when matching listeners.
		/// </summary>
		public const string getFriendEvent			= "RetrieveFriend";
		public const string handleFacebookResult	= "HandleFacebookResult";
		public const string handleFacebookFriendsListParsed	= "FacebookResultsParsed";
		public const string getSuggestedFriends		= "GetSuggestedFriends";
		public const string onSuggestedFriendsReceived = "SuggestedFriendsReceived";
	}
}
