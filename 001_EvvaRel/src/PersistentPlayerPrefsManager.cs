/*
 * Keeps a fixed set of integer and string preferences in memory, seeded with defaults, and mirrors
 * them to and from Unity PlayerPrefs. Initialize creates both dictionaries, so it must run before
 * Load or Save. Load replaces a default only where PlayerPrefs already holds that key, and Save
 * writes every registered key back and flushes. ClearNonPersistentPrefs chains Load, a full
 * PlayerPrefs wipe and Save, so only keys registered in Initialize survive the wipe.
 */
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;

public class PersistentPlayerPrefsManager : Manager
{
    /// <summary>
    /// Only some of these key names are registered in Initialize, and ClearNonPersistentPrefs
    /// deletes the stored values of the rest, such as ASKED_TO_PUBLISH_FB.
    /// </summary>
    public const string ONE_TIME_ASSET_CACHE_CLEAR = "ONE_TIME_ASSET_CACHE_CLEAR";
    public const string ASKED_TO_PUBLISH_FB = "AskedTOPublishFB";
    public const string INVITED_FRIENDS = "Invite_Friends";
    public const string LAST_ASKED_TIMESTAMP = "Last_Asked_TimeStamp";
    public const string LAST_ASKED_VERSION = "Last_Asked_Version";
    public const string LAST_FBBLOCKER_TIMESTAMP = "Last_FBB_TimeStamp";
    public const string LAST_RATED_VERSION = "Last_Rated_Version";
    public const string LOCATION_SERVICE_SET = "Location_Service_Set";
    public const string MUSIC_ON = "PlayerPrefs_MusicOn";
    public const string BG_FX_ON = "PlayerPrefs_BgFxOn";
    public const string LV_UP_DIALOG_ON = "PlayerPrefs_LevelUpDialogOn";
    public const string RATING_HOURLY_CODE = "Rating_Hourly_Code";
    public const string RATING_HOURLY_COUNT = "Rating_Hourly_Count";
    public const string RATING_REPEAT_STOP = "Rating_Repeat_Stop";
    public const string RATING_STEP_KVALUE = "Rating_Step_KValue";
    public const string TREASURE_FTUE = "TREASURE_FTUE";
    public const string SESSION_COUNT = "SessionCount";
    public const string SIGN_ON_ATTEMPT_FOR_PANHANDLING = "SignOnAttemptForPanhandling";
    public const string SFX_ON = "PlayerPrefs_SoundEffectsOn";
    public const string VIBRATION_ON = "PlayerPrefs_VibrationOn";
    public const string STARTER_PACK_BLOCKER_SHOWN_COUNT = "STARTER_PACK_BLOCKER_COUNT";
    public const string STARTER_PACK_BLOCKER_TIMESTAMP = "STARTER_PACK_BLOCKER_TIMESTAMP";
    public const string STARTER_PACK_LOW_FUNDS_SHOWN_COUNT = "STARTER_PACK_LOW_FUNDS_SHOWN_COUNT";

    public const string FACEBOOK_CONNECT_BLOCKER_SHOWN_COUNT = "INSTALL_FACEBOOK_BLOCKER";
    public const string FACEBOOK_CONNECT_BLOCKER_TIMESTAMP = "Last_CONNECTFBB_TimeStamp";
    public const string DOUBLEXP_BLOCKER_TIMESTAMP = "Last_2XP_BLOCKER_TimeStamp";
    public const string PLAY_ON_FACEBOOK_BLOCKER_TIMESTAMP = "Last_PLAYONFBB_TimeStamp";
    public const string SHOW_ERROR_DIALOGS = "Error_Dialogs";

    public const string LAST_DEAL_AMOUNT = "LastDealAmount";

    public const string LAST_PURCHASE = "LastPurchase";

    public const string LAST_VIEW = "LastView";

    /// <summary>
    /// Shared instance handed by reference to the base class's generic GetInstance.
    /// </summary>
    protected static PersistentPlayerPrefsManager instance;

    protected Dictionary<string, int> intPrefs;
    protected Dictionary<string, string> stringPrefs;

    public PersistentPlayerPrefsManager()
    {
    }

    public static PersistentPlayerPrefsManager GetInstance()
    {
        return GetInstance<PersistentPlayerPrefsManager>(ref instance);
    }

    /// <summary>
    /// The keys added here are the full set that Load reads, Save writes and
    /// ClearNonPersistentPrefs preserves; the values are the defaults used when nothing is stored.
    /// Add throws on a duplicate key, so each key can be registered once.
    /// </summary>
    protected override void Initialize()
    {
        intPrefs = new Dictionary<string, int>();
        intPrefs.Add(ONE_TIME_ASSET_CACHE_CLEAR, 0);
        intPrefs.Add(LOCATION_SERVICE_SET, 0);
        intPrefs.Add(MUSIC_ON, 1);
        intPrefs.Add(LV_UP_DIALOG_ON, 1);
        intPrefs.Add(SFX_ON, 1);
        intPrefs.Add(VIBRATION_ON, 0);
        intPrefs.Add(SESSION_COUNT, 0);
        intPrefs.Add(INVITED_FRIENDS, 0);
        intPrefs.Add(TREASURE_FTUE, 1);
        intPrefs.Add("PlayerPrefs_GambleOn", 1);

        stringPrefs = new Dictionary<string, string>();
        stringPrefs.Add("STORED_LOCAL_NOTIFS", string.Empty);
        stringPrefs.Add(LAST_RATED_VERSION, "0.0.0");
        stringPrefs.Add(LAST_ASKED_VERSION, "0.0.0");
    }

    /// <summary>
    /// For example, MUSIC_ON starts at 1; if PlayerPrefs holds 0 for it, Load sets it to 0, and if
    /// the key is absent, 1 is kept.
    /// </summary>
    public void Load()
    {
        // Keys are copied to a list first, so the loop assigns values without enumerating the live
        // key collection it is changing.
        List<string> intKeys = new List<string>(intPrefs.Keys);
		foreach (var key in intKeys) {
			if(PlayerPrefs.HasKey(key)) {
				intPrefs[key] = PlayerPrefs.GetInt(key);
			}
		}

        List<string> stringKeys = new List<string>(stringPrefs.Keys);
		foreach (var key in stringKeys) {
			if(PlayerPrefs.HasKey(key)) {
				stringPrefs[key] = PlayerPrefs.GetString(key);
			}
		}
    }

    /// <summary>
    /// Writes every registered key, including untouched defaults, so after a Save each one exists
    /// in PlayerPrefs.
    /// </summary>
    public void Save()
    {
        foreach (string key in intPrefs.Keys)
        {
            PlayerPrefs.SetInt(key, intPrefs[key]);
        }

        foreach (string key in stringPrefs.Keys)
        {
            PlayerPrefs.SetString(key, stringPrefs[key]);
        }

        // Flushes the values set above to storage.
        PlayerPrefs.Save();
    }

    // Clear any shared preferences that are not persistent
    public void ClearNonPersistentPrefs()
    {
        // Load to preserve persistent settings
        Load();

        // Clear like normal, but then re-save original values
        PlayerPrefs.DeleteAll();
        // Because of the Load above, this writes back the stored values rather than defaults;
        // unsaved in-memory changes to keys already stored are lost.
        Save();
    }
}
