/*
 * Defines the abstract settings base that a concrete game config derives from. Fixed values such
 * as bundle names, layer numbers, depth positions, view names and preference keys are constants.
 * Store identifiers, service toggles, keys and bundle lookups are abstract members that each
 * subclass must supply, and defaults a subclass may change are virtual members or public fields.
 * Game names are built from a base name and a game-type suffix, and GetBaseGameName, GetGameName
 * and the bonus helpers all use the same underscore form. Runtime string settings enter through
 * LoadKeyValues, which must run before GetKeyValue can return anything but the caller's default.
 */
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;

public abstract class CommonConfig
{
    // ========== Generic ==========
    public const string BUNDLE_MAIN = "main";
    public const string BUNDLE_MENUS_DATA = "_menus/data";
    public const string BUNDLE_PROMO_DATA = "_promos/data";
    public const string BUNDLE_REWARDS_DATA = "_rewards/data";
    public const string BUNDLE_REWARDS_PARTNERS = "_rewards/_partners";
    public abstract string PRODUCT_NAME { get; }
    public abstract string PRODUCT_NAME_SHORT { get; }
    public abstract string PRODUCT_NAME_LONG { get; }
    public abstract string BUNDLE_ID { get; }
    public abstract string IOS_BUNDLE_ID { get; }
    public abstract string GOOGLEPLAY_BUNDLE_ID { get; }
    public abstract string AMAZONAPPSTORE_BUNDLE_ID { get; }
    public CodeTimer debugTimer = new CodeTimer();
    //Key in conf file for the interval between purchase retries
    public string CONF_KEY_IAP_PURCHASE_RETRY_INTERVAL = "IAP_Purchase_Retry_Interval";

    /// <summary>
    /// Empty unless a subclass overrides it, so by default callers receive an empty string rather
    /// than null.
    /// </summary>
    public virtual string ANDROID_MAIN_ACTIVITY
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Each member's name is also the suffix that GetGameName appends through ToString, so renaming
    /// a member changes every game name built from it; e.g. WheelBonus turns base "Foo" into
    /// "Foo_WheelBonus".
    /// </summary>
    public enum CommonGameTypes
    {
        Slots,
        WheelBonus,
        PickBonus,
        RingBonus,
        HiLoBonus,
        HogBonus,
        DiceBonus,
        SongBonus,
        MissileBonus,
        SwipeBonus,
        GolfBonus,
        DigBonus
    }

    //Below are analytics
    public abstract bool ADJUST_ENABLED { get; }
    public abstract bool HELPSHIFT_ENABLED { get; }
    //Below are core features
    public abstract bool IAP_ENABLED { get; }
    public abstract bool KINESIS_ENABLED { get; }
    public abstract bool KONTAGENT_ENABLED { get; }
    public abstract bool LEANPLUM_ENABLED { get; }
    public abstract bool OTHERLEVELS_ENABLED { get; }
    public abstract bool STRIPSTATE_REFETCH_ENABLED { get; }

    public abstract string GOOGLEPLAY_LICENSE_KEY { get; }
    public abstract string ADJUST_APP_TOKEN_ITUNES { get; }
    public abstract string ADJUST_APP_TOKEN_GOOGLEPLAY { get; }
    public abstract string ADJUST_APP_TOKEN_AMAZONAPPSTORE { get; }

    public abstract Dictionary<DorveRo.Analytics.TrackingCommon, string> AdjustTokens { get; }

    public abstract bool KONTAGENT_USE_PRODUCTION_VALUES { get; }

    public abstract string KONTAGENT_API_KEY_PROD_IOS_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_PROD_IOS_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_PROD_ANDROID_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_PROD_ANDROID_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_PROD_AMAZON_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_PROD_AMAZON_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_PROD_FACEBOOK { get; }
    public abstract string KONTAGENT_API_KEY_DEV_IOS_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_DEV_IOS_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_DEV_ANDROID_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_DEV_ANDROID_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_DEV_AMAZON_PHONE { get; }
    public abstract string KONTAGENT_API_KEY_DEV_AMAZON_TABLET { get; }
    public abstract string KONTAGENT_API_KEY_DEV_FACEBOOK { get; }

