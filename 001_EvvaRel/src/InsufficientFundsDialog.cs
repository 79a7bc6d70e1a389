/*
 * Runs the low-funds purchase dialog, in a normal form and a high-roller form chosen by
 * SetHighRoller, which must run before Start because Start picks its analytics events from that
 * flag. When the dialog animates in, coAnimateIn loads a JSON config and then calls
 * BuildDialogContents. When it does not, Start calls BuildDialogContents directly.
 * BuildProductList picks up to two credit products from a pricing-test promo, the player's stored
 * purchase or view history, or a cheapest-price fallback. coCreateInLineItems then loads the item
 * prefabs and lays one store item per product under the Base object. Buying, visiting the store,
 * reducing the bet and closing all end in coClose, which slides the chip stacks away before the
 * base close runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Promo.Components;
using DorveRo.Promo.Factories;
using DorveRo.Promo.ViewModels;
using DorveRo.Segmentation;
using UnityEngine;

public class InsufficientFundsDialog : Dialog
{
	private const float GET_APP_STORE_INFO_TIMEOUT = 10f;

	private const string INSUFFICIENT_FUNDS_CONFIG = "Store/InsufficientFundsConfig.json";

	private const float CHIP_STACK_SLIDE_INTERVA = 0.5f;

	/// <summary>
	/// Added to and then subtracted from each item's y, so it cancels out of the item positions;
	/// BuildDialogContents also uses it as the leftward shift of the VIP frame.
	/// </summary>
	private const float ITEM_OFFSET_Y = 20f;

	/// <summary>
	/// Vertical distance between consecutive store items; item i sits at y = -145 * i.
	/// </summary>
	private const float ITEM_SPACING = 145f;

	private ScalingButton visitStoreButton;

	private ScalingButton actionButton;

	private ScalingButton askFriendsButton;

	private tk2dTextMesh callToActionText;

	private Action reduceBetAction;

	private TimerAlertBanner timerAlertBanner;

	/// <summary>
	/// Maps a stored deal amount, written as a string key, to a chip count. It stays null until
	/// coLoadConfig finds the config asset.
	/// </summary>
	private Dictionary<string, object> insufficientFundsDictionary;

	private SpriteRenderer BackgroundImage;

	protected GameObject BaseObject;

	private StoreItemViewFactory itemFactory;

	private bool isHighRollerDialog;

	/// <summary>
	/// Parent of the ChipStack objects: BuildDialogContents activates them and coClose slides the
	/// parent off screen.
	/// </summary>
	public GameObject currencyStacks;

	/// <summary>
	/// Keeps only the enum members whose underlying integer value is 3 or less.
	/// </summary>
	private IEnumerable<IapProductDecorationTypes> validStoreDecoTypes = Enum.GetValues(typeof(IapProductDecorationTypes)).Cast<IapProductDecorationTypes>().Where((IapProductDecorationTypes value) => (int)value <= 3);

	protected override void Awake()
	{
		base.Awake();
		string baseName = "Base";
		BaseObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, baseName);
		visitStoreButton = GameObjectUtils.GetChildGameObjectByName(BaseObject, "NP-visitStoreButton").GetComponent<ScalingButton>();
		// Centres the store button horizontally; SetHighRoller later moves it to x = -260 to make
		// room for the Reduce Bet button.
		visitStoreButton.transform.localPosition = new Vector3(0f, visitStoreButton.transform.localPosition.y, visitStoreButton.transform.localPosition.z);
		visitStoreButton.ButtonPressedEvent += OnVisitStore;
		timerAlertBanner = GameObjectUtils.GetChildGameObjectByName(visitStoreButton.gameObject, "TimerAlertBanner").GetComponent<TimerAlertBanner>();
		askFriendsButton = GameObjectUtils.GetChildGameObjectByName(BaseObject, "NP-askFriends").GetComponent<ScalingButton>();
		actionButton = GameObjectUtils.GetChildGameObjectByName(BaseObject, "NP-actionButton").GetComponent<ScalingButton>();
		callToActionText = GameObjectUtils.GetChildGameObjectByName(BaseObject, "callToActionText").GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("st3", GameManagerBase.GetInstance().GetGameName());
		// Both branches also set LastStoreViewSource, which OnVisitStore later passes to
		// DisplayStore as the source of the store view.
		if (isHighRollerDialog)
		{
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChips), parameters, null);
			AnalyticsConfig.LastStoreViewSource = "High_Roller_Dialog";
			DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.HighRollerDialogShown, new Dictionary<string, object>
			{
				{ "game", GameManagerBase.GetInstance().GetGameName() }
			});
		}
		else
		{
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LowFundsDialogShown), parameters, null);
			FB.LogAppEvent("LowFunds", null, null);
			AnalyticsConfig.LastStoreViewSource = "Low_Funds_Dialog";
			DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.LowFundsDialogShown, new Dictionary<string, object>
			{
				{ "game", GameManagerBase.GetInstance().GetGameName() }
			});
		}
		if (!shouldAnimateIn)
		{
			BuildDialogContents();
		}
		// Fetched only here, after the contents are built; coSetBackgroundDataOrPath waits frame
		// by frame until this field is set, so SetBackgroundImage may be called before Start.
		BackgroundImage = GameObjectUtils.GetChildGameObjectByName(BodyObject, "BackgroundImage").GetComponent<SpriteRenderer>();
	}

	protected IEnumerator coLoadConfig()
	{
		yield return AssetBundleManager.GetAssetFromBundle<TextAsset>("main", INSUFFICIENT_FUNDS_CONFIG, delegate(TextAsset ta)
		{
			if (ta != null)
			{
				insufficientFundsDictionary = JSONWrapper.Deserialize(ta.text, JSONWrapper.JSONLibrary.JsonFx) as Dictionary<string, object>;
			}
		}, true, false, false, true);
	}

	/// <summary>
	/// Converts a stored deal amount into chips through the config. It returns 0 when the amount is
	/// 0, when the config has not been loaded, or when the amount is not a key. On the Start path
	/// the config is never loaded by this class, so the lookup gives 0 there.
	/// </summary>
	protected int GetChipsFromLastDeal(int lastDeal)
	{
		if (lastDeal != 0 && insufficientFundsDictionary != null && insufficientFundsDictionary.ContainsKey(lastDeal.ToString()))
		{
			return int.Parse(insufficientFundsDictionary[lastDeal.ToString()].ToString());
		}
		return 0;
	}

	protected override IEnumerator coAnimateIn()
	{
		// The config must be loaded before BuildDialogContents, because BuildProductList reads it
		// through GetChipsFromLastDeal.
		yield return StartCoroutine(coLoadConfig());
		BuildDialogContents();
	}

	private void BuildDialogContents()
	{
		ChipStack[] chipStacks = currencyStacks.GetComponentsInChildren<ChipStack>();
		foreach (ChipStack chipStack in chipStacks)
		{
			chipStack.Activate(true);
		}
		// The callback runs synchronously at the end of BuildProductList. The item coroutine and
		// the base animate-in are started side by side, so the dialog may start animating before
		// the store items exist.
		BuildProductList(delegate(List<IapProduct> products)
		{
			StartCoroutine(coCreateInLineItems(products));
			GameObject vipFrame = GameObjectUtils.GetChildGameObjectByName(BodyObject, "VIPFrame");
			vipFrame.transform.localPosition = new Vector3(vipFrame.transform.localPosition.x - ITEM_OFFSET_Y, -90f, -10f);
			StartCoroutine(base.coAnimateIn());
		});
	}

	private IEnumerator coCreateInLineItems(List<IapProduct> products)
	{
		string bundle = "main";
		string storeItem = "Prefabs/Widgets/StoreItem";
		string basicContainer = "Prefabs/Widgets/BasicContainer";
		ItemFactoryModel model = new ItemFactoryModel();
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, storeItem, delegate(GameObject store)
		{
			model.StoreItemPrefab = store;
		}, true, false, false, true);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, basicContainer, delegate(GameObject basic)
		{
			model.BasicContainerPrefab = basic;
		}, true, false, false, true);
		// The sprite placeholders are loaded after both prefabs, because the factory needs the
		// prefabs and the sprite references together in its constructor.
		Coroutine<SpriteDataReferences> spriteRefsRoutine = this.StartCoroutine<SpriteDataReferences>(SpriteCollectionRefUtil.LoadLocalPlaceholders());
		yield return spriteRefsRoutine.coroutine;
		SpriteDataReferences spriteRefs = spriteRefsRoutine.Value;
		itemFactory = new StoreItemViewFactory(model, spriteRefs, null);
		itemFactory.UseBasicContainers = true;
		Transform baseTransform = BaseObject.transform;
		for (int i = 0; i < products.Count; i++)
		{
			KeyValuePair<StoreItemView, GameObject> items = itemFactory.Create(baseTransform, products[i], BuyProduct);
			// For i = 1 the y is 20 - 145 - 20 = -145; the next line then shifts the item to x =
			// -20 and z = -1 so it sits in front of the base.
			items.Value.transform.localPosition = new Vector3(0f, ITEM_OFFSET_Y + i * -ITEM_SPACING - ITEM_OFFSET_Y, 0f);
			items.Value.transform.localScale = Vector3.one;
			items.Value.transform.localPosition += new Vector3(-20f, 0f, -1f);
		}
	}

	private void BuildProductList(Action<List<IapProduct>> onComplete)
	{
		List<IapProduct> purchasableProducts = UniversalIAPManager.GetInstance().GetStorePurchasableProducts();
		IapProduct firstProduct = null;
		IapProduct secondProduct = null;
		IapProduct fallbackFirstProduct = null;
		IapProduct fallbackSecondProduct = null;
		// Keeps the order of the purchasable list. The history search below walks it from index 0
		// and expects BaseCredits to fall as the index rises.
		IapProduct[] creditProducts = purchasableProducts.Where((IapProduct pp) => pp.ProductType.Equals(IapProductProductTypes.CREDITS)).ToArray();
		List<Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
		List<Promo> pricingTestPromos = promos.Where((Promo x) => x.Id.Equals("LowFundsPricingTest1")).ToList();
		string pricingTestGroup = string.Empty;
		if (pricingTestPromos.Count > 0)
		{
			pricingTestGroup = pricingTestPromos[0].Group;
		}
		List<LowFundBundleModel> bundleModels = PromoManager.GetInstance().LowFundBundleController.LowFundBundleModels;
		// The first bundle model whose PromoId matches any promo the player belongs to is the one
		// used; the others are ignored.
		IEnumerable<LowFundBundleModel> activeBundleModels = bundleModels.Where((LowFundBundleModel x) => promos.Any((Promo p) => p.Id.Equals(x.PromoId)));
		LowFundBundleModel bundleModel = activeBundleModels.Count() > 0 ? activeBundleModels.First() : null;
		if (bundleModel != null && !string.IsNullOrEmpty(pricingTestGroup))
		{
			foreach (LowFundBundleGroup group in bundleModel.Groups)
			{
				if (group.GroupId.Equals(pricingTestGroup, StringComparison.OrdinalIgnoreCase))
				{
					int firstIndex = group.FirstBundleIndex;
					int secondIndex = group.SecondBundleIndex;
					// Only indices from 1 to Count - 1 are accepted, so index 0 never comes from a
					// pricing-test group.
					if (firstIndex > 0 && firstIndex < creditProducts.Count())
					{
						firstProduct = creditProducts[firstIndex];
					}
					if (secondIndex > 0 && secondIndex < creditProducts.Count())
					{
						secondProduct = creditProducts[secondIndex];
					}
				}
			}
		}
		int lastPurchase = PlayerPrefs.GetInt("LastPurchase");
		int lastView = PlayerPrefs.GetInt("LastView");
		int lastDealAmount = PlayerPrefs.GetInt("LastDealAmount");
		lastDealAmount = GetChipsFromLastDeal(lastDealAmount);
		// Reference credits take the last purchase first, then the last view, then the deal chips.
		// Any match found here replaces the pricing-test choice. Example: BaseCredits [5000, 2000,
		// 1000] and reference 2500: i = 0 fails (2500 < 5000) and i = 1 matches, giving the 5000
		// and 2000 products.
		if (lastPurchase != 0 || lastView != 0 || lastDealAmount != 0)
		{
			int referenceCredits = lastDealAmount;
			if (lastView != 0)
			{
				referenceCredits = lastView;
			}
			if (lastPurchase != 0)
			{
				referenceCredits = lastPurchase;
			}
			for (int i = 0; i < creditProducts.Length; i++)
			{
				if (referenceCredits >= creditProducts[i].BaseCredits)
				{
					// With a single credit product, the first slot is left empty and that product
					// takes the second slot.
					if (i == 0)
					{
						firstProduct = creditProducts.Length > 1 ? creditProducts[0] : null;
						secondProduct = creditProducts.Length > 1 ? creditProducts[1] : creditProducts[0];
					}
					else
					{
						firstProduct = creditProducts[i - 1];
						secondProduct = creditProducts[i];
					}
					break;
				}
			}
		}
		List<IapProduct> products = new List<IapProduct>();
		// fallbackSecondProduct tracks the cheapest product seen so far. When a cheaper one
		// arrives, the previous cheapest moves to fallbackFirstProduct. Example with prices 3, 1,
		// 2: the slots end with first = 3 and second = 1, and the 2 is skipped because the first
		// slot is already filled.
		foreach (IapProduct product in creditProducts)
		{
			if (product.ProductType == IapProductProductTypes.CREDITS)
			{
				if (fallbackSecondProduct == null)
				{
					fallbackSecondProduct = product;
				}
				else if (fallbackSecondProduct.Price > product.Price)
				{
					fallbackFirstProduct = fallbackSecondProduct;
					fallbackSecondProduct = product;
				}
				else if (fallbackFirstProduct == null)
				{
					fallbackFirstProduct = product;
				}
			}
		}
		// Chosen products come first, and fallbacks only fill empty slots. With no credit products
		// at all, an empty list reaches onComplete.
		if (firstProduct != null)
		{
			products.Add(firstProduct);
		}
		if (secondProduct != null)
		{
			products.Add(secondProduct);
		}
		if (firstProduct == null && fallbackFirstProduct != null)
		{
			products.Add(fallbackFirstProduct);
		}
		if (secondProduct == null && fallbackSecondProduct != null)
		{
			products.Add(fallbackSecondProduct);
		}
		onComplete(products);
	}

	private IEnumerator coClose(bool forceIfInputDisabled = false)
	{
		// Waits one frame before starting the slide and the base close.
		yield return null;
		Vector2 scaledResolution = CameraUtils.GetScaledResolution();
		// 800 units past the left screen edge, so the stacks leave the view completely.
		Vector3 targetPosition = new Vector3(-(scaledResolution.x / 2f) - 800f, currencyStacks.transform.localPosition.y, currencyStacks.transform.localPosition.z);
		Vector3 targetPosition2 = new Vector3(scaledResolution.x / 2f + 800f, currencyStacks.transform.localPosition.y, currencyStacks.transform.localPosition.z);
		currencyStacks.transform.localPositionTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, targetPosition, false).easeType = GoEaseType.CubicIn;
		base.OnClose(forceIfInputDisabled);
	}

	private void BuyProduct(IapProduct product)
	{
		// Clears the animate-out flag before the purchase flow starts; the dialog itself stays
		// open here.
		SetShouldAnimateOut(false);
		IAPPurchaser.BuyCredits(product, null, null);
	}

	public override void OnClose(bool forceIfInputDisabled = false)
	{
		// Every close, including those from the store and Reduce Bet buttons, goes through coClose
		// so the chip stacks slide out first.
		StartCoroutine(coClose(forceIfInputDisabled));
	}

	public void OnReduceBet(BaseButton button)
	{
		DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChipsReduceBet));
		DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.HighRollerReduceBet);
		if (reduceBetAction != null)
		{
			reduceBetAction();
		}
		OnClose(false);
	}

	public void OnVisitStore(BaseButton button)
	{
		if (isHighRollerDialog)
		{
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChipsGoToStore));
			DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.HighRollerVisitStore);
		}
		else
		{
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LowFundsVisitStore));
			DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.LowFundsVisitStore);
		}
		// The store opens only once the dialog has been dismissed.
		SetDismissedCallback(delegate
		{
			ViewManager.GetInstance().GetMainView().DisplayStore(AnalyticsConfig.LastStoreViewSource, null, false);
		});
		OnClose(false);
	}

	public void SetHighRoller(bool highRoller, Action onReduceBet = null)
	{
		isHighRollerDialog = highRoller;
		SetTitle(false, highRoller ? "HIGH ROLLER" : "NEED MORE " + ConfigManager.Config.CURRENCY_NAME.ToUpper() + "!");
		SetMessage(false, highRoller ? "You're lookin' a little light\nto cover that much action." : "Don't let it end this way!  It's all so close - \nthe games, the shows, the dinners...", null);
		if (highRoller)
		{
			askFriendsButton.gameObject.SetActive(false);
			tk2dTextMeshUtils.SetText(callToActionText, "BUY IN OR REDUCE BET");
			visitStoreButton.transform.localPosition = new Vector3(-260f, visitStoreButton.transform.localPosition.y, visitStoreButton.transform.localPosition.z);
			actionButton.SetButtonText("Reduce Bet");
			// Adds a new subscription on each high-roller call. reduceBetAction is replaced only
			// when a non-null action is given.
			actionButton.ButtonPressedEvent += OnReduceBet;
			if (onReduceBet != null)
			{
				reduceBetAction = onReduceBet;
			}
			timerAlertBanner.transform.localPosition = new Vector3(300f, timerAlertBanner.transform.localPosition.y, timerAlertBanner.transform.localPosition.z);
		}
		else
		{
			actionButton.gameObject.SetActive(false);
			askFriendsButton.gameObject.SetActive(false);
			tk2dTextMeshUtils.SetText(callToActionText, "RELOAD YOUR " + ConfigManager.Config.CURRENCY_NAME.ToUpper());
		}
	}

	public void SetBackgroundImage(string imageDataOrPath)
	{
		StartCoroutine(coSetBackgroundDataOrPath(imageDataOrPath));
	}

	private IEnumerator coSetBackgroundDataOrPath(string imageUrl)
	{
		while (BackgroundImage == null)
		{
			yield return new WaitForEndOfFrame();
		}
		Texture2D tex = null;
		// The string is decoded only as Base64 image bytes. LoadImage replaces the 2x2 placeholder
		// size with the decoded image size.
		byte[] fileData = Convert.FromBase64String(imageUrl);
		tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		tex.LoadImage(fileData);
		if (tex != null)
		{
			// A pixelsPerUnit of 0.5 makes each texture pixel two units wide. The close button and
			// title are then placed using the raw pixel width and height.
			BackgroundImage.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 0.5f);
			closeButton.transform.localPosition = new Vector3(tex.width, tex.height, -5f);
			titleText.transform.localPosition = new Vector3(titleText.transform.localPosition.x, tex.height, titleText.transform.localPosition.z);
			GameObject oldBackgroundTop = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-backgroundTop");
			GameObject oldBackgroundBottom = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-backgroundBottom");
			GameObject oldBackgroundFrame = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-frame");
			if (oldBackgroundTop != null)
			{
				oldBackgroundTop.SetActive(false);
			}
			if (oldBackgroundBottom != null)
			{
				oldBackgroundBottom.SetActive(false);
			}
			if (oldBackgroundFrame != null)
			{
				oldBackgroundFrame.SetActive(false);
			}
			// Hides the base mesh so the new sprite is not covered; the store items stay as
			// children of it.
			if (BaseObject != null)
			{
				BaseObject.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
}
