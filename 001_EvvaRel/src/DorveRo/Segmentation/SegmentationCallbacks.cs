/*
 * Routes LeanplumManager callbacks into the app. SetupLeanplumCallbacks assigns one handler per
 * callback slot. Blocker, banner and store updates go straight to PromoManager, and every other
 * handler starts a coroutine on LeanplumManager.Instance that first waits until the app can show
 * something. That wait is the same in each coroutine: on the home view it spins frame by frame
 * until HomeView.homeViewStartingSequenceFinished, and on any other view it waits one frame. After
 * the wait, the coroutine redeems a coupon, opens a dialog from the "main" asset bundle, or runs
 * TriggerCommonAction, which maps an action name to navigation, the store, a URL or a login.
 */
using System.Collections;
using DorveRo.Analytics;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Social;
using DorveRo.Network;

namespace DorveRo.Segmentation {

	/// <summary>
	/// Handlers take effect only after SetupLeanplumCallbacks runs; the two fields below are shared
	/// by the "game" action and the two event handlers it subscribes.
	/// </summary>
	public class SegmentationCallbacks : Singleton<SegmentationCallbacks> {

		/// <summary>
		/// Game name saved by the "game" action and read by OnCardSlideInComplete once the card
		/// animation ends.
		/// </summary>
		private string _targetGameName;
		/// <summary>
		/// Sub-view captured from the first SubViewLoaded after a "game" action; it keeps that
		/// value until the next capture replaces it.
		/// </summary>
		private SubViewController _targetSubView;

		/// <summary>
		/// Uses plain assignment rather than +=, so calling this again sets the same nine handlers
		/// instead of adding more.
		/// </summary>
		public void SetupLeanplumCallbacks() {
			LeanplumManager.Instance.LPBlockerCallback = new System.Action<List<LeanplumPromoBlockerData>>(OnLPBlockerUpdate);
			LeanplumManager.Instance.LPBannerCallback = new System.Action<LeanplumPromoBannerData>(OnLPBannerUpdate);
			LeanplumManager.Instance.LPStoreCallback = new System.Action<LeanplumPromoStoreData>(OnLPStoreUpdate);
			LeanplumManager.Instance.LPCouponCallback = new System.Action<LeanplumCouponData>(OnLPCouponRedeem);
			LeanplumManager.Instance.LPInstantMessageCallback = new System.Action<LeanplumIMData>(OnLPInstantMessage);
			LeanplumManager.Instance.LPTriggerDialogCallback = new System.Action<LeanplumTriggerDialogData>(OnLPGenericDialog);
			LeanplumManager.Instance.LPTriggerSPPCallback = new System.Action<LeanplumSPPData>(OnLPSPP);
			LeanplumManager.Instance.LPTriggerSilentActionCallback = new System.Action<LeanplumSilentActionData>(OnLPSilentAction);
			LeanplumManager.Instance.LPAskForPushCallback = new System.Action<LeanplumAskForPushData>(OnLPAskForPush);
		}

		// Promo Block Factory
		private void OnLPBlockerUpdate(List<LeanplumPromoBlockerData> data) {
			PromoManager promoManager = PromoManager.GetInstance();
			// When GetInstance returns null the update is dropped, not queued.
			if (promoManager != null) {
				promoManager.UpdateBlockerFactories(data);
			}
		}

		// Promo Blade Factory
		private void OnLPBannerUpdate(LeanplumPromoBannerData data) {
			PromoManager promoManager = PromoManager.GetInstance();
			if (promoManager != null) {
				// Order matters: release the current view, swap in the new banner factories,
				// refresh the view model through the concrete PromoBannerController cast, then
				// build the view again. The cast throws InvalidCastException if the controller is
				// another type.
				promoManager.PromoBannerController.ReleaseView();
				promoManager.UpdateBannerFactories(data);
				((DorveRo.Promo.Controllers.PromoBannerController)promoManager.PromoBannerController).updateViewModel();
				promoManager.PromoBannerController.InitializeView();
			}
		}

		// Promo Store Factory
		private void OnLPStoreUpdate(LeanplumPromoStoreData data) {
			PromoManager promoManager = PromoManager.GetInstance();
			if (promoManager != null) {
				promoManager.UpdateStoreFactories(data);
			}
		}

