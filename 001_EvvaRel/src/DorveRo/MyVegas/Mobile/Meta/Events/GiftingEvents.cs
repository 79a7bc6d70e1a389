/*
 * Defines string constants naming gifting events and flags, so code that raises an event and code
 * that listens for it can share one spelling instead of repeating literals.
 */
namespace DorveRo.MyVegas.Mobile.Meta.Events
{
	public class GiftingEvents
	{
		/// <summary>
		/// These are const, so each value is copied into every caller at compile time, and changing
		/// one means rebuilding any assembly that uses it.
		/// </summary>
		public const string giftEnabledFlag			= "GiftingEnabledFlag";
		public const string giftingFlowStart		= "GiftingFlowStart";
		public const string giftingFlowEnd			= "GiftingFlowEnd";
		public const string sendGift				= "SendGiftAppRequest"; // Event to send an app request
		public const string receivedGift			= "ReceivedGiftInbox";
		public const string sendGiftSuccess			= "SendGiftSuccess";
		public const string sendGiftFailure			= "SendGiftFailure";
		public const string sendDialogueInit		= "SendDialogInit";
		public const string getFBAppRequests		= "GetFBAppRequests";
	}
}
