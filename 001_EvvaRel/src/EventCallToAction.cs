/// <summary>
/// Where an event promo's accept button takes the player. The order matches the call-to-action
/// id list of PromoBlockerController, which casts a list index to this enum.
/// </summary>
public enum EventCallToAction
{
	Dismiss,
	Game,
	Journey,
	Rewards,
	Store,
	Download
}
