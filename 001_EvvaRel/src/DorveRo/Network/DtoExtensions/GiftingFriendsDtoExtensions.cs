/*
 * Builds a readable listing of the friends in a GiftingFriends response, with one line per friend.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System.Text;

    using DorveRo.Network.Models;

    public static class GiftingFriendsDtoExtensions
    {
        public static string ToString(this GiftingFriends giftingFriends)
        {
            // A null or empty friend list yields a fixed message instead of an empty string.
            if (giftingFriends.Friends == null || giftingFriends.Friends.Count == 0)
            {
                return "No giftable friends have been found on the server!";
            }
            StringBuilder giftingFriendsStringBuilder = new StringBuilder();
            foreach (var friend in giftingFriends.Friends)
            {
                // Each line is whatever the friend object's own ToString returns.
                giftingFriendsStringBuilder.AppendLine(friend.ToString());
            }
            return giftingFriendsStringBuilder.ToString();
        }
    }
}
