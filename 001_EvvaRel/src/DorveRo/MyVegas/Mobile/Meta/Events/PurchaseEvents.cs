/*
 * Holds one string constant naming the purchase-confirm event.
 */
namespace DorveRo.MyVegas.Mobile.Meta.Events
{
	public class PurchaseEvents
	{
		public const string successDialogueConfirm	= "PurchaseSuccessConfirm";
	}
}
