/*
 * Contract for a friend's challenge progress: identifiers, level, total and per-tier star counts,
 * and a writable name, plus texture cleanup and a call that builds a challenge name.
 */
using System;

namespace DorveRo.Network {
    public interface IStripFriend {
        int ChallengeId { get; }
        int Level { get; }
        long FacebookId { get; }
        int StarsCompleted { get; }
        string FriendName { get; set; }
        int BronzeStarsCompleted { get; }
        int SilverStarsCompleted { get; }
        int GoldStarsCompleted { get; }
        
        void ClearTextureData();

        String GetFullChallengeName();
    }
}
