using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.Network;

public class SlotsConfig : CommonConfig
{
#region Bundle Names
	public const string BUNDLE_STRIP = "strip";
	public const string BUNDLE_JOURNEYS_MYSTRIP = "_journeys/mystrip";
	public const string BUNDLE_DAILY_BONUS = "dailybonus";
	public const string BUNDLE_DAILY_BONUS_CHEST = "dailybonuschest";
#endregion

#region String references for language keys
	public const string IAP_BUNDLE_ID_PREFIX = "com.dorvero.myvegas";
#endregion	

#region Game Names
	public const string GAME_SLOTS_GENERIC = "Generic";
	public const string GAME_EXCALIBUR = "Excalibur";
	public const string GAME_MELRIBEX = "Melribex";
	public const string GAME_MIRAGE = "Mirage";
	public const string GAME_FRONTIER = "Frontier";
	public const string GAME_PIRATESCOVE = "Piratescove";
	public const string GAME_LUXOR = "Luxor";
	public const string GAME_MONSTERMANIACS = "MonsterManiacs";
	public const string GAME_EVMELOR = "Evmelor";
	public const string GAME_EVMELOR2 = "Evmelor2";
	public const string GAME_FORBIDDENSEVEN = "ForbiddenSeven";
	public const string GAME_REELCHEF = "Reelchef";
	public const string GAME_ATW = "Atw";
	public const string GAME_VALRALIN = "Valralin";
	public const string GAME_PANDA = "Panda";
	public const string GAME_GLEE = "Glee";
	public const string GAME_COMMON_GARVETRA = "CommonGarvetra";
	public const string GAME_CHINAMYSTERY = "Chinamystery";
	public const string GAME_LIONFESTIVAL = "LionFestival";
	public const string GAME_MASKEDBALLNIGHTS = "Maskedballnights";
	public const string GAME_CRYSTALPLANET = "CrystalPlanet";
	public const string GAME_CADDYSHAQ = "CaddyShaq";
	public const string GAME_VALRAVEX = "Valravex";
	public const string GAME_SHEERLUCKHOUND = "SheerluckHound";
	public const string GAME_FEATUREVILLE = "FeatureVille";
	public const string GAME_BEANSTALK = "Beanstalk";
	public const string GAME_REELAMIGOS = "Reelamigos";
	public const string GAME_MIRAGEWILDLIFE = "MirageWildlife";
	public const string GAME_LUCKYBIRDS2 = "LuckyBirds2";
	public const string GAME_FRISKYFORTUNES = "FriskyFortunes";
	public const string GAME_OZ = "Oz";
	public const string GAME_EVMELORNIGHTS = "EvmelorNights";
	public const string GAME_MUSTANGFORTUNE = "MustangFortune";
	public const string GAME_SCREAMINEAGLES = "ScreaminEagles";
	public const string GAME_DAILY_BONUS = "DailyBonus";
	public const string GAME_DAILY_BONUS_CHEST = "DailyBonusChest";
	public const string GAME_STRIP = "Strip";
#endregion

#region Game (or Config) Constants
	
	public enum GameName 
	{
		TBD,
		Generic,		
		Excalibur,
		Melribex,
		Mirage,		
		Frontier,
		Piratescove,
		Luxor,
		Monstermaniacs,
		Evmelor,
		Evmelor2,
		ForbiddenSeven,
		Reelchef,
		Atw,
		Valralin,
		Panda,
		Chinamystery,
		LionFestival,
		Glee,
		Maskedballnights,
		DailyBonus,
		Strip,
		//mobile only:
		SingleDeck,
		Progressive,
		FreeBet,
		ShaqJack,
		VideoPoker,
		Crystalplanet,
		CaddyShaq,
		Valravex,
		Beanstalk,
		SheerluckHound,
		Reelamigos,
		FeatureVille,
		MirageWildlife,
		LuckyBirds2,
		FriskyFortunes,
		Oz,
		EvmelorNights,
	};
#endregion

	public static string BUNDLE_DATA_DRIVEN_CONFIGS { get { return "definitions"; } }