    public abstract string OTHERLEVELS_SENDER_ID { get; }
    public abstract string OTHERLEVELS_AUTH_KEY { get; }
    public abstract string OTHERLEVELS_APP_KEY_DEV { get; }
    public abstract string OTHERLEVELS_APP_KEY_QA { get; }
    public abstract string OTHERLEVELS_APP_KEY_PROD { get; }
    public abstract string OTHERLEVELS_PUSH_CHAN_DEV { get; }
    public abstract string OTHERLEVELS_PUSH_CHAN_QA { get; }
    public abstract string OTHERLEVELS_PUSH_CHAN_PROD { get; }
    public abstract string OTHERLEVELS_DEFAULT_EVENT_LABEL { get; }
    /// <summary>
    /// The local-notification campaigns and the icon background colour default to an empty string
    /// and 0 when a subclass does not override them.
    /// </summary>
    public virtual string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_DEV { get { return string.Empty; } }
    public virtual string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_QA { get { return string.Empty; } }
    public virtual string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_PROD { get { return string.Empty; } }
    public virtual int ANDROID_NOTIF_ICON_BACKGROUND_COLOR { get { return 0; } }

    public abstract bool LEANPLUM_USE_PRODUCTION_VALUES { get; }
    
    public abstract string LEANPLUM_APP_ID { get; }
    
    public abstract string LEANPLUM_ACCESS_KEY { get; }

    public abstract string LEANPLUM_GCM_SENDER_ID { get; }

    /// <summary>
    /// Null until LoadKeyValues runs; only that method sets it, and it replaces the whole
    /// dictionary at once.
    /// </summary>
    public IDictionary<string, string> KeyValues { get; private set; }

    /// <summary>
    /// The values match the LAYER_INDEX_* constants below one for one. The UI-dialog (21) and
    /// progressive (25) indices exist only as constants, so changing a layer number means editing
    /// both places.
    /// </summary>
    public enum LayerIndexEnum
    {
        Default = 0,
        Transparent = 1,
        Main = 8,
        Subview = 9,
        Menu = 10,
        Menu_Tables = 11,
        Slider = 12,
        Dialog = 13,
        Dialog_Mask = 14,
        Effects = 15,
        TopUI = 16,
        Reels_BG = 17,
        Strip = 18,
    }

    public const int LAYER_INDEX_DEFAULT      = 0;
    public const int LAYER_INDEX_TRANSPARENT  = 1;
    public const int LAYER_INDEX_MAIN         = 8;
    public const int LAYER_INDEX_SUBVIEW      = 9;
    public const int LAYER_INDEX_MENU         = 10;
    public const int LAYER_INDEX_MENU_TABLES  = 11;
    public const int LAYER_INDEX_SLIDER       = 12;
    public const int LAYER_INDEX_DIALOG       = 13;
    public const int LAYER_INDEX_DIALOG_MASK  = 14;
    public const int LAYER_INDEX_EFFECTS      = 15;
    public const int LAYER_INDEX_TOPUI        = 16;
    public const int LAYER_INDEX_REELS_BG     = 17;
    public const int LAYER_INDEX_STRIP        = 18;
    public const int LAYER_INDEX_UIDDIALOG    = 21;
    public const int LAYER_INDEX_PROGRESSIVE  = 25;

    /// <summary>
    /// Each mask sets the single bit for its layer index, e.g. main is 1 &lt;&lt; 8 = 256 and strip
    /// is 1 &lt;&lt; 18 = 262144, and masks can be OR-ed together to cover several layers. Only the
    /// layers listed here have a mask constant.
    /// </summary>
    public const int LAYER_MASK_MAIN          = 1 << LAYER_INDEX_MAIN;
    public const int LAYER_MASK_SUBVIEW       = 1 << LAYER_INDEX_SUBVIEW;
    public const int LAYER_MASK_MENU          = 1 << LAYER_INDEX_MENU;
    public const int LAYER_MASK_MENU_TABLES   = 1 << LAYER_INDEX_MENU_TABLES;
    public const int LAYER_MASK_SLIDER        = 1 << LAYER_INDEX_SLIDER;
    public const int LAYER_MASK_DIALOG        = 1 << LAYER_INDEX_DIALOG;
    public const int LAYER_MASK_DIALOG_MASK   = 1 << LAYER_INDEX_DIALOG_MASK;
    public const int LAYER_MASK_STRIP         = 1 << LAYER_INDEX_STRIP;

