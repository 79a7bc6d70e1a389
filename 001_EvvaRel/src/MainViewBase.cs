/*
 * Declares the abstract contract a main view must fulfil: a back button override that can be set,
 * tried and cancelled, plus the store and play-on-social dialogs. It also covers chip and loyalty
 * claims, level and HUD meters, bezier targets for chip, loyalty and experience effects, and the
 * promo and VIP buttons. HUD items can be hidden, shown, enabled or toggled by type, each as a
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class MainViewBase : ViewController
{
    /// <summary>
    /// Chooses which HUD group UpdateMainViewHUDItems refreshes. eAll, the default, selects every
    /// group rather than a single one.
    /// </summary>
    public enum eHudItemType
    {
        eExperience,
        eLoyalty,
        eChips,
		eAll
    };

	public abstract void CancelBackButtonOverride();
	public abstract void DisplayStore(string source, Action onCloseCallback = null, bool showDefaultStore = false);
	public abstract void ResetMeters();
	public abstract void SetBackButtonOverride(Action<object> backButtonDelegate, object callbackData = null, string buttonText = "");
	public abstract bool TryActivateBackButtonOverride();
    public abstract long AddChipClaim(long value);
    public abstract long AddLoyaltyClaim(long value);
    public abstract MainViewHUDItem GetBackButton();
	public abstract LevelMeter GetLevelMeter();
    public abstract MainViewHUDItem GetHourlyBonus();
    public abstract void DisplayPlayOnFB(string source, Action<Dialog> loadedCallback = null);

    public abstract GameObject GetChipsBezierTarget();
    public abstract GameObject GetLoyaltyBezierTarget();
    public abstract GameObject GetXpBezierTarget();
    public abstract void UpdateMainViewHUDItems(eHudItemType updateOnly = eHudItemType.eAll);
    public abstract IEnumerator HideMainViewHUDItems();
    public abstract IEnumerator EnableMainViewHudItemsOfType(MainViewHUDItem.Type type);
    public abstract IEnumerator ToggleMainViewHudItemsOfType(MainViewHUDItem.Type type);
    public abstract IEnumerator ShowMainViewHUDItems();
    public abstract void AddPromoBanner(Action<GameObject> completionCallback);
    public abstract void AddVIPButton(GameObject prefab, Action<GameObject> completionCallback);
}