		// Coupon Factory
		private void OnLPCouponRedeem(LeanplumCouponData data) {
			// The coroutine runs on LeanplumManager.Instance, so its lifetime is tied to that
			// component rather than to this class.
			LeanplumManager.Instance.StartCoroutine(coRedeemCouponWhenOK(data));
			return;
		}

		/// <summary>
		/// Copies the code and attribution up front, waits for the app to be ready, then polls
		/// every frame until CouponManager.GetInstance returns an object, with no timeout.
		/// </summary>
		private IEnumerator coRedeemCouponWhenOK(LeanplumCouponData data) {
			string attribution = data.attribution;
			string couponCode = data.couponCode;
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				// The flag is static, so once the start sequence has finished, later coroutines
				// pass this loop at once; if it never finishes, the loop never ends.
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else {
				yield return new WaitForEndOfFrame();
			}
			CouponManager couponManager = CouponManager.GetInstance();
			while (couponManager == null) {
				yield return new WaitForEndOfFrame();
				couponManager = CouponManager.GetInstance();
			}
			couponManager.RedeempCoupon(couponCode, null, CouponManager.CouponSourceTyp.Other, data);
		}

		// Generic Dialogs
		private void OnLPGenericDialog(LeanplumTriggerDialogData data) {
			LeanplumManager.Instance.StartCoroutine(coShowGenericDialog(data));
		}
		
		private IEnumerator coShowGenericDialog(LeanplumTriggerDialogData data) {
			// Wait for the player get back to home view
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else{
				yield return new WaitForEndOfFrame();
			}
			// Lower-cased match on the dialog name; names not listed fall through and nothing is
			// shown. Only the Facebook benefits dialog gets a dialog tag.
			switch (data.dialogName.ToLower()) {
				case "facebookbenefitsdialog":
					DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookBenefitsDialog", null, DialogManager.DialogTagEnum.FacebookLogin);
				break;
				case "tutorialdialog":
					DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/TutorialDialog", null);
				break;
				case "ratedialog":
					DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/RateDialog", null);
				break;
			}
		}

		// Single Purchase Pack
		private void OnLPSPP(LeanplumSPPData data) {
			LeanplumManager.Instance.StartCoroutine(coLPSPP(data));
		}

		private IEnumerator coLPSPP(LeanplumSPPData data) {
			// Wait for the player get back to home view
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else{
				yield return new WaitForEndOfFrame();
			}

			List<DorveRo.Network.Models.Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
			// Wait for the SPP has been initialized
			while (SinglePurchasePackController.Instance.GetSinglePurchasePackProduct() == null) {
				yield return new WaitForEndOfFrame();
			}

			// Fetched again after the wait; an inactive pack ends the coroutine without showing
			// any dialog.
			SPPOption sppOption = SinglePurchasePackController.Instance.GetSinglePurchasePackProduct();
			if (!sppOption.Active) {
				yield break;
			}

			string bundleName = "main";
			string assetPath = "Prefabs/dialogs/SinglePurchasePackDialog";

			// Runs once the dialog has loaded, with the product and texts captured from this
			// coroutine. Each line casts to SinglePurchasePackDialog, so a loaded dialog of
			// another type throws.
			System.Action<Dialog> onDialogLoaded = (Dialog dialog) => {
				((SinglePurchasePackDialog)dialog).Initialize(sppOption.Product, "HomeView", null);
				((SinglePurchasePackDialog)dialog).SetBackgroundDataOrPath(data.backgroundImage);
				((SinglePurchasePackDialog)dialog).SetTitle(false, data.titleText);
				((SinglePurchasePackDialog)dialog).SetMessage(false, data.subtitleText);
				((SinglePurchasePackDialog)dialog).SetOkText(false, data.actionText);
			};
			DialogManager.GetInstance().ShowDialogInAssetBundle(bundleName, assetPath, onDialogLoaded);
		}

		// Silent Action
		private void OnLPSilentAction(LeanplumSilentActionData data) {
			LeanplumManager.Instance.StartCoroutine(coLPSilentAction(data));
		}

		private IEnumerator coLPSilentAction(LeanplumSilentActionData data) {
			// Wait until the app is ready to trigger the action
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else{
				yield return new WaitForEndOfFrame();
			}
			TriggerCommonAction(data.actionType, data.actionData);
		}