    /// <summary>
    /// Virtual so a subclass can put UI dialogs on another layer; the base returns 21, which has no
    /// matching LayerIndexEnum member or mask constant.
    /// </summary>
    public virtual int GetUIDialogLayer()
    {
        return LAYER_INDEX_UIDDIALOG;
    }

    // ========== Colors ==========
    public virtual Color GetDefaultChipColor()
    {
        return Color.white;
    }

    // ========== Layering ==========
    public const float ZPOS_CAMERA = -400f;
    /// <summary>
    /// Absolute z positions run from the camera at -400 to the depth-of-field plane at 900. Several
    /// share a value: dialog, strip and physics are at 0, popsicle and main menu at 100, and promo
    /// banner and hourly bonus at 300. These constants alone therefore do not order those items
    /// against each other.
    /// </summary>
    public const float ZPOS_CAMERA_FADE = -375f;
    public const float ZPOS_ALERT = -100f;
    public const float ZPOS_WAITING_ALERT_BLOCKING = -100f;
    public const float ZPOS_DIALOG_MASK = -25f;
    public const float ZPOS_DIALOG = 0f;
    public const float ZPOS_WAITING_ALERT_NON_BLOCKING = 25f;
    public const float ZPOS_TRANSITION = 75f;
    public const float ZPOS_POPSICLE = 100f;
    public const float ZPOS_MAIN_MENU = 100f;
    public const float ZPOS_DOTS = 1f;
    public const float ZPOS_CELEBRATION_ITEM = 325f;
    public const float ZPOS_MAIN_HUD_ACCUMULATOR = 150f;
    public const float ZPOS_MAIN_HUD_ITEM = 175f;
    public const float ZPOS_MAIN_HEADER_BAR = 200f;
    public const float ZPOS_BONUS_CELEBRATION_SHROUD = 225f;
    public const float ZPOS_GAME_SIDEBAR_ITEM = 250f;
    public const float ZPOS_SPIN_BUTTON = 250f;
    public const float ZPOS_FREESPIN_SHROUD = 275f;
    public const float ZPOS_PROMO_BANNER = 300f;
    public const float ZPOS_HOURLY_BONUS = 300f;
    public const float ZPOS_VIDEOAD_BONUS = 260f;
    public const float ZPOS_PAYLINE = 430f;
    public const float ZPOS_STRIP = 0f;
    public const float ZPOS_MAINVIEW = 400f;
    public const float ZPOS_SUBVIEW = 400f;
    public const float ZPOS_BACKGROUND = 500f;
    public const float ZPOS_DEPTH_OF_FIELD = 900f;
    public const float ZPOS_PHYSICS = 0f;

    /// <summary>
    /// Most offsets equal the matching ZPOS value minus ZPOS_MAINVIEW (400), e.g. HUD item 175 -
    /// 400 = -225 and payline 430 - 400 = 30. The camera-fade offset is measured from ZPOS_CAMERA
    /// instead (-375 - -400 = 25). The waiting-alert offsets are measured from ZPOS_ALERT (25 -
    /// -100 = 125, and -100 - -100 = 0). Nothing ties the pairs together, so moving one value means
    /// updating its partner by hand.
    /// </summary>
    public const float ZPOS_OFFSET_CAMERA_FADE = 25f;
    public const float ZPOS_OFFSET_WAITING_ALERT_BLOCKING = 0f;
    public const float ZPOS_OFFSET_WAITING_ALERT_NON_BLOCKING = 125f;
    public const float ZPOS_OFFSET_POPSICLE = -300f;
    public const float ZPOS_OFFSET_MAIN_HUD_ACCUMULATOR = -250f;
    public const float ZPOS_OFFSET_FREESPIN_SHROUD = -125f;
    public const float ZPOS_OFFSET_MAIN_HUD_ITEM = -225f;
    public const float ZPOS_OFFSET_MAIN_HEADER_BAR = -200f;
    public const float ZPOS_OFFSET_MAIN_MENU = -300f;
    public const float ZPOS_OFFSET_GAME_SIDEBAR_ITEM = -150f;
    public const float ZPOS_OFFSET_SPIN_BUTTON = -150f;
    public const float ZPOS_OFFSET_PROMO_BANNER = -100f;
    public const float ZPOS_OFFSET_HOURLY_BONUS = -100f;
    public const float ZPOS_OFFSET_VIDEOAD_BONUS = -140f;
    public const float ZPOS_OFFSET_PAYLINE = 30f;
    public const float ZPOS_OFFSET_MENU_TRANSITION = 425f;

