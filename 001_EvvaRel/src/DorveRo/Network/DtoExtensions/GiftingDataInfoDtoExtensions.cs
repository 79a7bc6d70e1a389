/*
 * Formats a gifting data record's token and credit value into a tab-indented debug string through
 * a plain static call, not an extension method.
 */
namespace DorveRo.Network.DtoExtensions
{
    using DorveRo.Network.Models;

    public static class GiftingDataInfoDtoExtensions
    {

        private readonly static string toStringFormat = "\t\tGiftingToken: {0}, \n \t\tCreditsValue: {1} \n";

        public static string ToString(GiftingDataInfo giftingDataInfo)
        {
            return string.Format(toStringFormat, giftingDataInfo.GiftingToken, giftingDataInfo.CreditsValue);
        }
    }
}