		/// <summary>
		/// Unsubscribes on its first call, so only the sub-view loaded right after the "game"
		/// transition is kept.
		/// </summary>
		private void OnSubViewLoaded(SubViewController subView) {
			_targetSubView = subView;
			EventManager.SubViewLoaded -= OnSubViewLoaded;
		}

		/// <summary>
		/// Jumps to the page named by _targetGameName only when the captured sub-view is a
		/// GamesViewBase, then unsubscribes either way, so each "game" action scrolls at most once.
		/// </summary>
		private void OnCardSlideInComplete() {
			if (null != _targetSubView && _targetSubView is GamesViewBase) {
				GamesViewBase targetGameView = _targetSubView as GamesViewBase;
				targetGameView.GoToPageByGameName(_targetGameName);
			}
			EventManager.CardSlideInComplete -= OnCardSlideInComplete;
		}

		// Common Action Function
		private void TriggerCommonAction(string actionType, string actionData) {
			// Lower-cased before matching, so "Game" and "GAME" both reach the game case; unknown
			// types do nothing.
			actionType = actionType.ToLower();
			switch (actionType) {
				// Goto game
				case "game":
					// Both handlers are subscribed before the transition starts, so events raised
					// by it reach them: one records the sub-view, the other scrolls it to the
					// saved game.
					EventManager.SubViewLoaded += OnSubViewLoaded;
					EventManager.CardSlideInComplete += OnCardSlideInComplete;
					_targetGameName = actionData;
					EventManager.OnTransitionToMenu("Games", false);
					break;
				// Goto Rewards
				case "rewards":
					EventManager.OnTransitionToMenu("Rewards", false);
					break;
				// Goto Journey
				case "journey":
					EventManager.OnTransitionToMenu("Journey", false);
					break;
				// Goto Store
				case "store":
					// Opens the store from the main view, passing the current top view's name.
					ViewManager.GetInstance().GetMainView().DisplayStore(ViewManager.GetInstance().GetTopViewName());
					break;
				case "download":
					// Here actionData is the URL, while in the "game" case it is the game name;
					// the other cases ignore it.
					Application.OpenURL(actionData); 
					break;
				// Facebook Login
				case "facebook":
					Singleton<IFacebookManager, FacebookManager>.Instance.Login();
					break;
			}
		}
		
		// Instant Message Dialog
		private void OnLPInstantMessage(LeanplumIMData data) {
			LeanplumManager.Instance.StartCoroutine(coLPInstantMessage(data));
		}

