/*
 * Shows a single chip-pack offer for one IapProduct. Initialize fills in chip amount, price, bonus
 * percent and a countdown, wires the buy button and logs view analytics. Pressing buy hands the
 * product to IAPPurchaser.BuyCredits, and a completed purchase is reported to
 * SinglePurchasePackController. A background image can be supplied as base64 data and replaces the
 * default frame once Initialize has found the child objects. Closing without a purchase attempt
 * runs the caller's close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Segmentation;
using DorveRo.Utilities;

public class SinglePurchasePackDialog : Dialog 
{
	public GameObject ChipsAmountObject;
	public GameObject ChipsIconObject;
	public GameObject PriceAmountObject;
	public GameObject TimerTextObject;
	public GameObject BuyButtonObject;
	public GameObject PackageBonusTextObject;
	SpriteRenderer BackgroundImage;
	GameObject DialogFrame;
	GameObject DefaultTopBackground;
	GameObject DefaultBottomBackground;
	GameObject DefaultInnerBackground;

	/// <summary>
	/// The offered product; when it is null, BuyProduct closes the dialog instead of buying.
	/// </summary>
	IapProduct FirstPayerProduct;

	string BiSource;

	Action OnCloseWithoutPurchase;

	/// <summary>
	/// Set when buy is pressed, even if the purchase later fails or is cancelled, so OnClose then
	/// skips OnCloseWithoutPurchase.
	/// </summary>
	bool purchaseAttempted = false;

	/// <summary>
	/// Each referenced object goes through ValidateGameObject, so a missing one only logs a warning
	/// and its part is skipped. The background children are looked up last, and the background
	/// coroutine waits for them.
	/// </summary>
	public void Initialize(IapProduct product, string bisource, Action OnCloseWithoutPurchase = null)
	{
		FirstPayerProduct = product;
		BiSource = bisource;
		purchaseAttempted = false;
		this.OnCloseWithoutPurchase = OnCloseWithoutPurchase;

        if (ValidateGameObject(TimerTextObject)){
            TimerTextObject.SetActive(true);
            // The countdown starts from the controller's remaining time and calls expired, which
            // closes the dialog.
            var timer = TimerTextObject.AddComponent<TimerText>();
            var time  = SinglePurchasePackController.Instance.GetTimeRemaining();
            Trace.TraceInformation("Initialize, Time Remaining: " + time);
            timer.Initialize(time, expired);
        }

		if(ValidateGameObject(BuyButtonObject)) {
			ScalingButton buyButton = BuyButtonObject.GetComponent<ScalingButton>();
			buyButton.ButtonPressedEvent += BuyProduct;
		}

		if(ValidateGameObject(ChipsAmountObject) && ValidateGameObject(ChipsIconObject)) {
			float numberOffset;
			// Keeps the icon aligned as the text width changes: with a half-width of 1.0 before
			// and 1.5 after, the offset is -0.5, so the icon moves 0.5 to the right.
			numberOffset = ChipsAmountObject.GetComponent<Renderer>().bounds.extents.x;
			tk2dTextMeshUtils.SetText(ChipsAmountObject.GetComponent<tk2dTextMesh>(), NumberFormatter.FormatNumber(product.CreditsTotal, NumberFormatter.FORMATTING.SHORT, 2));
            ChipsIconObject.transform.position += Vector3.left * (numberOffset - ChipsAmountObject.GetComponent<Renderer>().bounds.extents.x);
		}

		if(ValidateGameObject(PriceAmountObject)) {
			tk2dTextMeshUtils.SetText(PriceAmountObject.GetComponent<tk2dTextMesh>(), "ONLY " + product.FormattedPrice + " USD");
		}

		if(ValidateGameObject(PackageBonusTextObject)) {
			tk2dTextMesh bonusText = PackageBonusTextObject.GetComponent<tk2dTextMesh>();
            int percent = product.BonusCreditsPercent;
			// A BonusCreditsPercent of 25 shows as "25%" over "BONUS".
			tk2dTextMeshUtils.SetText(bonusText, percent.ToString() + "%\n BONUS");
		}

		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.SinglePurchaseDialogView),new Dictionary<string, string> {
            { "st3", BiSource },
        }, new Dictionary<string,string> {
            { "DecoType", ((int)product.DecorationType).ToString() },
            { "ChipAmount", product.CreditsTotal.ToString() }
        });
        LeanplumManager.Instance.Track (LeanplumEventId.ChipChipPackOfferPurchaseDialogView, new Dictionary<string, object> {
            { "chips", product.CreditsTotal },
            { "biSource", BiSource},
            { "decoType", (int)product.DecorationType}
        });

		BackgroundImage = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-background").GetComponent<SpriteRenderer>();
		DialogFrame = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-frame");
		DefaultTopBackground = GameObjectUtils.GetChildGameObjectByName(BodyObject, "backgroundTop");
		DefaultBottomBackground = GameObjectUtils.GetChildGameObjectByName(BodyObject, "backgroundBottom");
		DefaultInnerBackground = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea");
	}

	public void SetBackgroundDataOrPath(string dataOrPath){
		StartCoroutine(coSetBackgroundDataOrPath(dataOrPath));
	}

	/// <summary>
	/// Waits frame by frame until Initialize has set BackgroundImage, so the coroutine may start
	/// before Initialize.
	/// </summary>
	IEnumerator coSetBackgroundDataOrPath(string imageUrl) {
		while(BackgroundImage == null){
			yield return new WaitForEndOfFrame();
		}
		Texture2D tex = null;
		// The string is read as base64 image bytes; invalid base64 throws FormatException and ends
		// the coroutine.
		byte[] fileData = System.Convert.FromBase64String(imageUrl);
		tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		tex.LoadImage(fileData); //..this will auto resize the texture dimensions.
				    
		if(tex != null)
		{
			// The sprite uses the whole texture with a centred pivot.
			BackgroundImage.sprite = Sprite.Create (tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(.5f, .5f), 0.5f);
			okButton.SetActive(true);
			DefaultTopBackground.SetActive(false);
			DialogFrame.SetActive(false);
			DefaultInnerBackground.SetActive(false);
			DefaultBottomBackground.SetActive(false);
		}
	}

    void expired() 
    {
        OnClose(false);
    }

	void BuyProduct(BaseButton btn)
	{
		purchaseAttempted = true;
		// Animating out is turned off before the purchase starts.
		SetShouldAnimateOut(false);
		if(FirstPayerProduct != null)
		{
            IAPPurchaser.BuyCredits(FirstPayerProduct, null, PurchaseSuccess);
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.SinglePurchaseDialogBuy), new Dictionary<string, string> {
                { "st3", BiSource },
            }, new Dictionary<string,string> {
                { "DecoType", ((int)FirstPayerProduct.DecorationType).ToString() },
                { "ChipAmount", FirstPayerProduct.CreditsTotal.ToString() }
            });
            LeanplumManager.Instance.Track (LeanplumEventId.ChipChipPackOfferPurchase, new Dictionary<string, object> {
                { "chips", FirstPayerProduct.CreditsTotal },{ "biSource", BiSource},{ "decoType", (int)FirstPayerProduct.DecorationType}
            });
		}
		else
		{
			OnClose(false);
		}
	}

    void PurchaseSuccess()
    {
        SinglePurchasePackController.Instance.PurchaseComplete();
    }

	/// <summary>
	/// The close callback runs only when no purchase was attempted and one was given.
	/// </summary>
	public override void OnClose(BaseButton button)
	{
		base.OnClose(button);
		if(!purchaseAttempted && OnCloseWithoutPurchase != null)
		{
			OnCloseWithoutPurchase();
			SetDismissedCallback(OnCloseWithoutPurchase);
		}
	}

	/// <summary>
	/// Returns whether the object is assigned, logging a warning when it is not.
	/// </summary>
	bool ValidateGameObject(GameObject go)
	{
		if (go == null)
		{
			Trace.TraceWarning("GameObject Is Not Assigned!  Invalid Script Initialization");
		}
		return (null != go);
	}
}
