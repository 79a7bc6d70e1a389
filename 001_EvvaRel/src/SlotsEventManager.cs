/*
 * Raises static slot-spin events: each On method invokes its event directly. Every event starts
 * with an empty lambda that outside code cannot unsubscribe, so it stays non-null and can be
 * invoked with no null check; handlers run in subscription order after the empty one.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

public class SlotsEventManager : EventManager
{
	public delegate void SpinButtonPressedHandler();
	public delegate void SpinCompleteHandler(ISpinResult spinResult);
	public delegate void SpinStartHandler();

	// Events start with an empty handler so they can always be invoked
	public static event SpinButtonPressedHandler SpinButtonPressed = () => { };
	public static event SpinCompleteHandler SpinComplete = (spinResult) => { };
	public static event SpinStartHandler SpinStart = () => { };

	public static SlotsEventManager GetInstance()
	{
		return GetInstance<SlotsEventManager, EventManager>(ref instance);
	}

	public static void OnSpinButtonPressed()
	{
		SpinButtonPressed();
	}

	public static void OnSpinComplete(ISpinResult spinResult)
	{
		SpinComplete(spinResult);
	}

	public static void OnSpinStart()
	{
		SpinStart();
	}
}
