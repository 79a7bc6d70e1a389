namespace DorveRo.MyVegas.Mobile.Network.Models
{
	using DorveRo.Network;
	using DorveRo.Network.DtoExtensions.Strip;
	using System.Diagnostics;
	using UnityEngine;

	/// <summary>
	/// Strip friend.
	/// </summary>
	public class StripFriend : DorveRo.Network.Models.StripFriend, IStripFriend
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DorveRo.MyVegas.Mobile.Network.Models.StripFriend"/> class.
		/// </summary>
		/// <param name="stripFriend">Strip friend.</param>
		public StripFriend(DorveRo.Network.Models.StripFriend stripFriend)
		{
			// Copies every field from the base model. A field added to the base must also be added
			// here.
			ChallengeId = stripFriend.ChallengeId;
			ChallengeTitleLocKey = stripFriend.ChallengeTitleLocKey;
			FacebookId = stripFriend.FacebookId;
			Level = stripFriend.Level;
			StarsCompleted = stripFriend.StarsCompleted;
			// The list reference is shared, not copied.
			StarsCompletedTotals = stripFriend.StarsCompletedTotals;
			ZoneChallengeIndex = stripFriend.ZoneChallengeIndex;
			// The image starts empty and is filled in later.
			FriendProfileImage = null;
			FriendName = string.Empty;
		}

		/// <summary>
		/// Gets the friend profile image.
		/// </summary>
		/// <value>The friend profile image.</value>
		public Texture2D FriendProfileImage { get; private set; }

		/// <summary>
		/// Gets or sets the name of the friend.
		/// </summary>
		/// <value>The name of the friend.</value>
		public string FriendName { get; set; }

		/// <summary>
		/// Gets the bronze stars completed.
		/// </summary>
		/// <value>The bronze stars completed.</value>
		public int BronzeStarsCompleted => StarsCompletedTotals.Count >= 1 ? StarsCompletedTotals[0] : 0;

		/// <summary>
		/// Gets the silver stars completed.
		/// </summary>
		/// <value>The silver stars completed.</value>
		public int SilverStarsCompleted => StarsCompletedTotals.Count >= 2 ? StarsCompletedTotals[1] : 0;

		/// <summary>
		/// Gets the gold stars completed.
		/// </summary>
		/// <value>The gold stars completed.</value>
		public int GoldStarsCompleted => StarsCompletedTotals.Count >= 3 ? StarsCompletedTotals[2] : 0;

		/// <summary>
		/// Logs the friend data.
		/// </summary>
		public void LogFriendData()
		{
			Trace.TraceInformation($"[StripFriend] - Friend - {FriendName} FB ID:{FacebookId} Level - {Level} HighestChallengeId -{ChallengeId} Stars Completed - {StarsCompleted} Bronze Stars - {BronzeStarsCompleted} Silver Stars - {SilverStarsCompleted} Gold Stars - {GoldStarsCompleted}");
		}

		/// <summary>
		/// Clears the texture data.
		/// </summary>
		public void ClearTextureData()
		{
			this.FriendProfileImage = null;
		}

		/// <summary>
		/// Gets the full name of the challenge.
		/// </summary>
		/// <returns>The full challenge name.</returns>
		public string GetFullChallengeName()
		{
			// The number and name come from extension methods on strings.
			return this.ZoneChallengeIndex.GetChallengeStreetNumber() + " " + this.ChallengeTitleLocKey.GetChallengeStreetName();
		}

		#region IStripFriend Properties

		/// <summary>
		/// Explicit interface members forward to the base properties.
		/// </summary>
		int IStripFriend.ChallengeId { get { return this.ChallengeId; } }
		long IStripFriend.FacebookId { get { return this.FacebookId; } }
		int IStripFriend.Level { get { return this.Level; } }
		int IStripFriend.StarsCompleted { get { return this.StarsCompleted; } }

		#endregion IStripFriend Properties
	}
}