	//Ad Cards
	public readonly Dictionary<TrackingCommon, string> AdjustToken_Value = new Dictionary<TrackingCommon, string>() 
	{
		{ TrackingCommon.S2S_APEX_LINK_SPLASH, 			"<ADJUST_TRACKER_SPLASH>"},
		{ TrackingCommon.S2S_APEX_LINK_WINDOW_LOBBY,	"<ADJUST_TRACKER_WINDOW_LOBBY>"},
		{ TrackingCommon.S2S_APEX_LINK_ONBOARDING,		"<ADJUST_TRACKER_ONBOARDING>"},
		{ TrackingCommon.S2S_APEX_LINK_SELLSCREEN1,		"<ADJUST_TRACKER_SELLSCREEN1>"},
		{ TrackingCommon.S2S_APEX_LINK_SELLSCREEN2,		"<ADJUST_TRACKER_SELLSCREEN2>"},
		{ TrackingCommon.S2S_APEX_LINK_FIRST_TIME_USER,	"<ADJUST_TRACKER_FIRST_TIME_USER>"},
		{ TrackingCommon.S2S_APEX_LINK_PROMOBLOCKER,	"<ADJUST_TRACKER_PROMOBLOCKER>"},
		{ TrackingCommon.S2S_APEX_LINK_LOBBYBANNER,		"<ADJUST_TRACKER_LOBBYBANNER>"},
	};

