/*
 * Drives a slide-out side menu. Awake finds each optional button under Slider/anchor/ui, stacks
 * the buttons downward one slot apart and wires their press handlers. For every button except the
 * Facebook one, it also grows openOffset by one slot. OnPopMenu toggles between the base class's
 * OPEN and CLOSED states, whose OnOpen and OnClose coroutines log analytics and tween the menu
 * between closedOffset and openOffset. Update keeps the daily-bonus button tint and the menu-level
 * alert badge in step with bonus availability and the message badge. Global lock and unlock
 * events, subscribed in Awake and removed in OnDestroy, swap the grip sprite and toggle the login
 * button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Segmentation;
using DorveRo.Analytics;
using DorveRo.Social;
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.MyVegas.Mobile.Meta.Social;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class MainMenu : PopSlideItem
{
	// Slider orientation
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_CENTER_X		= 0.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_CENTER_Y		= 100.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_CENTER_Z		= 0.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_SIZE_X		= 300.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_SIZE_Y		= 320.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_DISCONNECTED_SIZE_Z		= 1.0f;
	
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_CENTER_X			= 0.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_CENTER_Y			= 8.0f;	
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_CENTER_Z			= 0.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_SIZE_X			= 300.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_SIZE_Y			= 508.0f;
	private const float SLIDER_COLLIDER_FACEBOOK_CONNECTED_SIZE_Z			= 1.0f;	
	
	
	//the visible offset for the control
	protected Vector3 visibleOffset = new Vector3(154, 133, -300);
		
	//Open offset
	protected Vector3 closedOffset = Vector3.zero;
	/// <summary>
	/// Starts at zero and gains +188 on y (minus BUTTON_OFFSET) for each home, daily bonus,
	/// messages and settings button found in Awake, so the open height follows how many of those
	/// buttons exist.
	/// </summary>
	protected Vector3 openOffset	= Vector3.zero;

	private GameObject alertBadge;
	private GameObject messageAlertBadge;
	private ScalingButton facebookLoginButton;
	private ScalingButton userStatsButton;
	private static System.Action<Dialog> onCouponDialogShown;
	private ScalingButton couponButton;
	private ScalingButton dailyWheelButton;
	protected Tooltip tooltip;
	public tk2dSprite gripSprite;
	
	// we need a bit of compensation to make sure that the buttons are the proper distance away from the main column graphic
	public int xOffset;

	// Offset for the first button
	protected Vector3 BUTTON_START_OFFSET = new Vector3(0, -232.0f, -3.0f);
	/// <summary>
	/// Spacing between stacked buttons: with the start offset the first button sits at y -232, the
	/// second at -420, the third at -608, and so on.
	/// </summary>
	protected Vector3 BUTTON_OFFSET = new Vector3(0, -188.0f, 0.0f);
	
	private static Dictionary<string, int> s_testSettings;
	private static Dictionary<string, int> s_testSettingOverrides;

	private void MainMenuOnSliderStartDrag(Slider slider)
	{
		// Pushes a ray limit of 100 for the duration of the drag; the end-drag handler pops it.
		RaycastManager.GetInstance ().PushRayLimit (100);
	}
	
	private void MainMenuOnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		// Pops the limit only if the slider still reports dragging when the end event fires.
		if (slider.IsDragging ()) 
		{
			RaycastManager.GetInstance ().PopRayLimit();
		}
	}
	
	private bool ShouldShowAlertBadge()
	{
		// True when the messages badge exists, is active in the hierarchy and the player is logged
		// in, or independently when the daily bonus can be shown. messageAlertBadge stays null
		// when gifting is disabled, leaving only the daily check.
		return (messageAlertBadge != null && messageAlertBadge.activeInHierarchy && DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn) || 
			TimedBonusManager.GetInstance().CanShowDaily();
	}
	
	private void OnFacebookProfilePictureButtonPressed(BaseButton button)
	{
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/MyVegasProgressDialog", d =>
		{
		}, DialogManager.DialogTagEnum.None);
	}	
	
	protected override void Awake() 
	{
		base.Awake();

		//Flag set stating that the alert badge hasn't been used before
		if(PlayerPrefs.GetInt( "MainMenu_FirstTimeAlertBadge", 0 ) == 0 )
		{
			PlayerPrefs.SetInt("MainMenu_FirstTimeAlertBadge", 1);
			PlayerPrefs.Save();
		}
				
		slider.startDragEvent += MainMenuOnSliderStartDrag;
		slider.endDragEvent += MainMenuOnSliderEndDrag;

		
		// xOffset is added once here, so GetVisiblePosition always starts from the shifted x.
		visibleOffset.x += xOffset;
		Transform container;
		ScalingButton button;
		
		// Each button found below takes the current slot and advances it by BUTTON_OFFSET; a
		// missing container leaves its slot to the next button.
		Vector3 buttonPosition = BUTTON_START_OFFSET;
		// Unlike the container lookups, this one has no null check, so the AlertBadge child must
		// exist or Awake throws.
		alertBadge = transform.Find("Slider/anchor/ui/AlertBadge").gameObject;
		
		//Facebook
		container = transform.Find("Slider/anchor/ui/Facebook");
		// The Facebook slot is laid out but does not add to openOffset; OnOpen adds one extra slot
		// only when IsFacebookButtonShowing is false.
		if(container != null)
		{
			facebookLoginButton = container.Find("LoginButton").GetComponent<ScalingButton>();
			userStatsButton = container.Find("ProfilePicture").GetComponent<ScalingButton>();
			userStatsButton.ButtonPressedEvent += OnFacebookProfilePictureButtonPressed;
			container.localPosition = buttonPosition;
			buttonPosition += BUTTON_OFFSET;
		}		
		
		//Home Button
		container = transform.Find("Slider/anchor/ui/HomeButton");
		if(container != null)
		{
			button = container.GetComponent<ScalingButton>();
			button.ButtonPressedEvent += OnViewHome;
			container.localPosition = buttonPosition;
			buttonPosition += BUTTON_OFFSET;
			openOffset -= BUTTON_OFFSET;
		}

		
		//Daily Bonus
		container = transform.Find("Slider/anchor/ui/DailyBonusButton");
		if(container != null)
		{
			button = container.GetComponent<ScalingButton>();
			dailyWheelButton = button;
			button.ButtonPressedEvent += OnViewDailyWheel;
			container.localPosition = buttonPosition;
			buttonPosition += BUTTON_OFFSET;
			openOffset -= BUTTON_OFFSET;
			
			// tooltip is assigned only when this callback runs, and UpdateWheelTooltip needs it
			// set.
			Tooltip.Create(button.gameObject, Vector3.back * 10, delegate(Tooltip tooltip) {
				this.tooltip = tooltip;
			});
		}

		//Messaging
		container = transform.Find("Slider/anchor/ui/MessagesButton");
		if(container != null)
		{
			// With gifting disabled the messages button is hidden and gets no slot, so the
			// settings button moves up one slot and messageAlertBadge stays null.
			if(!ClientGiftController.GiftingEnabled)
			{
				container.gameObject.SetActive(false);
			}
			else
			{
				button = container.GetComponent<ScalingButton>();
				button.ButtonPressedEvent += OnViewMessages;
				container.localPosition = buttonPosition;
				buttonPosition += BUTTON_OFFSET;
				openOffset -= BUTTON_OFFSET;
				
				// determine whether to show the alert badge		
				messageAlertBadge = container.Find("AlertBadge").gameObject;
			}
		}		
		
		//Settings
		container = transform.Find("Slider/anchor/ui/SettingsButton");
		if(container != null)
		{
			button = container.GetComponent<ScalingButton>();
			button.ButtonPressedEvent += OnViewSettings;
			container.localPosition = buttonPosition;
			buttonPosition += BUTTON_OFFSET;
			openOffset -= BUTTON_OFFSET;
		}
		

		// LockView handlers take a bool, which is why the private Lock(bool) overload is
		// subscribed here.
		EventManager.LockView += Lock;
		EventManager.UnlockView += Unlock;
		
	}
	
	protected override void Update() {
		base.Update();
		
		if(dailyWheelButton != null)
		{
			// This local belongs to the daily bonus button and shadows the alertBadge field only
			// inside this block; the checks further down use the menu-level field.
			Transform alertBadge = dailyWheelButton.transform.Find("AlertBadge");
			
	        // Every frame the button is greyed and its badge hidden while the daily bonus is
	        // unavailable, and both are restored once it becomes available.
	        if(!TimedBonusManager.GetInstance().CanShowDaily()) 
	        {
				dailyWheelButton.ColorButtonDeactivated(true);
				if(alertBadge != null)
					alertBadge.gameObject.SetActive(false);
	        }
			else
			{
				dailyWheelButton.ColorButtonDeactivated(false);
				if(alertBadge != null)
					alertBadge.gameObject.SetActive(true);
			}
		}
		
		// The menu-level badge is switched on only while the menu is OPEN and the badge is off, so
		// the effects and sound are attached once per off-to-on change rather than every frame.
		if (ShouldShowAlertBadge() && !(alertBadge.activeInHierarchy) && state == State.OPEN)
		{
			if(TimedBonusManager.GetInstance().CanShowDaily() && !alertBadge.activeInHierarchy)
			{
				// The shimmer plays only when the daily bonus is available, so a message-only
				// alert turns the badge on silently.
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_hourly_bonus_shimmer_loop, 0.5f);
			}
			alertBadge.SetActive(true);
			EffectsManager.GetInstance().SmallEffectsCtrller.CreateAndAttachEffects("main", "Prefabs/Widgets/NotificationOutsideStartEffect", alertBadge, Vector3.zero);
			EffectsManager.GetInstance().SmallEffectsCtrller.CreateAndAttachEffects("main", "Prefabs/Widgets/NotificationOutsideIdleEffect", alertBadge, Vector3.zero);
		}
		// Hiding does not depend on the menu state, so the badge turns off even while the menu is
		// closed once neither condition holds.
		if (!ShouldShowAlertBadge() && alertBadge.activeInHierarchy)
			alertBadge.SetActive(false);
	}	
	
	protected override void OnDestroy()
	{
		// Removes the handlers Awake added, so the static events stop calling into a destroyed
		// menu.
		EventManager.LockView -= Lock;
		EventManager.UnlockView -= Unlock;
		
		base.OnDestroy();

	}
	//convert this object into stand-alone simple open / close behaviour
	protected override IEnumerator OnOpen()
	{
		// Both trackers receive the name of the top view at the moment of opening, under the keys
		// st2 and view.
		var eventParams = new Dictionary<string, string>
			{
				{ "st2", ViewManager.GetInstance().GetTopViewName() }
			};

		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.EVENT_MAIN_MENU_POP_OUT), eventParams);

		var parameters = new Dictionary<string, object>
			{
				{ "view", ViewManager.GetInstance().GetTopViewName() }
			};

		LeanplumManager.Instance.Track(LeanplumEventId.ViewMainMenu, parameters);

		// This local shadows the field. The target is openOffset, pushed one more slot (+188 on y)
		// when the Facebook button is not showing: four buttons give y 752, or 940 without
		// Facebook.
		Vector3 visibleOffset = openOffset;
		if (IsFacebookButtonShowing() == false) 
		{
			visibleOffset -= BUTTON_OFFSET;
		}		
		transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAIN_MENU_POP_INTERVAL), visibleOffset).easeType = GoEaseType.QuadIn;		
		// Waiting the same tuned interval makes the coroutine finish when the tween does.
		yield return new WaitForSeconds( ConfigManager.Config.MasterAnimationTuner( ConfigManager.Config.MAIN_MENU_POP_INTERVAL ));

	}

	protected override IEnumerator OnClose()
	{
		// Closing always returns to closedOffset, which is zero, with the same duration and easing
		// as opening.
		transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAIN_MENU_POP_INTERVAL), closedOffset).easeType = GoEaseType.QuadIn;		
		yield return new WaitForSeconds( ConfigManager.Config.MasterAnimationTuner( ConfigManager.Config.MAIN_MENU_POP_INTERVAL ));
	}
	
	public void OnPopMenu()
	{
		// Any state other than OPEN or CLOSED is ignored, so a press does nothing outside those
		// two.
		switch(state)
		{
			case State.OPEN:
				PopClose();
				break;
			case State.CLOSED:
				PopOpen();
				break;
			default:
				break;
		}
	}
	
	public void OnViewHome(BaseButton button)
	{
		// Every navigation handler calls the base Reset before firing its event or dialog.
		Reset();
		EventManager.OnTransitionToHome();
	}
	
	public void OnViewMessages(BaseButton button)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_window_open, 0.5f);
		Reset();
		//send the facebook group app requests event
		EventController.TriggerEvent("GetFBAppRequests");
	}	
	
	public void OnViewRewards(BaseButton button)
	{
		Reset();
		EventManager.OnTransitionToMenu("Rewards");
	}
	
	public void OnCouponButtonPressed(BaseButton btn)
	{
		// The cast selects the object overload; without it, overload resolution would pick this
		// BaseButton method again and recurse without end.
		OnCouponButtonPressed((object)btn);
	}
	
	public void OnCouponButtonPressed(object btn)
	{
		Reset();
		CouponManager.GetInstance().OpenCouponDialog();
	}
	
	public void OnViewSettings(BaseButton button)
	{
		Reset();
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/SettingsDialog", null, DialogManager.DialogTagEnum.None);
	}

	public void OnViewDailyWheel(BaseButton button)
	{
	}
    

	
	/// <summary>
	/// Runs once: after a one-second wait it sets the tooltip text a single time.
	/// </summary>
	protected IEnumerator UpdateWheelTooltip()
    {
		yield return new WaitForSeconds(1);
		
        TimeSpan timeRemaining = TimedBonusManager.GetInstance().TimeSpanToDailyBonus();
		// Days are dropped, so 1 day 2 h 3 min 4 s shows as 02:03:04.
		TimeSpan formattedSpan = new TimeSpan(0, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);		
		string timeString = formattedSpan.ToString();
        tooltip.SetText(timeString);
    }

	
	public override void Lock()
	{			
		base.Lock ();
		gripSprite.SetSprite("Menu_Grip_Disabled");
		// Lock and Unlock both use facebookLoginButton, which Awake assigns only when the Facebook
		// container exists.
		facebookLoginButton.SetButtonEnabled(false);
	}	
	
	/// <summary>
	/// Adapter for the bool-taking LockView event; the back-button flag has no effect on this menu.
	/// </summary>
	private void Lock(bool shouldLockBackButton)
	{
		Lock ();
	}	
	
	public override void Unlock ()
	{			
		base.Unlock ();
		gripSprite.SetSprite("Menu_Grip");
		facebookLoginButton.SetButtonEnabled(true);
	}	
	
	public virtual Vector3 GetVisiblePosition()
	{
		// Starts from the field, already shifted in Awake, and moves one slot (+188 on y) in the
		// listed views or, elsewhere, when not logged in. With xOffset 0 on Home this gives (154,
		// 321, -300).
		Vector3 visibleOffset = this.visibleOffset;
		switch(ViewManager.GetInstance().GetTopViewName())
		{
		case "Home":
		case "Games":
		case "Rewards":
		case "Rooms":
		case "RewardsWallet":
		case "MoreGames":
			visibleOffset -= BUTTON_OFFSET;
			break;				
		default:
			//catching the case where we are hiding the facebook button in hte event its not
			//taken care of with a specific room check
			if(!DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
			{
				// Returns the shifted local at once; the logged-in case falls through to return
				// the unshifted value.
				return visibleOffset -= BUTTON_OFFSET;
			}
			break;
		}		
		
		return visibleOffset;
	}
	
	public virtual bool IsFacebookButtonShowing()
	{
		// On the listed views the button counts as showing regardless of login; elsewhere it shows
		// only while logged out.
		switch(ViewManager.GetInstance().GetTopViewName())
		{
			case "Home":
			case "Games":
			case "Rewards":
			case "Rooms":
			case "RewardsWallet":				
				return true;				
			default:
				return !DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn;
				
		}
	}
}
