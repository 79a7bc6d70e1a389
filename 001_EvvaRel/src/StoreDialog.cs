/*
 * Shows the in-game store. It picks the bundle for the store content: the default, or the bundle
 * of the first active timed promotion unless useDefaultStore is set. It also sets the sale banner
 * text. The contents are built either in coAnimateIn after one frame, or straight away in Start
 * when the dialog does not animate. coShowPackages shows Base, waits for ApplyStoreTreatment to
 * load the items and apply the promo group's styling, then animates in the base and turns on the
 * effects. A purchase stores the base credits in PlayerPrefs before it hands off to IAPPurchaser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;


public class StoreDialog : Dialog
{
	public bool useDefaultStore = false;
	private GameObject storeEffectBase;
	private SpriteDataReferences SprDataRefs;
	private const float GET_APP_STORE_INFO_TIMEOUT = 10.0f;
	public PromoStoreGroup group;
	public GameObject HelpButton;
	private string bundleName;

	protected override void Start()
	{
		// The default is set first. SetTimedPromo may replace it, and it must run before
		// ApplyStoreTreatment reads bundleName.
		bundleName = ConfigManager.Config.GetBundleForStore(ConfigManager.Config.BUNDLE_STORE_DEFAULT);

		var storeBase = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "Base");
		storeEffectBase = GameObjectUtils.GetChildGameObjectByName(storeBase, "StoreEffectPlacement");		
		if(storeEffectBase) {
			// The effect placement stays hidden until showEffects runs, after the contents have
			// loaded.
			storeEffectBase.SetActive(false);
		}
		SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_miscl_cha_ching, 0.5f);
		SetTimedPromo ();
		base.Start();

		// When animating, coAnimateIn builds the contents instead, so they are built exactly once
		// either way.
		if ( !shouldAnimateIn ) {
			BuildDialogContents();
		}
	}
		
	public void InitializeSpriteDataRefs(SpriteDataReferences sprDataRefs)
	{
		SprDataRefs = sprDataRefs;
	}

	protected override IEnumerator coAnimateIn()
	{
		yield return null; // allow one frame for initial rendering of animating cards
		BuildDialogContents();
	}	
		
	protected void showEffects()
	{
		if(storeEffectBase) {
			storeEffectBase.SetActive(true);
		}
	}

	protected override IEnumerator coAnimateOut()
	{
				SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);
		yield return StartCoroutine( Base_Dialog_coAnimateOut() );
	}

	private void SetTimedPromo ()
	{
		tk2dTextMesh saleText = bodyTransform.FindChild ("Base").FindChild ("SaleText").GetComponent<tk2dTextMesh> ();
		// If the active timedPromotion's bundle has content, go apply it to the store
		var timedPromotions = PromoManager.GetInstance().TimedPromoController.GetActiveTimedPromotion();
		// The first active timed promotion wins. useDefaultStore must be set before Start for it
		// to force the default bundle and banner.
		if(timedPromotions.Any() && !useDefaultStore)
		{
			var timedPromotion = timedPromotions.First();
			 bundleName = ConfigManager.Config.GetBundleForStore(timedPromotion.Group.BundleId);
			tk2dTextMeshUtils.SetText (saleText, Language.Get (timedPromotion.Group.SubTitleText).ToUpper ());
		} else {
			// The fallback banner text is a fixed string that is not passed through Language.Get.
			tk2dTextMeshUtils.SetText (saleText, "TODAY'S SPECIALS");
		}
	}


	public IEnumerator ApplyStoreTreatment()
	{
		bool useDownloadedStore = false;
		// Reset on each run so that a group from an earlier run is never applied.
		group = null;
		if ( bundleName != ConfigManager.Config.BUNDLE_STORE_DEFAULT ) {
			// Only a non-default bundle is queried. The callback takes the first entry of groups,
			// and group stays null when groups is null or empty.
			yield return AssetBundleManager.GetAssetFromBundle<PromoStoreData>( 
				bundleName, 
				"promostore", 
				(PromoStoreData storeScriptableObject) => {
				
				if(storeScriptableObject != null)
				{
					if(storeScriptableObject.groups != null)
					{
						group = storeScriptableObject.groups.FirstOrDefault();
					}
					
				}
				else
				{
					// A null asset switches the item list below to load from bundleName itself,
					// passing SprDataRefs.
					useDownloadedStore = true;
				}	
				
				});
		}

		
		// Registered on every run, even for the default bundle, so that dismissal turns off the
		// bundle's ref persistence.
		SetDismissedCallback( () => {
			
			
			AssetBundleManager.GetInstance().SetBundleRefPersistence(bundleName, false);

		});

		var itemList = bodyTransform.Find ("Base/ItemList").GetComponent<StoreItemList> ();
		if (!useDownloadedStore) {
			// Items come from the default bundle on this path, and the group only restyles the
			// dialog and sets up the help button.
			yield return StartCoroutine (itemList.coLoad (BuyProduct, ConfigManager.Config.GetBundleForStore(ConfigManager.Config.BUNDLE_STORE_DEFAULT)));
			if(group) {
				group.apply(transform);
				hookSetupHelpButton();
			} else {
				PSLog.LogError("Could not find active group in promostore for bundle["+bundleName+"] -> using default store");
			}
		} else {
			yield return StartCoroutine (itemList.coLoad (BuyProduct, bundleName, SprDataRefs));
		}
	}

	private void BuildDialogContents ()
	{
		StartCoroutine (coShowPackages ());
	}

	private void ClearDialogContents ()
	{
		bodyTransform.Find("Base").gameObject.SetActive(false);
		foreach (Transform packageItem in bodyTransform.Find("Base/ItemList")) {
			Destroy (packageItem.gameObject);
		}
	}

	private IEnumerator coShowPackages ()
	{
		bodyTransform.Find("Base").gameObject.SetActive(true);

		yield return StartCoroutine(ApplyStoreTreatment());

		// Animate in the Base dialog
		StartCoroutine( Base_Dialog_coAnimateIn() );

		showEffects ();
	}

	void BuyProduct (IapProduct product)
	{
		// The credit count is stored as an int under the BuyOffer key name before the purchase
		// starts.
		PlayerPrefs.SetInt (DorveRo.Analytics.TrackingCommon.BuyOffer.ToString(), (int)product.BaseCredits);
		SetShouldAnimateOut(false);
		IAPPurchaser.BuyCredits (product, null, null);
	}

	public void hookSetupHelpButton() {
		// The help button shows only with a group, a help dialog value and an assigned HelpButton.
		// It is hidden again if it has no ScalingButton, and clearing the old handlers first stops
		// repeated calls from stacking them.
		if(group != null && PromoStoreGroup.getValueForKey(group,StoreHookKey.eHelpButtonDialog) != null && HelpButton != null) {
			HelpButton.SetActive(true);
			var btn = HelpButton.GetComponent<ScalingButton>();
			if(btn != null) {
				btn.ClearButtonPressedEvent();
				btn.ButtonPressedEvent += helpButtonPressedHandler;
			} else {
				HelpButton.SetActive(false);
			}
		}
	}

	public void helpButtonPressedHandler(BaseButton button) {
		if (group != null) {
			string dialogPrefab = PromoStoreGroup.getValueForKey(group,StoreHookKey.eHelpButtonDialog);
			if(dialogPrefab != string.Empty) {
				try {
					// Placeholders load only when the callback receives a dialog. An exception
					// thrown while showing it is logged, and the help button is hidden.
					DialogManager.GetInstance().ShowDialogInAssetBundle("main",dialogPrefab,(Dialog d) => {
						if(d != null)
							StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(d.gameObject));
					});
				} catch(Exception e) {
					PSLog.LogError(e.Message);
					PSLog.LogError("Popup for HelpButton: Main/"+dialogPrefab+ " Could not be found. removeing help button");
					if(HelpButton != null)
						HelpButton.SetActive(false);
				}
			}
		}
	}
}