	private readonly List<IapProduct> IAP_PRODUCTS_DEFAULT_VALUE = new List<IapProduct>()
	{		
		new IapProduct("com.dorvero.myvegas.credit.9", IapProductProductTypes.CREDITS, 80000, 60000, 0, 0, IapProductDecorationTypes.BEST_VALUE, 59.99M, "$59.99", 59.99M, 59.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.8", IapProductProductTypes.CREDITS,  2000,  2000, 0, 0, IapProductDecorationTypes.BEST_VALUE,  2.99M, "$2.99",  2.99M,  2.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.6", IapProductProductTypes.CREDITS, 200000, 100000, 100, 0, IapProductDecorationTypes.BEST_VALUE, 99.99M, "$99.99", 99.99M, 99.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.5", IapProductProductTypes.CREDITS,  60000,  40000, 50, 0, IapProductDecorationTypes.NONE, 39.99M, "$39.99", 39.99M, 39.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.4", IapProductProductTypes.CREDITS,  25000,  20000, 25, 0, IapProductDecorationTypes.MOST_POPULAR, 19.99M, "$19.99", 19.99M, 19.99M, false),

		new IapProduct("com.dorvero.myvegas.credit.3", IapProductProductTypes.CREDITS,  10000,  10000, 10, 0, IapProductDecorationTypes.NONE,  9.96M, "$9.99",  9.99M,  9.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.103", IapProductProductTypes.CREDITS,  15000,  10000, 10, 0, IapProductDecorationTypes.NONE,  9.96M, "$9.99",  9.99M,  9.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.102", IapProductProductTypes.CREDITS,  7500,  5000, 10, 0, IapProductDecorationTypes.NONE,  4.96M, "$4.99",  4.99M,  4.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.2", IapProductProductTypes.CREDITS,  5000,  5000, 0, 0, IapProductDecorationTypes.NONE,  4.99M, "$4.99",  4.99M,  4.99M, false),
		new IapProduct("com.dorvero.myvegas.credit.1", IapProductProductTypes.CREDITS,  2000,  2000, 0, 0, IapProductDecorationTypes.NONE,  1.99M, "$1.99",  1.99M,  1.99M, false),
		new IapProduct("com.dorvero.myvegas.starterpack.2", IapProductProductTypes.STARTER_PACK, 0, 0, 0, 0, IapProductDecorationTypes.NONE, 4.99M, "$4.99", 4.99M, 9.99M, false),
		new IapProduct("com.dorvero.myvegas.stripskip.2", IapProductProductTypes.CHALLENGE_SKIP, 0, 0, 0, 0, IapProductDecorationTypes.NONE, 1.99M, "$1.99", 1.99M, 1.99M, false),
		new IapProduct("com.dorvero.myvegas.stripskip.1", IapProductProductTypes.CHALLENGE_SKIP, 0, 0, 0, 0, IapProductDecorationTypes.NONE, 0.99M, "$0.99", 0.99M, 0.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.9", IapProductProductTypes.CREDITS, 80000, 60000, 0, 0, IapProductDecorationTypes.NONE, 59.99M, "$59.99", 59.99M, 59.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.8", IapProductProductTypes.CREDITS,  2000,  2000, 0, 0, IapProductDecorationTypes.NONE,  2.99M, "$2.99",  2.99M,  2.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.6", IapProductProductTypes.CREDITS, 200000, 100000, 100, 0, IapProductDecorationTypes.NONE, 99.99M, "$99.99", 99.99M, 99.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.5", IapProductProductTypes.CREDITS,  60000,  40000, 50, 0, IapProductDecorationTypes.NONE, 39.99M, "$39.99", 39.99M, 39.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.4", IapProductProductTypes.CREDITS,  25000,  20000, 25, 0, IapProductDecorationTypes.NONE, 19.99M, "$19.99", 19.99M, 19.99M, false),

		new IapProduct("com.dorvero.myvegas.creditplus.3", IapProductProductTypes.CREDITS,  10000,  10000, 10, 0, IapProductDecorationTypes.NONE,  9.96M, "$9.99",  9.99M,  9.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.2", IapProductProductTypes.CREDITS,  5000,  5000, 0, 0, IapProductDecorationTypes.NONE,  4.99M, "$4.99",  4.99M,  4.99M, false),
		new IapProduct("com.dorvero.myvegas.creditplus.1", IapProductProductTypes.CREDITS,  2000,  2000, 0, 0, IapProductDecorationTypes.NONE,  1.99M, "$1.99",  1.99M,  1.99M, false),
	};

	#region VALUES

	public SlotsConfig()
	{
	}

	#region Overrides

	/// <summary>
	/// Product Info
	/// </summary>
	
	public override string PRODUCT_NAME
	{ 
		get 
		{
			return "Slots";
		}
	}	
	
	public override string PRODUCT_NAME_SHORT
	{ 
		get 
		{
			return "myVEGAS";
		}
	}
	
	public override string PRODUCT_NAME_LONG
	{ 
		get 
		{
			return "myVEGAS_Slots_Mobile";
		}
	}

	public override string ANDROID_MAIN_ACTIVITY
	{
		get 
		{
			return "com.dorvero.myvegas.MyVegasActivity";
		}
	}

	public override string BUNDLE_ID
	{
		get 
		{
			return IAP_BUNDLE_ID_PREFIX;
		}
	}
	
	public override string IOS_BUNDLE_ID
	{
		get 
		{
			return IAP_BUNDLE_ID_PREFIX;
		}
	}
	
	public override string GOOGLEPLAY_BUNDLE_ID
	{
		get 
		{
			return IAP_BUNDLE_ID_PREFIX;
		}
	}
	
	public override string AMAZONAPPSTORE_BUNDLE_ID
	{
		get 
		{
			return IAP_BUNDLE_ID_PREFIX;
		}
	}

	/// <summary>
	/// Enable/Disable Services
	/// </summary>
	public override bool ADJUST_ENABLED
	{
		get
		{
			return IsDevice;
		}
	}

	public override bool HELPSHIFT_ENABLED
	{
		get
		{
			return true;
		}
	}

	public override bool IAP_ENABLED
	{
		get
		{
			return true;
		}
	}

	public override bool KONTAGENT_ENABLED
	{
		get
		{
			return IsDevice;
		}
	}
	
	public override bool KINESIS_ENABLED
	{
		get
		{
			return true;
		}
	}
	
	public override bool LEANPLUM_ENABLED
	{
		get
		{
			return true;
		}
	}

	public override bool OTHERLEVELS_ENABLED
	{
		get
		{
			return true;
		}
	}

	public override bool STRIPSTATE_REFETCH_ENABLED
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Reference locations (only required for certain skins)
	/// </summary>
	public override List<string> FONT_DATA_REFERENCE_LOCATION
	{
		get
		{
			return new List<string>()
			{
				"PlaceHolders/CoopBlackShaded-BlackWhitedataRef",
				"PlaceHolders/CoopBlackShaded-NoneBlackdataRef",
				"PlaceHolders/CoopBlackShaded-NoneGreydataRef",
				"PlaceHolders/Comfortaa-BolddataRef",
				"PlaceHolders/Comfortaa-RegulardataRef",
			};
		}
	}

	public override List<string> SPRITE_COLLECTION_REFERENCE_LOCATION
	{
		get
		{
			return new List<string>()
			{
				"PlaceHolders/DialogCollectionRef",
				"PlaceHolders/MainViewCollectionRef",
				"PlaceHolders/StoreCollectionRef",
				"PlaceHolders/SystemCollectionRef",
			};
		}
	}	

	/// <summary>
	/// Billing Configuration
	/// </summary>
	public override string GOOGLEPLAY_LICENSE_KEY
	{
		get
		{
			return "<GOOGLEPLAY_LICENSE_KEY>";
		}
	}

	/// <summary>
	/// Kontagent Configuration
	/// </summary>

	public override bool KONTAGENT_USE_PRODUCTION_VALUES
	{
		get
		{
            return ConfigManager.GetNetwork<SlotsNetworkConfig>().IsProd();
		}
	}	
	public override string KONTAGENT_API_KEY_PROD_IOS_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_IOS_PHONE>";
		}
	}
	
	public override string KONTAGENT_API_KEY_PROD_IOS_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_IOS_TABLET>";
		}
	}	
	public override string KONTAGENT_API_KEY_PROD_ANDROID_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_ANDROID_PHONE>";
		}
	}
		
	public override string KONTAGENT_API_KEY_PROD_ANDROID_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_ANDROID_TABLET>";
		}
	}
	
	public override string KONTAGENT_API_KEY_PROD_AMAZON_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_AMAZON_PHONE>";
		}
	}
	
	public override string KONTAGENT_API_KEY_PROD_AMAZON_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_AMAZON_TABLET>";
		}
	}
	
	public override string KONTAGENT_API_KEY_PROD_FACEBOOK
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_PROD_AMAZON_TABLET>";
		}
	}

	public override string KONTAGENT_API_KEY_DEV_IOS_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_IOS_PHONE>";
		}
	}
	
	public override string KONTAGENT_API_KEY_DEV_IOS_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_IOS_TABLET>";
		}
	}	

	public override string KONTAGENT_API_KEY_DEV_ANDROID_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_ANDROID_PHONE>";
		}
	}
		
	public override string KONTAGENT_API_KEY_DEV_ANDROID_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_ANDROID_TABLET>";
		}
	}
	public override string KONTAGENT_API_KEY_DEV_AMAZON_PHONE
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_AMAZON>";
		}
	}
	
	public override string KONTAGENT_API_KEY_DEV_AMAZON_TABLET
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_AMAZON>";
		}
	}
	
	public override string KONTAGENT_API_KEY_DEV_FACEBOOK
	{ 
		get 
		{
			return "<KONTAGENT_API_KEY_DEV_AMAZON>";
		}
	}

	public override string OTHERLEVELS_SENDER_ID
	{ 
		get 
		{
			return "<GCM_SENDER_ID>";
		}
	}
	
	public override string OTHERLEVELS_AUTH_KEY
	{ 
		get 
		{
			return "<OTHERLEVELS_AUTH_KEY>";
		}
	}
	
	public override string OTHERLEVELS_APP_KEY_DEV
	{ 
		get 
		{
			return "<OTHERLEVELS_APP_KEY_DEV>";
		}
	}
	
	public override string OTHERLEVELS_APP_KEY_QA
	{ 
		get 
		{
			return "<OTHERLEVELS_APP_KEY_QA>";
		}
	}
						
	public override string OTHERLEVELS_APP_KEY_PROD
	{ 
		get 
		{
            return "<OTHERLEVELS_APP_KEY_PROD>";
		}					
	}
	
	public override string OTHERLEVELS_PUSH_CHAN_DEV
	{ 
		get 
		{
			return "<OTHERLEVELS_PUSH_CHAN_DEV>";
		}
	}
	
	public override string OTHERLEVELS_PUSH_CHAN_QA
	{ 
		get 
		{
			return "<OTHERLEVELS_PUSH_CHAN_QA>";
		}
	}

	public override string OTHERLEVELS_PUSH_CHAN_PROD
	{ 
		get 
		{
			return "<OTHERLEVELS_PUSH_CHAN_PROD>";
		}
	}
	
	public override string OTHERLEVELS_DEFAULT_EVENT_LABEL
	{ 
		get 
		{
			return "slot_game";
		}
	}

	public override string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_DEV
	{ 
		get 
		{
			return "<OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_DEV>";
		}
	}
	
	public override string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_QA
	{ 
		get 
		{
			return "<OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_QA>";
		}
	}
						
	public override string OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_PROD
	{ 
		get 
		{
            return "<OTHERLEVELS_LOCAL_NOTIF_CAMPAIGN_PROD>";
		}					
	}

	public override int ANDROID_NOTIF_ICON_BACKGROUND_COLOR
	{ 
		get 
		{
			return 0xF47B30;
		}
	}

	public override bool LEANPLUM_USE_PRODUCTION_VALUES
	{
		get
		{
            return ConfigManager.GetNetwork<SlotsNetworkConfig>().IsProd();
		}
	}	
	
	public override string LEANPLUM_APP_ID
	{
		get
		{
			string key = "<LEANPLUM_APP_ID>";

			if (this.LEANPLUM_USE_PRODUCTION_VALUES)
			{
				key = "<LEANPLUM_APP_ID>";
			}

			return key;
		}
	}
		
	public override string LEANPLUM_ACCESS_KEY
	{
		get
		{
			string key = "<LEANPLUM_ACCESS_KEY>";

			if (this.LEANPLUM_USE_PRODUCTION_VALUES)
			{
				key = "<LEANPLUM_ACCESS_KEY>";
			}
	
			return key;
		}
	}			
			
	public override string LEANPLUM_GCM_SENDER_ID
	{
		get
		{
			return "<GCM_SENDER_ID>";
		}
	}

	public override string ADJUST_APP_TOKEN_ITUNES
	{ 
		get 
		{
			return "<ADJUST_APP_TOKEN_ITUNES>";
		}
	}
	
	public override string ADJUST_APP_TOKEN_GOOGLEPLAY
	{ 
		get 
		{
			return "<ADJUST_APP_TOKEN_GOOGLEPLAY>";
		}
	}
	
	public override string ADJUST_APP_TOKEN_AMAZONAPPSTORE
	{ 
		get 
		{
			return "<ADJUST_APP_TOKEN_AMAZONAPPSTORE>";
		}
	}

    public override Dictionary<TrackingCommon, string> AdjustTokens
    {
        get
        {
            return this.AdjustToken_Value;
        }
    }

	public override object GetMenuCardConfig(bool pre)
	{
		#region Left blank for dry run caching
		if(pre)
		{
            return new Dictionary<MenuCardAdvertising.MenuType, List<MenuAdvertisingCardConfig>>()
			{
                { MenuCardAdvertising.MenuType.MAIN, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.GAMES, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.REWARDS_PRICE, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.REWARDS_PARTNERS, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.REWARDS_DETAIL, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.REWARDS_FEATURED, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.REWARDS_CATEGORIES, new List<MenuAdvertisingCardConfig>() },
                { MenuCardAdvertising.MenuType.WALLET, new List<MenuAdvertisingCardConfig>() },
			};
		}
		#endregion
		

        return new Dictionary<MenuCardAdvertising.MenuType, List<MenuAdvertisingCardConfig>>()
        {
            { 
                MenuCardAdvertising.MenuType.MAIN, new List<MenuAdvertisingCardConfig>() 
            },{ 
                MenuCardAdvertising.MenuType.GAMES, new List<MenuAdvertisingCardConfig>()
            },{
                MenuCardAdvertising.MenuType.REWARDS_PRICE, new List<MenuAdvertisingCardConfig>()
            },{
                MenuCardAdvertising.MenuType.REWARDS_PARTNERS, new List<MenuAdvertisingCardConfig>()
                {
					new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForRewardsCrossPromoCard(), BUNDLE_MAIN, "prefabs/Menus/Common/DirectToWebMenuCard", TrackingCommon.REWARDS_CROSS_PROMO, VIEW_REWARDS, "More On", null, null, null, null, BUNDLE_MAIN, "prefabs/Dialogs/PlayOnFBDialog", null),
                }
            },{
                MenuCardAdvertising.MenuType.REWARDS_DETAIL, new List<MenuAdvertisingCardConfig>()
                {
					new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForRewardsCrossPromoCard(), BUNDLE_MAIN, "prefabs/Menus/Common/DirectToWebMenuCard", TrackingCommon.REWARDS_CROSS_PROMO, VIEW_REWARDS, "More On", null, null, null, null, BUNDLE_MAIN, "prefabs/Dialogs/PlayOnFBDialog", null),
                }
            },{
                MenuCardAdvertising.MenuType.REWARDS_FEATURED, new List<MenuAdvertisingCardConfig>()
                {
					new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForRewardsCrossPromoCard(), BUNDLE_MAIN, "prefabs/Menus/Common/DirectToWebMenuCard", TrackingCommon.REWARDS_CROSS_PROMO, VIEW_REWARDS, "More On", null, null, null, null, BUNDLE_MAIN, "prefabs/Dialogs/PlayOnFBDialog", null),
                }
            },{
                MenuCardAdvertising.MenuType.REWARDS_CATEGORIES, new List<MenuAdvertisingCardConfig>()
                {
					new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForRewardsCrossPromoCard(), BUNDLE_MAIN, "prefabs/Menus/Common/DirectToWebMenuCard", TrackingCommon.REWARDS_CROSS_PROMO, VIEW_REWARDS, "More On", null, null, null, null, BUNDLE_MAIN, "prefabs/Dialogs/PlayOnFBDialog", null),
                }
            },{
                MenuCardAdvertising.MenuType.WALLET, new List<MenuAdvertisingCardConfig>() 
            }
        };
	}

    public override string BUNDLES_MANIFEST_ROUTE
    {
        get
        {
            string retVal = "/../../../../dev/backend/MyVegas.Mobile.Slots.WebApi/Content/";
            return retVal;
        }
    }
    public override string BUNDLES_LOCAL_CDN_ROUTE
    {
        get
        {
            string retVal = "/../../../../dev/backend/MyVegas.Mobile.Slots.WebApi/LocalCDN";
            return retVal;
        }
    }
    public string BUNDLE_STORE_DEFAULT
    {
        get
        {
            return "default";
        }
    }
    public override string BUNDLE_STORE_VENDING_DEFAULT
    {
        get
        {
            return "defaultvending";
        }
    }
    public override string BUNDLE_REWARDS_PRICE_RANGE
    {
        get
        {
            return "_rewards/price";
        }
    }
    public override string GetBundleForGame(string gameName)
    {
        return "_games/" + this.GetBaseGameName(gameName).ToLower();
    }
    public override string GetBundleForGameAccumulators()
    {
        return BUNDLE_MAIN;
    }

    public override string GetBundleForBonusGame(string gameName)
    {
        return "_games/" + this.GetBaseGameName(gameName).ToLower();
    }

    public override string GetBundleForGameCard(string gameName)
    {
        return "_menus/_games/" + this.GetBaseGameName(gameName).ToLower();
    }
    public override string GetBundleForJourneyCard(string journeyName)
    {
        return "_menus/_journeys/" + journeyName.ToLower();
    }

    public override string GetBundleForGameCardDownload(string gameName)
    {
        return BUNDLE_MAIN;
    }

    public override string GetBundleForJourneyCardDownload(string journeyName)
    {
        return BUNDLE_MAIN;
    }

    public override string GetBundleForRewardCategoryCard(string categoryName)
    {
        return "_rewards/_categories/" + categoryName.Replace(" ", string.Empty).ToLower();
    }

    public override string GetBundleForRewardsCrossPromoCard()
    {
        return "_rewards/crosspromo";
    }

	public override string GetBundleForBlackJackRewardsCrossPromoCard()
	{
		return "_rewards/blackjackcrosspromo";
	}

    public override void GetBundleAndSubViewPathForGame(string gameName, out string bundleName, out string subViewPath)
    {
        bundleName = GetBundleForGame(gameName);

        var split = gameName.Split(new char[] { '_' });
        subViewPath = "prefabs/subviews/" + string.Join(string.Empty, split);
    }

	public override string GetBundleForStore(string storeName)
	{
		return storeName.ToLower();
    }

    public override void GetBundleAndSubViewPathForStrip(out string bundleName, out string subViewPath)
    {
        bundleName = BUNDLE_STRIP;
        subViewPath = "prefabs/subviews/Strip";
    }
    public override List<string> GetBundlesForStrip()
    {
        return new List<string>() { BUNDLE_STRIP, BUNDLE_JOURNEYS_MYSTRIP };
    }
    public override string GetBundleForPromoBlocker(string promoName)
    {
        return promoName.ToLower();
    }
    public override string GetBundleForPromoBanner(string promoName)
    {
        return promoName.ToLower();
    }
    #endregion
    #region Rules
    public bool GlobalDecoEnabled = false;
    public override List<IapProduct> IAP_PRODUCTS_DEFAULT
	{
		get
		{
			return this.IAP_PRODUCTS_DEFAULT_VALUE;
		}
	}

	public override string CURRENCY_NAME
	{
		get
		{
			return "Chips";
		}
	}
		
	public override string PAGE_DOT_INDICATOR_CHARACTER
	{
		get
		{
			return ".";
		}
	}

	public override float PAGE_DOT_INDICATOR_SPACING
	{
		get
		{
			return 42f;
		}
	}

	public override float TOOLTIP_WIDTH_ADJUSTMENT
	{
		get
		{
			return 40f;
		}
	}

	public override float TOOLTIP_HEIGHT_ADJUSTMENT
	{
		get
		{
			return 20f;
		}
	}

	#endregion

	#region Other Setting Overrides
	public override UnityEngine.Color COLOR_BUTTON_ACTIVE_GRADIENT_TOP
	{
		get 
		{
			return new UnityEngine.Color(1f, 130f / 255f, 0f / 255f);
		}
	}

	public override UnityEngine.Color COLOR_BUTTON_ACTIVE_GRADIENT_BOTTOM
	{
		get 
		{
			return new UnityEngine.Color(200f / 255f, 60f / 255f, 0f / 255f);
		}
	}

	public override UnityEngine.Color COLOR_BUTTON_INACTIVE_GRADIENT_TOP
	{
		get 
		{
			return new UnityEngine.Color(0f / 255f, 194f / 255f, 240f / 255f);
		}
	}

	public override UnityEngine.Color COLOR_BUTTON_INACTIVE_GRADIENT_BOTTOM
	{
		get 
		{
			return new UnityEngine.Color(0f / 255f, 99f / 255f, 204f / 255f);
		}
	}
	#endregion

	#region Deep Linking Overrides

	public override string AppStoreURL
	{
		get
		{
			string storeURL = string.Empty;

			#if UNITY_ANDROID
			storeURL = "market://details?id=com.dorvero.myvegas";
			#endif

			return storeURL;
		}
	}

	public override string DeeplinkRedirectURL
	{
		get
		{
			return "http://redeem.example/redeem-slots";
		}
	}

	public override string CrossPromoAppStoreURL
	{
		get
		{
			string storeURL = string.Empty;
			
			#if UNITY_ANDROID
			storeURL = "market://details?id=com.dorvero.myvegas.blackjack";
			#endif
			
			return storeURL;
		}
	}

	#endregion

	private bool IsDevice
	{
		get
		{
			return true;
		}
	}

	public override bool CheatsAllowed()
	{
		return !ConfigManager.GetNetwork<SlotsNetworkConfig>().IsProd() && !ConfigManager.GetNetwork<SlotsNetworkConfig>().IsStage();
	}

    #endregion VALUES
}
