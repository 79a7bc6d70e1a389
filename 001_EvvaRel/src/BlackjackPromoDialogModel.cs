/// <summary>
/// The blackjack cross-promo dialog's store links; the config entry has the same shape as the
/// garvetra promo's ("Info": IosURL, AmazonURL, AndroidURL, Percent).
/// </summary>
public class BlackjackPromoDialogModel : GarvetraPromoDialogModel
{
}