		private IEnumerator coLPInstantMessage(LeanplumIMData data) {
			// Wait for the player get back to home view
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else{
				yield return new WaitForEndOfFrame();
			}
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/InstantMessageDialog", delegate(Dialog d) {
				InstantMessageDialog dialog = d as InstantMessageDialog;
				// Content setup and the shown events run only when data is non-null.
				if (data != null) {
					dialog.SetActualContentDim(data.contentWidth, data.contentHeight);
					dialog.SetBackgroundDataOrPath(data.imagePathOrData);
					dialog.SetOkText(false, data.actionText);
					dialog.SetTitle(false, data.titleText);
					dialog.SetMessage(false, data.messageText);
					dialog.closeButton.SetActive(data.hasCloseButton);
					// A shown event is sent twice to LeanplumManager: once inside
					// SendTrackingEvent with promoId and groupId, and once below with promoId
					// alone.
					SendTrackingEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DialogShown), data.messageId);
					LeanplumManager.Instance.Track(LeanplumEventId.ShowDialogEventID, new Dictionary<string, object>() {
						{ "promoId", data.messageId },
					});
				}
				// OK runs the same action router as silent actions and logs a click. If a
				// follow-up message id is present, it also tracks EmptyEventID carrying that id
				// under "MessageId".
				dialog.SetOkCallback(delegate(Dialog btnOkOrPositive) {
					TriggerCommonAction(data.actionType, data.actionData);
					SendTrackingEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DialogClicked), data.messageId);
					LeanplumManager.Instance.Track(LeanplumEventId.SegmentClickEventID, new Dictionary<string, object>() {
						{ "promoId", data.messageId },
					});
					if (!string.IsNullOrEmpty(data.nextMessageId)) {
						LeanplumManager.Instance.Track(LeanplumEventId.EmptyEventID, new Dictionary<string, object>() {
							{ "MessageId", data.nextMessageId }
						});
					}
				});
				// Close logs a close event and forwards nextMessageId the same way as OK, but does
				// not run the action.
				dialog.SetOnCloseButtonPressedEvent(delegate(BaseButton button) {
					SendTrackingEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DialogClosed), data.messageId);
					LeanplumManager.Instance.Track(LeanplumEventId.SegmentCloseEventID, new Dictionary<string, object>() {
						{ "promoId", data.messageId },
					});
					if (!string.IsNullOrEmpty(data.nextMessageId)) {
						LeanplumManager.Instance.Track(LeanplumEventId.EmptyEventID, new Dictionary<string, object>() {
							{ "MessageId", data.nextMessageId }
						});
					}
				});
			}, DialogManager.DialogTagEnum.UserConfirm);
		}
		
		private void OnLPAskForPush(LeanplumAskForPushData data) {
			LeanplumManager.Instance.StartCoroutine(coLPAskForPush(data));
		}

		private IEnumerator coLPAskForPush(LeanplumAskForPushData data) {
			// Wait for the player get back to home view
			string currentView = ViewManager.GetInstance().GetTopViewName();
			if (currentView.ToLowerInvariant() == "home") {
				while (!HomeView.homeViewStartingSequenceFinished) {
					yield return new WaitForEndOfFrame();
				}
			}
			else{
				yield return new WaitForEndOfFrame();
			}
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/AskForPermissionDialog", delegate(Dialog d) {
				AskForPermissionDialog dialog = d as AskForPermissionDialog;
				if (data != null) {
					dialog.SetBackgroundDataOrPath(data.backgroundImage);
					dialog.SetOkText(false, data.acceptText);
					dialog.SetCancelText(false, data.rejectText);
					dialog.SetTitle(false, data.titleText);
					dialog.SetMessage(false, data.messageText);
				}
				// Only acceptance registers for push notifications, using the sender id from
				// ConfigManager.Config; rejecting has no callback here.
				dialog.SetOkCallback(delegate(Dialog d2) {
					LeanplumManager.Instance.RegisterForPushNotification(ConfigManager.Config.LEANPLUM_GCM_SENDER_ID);
				});
			}, DialogManager.DialogTagEnum.UserConfirm);
		}

		/// <summary>
		/// Logs to UniversalAnalyticsManager with the lower-cased enum name under "n" and the
		/// dialog id under "st3". For example, DialogClicked gives n = "dialogclicked" and maps to
		/// SegmentClickEventID, which is then tracked with the id as both promoId and groupId.
		/// Event ids other than shown, clicked and closed stay EmptyEventID and are not sent to
		/// LeanplumManager.
		/// </summary>
		private void SendTrackingEvent(DorveRo.Analytics.CommonTrackingEvent trackingEvent, string dialogId) {
			Dictionary<string, string> parameters = new Dictionary<string, string> {
				{ "n", System.Enum.GetName(typeof(TrackingCommon), trackingEvent.eventId).ToLowerInvariant() },
				{ "st3", dialogId }
			};
			UniversalAnalyticsManager.Instance.LogEventWithParameters(trackingEvent, parameters);
			LeanplumEventId segmentationTrackingEvent = LeanplumEventId.EmptyEventID;
			switch (trackingEvent.eventId) {
				case TrackingCommon.DialogClicked: segmentationTrackingEvent = LeanplumEventId.SegmentClickEventID; break;
				case TrackingCommon.DialogClosed: segmentationTrackingEvent = LeanplumEventId.SegmentCloseEventID; break;
				case TrackingCommon.DialogShown: segmentationTrackingEvent = LeanplumEventId.ShowDialogEventID; break;
			}
			if (segmentationTrackingEvent != LeanplumEventId.EmptyEventID) {
				LeanplumManager.Instance.Track(segmentationTrackingEvent, new Dictionary<string, object>() {
						{ "promoId", dialogId },
						{ "groupId", dialogId }
				});
			}
		}

		private enum TrackingEvent {
			SHOW = 0,
			CLICK = 1,
			CLOSE = 2,
			NONE = -1
		}
	}
}
