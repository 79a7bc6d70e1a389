/*
 * Builds the settings dialog. Awake looks up the music, sound, help, error-dialog and Facebook
 * controls by scene path, wires their events, fills the build info text, and hides or shifts
 * groups by gamble unlock state, build type and platform. Start syncs each found toggle with the
 * current sound, music, Facebook and PlayerPrefs state, subscribes to Facebook login events and
 * logs view analytics; OnDestroy removes those subscriptions. A control field stays null when its
 * object is missing or inactive, so each later use checks it first. Facebook presses start a login
 * or logout, and the manager's callbacks set the final button state.
 */
using System;
using System.Diagnostics;
using DorveRo.NativeBridge;
using DorveRo.Social;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.Meta.Gamble;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SettingsDialog : Dialog
{
	private ScalingToggleButton musicToggleButton;
	private ScalingToggleButton soundToggleButton;
	private ScalingToggleButton facebookToggleButton;
	private ProfilePicController profilePic;
	private ScalingButton helpButton;
	private ScalingToggleButton ErrorDialog;

	public int crashProp
	{
		get { return crashProp; }
	}

	protected override void Awake()
	{
		base.Awake();

		// GameObject.Find returns only active objects, so a missing or hidden control leaves its
		// field null.
		GameObject go = GameObject.Find("Body/Groups/Music/ToggleButton");
		if (go != null && go.activeInHierarchy)
		{
			musicToggleButton = go.GetComponent<ScalingToggleButton>();
			musicToggleButton.ButtonToggledEvent += OnMusicButtonToggled;
		}

		go = GameObject.Find("Body/Groups/Sound/ToggleButton");
		if (go != null && go.activeInHierarchy)
		{
			soundToggleButton = go.GetComponent<ScalingToggleButton>();
			soundToggleButton.ButtonToggledEvent += OnSoundButtonToggled;
		}

		go = GameObject.Find("Body/Groups/Help/Button");
		if (go != null && go.activeInHierarchy)
		{
			helpButton = go.GetComponent<ScalingButton>();
			helpButton.ButtonPressedEvent += OnHelpButtonPressed;
		}

		go = GameObject.Find("Body/Groups/Info/infoText");
		if (go != null)
		{
			string appVer = NativeBridgeManager.AppVersion();
			int buildNumber = NativeBridgeManager.AppBuildNumber();
			string environmentName = ConfigManager.Network.GetEnvironment();
			// Client version and build number come first, with the environment name in brackets
			// outside production, followed by the data version and the account support code.
			string buildInfo =
				"Client Version " + appVer + "." + buildNumber + 
				(ConfigManager.Network.IsProd() ? string.Empty : " ["+environmentName+"]") +
				"\nData Version : " + DorveRo.LiteConfig.Singleton<DorveRo.LiteConfig.ILiteConfig, DorveRo.LiteConfig.LiteConfigManager>.Instance.Version +
                "\nSupport Code : " + PlayerProgressManager.GetInstance().GetAccountSupportCode();

			// Output the manifest string for content tracking
			string formattedManifestString = string.Empty;
			// The content key uses the manifest hash if set, otherwise the first 13 characters of
			// the manifest date, otherwise a fixed fallback string.
			if (!string.IsNullOrEmpty(AssetBundleManager.GetInstance().manifestHash))
			{
				formattedManifestString = AssetBundleManager.GetInstance().manifestHash;
			}
			else if (!string.IsNullOrEmpty(AssetBundleManager.GetInstance().manifestDate))
			{
				formattedManifestString = AssetBundleManager.GetInstance().manifestDate.Substring(0, 13);
			}
			else
			{
				formattedManifestString = "GoodShow";
			}
			buildInfo += "\nContent Key : " + formattedManifestString;

			tk2dTextMeshUtils.SetText(go.GetComponent<tk2dTextMesh>(), buildInfo);
		}

        // When no host game has gamble unlocked, the Gamble group is hidden and the Music and
        // Sound groups are each moved down 140 local units.
        bool gambleUnlocked = GambleManager.GetInstance().IsGambleUnlockedForAnyHostGame();

        if( !gambleUnlocked )
        {
            go = GameObject.Find("Body/Groups/Gamble");

            if (go != null)
            {
    			go.SetActive(false);
            }

            go = GameObject.Find("Body/Groups/Music");
			if (go != null)
            {
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - 140, go.transform.localPosition.z);
            }

            go = GameObject.Find("Body/Groups/Sound");
			if (go != null)
            {
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - 140, go.transform.localPosition.z);
            }
        }

		go = GameObject.Find("Body/Groups/ErrorDialogs/ToggleButton");

		// Debug builds wire the error-dialog toggle. Other builds hide it and leave ErrorDialog
		// null, so its setup in SetupInitialButtonStates is skipped and its handler is never
		// subscribed.
		if (UnityEngine.Debug.isDebugBuild) {
			if (go != null && go.activeInHierarchy) {
				ErrorDialog = go.GetComponent<ScalingToggleButton>();
				ErrorDialog.ButtonPressedEvent += OnErrorDialogsPressed;
			}
		}
		else {
			if (go != null && go.activeInHierarchy) {
				go.SetActive(false);
			}
		}
		
		// Web player and WebGL builds hide the whole Facebook group. Other platforms look up its
		// toggle and profile picture, logging an error when a component is missing.
		switch(Application.platform)
		{
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.WebGLPlayer:
				go = GameObject.Find("Body/Groups/Facebook");
				if (go != null)
					go.SetActive(false);
				break;

			default:
				go = GameObject.Find("Body/Groups/Facebook/ToggleButton");
				if (go != null && go.activeInHierarchy)
				{
					facebookToggleButton = go.GetComponent<ScalingToggleButton>();
					if (facebookToggleButton == null)
					{
						Trace.TraceError("Couldn't retrieve scaling toggle button component, check that facebookToggleButton has it!");
					}
					else
					{
						facebookToggleButton.ButtonToggledEvent += OnFacebookButtonToggled;
					}
				}

				go = GameObject.Find("Body/Groups/Facebook/ProfilePicture");
				if (go != null && go.activeInHierarchy)
				{
					profilePic = go.GetComponent<ProfilePicController>();
					if(profilePic == null)
					{
						Trace.TraceError("Couldn't find profile pic controller. Check that component is not missing!");
					}
				}
				break;
		}
	}

	protected override void Start()
	{
		// Play Settings dialog SFX
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_message_window_open, 0.5f);

		base.Start();

		SetupInitialButtonStates();

		// This platform check must match the one in OnDestroy so that every subscription made here
		// is removed there.
		if (Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer)
		{
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin += OnFacebookGameServerLogin;
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLoginCancelled += OnLoginCancelled;
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLogout += OnFacebookGameServerLogout;
		}

		// Tracking events for setting dialog
		Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Settings_View));
		DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.VIEW_SETTINGS_PAGE);
	}

	protected override void OnDestroy()
	{
		if (Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer)
		{
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLogin -= OnFacebookGameServerLogin;
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLoginCancelled -= OnLoginCancelled;
			Singleton<IFacebookManager,FacebookManager>.Instance.OnLogout -= OnFacebookGameServerLogout;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Music and sound toggles are active when enabled. The Facebook toggle is active when logged
	/// out, and the login, cancel and logout callbacks below keep that mapping.
	/// </summary>
	protected virtual void SetupInitialButtonStates()
	{
		// set the initial toggle states
		if (musicToggleButton != null)
		{
			bool gameMusicEnabled = SoundManager.GetInstance().IsMusicEnabled();
			musicToggleButton.SetButtonActive(gameMusicEnabled, false);
			musicToggleButton.SetButtonText(gameMusicEnabled ? "On" : "Off");
		}

		if (soundToggleButton != null)
		{
			bool gameSoundEnabled = SoundManager.GetInstance().IsSoundEnabled();
			soundToggleButton.SetButtonActive(gameSoundEnabled, false);
			soundToggleButton.SetButtonText(gameSoundEnabled ? "On" : "Off");
		}

		if (facebookToggleButton != null)
		{
			bool loggedInToFacebook = Singleton<IFacebookManager,FacebookManager>.Instance.IsLoggedIn;
			facebookToggleButton.SetButtonActive(!loggedInToFacebook, false);
			facebookToggleButton.SetButtonText(loggedInToFacebook ? "Logout" : "Login");

			// update the profile pic state
			if (profilePic != null)
			{
				// The profile picture is shown only while logged in, and only when the Facebook
				// toggle itself was found.
				profilePic.gameObject.SetActive(loggedInToFacebook);

				if(loggedInToFacebook)
				{
					// When logged in with no current user yet, the level is shown over a default
					// image.
					if(Singleton<IFacebookManager,FacebookManager>.Instance.CurrentUser != null)
					{
						profilePic.SetPlayerFacebookInfo(Singleton<IFacebookManager,FacebookManager>.Instance.CurrentUser, PlayerProgressManager.GetInstance().currentLevel);
					}
					else
					{
						profilePic.PlayerLevel = PlayerProgressManager.GetInstance().currentLevel;
						profilePic.ShowDefaultUserImage();
					}
				}
			}	
		}

		if (ErrorDialog != null)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so the option starts off; only a
			// stored 1 counts as enabled.
			bool errorDialogEnabled = PlayerPrefs.GetInt("Error_Dialogs") == 1;
			ErrorDialog.SetButtonActive(errorDialogEnabled, false);
		}
	}
	
	/// <summary>
	/// Restores the logged-out look and re-enables the toggle that OnFacebookButtonToggled
	/// disabled.
	/// </summary>
	protected void OnLoginCancelled()
	{
		if(facebookToggleButton != null)
		{
			facebookToggleButton.SetButtonActive(true, false);
			facebookToggleButton.SetButtonText("Login");
			facebookToggleButton.SetButtonEnabled(true);
		}

		if(profilePic != null) profilePic.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The Facebook manager raises this after login. The toggle goes inactive with Logout text and
	/// is re-enabled, and the profile picture shows the current user and level.
	/// </summary>
	protected void OnFacebookGameServerLogin()
	{
		if(facebookToggleButton != null)
		{
			facebookToggleButton.SetButtonActive(false, false);
			facebookToggleButton.SetButtonEnabled(true);
			facebookToggleButton.SetButtonText("Logout");
		}

		if(profilePic != null)
		{
			profilePic.gameObject.SetActive(true);
			profilePic.SetPlayerFacebookInfo(Singleton<IFacebookManager,FacebookManager>.Instance.CurrentUser, PlayerProgressManager.GetInstance().currentLevel);
		}
	}

	/// <summary>
	/// Reaches the same end state as OnLoginCancelled, this time after a logout.
	/// </summary>
	protected void OnFacebookGameServerLogout()
	{
		if(facebookToggleButton != null)
		{
			facebookToggleButton.SetButtonActive(true, false);
			facebookToggleButton.SetButtonEnabled(true);
			facebookToggleButton.SetButtonText("Login");
		}

		if(profilePic != null) profilePic.gameObject.SetActive(false);
	}


	/// <summary>
	/// Toggles sound in SoundManager, then sets the label and the analytics value from the button's
	/// own active state, not from SoundManager. The st3 parameter carries On or Off.
	/// </summary>
	protected void OnSoundButtonToggled(ScalingToggleButton button)
	{
		SoundManager.GetInstance().ToggleSound();

		// Play Sound off/on SFX
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);

		button.SetButtonText(button.IsButtonActive ? "On" : "Off");

		// Setting option analytics
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Settings_Sound),
			new System.Collections.Generic.Dictionary<string, string> { { "st3", (button.IsButtonActive ? "On" : "Off") } });
	}

	/// <summary>
	/// Same flow as OnSoundButtonToggled, applied to music and logged as Settings_Music.
	/// </summary>
	protected void OnMusicButtonToggled(ScalingToggleButton button)
	{
		SoundManager.GetInstance().ToggleMusic();

		// Play Sound off/on SFX
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);

		button.SetButtonText(button.IsButtonActive ? "On" : "Off");

		// Setting option analytics
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Settings_Music),
			new System.Collections.Generic.Dictionary<string, string> { { "st3", (button.IsButtonActive ? "On" : "Off") } });
	}

	/// <summary>
	/// Disables the button until a login, cancel or logout callback re-enables it, so repeated
	/// presses are ignored while a request is pending. An active button, meaning logged out in the
	/// mapping above, calls Logout here; otherwise the connect source and location are set and then
	/// Login is called.
	/// </summary>
	protected void OnFacebookButtonToggled(ScalingToggleButton button)
	{
		// Play Sound off/on SFX
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);

		button.SetButtonEnabled(false);

		if (button.IsButtonActive)
		{
			Singleton<IFacebookManager,FacebookManager>.Instance.Logout();
		}
		else
		{
			// Set the Facebook connect source and location before the connect call
			Singleton<IFacebookManager,FacebookManager>.Instance.LastFacebookConnectSource = "Settings";
			Singleton<IFacebookManager,FacebookManager>.Instance.LastFacebookConnectLocation = string.Empty;
			Singleton<IFacebookManager,FacebookManager>.Instance.Login();
		}
	}

	protected void OnHelpButtonPressed(BaseButton button)
	{
		// Play UI SFX for open help dialog
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);

		// Opens the help dialog prefab from the main asset bundle with tag None.
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/HelpDialog", null, DialogManager.DialogTagEnum.None, null, false);
	}

	protected void OnErrorDialogsPressed(BaseButton button)
	{
		// Play UI SFX for open error dialog
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);
		// Convert.ToBoolean treats any non-zero stored value as enabled, so a press turns it off.
		// Only a zero or missing value turns it on and stores 1.
		int errDialogEnabled = PlayerPrefs.GetInt ("Error_Dialogs");

		if (Convert.ToBoolean(errDialogEnabled)) {
			PlayerPrefs.SetInt ("Error_Dialogs", 0);
			ErrorDialog.SetButtonActive (false, false);
		} else {
			PlayerPrefs.SetInt ("Error_Dialogs", 1);
			ErrorDialog.SetButtonActive (true, false);
		}
	}
}