    /// <summary>
    /// Unlike the const values, these tags and the tuning values below are public instance fields,
    /// so a subclass constructor or any caller can reassign them for one config object.
    /// </summary>
    public string TAG_TMX_STATIC = "TMX_Static";
    public string TAG_TMX_PHYSICS = "TMX_Physics";
    public string TAG_TMX_ANCHOR = "TMX_Anchor";
    
    public float GRID_SIZE = 40;
    public const string GAME_TBD = "TBD";
    public float LOCALIZATION_TEXTMESH_MIN_SCALE = 2f;
    public float LOCALIZATION_TK2D_TEXTMESH_MIN_SCALE = 0.6f;

    /// <summary>
    /// GetKeyValue yields only strings, so any value read under
    /// CONF_KEY_IAP_PURCHASE_RETRY_INTERVAL has to be parsed before it can stand in for this
    /// numeric default of 30.
    /// </summary>
    public int IAP_PURCHASE_RETRY_INTERVAL_DEFAULT = 30;

    //DEFAULTS
    public bool SHOW_ENGINE = false;
    public const string VIEW_MAIN       = "Main";
    public const string VIEW_HOME       = "Home";
    public const string VIEW_GAMES      = "Games";
    public const string VIEW_MORE_GAMES = "MoreGames";
    public const string VIEW_DAILY_BONUS = "DailyBonus";
    public const string VIEW_DAILY_BONUS_CHEST = "DailyBonusChest";
    public const string VIEW_REWARDS = "Rewards";
    public const string VIEW_WALLET = "RewardsWallet";
    public const string VIEW_ROOMS = "Rooms";
    public const string VIEW_STRIP = "Strip";
    public const string VIEW_JOURNEY = "Journey";
    /// <summary>
    /// Starts with the single level 2; as a public list it can be changed at runtime by anything
    /// holding the config.
    /// </summary>
    public List<int> SUPPRESS_DIALOG_FOR_LEVELS = new List<int>(new int[] { 2 });
    /// <summary>
    /// Returns the text before the first underscore: "Foo_WheelBonus" gives "Foo" and "A_B_C" gives
    /// "A". A name without underscores comes back whole, a leading underscore yields an empty
    /// string, and null or empty input yields string.Empty.
    /// </summary>
    public virtual string GetBaseGameName(string gameName)
    {
        if (!string.IsNullOrEmpty(gameName))
        {
            string[] split = gameName.Split('_');
            string baseGameName = split[0];
            return baseGameName;
        }

        return string.Empty;
    }
    public int CAMERA_FADE_INTERVAL = 15;
    public string QUIT_FADE_COLOR = "black";
    public float QUIT_FADE_TIME = 0.5f;
    public List<string> INITIAL_VIEWS = new List<string> (new string[] { VIEW_MAIN } );
    public float DIALOG_SCALE_INTERVAL = 0.4f;
    public float DIALOG_TITLE_MAX_WIDTH = 960f;
    /// <summary>
    /// Left at the float default of 0, unlike its main-view counterpart, which is 0.125.
    /// </summary>
    public float SUBVIEW_HUD_ITEMS_CASCADE_INTERVAL;
    public float ALERT_DEFAULT_WIDTH = 800f;

