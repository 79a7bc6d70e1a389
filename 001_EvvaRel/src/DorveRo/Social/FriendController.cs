/*
 * Fetches the logged-in player's Facebook friends through the Graph API and parses them on a
 * background task. The result is an id lookup, a name-sorted list and a word-indexed search tree.
 * RetrieveFacebookFriends hands the caller's parser ParseFacebookFriends as the step to run on the
 * response. Users added directly are kept in a separate store that survives each refresh and is
 * checked before friends.
 */
using Facebook.Unity;
using DorveRo.ResourceHandling;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorveRo.Social
{
	public class FriendController
	{
		/// <summary>
		/// Cleared when a parse starts and set only after the lists and search tree are in place,
		/// so anyone waiting on it sees complete data.
		/// </summary>
		public bool facebookFriendsReady;		
		public List<IFacebookUser> FacebookFriendsPlayingApp { get; private set; }


		public List<IFacebookUser> SortedFacebookFriends { get; private set; }

		private const string friendsEndPoint	 				= "/me/friends";
		private TernaryTreeSearch<long>						friendTreeSearch;
		private Regex friendMatchExpression = new Regex("\\w+");
		private Dictionary<long, IFacebookUser> facebookUsers 	= null;
		private Dictionary<long, IFacebookUser> facebookFriends = null;

		public FriendController()
		{
			facebookFriends 			= new Dictionary<long, IFacebookUser>();
			facebookUsers				= new Dictionary<long, IFacebookUser>();
			FacebookFriendsPlayingApp 	= new List<IFacebookUser>();
			SortedFacebookFriends		= new List<IFacebookUser>();
		}

		private void ClearControllerData()
		{
			facebookFriends = new Dictionary<long, IFacebookUser>();
			FacebookFriendsPlayingApp = new List<IFacebookUser>();
			SortedFacebookFriends = new List<IFacebookUser>();
		}

		private void ParseFacebookFriends(IDictionary<string, object> facebookData)
		{
			//Pull out all the facebook friends and add them to our list of friends playing the game			
			ThreadManager.RunAsync(() => {

				facebookFriendsReady = false;
				var friends = new Dictionary<long, IFacebookUser>();
				var friendsPlaying = new List<IFacebookUser>();

				ClearControllerData();

				// Without a "data" key the lists stay cleared and facebookFriendsReady stays
				// false.
				if(facebookData.ContainsKey("data"))
				{	
					var dataList = facebookData["data"] as List<object>;

					foreach(var data in dataList)
					{
						IFacebookUser user = new FacebookUserInfo(data);
						// Dictionary.Add throws on a repeated UserId, which ends the parse with
						// facebookFriendsReady still false.
						friends.Add(user.UserId, user);
						// Every entry goes into this list, so FacebookFriendsPlayingApp and
						// SortedFacebookFriends end up as the same sorted list instance.
						friendsPlaying.Add(user);
					}

					Trace.TraceInformation (string.Format ("{0} Facebook friends found", friends.Count));

					Trace.TraceInformation("Populating the ternary tree search with friend names");
					friendsPlaying.Sort((userA, userB) => {return String.Compare(userA.Name, userB.Name);});
					SortedFacebookFriends = friendsPlaying;
					FacebookFriendsPlayingApp = friendsPlaying;
					facebookFriends = friends;

					PopulateFriendSearchTree(FacebookFriendsPlayingApp);

					facebookFriendsReady = true;
				}
				else
				{
					Trace.TraceError("No Facebook friend data");
				}
			});
		}

		private void PopulateFriendSearchTree(IEnumerable <IFacebookUser> friendList)
		{
			// The tree is built in a local and assigned at the end, so friendTreeSearch never
			// holds a half-filled tree.
			var searchTree = new TernaryTreeSearch<long>();

			string name = String.Empty;
			long userId = -1;

			foreach(IFacebookUser user in friendList)
			{
				if(user == null)
					continue;

				name = user.Name;
				userId = user.UserId;

				var matches = friendMatchExpression.Matches(name);

				foreach (Match match in matches)
				{
					if (!match.Success)
						continue;

					// Each run of word characters becomes its own key for the user's id, so
					// "Ann-Marie Lee" adds "Ann", "Marie" and "Lee" for the same id.
					searchTree.Add(match.Value, userId);
				}
			}

			friendTreeSearch = searchTree;
		}

		public void RetrieveFacebookFriends(Action <IGraphResult, Action<IDictionary<string, object>>> parseResult)
		{
			// Nothing is requested when no one is logged in; the caller's parseResult gets the raw
			// result and decides whether to pass its data on to ParseFacebookFriends.
			if(FB.IsLoggedIn)
				FB.API(friendsEndPoint, HttpMethod.GET, 
			   		(IGraphResult) => parseResult(IGraphResult, ParseFacebookFriends),
	    			new Dictionary<string, string>{ { "access_token", AccessToken.CurrentAccessToken.TokenString } });
		}

		/// <summary>
		/// Up to howMany different friends, picked at random from those playing the game; all of
		/// them, in random order, when there are fewer.
		/// </summary>
		public List<IFacebookUser> GetRandomFacebookFriendForInvite(int howMany)
		{
			// Picks are removed from a copy, so FacebookFriendsPlayingApp is untouched; a howMany
			// of zero or less returns an empty list.
			List<IFacebookUser> pool = new List<IFacebookUser>(FacebookFriendsPlayingApp);
			List<IFacebookUser> picked = new List<IFacebookUser>();
			System.Random random = new System.Random();
			while (picked.Count < howMany && pool.Count > 0)
			{
				int index = random.Next(pool.Count);
				picked.Add(pool[index]);
				pool.RemoveAt(index);
			}
			return picked;
		}

		public IFacebookUser GetFacebookFriend(long fbUserId)
		{

			if(facebookFriends.ContainsKey(fbUserId))
				return facebookFriends[fbUserId];

			return null;

		}

		public IFacebookUser GetFacebookUser(long fbUserId)
		{
			// Directly added users are checked before friends, so they win when an id appears in
			// both.
			if(facebookUsers.ContainsKey(fbUserId))
				return facebookUsers[fbUserId];

			if (facebookFriends.ContainsKey (fbUserId))
				return facebookFriends [fbUserId];
			
			return null;
		}

		public void AddFacebookUser(IFacebookUser user)
		{
			// The first user stored for an id is kept, and later ones with the same id are
			// ignored.
			if(!facebookUsers.ContainsKey(user.UserId))
				facebookUsers.Add(user.UserId, user);
		}

	}
}
