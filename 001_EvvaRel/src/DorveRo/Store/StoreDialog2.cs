/*
 * Fills a fixed set of store wedges with purchasable products sorted from highest to lowest price,
 * leaving out one configured product id. Init picks a view-state controller from the store
 * controller's dialog version. Show registers the dialog, applies the promo state, runs the base
 * Start and reads the VIP tier. It then builds the contents either at once or inside the intro
 * animation. Start hides the main menu object, which OnDeactivated shows again. Controllers A and
 * B switch between the title and promo bars and rearrange the credit labels for the Normal and
 * Promoting states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Promo.Components;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Controllers;
using DorveRo.Promo;
using TMPro;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.Store {
	public class StoreDialog2: APromoStoreDialog, IPromoObject {
		
		//Only show certain bundles on this dialog;
		[SerializeField] private string IgnoreProductId = "com.dorvero.myvegas.credit.9";
		
		
		/// <summary>
		/// Clamped to 0–6 when the VIP icon is chosen; a negative value also leaves the VIP button
		/// without its handler.
		/// </summary>
		[SerializeField] private int VIPLevel;
		[SerializeField] private StoreObjectContainer StoreObjects;
		
		private PromoStoreController _storeController;
		private IStoreViewStateController _stateViewController;
		[SerializeField] private PromoStoreState promoStoreState;
		
		private List<GameObject> restoreObjects = new List<GameObject>();
		
		/// <summary>
		/// V2a always gets a new controller A. V2b keeps an existing B and creates one otherwise.
		/// Any other version leaves the current controller as it is, and StartUpLogic later relies
		/// on that controller.
		/// </summary>
		public override void Init(PromoStoreController controller) {
			_storeController = controller;
			
			if (controller.StoreDialogVersion == PromoStoreDialogVersionEnum.V2a) {
				_stateViewController = new StoreViewStateControllerA();
			} else if (controller.StoreDialogVersion == PromoStoreDialogVersionEnum.V2b && !(_stateViewController is StoreViewStateControllerB)) {
				_stateViewController = new StoreViewStateControllerB();;
			}
		}
		
		/// <summary>
		/// The promo state is applied before base Start runs. When there is no intro animation, the
		/// contents are built as soon as the products are ready.
		/// </summary>
		protected void StartUpLogic() {
			
			_stateViewController.UpdatePromoState(promoStoreState, StoreObjects);
			base.Start();
			
			var sm = SlotsMetaControllers.GetInstance();
			if(sm != null && sm.VIPIsEnabled) {
				// Tier 1 maps to level 0, so the first tier shows the VIP_LV0 icon.
				VIPLevel = sm.VIP.Status.Tier - 1;
			}
			
			// When there is an intro animation, coAnimateIn does the build instead, so the
			// contents are built on only one of the two paths.
			if (!shouldAnimateIn) {
				StartCoroutine(coBuildWhenProductsReady(BuildDialogContents));
			}
			
		}
		
		//Handles Interface Implementation:
		public override bool TestableObject() {
			return false;
		}
		
		public override string Build() {
			return "BUILT";
		}
		
		/// <summary>
		/// Registers the dialog before the startup logic, which runs base Start here instead of
		/// from Unity's Start.
		/// </summary>
		public override string Show() {
			_storeController.Dialogs.AddDialog(this.gameObject);
			
			StartUpLogic();
			
			return "SHOWING";
		}
		
		/// <summary>
		/// Turns off the out animation after deactivating the object, so the dialog disappears at
		/// once.
		/// </summary>
		public override string Hide() {
			this.gameObject.SetActive(false);
			shouldAnimateOut = false;
			
			return "HIDING";
		}
		
		public override string Refresh() {
			return "REFRESHING";
		}
		
		public override string Release() {
			return "RELEASING";
		}
		
		protected override IPromoController GetController() {
			return _storeController != null ? _storeController : null;
		}
		
		protected override IEnumerator coAnimateOut() {
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);
			yield return StartCoroutine(Base_Dialog_coAnimateOut());
		}
		
		/// <summary>
		/// Reactivates what Start hid, then clears the list so a later close does not repeat it.
		/// The base call gets true whatever animateOut is.
		/// </summary>
		public override void OnDeactivated(bool animateOut) {
			foreach(var obj in restoreObjects) {
				obj.SetActive(true);
			}
			
			restoreObjects.Clear();
			
			base.OnDeactivated(true);
		}
		
		/// <summary>
		/// The wedges are filled before the base in-animation starts, so they are complete when
		/// they appear.
		/// </summary>
		protected override IEnumerator coAnimateIn() {
			//Hook into the Animation:
			yield return coBuildWhenProductsReady(BuildDialogContents);
			
			yield return StartCoroutine(Base_Dialog_coAnimateIn());
		}
		
		/// <summary>
		/// Does not call base Start, which runs in StartUpLogic on Show. It only hides the main
		/// menu clone and remembers it for OnDeactivated.
		/// </summary>
		protected override void Start() {
			
			var gameMain = GameObject.Find("MainMenu(Clone)");
			if(gameMain != null) {
				gameMain.SetActive(false);
				restoreObjects.Add(gameMain);
			}
		}
		
		//At this point, we should have products ready for this dialog:
		private void BuildDialogContents() {
			
			var sortedItems = new List<IapProduct>(from x in _storeController.Products where x.ProductId != IgnoreProductId select x);
			// Sorts by price, highest first: prices 20, 10 and 5 put 20 in wedge 0, 10 in wedge 1
			// and 5 in wedge 2.
			sortedItems.Sort((p1, p2) => p2.Price.CompareTo(p1.Price));
			
			foreach(var p in sortedItems) {
				PSLog.Log(this, p.ToString());
			}
			
			//Apply the items to the Dialog in order, (wedges are pre-arranged for numeric order):
			//This is what mates the visual storage container with the logic.
			for(var i = 0;i < StoreObjects.storeItems.Count;i++) {
				// Wedge i takes the i-th sorted product, so there must be at least as many
				// products as wedges.
				ApplyItem(StoreObjects.storeItems[i], sortedItems[i], _storeController.PurchaseCredits);
			}
		}
		
		/// <summary>
		/// Fills one wedge with a product's price, its credit totals and its MVP points, and
		/// attaches the buy, bonus wheel, double XP and VIP buttons. Handlers are added with +=, so
		/// applying the same wedge again stacks its callbacks, except the buy handler, which
		/// replaces the earlier one.
		/// </summary>
		public void ApplyItem(StoreItemEntryContainer item, IapProduct product, Action<IapProduct> buyCallback) {
			var btn = item.gameObject.GetChildGameObjectByName("BuyButton").GetComponent<ScalingButton>();
			if (btn != null) {
				
				var priceLabel = btn.gameObject.GetChildGameObjectByName("PRICE_TXT");
				
				ApplyTMPText(priceLabel, product.FormattedPrice);
				
				//Attach the buyCallback.
				btn.ClearButtonPressedEvent();
				btn.ButtonPressedEvent += (button) => {
					buyCallback(product);
				};
				btn.Tag = product;
			}
			
			ApplyTMPText(item.FinalChipValueObj, NumberFormatter.FormatNumber(product.CreditsTotal, NumberFormatter.FORMATTING.SHORT, 2));
			ApplyTMPText(item.BaseChipValueObj, NumberFormatter.FormatNumber(product.BaseCredits, NumberFormatter.FORMATTING.SHORT, 2));
			
			ApplyTMPText(item.LPValueObj, "+ "+NumberFormatter.FormatNumber((long)product.VIPPointsInBundle, NumberFormatter.FORMATTING.SHORT, 2)+" MVPs");
			
			item.PBWButton.SetActive(product.SpinEnabled);
			if(product.SpinEnabled) {
				var wheelButton = item.PBWButton.GetComponent<ScalingButton>();
				wheelButton.ButtonPressedEvent += _storeController.HandlePurchaseBonusWheelHelpButton;
			}
			
			// The double XP button shows, and gets its handler, only when the multiplier duration
			// is non-zero.
			item.DoubleXPButton.SetActive(product.ExperienceMultiplierDuration != TimeSpan.Zero);
			if(item.DoubleXPButton.activeSelf) {
				Setup2xpButton(item.DoubleXPButton);
			}
			
			AssignVIPIcon(item.VIPButton);
			
		}
		
		/// <summary>
		/// Logs an error instead of throwing when the object has no TMP_Text; obj itself must be
		/// non-null.
		/// </summary>
		private void ApplyTMPText(GameObject obj, string str_text) {
			var txtObj = obj.GetComponent<TMP_Text>();
			if (txtObj != null) {
				txtObj.text = str_text;
			}
			else {
				PSLog.LogError(obj.name +" does not contain the TMP_Text (Or TextMeshPro) component!!");
			}
		}
		
		private void Setup2xpButton(GameObject icon) {
			
			if(icon != null) {
				//This is all that is needed to set up the 2XP Button.
				var scalingButton = icon.GetComponent<ScalingButton>();
				scalingButton.ButtonPressedEvent += EventManager.OnDoubleXPButtonPressed;
				scalingButton.Tag = "StoreItem";
			}
			
		}
		
		private void AssignVIPIcon(GameObject obj) {
			
			var tmpLvl = 0;
			
			// Hides the button and every icon under it, then shows the button again, so the
			// selected level icon is the only one visible. For example, VIPLevel 9 is clamped to 6
			// and shows VIP_LV6.
			GameObjectUtils.SetActiveRecursively(obj, false);
			
			if (VIPLevel < 0) {
				tmpLvl = 0;
			}
			else if (VIPLevel > 6) {
				tmpLvl = 6;
			}
			else {
				tmpLvl = VIPLevel;
			}
			
			obj.SetActive(true);
			
			var VipIcon = obj.GetChildGameObjectByName("VIP_LV" + tmpLvl);
			if (VipIcon != null) {
				VipIcon.SetActive(true);
			}
			
			ScalingButton btn = obj.GetComponent<ScalingButton>();
			if (btn != null) {
				if (VIPLevel >= 0) {
					btn.ButtonPressedEvent += ShowVIPStatusDialog;
				}
			}
		}
		
		/// <summary>
		/// The message carries inline formatting codes; once the dialog is shown, its message text
		/// is set to white.
		/// </summary>
		private void ShowVIPStatusDialog(BaseButton btn) {
			string text = "OK";
			string message = "^C0ca13effHOW TO EARN MVPs\n^c555f\n* Spin the Daily Bonus Wheel\n\n* Collect Hourly Bonuses\n\n* Purchase Bundles from the Store\n";
			DialogManager.GetInstance().ShowDialog(false, "MY VIP", message, null, -1f, true, 0.7f, text, null, (Dialog dialog) => {
			}, null, true, true, DialogManager.DialogTagEnum.None, (dialog) => {
				dialog.messageText.GetComponent<tk2dTextMesh>().color = Color.white;
			});
		}
	}
	
	[Serializable]
	public class StoreItemEntryContainer: MonoBehaviour {
		public GameObject ChipStack;
		public GameObject FinalChipValueObj;
		public GameObject BaseChipValueObj;
		public GameObject LPValueObj;
		public GameObject DoubleXPButton;
		public GameObject PBWButton;
		public GameObject VIPButton;
		public GameObject PriceTag;
		
		public GameObject ThemeCardObjFG;
		public GameObject ThemeCardObjBG;
		
	}
	
	[Serializable]
	public class StoreObjectContainer {
		public GameObject TitleBar;
		public GameObject PromoBar;
		public GameObject Background;
		
		public TMP_Text timer_text;
		public TMP_Text bonus_text;
		
		//GameObjects for the 3 wedges:
		public List<StoreItemEntryContainer> storeItems;
		
	}
	
	public class StoreViewStateControllerA: IStoreViewStateController {
		
		public PromoStoreState PromoState {get; protected set;}
		
		/// <summary>
		/// Normal shows the title bar, hides the promo bar and recentres the credit totals.
		/// Promoting swaps the bars and leaves the wedges as they are.
		/// </summary>
		public void UpdatePromoState(PromoStoreState state, StoreObjectContainer storeObjects) {
			
			switch (state) {
			
			case PromoStoreState.Normal:
				storeObjects.TitleBar.SetActive(true);
				storeObjects.PromoBar.SetActive(false);
				foreach(var item in storeObjects.storeItems) {
					ShowNormalChipValue(item);
				}
				break;
			case PromoStoreState.Promoting:
				storeObjects.TitleBar.SetActive(false);
				storeObjects.PromoBar.SetActive(true);
				break;
			}
			
			PromoState = state;
		}
		
		/// <summary>
		/// Hides the base credit label and moves the total to x = 0, keeping its y and z.
		/// </summary>
		protected void ShowNormalChipValue(StoreItemEntryContainer item) {
			
			item.BaseChipValueObj.SetActive(false);
			item.FinalChipValueObj.transform.localPosition = new Vector3(0f, item.FinalChipValueObj.transform.localPosition.y, item.FinalChipValueObj.transform.localPosition.z);
			
		}
	}
	
	public class StoreViewStateControllerB: IStoreViewStateController {
		
		public PromoStoreState PromoState {get; protected set;}
		
		/// <summary>
		/// The position of the second wedge's parent before the first Promoting move; it is null
		/// until that move.
		/// </summary>
		private Vector3? promoParentOrigin;
		
		public void UpdatePromoState(PromoStoreState state, StoreObjectContainer storeObjects) {
			
			switch (state) {
			case PromoStoreState.Normal:
				storeObjects.TitleBar.SetActive(true);
				storeObjects.PromoBar.SetActive(false);
				
				foreach(var item in storeObjects.storeItems) {
					ShowNormalChipValue(item);
				}
				
				// Only wedge 0's total is moved to x = 0; the other totals keep their x.
				var fChipPos = storeObjects.storeItems[0].FinalChipValueObj.transform.localPosition;
				storeObjects.storeItems[0].FinalChipValueObj.transform.localPosition = new Vector3(0f, fChipPos.y, fChipPos.z);
				
				break;
			case PromoStoreState.Promoting:
				storeObjects.TitleBar.SetActive(false);
				storeObjects.PromoBar.SetActive(true);
				
				// Moves the parent of the second wedge down by 97 units. The offset is applied to
				// its original position, so repeated calls keep it in the same place.
				var pos = storeObjects.storeItems[1].transform.parent;
				
				if (!promoParentOrigin.HasValue) {
					promoParentOrigin = pos.localPosition;
				}
				pos.localPosition = promoParentOrigin.Value + Vector3.down*97;
				
				break;
			}
			
			PromoState = state;
		}
		
		/// <summary>
		/// Unlike A, this hides the base credit label and does not move the total.
		/// </summary>
		protected void ShowNormalChipValue(StoreItemEntryContainer item) {
			
			item.BaseChipValueObj.SetActive(false);
			
		}
	}
}