    public const float MENU_LOADER_MIN_START_DELAY = .5f;
    public const float MENU_LOADER_MIN_WAIT_DELAY = .5f;

    public float MASTER_ANIMATION_TUNING_FACTOR = 0.5f;

    /// <summary>
    /// Scales a duration by MASTER_ANIMATION_TUNING_FACTOR, so with the default 0.5 a time of 0.4
    /// becomes 0.2. The factor is read on every call, so changing the field affects every later
    /// tuned duration.
    /// </summary>
    public float MasterAnimationTuner(float time)
    {
        return MASTER_ANIMATION_TUNING_FACTOR * time;
    }

    public float MAINVIEW_HUD_ITEMS_CASCADE_INTERVAL = 0.125f;
    public float MAIN_MENU_POP_INTERVAL = 0.25f;
    public float POPSICLE_POP_INTERVAL  = 0.25f;
    public float POPSICLE_SYMBOL_ROTATE_INTERVAL = 0.5f;

    public abstract string PAGE_DOT_INDICATOR_CHARACTER { get; }
    public abstract float PAGE_DOT_INDICATOR_SPACING { get; }

    public abstract float TOOLTIP_WIDTH_ADJUSTMENT { get; }
    public abstract float TOOLTIP_HEIGHT_ADJUSTMENT { get; }

    public abstract Color COLOR_BUTTON_ACTIVE_GRADIENT_TOP { get; }
    public abstract Color COLOR_BUTTON_ACTIVE_GRADIENT_BOTTOM { get; }
    public abstract Color COLOR_BUTTON_INACTIVE_GRADIENT_TOP { get; }
    public abstract Color COLOR_BUTTON_INACTIVE_GRADIENT_BOTTOM { get; }

    /// <summary>
    /// Maps a logical music key to a file name; only the theme entry exists by default.
    /// </summary>
    public Dictionary<string, string> musicFiles = new Dictionary<string, string>() {
        { "theme", "excalibur_theme" }
    };

    public List<string> MANIFEST_FILENAMES  = new List<string>
    {
        "strip.json"
    };
    //Route to Manifest endpoint, where we will ask for all the bundles that need updating
    public abstract string BUNDLES_MANIFEST_ROUTE { get; }
    public abstract string BUNDLES_LOCAL_CDN_ROUTE { get; }

    public string PLAYER_PREFS_MUSIC_ON = "PlayerPrefs_MusicOn";
    public string PLAYER_PREFS_SFX_ON = "PlayerPrefs_SoundEffectsOn";
    public string PLAYER_PREFS_VIBRATION_ON = "PlayerPrefs_VibrationOn";
    public string PLAYER_PREFS_BACKGROUND_INDEX = "PlayerPrefs_BackgroundIndex";
    public string PLAYER_PREFS_REWARD_INFO_FIRST_NAME = "PlayerPrefs_RewardInfo_FirstName";
    public string PLAYER_PREFS_REWARD_INFO_LAST_NAME = "PlayerPrefs_RewardInfo_LastName";
    public string PLAYER_PREFS_REWARD_INFO_EMAIL = "PlayerPrefs_RewardInfo_Email";
    public string PLAYER_PREFS_HAS_SEEN_STRIP_WELCOME = "HAS_SEEN_STRIP_WELCOME";
    public string PLAYER_PREFS_ATTRIBUTION_BLOCKER_SEEN = "PlayerPrefs_AttributionBlockerSeen";

    /// <summary>
    /// Builds a fresh dictionary from the data model's entries and assigns it to KeyValues only
    /// after the loop, so KeyValues never holds a half-filled set. One KeyValuePair instance is
    /// passed to GetKeyValues for every index and read right after each call.
    /// </summary>
    public void LoadKeyValues(DorveRo.LiteConfig.SlotsDataModel datamodel)
    {
        var keyValueDict = new Dictionary<string, string>();
        var kvp = new DorveRo.LiteConfig.KeyValuePair();
        for (var i = 0; i < datamodel.KeyValuesLength; i++)
        {
            datamodel.GetKeyValues(kvp, i);
            // Entries with a null or empty key are skipped, as are later duplicates, so the first
            // value for a key wins: keys A=1 then A=2 leave A mapped to 1. Each skip only traces a
            // warning, and loading continues with the next index.
            if (string.IsNullOrEmpty(kvp.Key) || keyValueDict.ContainsKey(kvp.Key))
            {
                System.Diagnostics.Trace.TraceWarning("Invalid or duplicate key " + kvp.Key);
                continue;
            }

            keyValueDict.Add(kvp.Key, kvp.Value);
        }

        KeyValues = keyValueDict;
    }

