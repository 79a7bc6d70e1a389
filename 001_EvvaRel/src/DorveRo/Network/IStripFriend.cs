/*
 * A friend entry with challenge and level data, star counts per tier, a settable name, texture
 * cleanup and the full challenge name.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
	public interface IStripFriend
	{
		int ChallengeId { get; }
		long FacebookId { get; }
		int Level { get; }
		int StarsCompleted { get; }
		string FriendName { get; set; }
		int  BronzeStarsCompleted { get; }
		int  SilverStarsCompleted { get; }
		int  GoldStarsCompleted { get; }
		void ClearTextureData();
		string GetFullChallengeName();
	}
}
