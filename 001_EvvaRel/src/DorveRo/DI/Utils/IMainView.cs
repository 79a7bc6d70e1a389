/*
 * Declares the main view: events for when the HUD is shown or hidden, enumerators that show, hide
 * or toggle HUD items by type, store display, and promo banner and VIP button insertion that hand
 * back the created object through callbacks. It also exposes the bonus controllers, the level
 * meter and the chip and loyalty claims.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorveRo.DI.Utils
{
	public interface IMainView
	{
		event EventHandler OnHUDShown;
		event EventHandler OnHUDHidden;

		void AddPromoBanner(Action<GameObject> completionCallback);
		void DisplayStore(string source, Action onCloseCallback = null, bool showDefaultStore = false);
		void ResetMeters();
		void AddVIPButton(GameObject prefab, Action<GameObject> completionCallback);
		IEnumerator ToggleMainViewHudItemsOfType(MainViewHUDItem.Type type);
		IEnumerator ShowMainViewHUDItems();
		IEnumerator HideMainViewHUDItems();

		ScalingButton VIPButton { get; }
		IVIPEventController HourlyBonusController { get; }
		IVIPEventController DailyBonusController { get; }

		void RegisterMainViewAssetsLoadedCallback(Action onComplete);

		LevelMeter GetLevelMeter();
		long AddChipClaim(long value);
		long AddLoyaltyClaim(long value);
	}
}