    /// <summary>
    /// Returns defaultValue when nothing has been loaded yet or the key is absent; a stored value
    /// is returned as is, even if it is empty. A null key throws once KeyValues is set, because
    /// Dictionary.TryGetValue rejects null keys.
    /// </summary>
    public string GetKeyValue(string key, string defaultValue)
    {
        string valueString;
        if (KeyValues != null && KeyValues.TryGetValue(key, out valueString))
        {
            return valueString;
        }

        return defaultValue;
    }
    
    // Game Catalog
    public virtual string GetGameName(string gameName, string gameTypeStr)
    {
        // The name is re-based first, so passing "Foo_Slots" with "WheelBonus" yields
        // "Foo_WheelBonus" instead of stacking suffixes. A null or empty name yields "_" followed
        // by the type.
        return GetBaseGameName(gameName) + '_' + gameTypeStr;
    }

    /// <summary>
    /// The type defaults to Slots, so GetGameName("Foo") gives "Foo_Slots"; the enum member's name
    /// becomes the suffix.
    /// </summary>
    public virtual string GetGameName(string gameName, CommonGameTypes gameType = CommonGameTypes.Slots)
    {
        return GetGameName(gameName, gameType.ToString());
    }
    
    public abstract string GetBundleForGame(string gameName);
    public abstract string GetBundleForGameAccumulators();
    public abstract string GetBundleForBonusGame(string gameName);
    public abstract string GetBundleForGameCard(string gameName);
    public abstract string GetBundleForGameCardDownload(string gameName);
    public abstract string GetBundleForJourneyCard(string journeyName);
    public abstract string GetBundleForJourneyCardDownload(string journeyName);
    public abstract string GetBundleForPromoBanner(string promoName);
    public abstract string GetBundleForPromoBlocker(string promoName);
    public abstract string GetBundleForRewardCategoryCard(string categoryName);
    public abstract string GetBundleForRewardsCrossPromoCard();
    public abstract string GetBundleForBlackJackRewardsCrossPromoCard();
    /// <summary>
    /// Unlike GetGameName, these helpers do not strip an existing suffix, so they expect a base
    /// name. "Foo" gives "Foo_SongBonus", the same result as GetGameName("Foo",
    /// CommonGameTypes.SongBonus).
    /// </summary>
    public string SongBonusGameName(string baseGameName)
    {
        return baseGameName + "_SongBonus";
    }    
    public string MissileBonusGameName(string baseGameName)
    {
        return baseGameName + "_MissileBonus";
    }

    public abstract string GetBundleForStore(string storeName);
    public abstract List<string> GetBundlesForStrip();

    public abstract void GetBundleAndSubViewPathForGame(string gameName, out string bundleName, out string subViewPath);
    public abstract void GetBundleAndSubViewPathForStrip(out string bundleName, out string subViewPath);
    public abstract string BUNDLE_REWARDS_PRICE_RANGE { get; }

    public abstract string BUNDLE_STORE_VENDING_DEFAULT { get; }

    // Purchasing
    public abstract List<IapProduct> IAP_PRODUCTS_DEFAULT { get; }
    public abstract string CURRENCY_NAME { get; }

    public abstract string AppStoreURL { get; }
    public abstract string DeeplinkRedirectURL { get; }
    public abstract string CrossPromoAppStoreURL { get; }
    
    public abstract bool CheatsAllowed();

    public abstract object GetMenuCardConfig(bool pre);

    public abstract List<string> FONT_DATA_REFERENCE_LOCATION { get; }
    public abstract List<string> SPRITE_COLLECTION_REFERENCE_LOCATION { get; }
}
