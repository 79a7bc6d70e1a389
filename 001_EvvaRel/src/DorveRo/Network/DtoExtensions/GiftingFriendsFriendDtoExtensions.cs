/*
 * Formats one giftable friend's FacebookId and Level into a single debug line, using the format
 * held in a constant.
 */
namespace DorveRo.Network.DtoExtensions
{
    using DorveRo.Network.Models;

    public static class GiftingFriendsFriendDtoExtensions
    {
        private const string toStringFormat = "GiftingFriend.cs FacebookID is : {0}, level is: {1}";
        public static string ToString(this GiftingFriends.Friend friend)
        {
            return string.Format(toStringFormat, friend.FacebookId, friend.Level);
        }
    }
}
