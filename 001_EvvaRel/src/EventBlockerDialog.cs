/*
 * Sets up a promotional blocking dialog from a model and a group. It fills the localized,
 * upper-cased title and subtitle, places the promo image, and moves the image and hides the frame
 * when the image is too large. The call-to-action button runs GoToActionTarget, which closes the
 * dialog, goes to the chosen destination and reports through the onComplete callback whether the
 * action was recognised. For a game target, two one-shot event handlers work in sequence:
 * SubViewLoaded must capture the sub view before CardSlideInComplete pages to the game. Analytics
 * events keyed by the promo id record the view, the CTA press and the close.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DorveRo.Analytics;

public class EventBlockerDialog : Dialog {

	private tk2dTextMesh dialogTitle;
	private tk2dTextMesh dialogSubtitle;
	private GameObject innerContentArea;
	private ScalingButton CallToActionButton;
	private tk2dTextMesh CallToActionButtonText;
	private Action<bool> OnComplete;
	private string targetGameName = string.Empty;
	private SubViewController targetSubView;
	private tk2dSprite dynamicPromoImageSprite;

	/// <summary>
	/// Removes the AutoDismissDialog handler. A sprite is released only when the promo image was a
	/// dynamic sprite, because a static prefab copy leaves dynamicPromoImageSprite null.
	/// </summary>
	protected override void OnDestroy() {
		EventManager.AutoDismissDialog -= AutoDismissDialog;
		if (dynamicPromoImageSprite != null) {
			DynamicSpriteManager.DestroySprite (dynamicPromoImageSprite);
		}
	}

	// Use this for initialization
	public virtual void Initialize (EventBlockerModel model, EventBlockerGroup group, GameObject promoImage, bool promoImageIsDynamicSprite, Action<bool> onComplete)
	{
		// Kept so GoToActionTarget can report whether the action mapped to a known destination.
		OnComplete = onComplete;
		//get title and text
		dialogTitle = bodyTransform.FindChild ("DialogTitle").GetComponent<tk2dTextMesh> ();
		dialogSubtitle = bodyTransform.FindChild ("DialogSubtitle").GetComponent<tk2dTextMesh> ();
		innerContentArea = bodyTransform.FindChild ("InnerContentArea").FindChild ("InnerTextBackground").gameObject;
		CallToActionButton = bodyTransform.FindChild ("CallToActionButton").GetComponent<ScalingButton> ();
		CallToActionButtonText = bodyTransform.FindChild ("CallToActionButton").FindChild ("Text").GetComponent<tk2dTextMesh> ();

		//this uses the language manager to replace the tags with the custom string
		string title = Language.Get (group.TitleText);
		string subtitle = Language.Get (group.SubtitleText);
 	    string calltoaction = Language.Get (group.CallToActionText);
		
		tk2dTextMeshUtils.SetText (dialogTitle, title.ToUpper());
		tk2dTextMeshUtils.SetText (dialogSubtitle, subtitle.ToUpper());
		GameObject dynamicPromoImage = null;
		// Only an exact single space matches, so an empty subtitle or a longer blank one leaves
		// the title where it is.
		if (group.SubtitleText == " ") { //subtitleText will be set to a space char for dynamic layout
			dialogTitle.transform.Translate(new Vector3(0, -80, 0));
		}
		if (promoImageIsDynamicSprite) {
			// Dynamic promoImage: add the existing promoImage object, which is a tk2dSprite
			dynamicPromoImageSprite = promoImage.GetComponent<tk2dSprite>();
			GameObjectUtils.AddExistingObjectAndPosition(promoImage, innerContentArea, promoImage.transform.localPosition);
			promoImage.SetActive(true);
			dynamicPromoImage = promoImage;
		} else {
			// static promoImage: Instantiate a prefab/GameObject, and position to 0,0,-1
			dynamicPromoImageSprite = null;
			GameObjectUtils.AddAndPosition(promoImage, innerContentArea, new Vector3(0, 0, -1) );
			// The copy is found by name, so if no child named promoImage(Clone) exists the result
			// is null and the oversize check below is skipped.
			dynamicPromoImage = GameObjectUtils.FindChildRecursive(innerContentArea, "promoImage(Clone)");
		}

		if (dynamicPromoImage != null) {
			var imageBounds = dynamicPromoImage.GetComponent<Renderer>().bounds;
			var imageExtents = imageBounds.extents;
			var frameBounds = bodyTransform.FindChild("NP-frame").GetComponent<Renderer>().bounds;
			var frameExtents = frameBounds.extents;
			// Only an image that exceeds the frame on both axes gets repositioned.
			if (IsOverSizedImage(imageExtents, frameExtents ))
			{
				// An oversized image is raised to y=75 and the frame's renderer is turned off.
				dynamicPromoImage.transform.localPosition = new Vector3(0,75,-1);
				bodyTransform.FindChild("NP-frame").GetComponent<Renderer>().enabled = false;
			}
		}

		//set layer
		foreach (Transform child in innerContentArea.transform) 
		{
			// Only direct children of the inner background change layer, including the promo image
			// just added, but not their own children.
			child.gameObject.layer = LayerMask.NameToLayer("UI-Dialog");
		}

		tk2dTextMeshUtils.SetText (CallToActionButtonText, calltoaction);
		// The analytics event is sent after the redirect, with "n" set to "CTA" to tell it apart
		// from the view and close events.
		CallToActionButton.ButtonPressedEvent += delegate (BaseButton btn) {
			GoToActionTarget (group.CallToActionId, group.CallToActionString);
			
			var ctaAnalytics = Singleton<UniversalAnalyticsManager>.Instance;
			var trackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EventBlocker);
			ctaAnalytics.LogEventWithParameters(trackingEvent, new Dictionary<string, string>{{"st2", model.PromoId}, {"n", "CTA"}});
		};

		//log views
		var analytics = Singleton<UniversalAnalyticsManager>.Instance;
		var trackEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EventBlocker);
		analytics.LogEventWithParameters(trackEvent, new Dictionary<string, string>{{"st2", model.PromoId}, {"n", "view"}});
		
		// The close is tracked through cancelCallback, so only a cancel logs "close", not the
		// closing done by GoToActionTarget.
		this.cancelCallback += delegate(Dialog dlg) {
			var analytics1 = Singleton<UniversalAnalyticsManager>.Instance;
			var trackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EventBlocker);
			analytics1.LogEventWithParameters(trackingEvent, new Dictionary<string, string>{{"st2", model.PromoId}, {"n", "close"}});
		};

	}

	/// <summary>
	/// Requires both axes to be larger: image extents (300,200) against frame extents (250,250) is
	/// not oversized because 200 is less than 250.
	/// </summary>
	private bool IsOverSizedImage(Vector3 promoExtents, Vector3 frameExtents) {
		return promoExtents.x > frameExtents.x && promoExtents.y > frameExtents.y;
	}

	/// <summary>
	/// Closes the dialog first, then dispatches on the action, and always invokes OnComplete at the
	/// end, with false only for actions not listed.
	/// </summary>
	private void GoToActionTarget (EventCallToAction action, string CallToActionText)
	{
		bool successfulRedirect = true;
		OnClose (false);

		switch (action) {
		case EventCallToAction.Game:
			// Both handlers unsubscribe themselves after they first fire, so each redirect to a
			// game adds exactly one pair.
			EventManager.SubViewLoaded += OnSubViewLoaded;
			EventManager.CardSlideInComplete += OnCardSlideInComplete;
			// For a game, the CTA string carries the game name, which OnCardSlideInComplete later
			// uses to page.
			targetGameName = CallToActionText;
			EventManager.OnTransitionToMenu ("Games", false);		
			PSLog.Log ("Target Game Name: " + targetGameName, false, false);			
			break;
		case EventCallToAction.Rewards:
			EventManager.OnTransitionToMenu ("Rewards", false);		
			break;
		case EventCallToAction.Journey:
			// A named journey sets the "_journeys/" path only when the controller is active. The
			// strip needs the "strip" bundle cached, otherwise the download dialog is shown
			// instead. An empty, blank or null name opens the Journey menu.
			if (CallToActionText != null && CallToActionText.Trim() != string.Empty ) {
				//then call strip view
				if(MetaControllers.GetInstance().JourneyController.isActive()) {
					MetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/"+CallToActionText);
				}

				if (AssetBundleManager.IsBundleCached("strip")){
					EventManager.OnTransitionToStrip();	
				} else {
					DialogManager.GetInstance().ShowDialogInAssetBundle("main","Prefabs/Dialogs/Strip/DownloadJourneyDialog",null);
				}

				PSLog.Log ("Target Journey Name: " + CallToActionText, false, false);	
			} else {
				// A blank journey name logs a ViewActivated event for "Journey" before it opens
				// the menu.
				var analytics = Singleton<UniversalAnalyticsManager>.Instance;
				var trackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ViewActivated);
				analytics.LogEventWithParameters(trackingEvent, new Dictionary<string, string>{{"st1", "Journey"}});
				EventManager.OnTransitionToMenu ("Journey", false);		
			}
			break;
		case EventCallToAction.Store:
			{
				successfulRedirect = true;
				ViewManager.GetInstance().GetMainView().DisplayStore(ViewManager.GetInstance().GetTopViewName());
			}
			break;
		case EventCallToAction.Download:
			{
				successfulRedirect = true;
				string targetUrl = string.Empty;

				targetUrl = "https://app.adjust.com/YOUR_TRACKER_TOKEN?campaign=mvs&adgroup=marketingblocker&creative=0";
				Application.OpenURL (targetUrl);
			}
			break;
		default:
			// An unknown action only closes the dialog and reports false.
			successfulRedirect = false;
			break;
		}
		OnComplete.Invoke (successfulRedirect);
	}

	private void OnCardSlideInComplete() {
		// If no sub view was captured, or it is not a GamesViewBase, no paging happens, but the
		// handler still unsubscribes.
		if( null != targetSubView && targetSubView is GamesViewBase) {
			GamesViewBase gameSubview = targetSubView as GamesViewBase;
			gameSubview.GoToPageByGameName(targetGameName);
		}
		EventManager.CardSlideInComplete -= OnCardSlideInComplete;
	}

	private void OnSubViewLoaded(SubViewController subView) {
		// Saved for OnCardSlideInComplete, which runs after the card slides in.
		targetSubView = subView;
		EventManager.SubViewLoaded -= OnSubViewLoaded;
	}
	
}
