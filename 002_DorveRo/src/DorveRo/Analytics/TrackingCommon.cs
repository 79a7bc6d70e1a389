namespace DorveRo.Analytics
{
	/// <summary>
	/// Ids after _MIN are implicit and consecutive, so inserting, removing or reordering a member
	/// renumbers every member after it. Loop from _MIN + 1 up to but not including _MAX.
	/// </summary>
	public enum TrackingCommon
	{
		/// <summary>
		/// The min id of a common event. Use this +1 to cycle through them in
		/// properties and mapppings.
		/// </summary>
		_MIN = 300,

		/// <summary>
		/// Fired when we get a new node on the board
		/// </summary>
		AdventureQuest_NodeAccrual,
		
		/// <summary>
		/// Fired when we get the bonus for landing on nodes
		/// </summary>
		AdventureQuest_NodeComplete,
		
		/// <summary>
		/// Fired when we get the bonus for completing a milestone.
		/// </summary>
		AdventureQuest_StageComplete,

		/// <summary>
		/// Fired when we reach the end of a milestone.
		/// </summary>
		AdventureQuest_StageStarted,

		/// <summary>
		/// AppLoad_Authenticate = 305, since the four AdventureQuest members take 301 to 304.
		/// </summary>
		AppLoad_Authenticate,		// Seen at appload
		AppLoad_Complete,			// Seen at appload
		AppLoad_DeviceInfo,			// Seen at appload
		AppLoad_PromoAssets,		// Seen at appload
		AppLoad_Start,				// Pretty much meaningless.
		AppLoad_StartupInfo,		// Seen at appload

		Balance_InitialChips,	// Seen at activation and login
		Balance_InitialLP,		// Seen at activation and login

		/// <summary>
		/// Coupon ids run 313 to 317; Coupon_View is 317.
		/// </summary>
		Coupon_Attempt,			// Fired on the WalleyWorld coupon screen
		Coupon_Error,			// Fired on the WalleyWorld coupon screen
		Coupon_SuccessChips,	// Fired on the WalleyWorld coupon screen
		Coupon_SuccessLP,		// Fired on the WalleyWorld coupon screen
		Coupon_View,			// Never fires. On WalleyWorld coupon screen though.

		// Seen at daily bonus time.
		DailyBonus_Collect,
		DailyBonus_Loaded,
		DailyBonus_Loading,
		DailyBonus_Spin,
		DailyBonus_View,

		// Unknown
		Deeplink_Entry,

		/// <summary>
		/// DoubleXP ids run 324 to 328, just after Deeplink_Entry at 323.
		/// </summary>
		DoubleXP_Balances,		// Seen at double XP time.
		DoubleXP_BarTap,		// Seen at double XP time.
		DoubleXP_Price,			// Seen at double XP time.
		DoubleXP_Time,			// Seen at double XP time.
		DoubleXP_View,			// Seen at double XP time.

		// Seen when the popup for double xp is clicked.
		MarketingBlockerClick,
		MarketingBlockerClose,
		MarketingBlockerView,

		/// <summary>
		/// LobbyView = 332; these unprefixed Strip and Challenge names are separate ids from the
		/// Strip_ members further down.
		/// </summary>
		LobbyView,				// Seen from the Lonely Miner onward
		StripCardClick,			// Seen from the Lonely Miner
		StripLoading,			// Seen from the Lonely Miner
		StripLoaded,			// Seen from the Lonely Miner
		StripNodeClick,			// Seen from the Lonely Miner

		ChallengeView,			// Seen from the Lonely Miner
		ChallengeClose,			// Seen from the Lonely Miner
		ChallengeStart,			// Seen from the Lonely Miner
		ChallengeSkip,			// Seen from the Lonely Miner

		// Error events.
		Error_ConnectionErrorBegin,
		/// <summary>
		/// Error ids run 341 to 347.
		/// </summary>
		Error_ConnectionErrorEnd,
		Error_NetworkDelay,
		Error_NetworkDelayWait,
		Error_NetworkDelayRestart,
		Error_View,
		Error_WaitingForNetwork,

		// Facebook events.
		Facebook_LoginClick,
		Facebook_LoginView,
		Facebook_LogoutClick,

		// Panhandling events.
		PanhandlingInboxView,
		PanhandlingGiftAccept,
		PanhandlingHelpReply,
		PanhandlingFriendsView,
		/// <summary>
		/// ShareRewardPurchased = 355, a separate id from Share_RewardPurchased (470) and
		/// Social_ShareRewardPurchased (474).
		/// </summary>
		ShareRewardPurchased,
		PanhandlingSend,
		ShareRewardFromWallet,
		ShareFreeSpin,
		ShareBonusGame,

		// Feature - FireballFever events.
		FireballFever_Awarded,
		FireballFever_Blocker,

		// Feature - Gamble events.
		Gamble_Accepted,
		Gamble_AutoCollect,
		Gamble_Collect,
		Gamble_Help,
		Gamble_Lost,
		Gamble_Tutorial,
		Gamble_View,
		Gamble_Wager,
		Gamble_Wash,
		Gamble_Won,

		/// <summary>
		/// Game ids run 372 to 379; the Gamble group before them is 362 to 371.
		/// </summary>
		Game_AwardLP,
		Game_BonusPayout,
		Game_Exit,
		Game_Loaded,
		Game_Loading,
		Game_OpenedViaLocalNotification,
		Game_PickBonusPick,
		Game_WheelBonusSpin,

		Help_View,				// Fired by the help screen.

		HourlyBonus_Collect,	// Fired on collecting the hourly bonus.

		// Level up events.
		LevelUp_AwardChips,
		LevelUp_AwardLP,
		LevelUp_BenefitsView,
		LevelUp_View,

		// Location services
		Location_ServiceAccept,
		Location_ServiceShown,

		LowFunds_Chips,
		LowFunds_ChipsGoToStore,
		LowFunds_HighRollerChips,
		LowFunds_HighRollerChipsGoToStore,
		LowFunds_HighRollerChipsReduceBet,
		LowFunds_LP,

		// Monetization
		Monetization_Cancel,
		Monetization_CelebrationCollect,
		Monetization_CelebrationView,
		Monetization_Error,
		Monetization_Success,
		Monetization_SuccessFirst,
		Monetization_UnibillInitialize,
		Monetization_UnibillFailure,
		Monetization_UnibillSuccess,
		Monetization_ValidationAttempt,

		// Navigation
		Navigation_ApplicationFocus,
		Navigation_BuyButtonClick,
		Navigation_BackButton,
		Navigation_CrossPromoMenuCardClick,
		Navigation_GameCardClick,
		Navigation_GamesView,
		Navigation_HomeView,
		Navigation_MainMenuView,
		Navigation_PlayOnFacebookMenuCardClick,

		// Notification
		Notification_AppOpened,
		Notification_CouponRedeemed,

		Progressive_Help,
		Progressive_Win,

		// Promo events
		Promo_BannerClick,
		Promo_BlockerClick,
		Promo_BlockerClose,
		Promo_BlockerView,

		// Purchase bonus wheel
		PurchaseBonusWheel_Click,
		PurchaseBonusWheel_Close,
		PurchaseBonusWheel_Collect,
		PurchaseBonusWheel_Error,
		PurchaseBonusWheel_Success,
		PurchaseBonusWheel_View,

		// Events relating to the returning player's journey
		Quest_Completed,			// Fired when the quest is complete.
		Quest_ItemCollect,			// Fired when something is picked up from a stage.
		Quest_MilestoneAchieved,	// Fired when step of the quest is complete.
		Quest_MilestoneAward,		// A wheel spin that either succeeds or fails.
		Quest_MilestoneCompleted,	// Fired from the Lonely Miner?
		Quest_Started,				// Fired when the returning player quest begins
		/// <summary>
		/// Stage_ and Node_ members, 433 to 436, are separate from the AdventureQuest_ ids 301 to
		/// 304.
		/// </summary>
		Stage_Started,				// Stage start
		Node_Accrual,				// Milestone fireball award
		Stage_Complete,				// Stage complete
		Node_Complete,				// Milestone complete. 

		/// <summary>
		/// VIP ids span 437 to 456, grouped by screen.
		/// </summary>
		VIP_StatusScreen_Shown,
		VIP_StatusScreen_Closed,
		VIP_StatusScreen_HowTo_Click,
		VIP_StatusScreen_Benefits_Click,

		VIP_Benefits_Shown,
		VIP_Benefits_Closed,

		VIP_HowTo_Shown,
		VIP_HowTo_Closed,

		VIP_LevelUp_Shown,
		VIP_LevelUp_Closed,
		VIP_LevelUp_Status_Click,

		VIP_Maintain_Shown,
		VIP_Maintain_Closed,
		VIP_Maintain_Status_Click,

		VIP_PeriodEnd_Shown,
		VIP_PeriodEnd_Closed,
		VIP_PeriodEnd_Status_Click,

		VIP_Collect_Daily,
		VIP_Collect_Hourly,
		VIP_Collect_Purchase,


		/// <summary>
		/// Rating ids are 457 to 459.
		/// </summary>
		Rating_Later,	/// Seen when a player chooses to not rate.
		Rating_No,		/// Seen when a player chooses to not rate.
		Rating_Yes,		/// Seen when a player chooses to rate.

		Rewards_Click,			/// Fired when the user purchases something
		Rewards_InfoView,		/// Fired the first time a user visits the detailed screen about an item.
		Rewards_Purchase,		/// Fired when the user purchases something
		Rewards_View,			/// Fired when the user visits the main rewards store interface.

		// Store Settings events.
		Settings_Music,
		Settings_Sound,
		Settings_View,
		/// <summary>
		/// The Share_ members sit under the settings heading but are ids 467 to 470.
		/// </summary>
		Share_BonusGame,
		Share_FreeSpin,
		Share_RewardFromWallet,
		Share_RewardPurchased,

		// Store events
		SPP_BundleClick,		// Seen on the Store view of the BlackjackMiner 
		SPP_View,				// Seen on the Store view of the BlackjackMiner

		Social_ShareRewardFromWallet,	// The player shared a reward from the wallet.
		Social_ShareRewardPurchased,	// The player shared a reward they just purchased.

		// Store events
		Store_BundleClick,
		Store_View,

		// Events relating to the Lonely Miner
		Strip_CardClick,				// The user clicked to select a new opponent
		/// <summary>
		/// Strip_ ids run 477 to 488.
		/// </summary>
		Strip_ChallengeAwardChips,		// Only seen when challenges award either chips or lp
		Strip_ChallengeAwardLP,			// Only seen when challenges award either chips or lp
		Strip_ChallengeClose,			// The popup was closed without completing a challenge.
		Strip_ChallengeComplete,		// A Challenge was completed
		Strip_ChallengeRoundelClick,
		Strip_ChallengeSkip,			// The challenge was skipped
		Strip_ChallengeStart,			// The challenge was accepted and a game started
		Strip_ChallengeView,			// A challenge was seen
		Strip_Loaded,					// Derived from appload. Indicates the Gold Miner has finished downloading
		Strip_Loading,					// Derived from appload. Indicates the Gold Miner has started to download
		Strip_NodeClick,				// The user selected a node on the strip. Has a parameter telling which one.

		// Tutorial events
		Tutorial_FirstSession,
		Tutorial_FirstSpin,
		Tutorial_Step,

		/// <summary>
		/// VideoAdBonus ids run 492 to 495.
		/// </summary>
		VideoAdBonus_Click,
		VideoAdBonus_Collect,
		VideoAdBonus_WatchNo,
		VideoAdBonus_WatchYes,

		// Wallet events
		Wallet_ItemClick,
		Wallet_MenuClick,
		Wallet_View,

		/// <summary>
		/// Adjust_ ids run 499 to 506; the OtherLevels_ ids that follow run 507 to 515.
		/// </summary>
		Adjust_BundleClick,
		Adjust_BuyButtonClick,
		Adjust_DailyBonus,
		Adjust_FirstHourlyBonusCollect,
		Adjust_FirstSpin,
		Adjust_PurchaseView,
		Adjust_Sale,
		Adjust_Startup,

		OtherLevels_ChallengeComplete,
		OtherLevels_CouponRedeem,
		OtherLevels_GameLoaded,
		OtherLevels_LevelUp,
		OtherLevels_PushError,
		OtherLevels_PushNotification,
		OtherLevels_RewardsDetailView,
		OtherLevels_RewardsView,
		/// <summary>
		/// Id 515, the last event with an entry in AnalyticsConfig's table.
		/// </summary>
		OtherLevels_RewardsPurchase,

		/// <summary>
		/// Events the game logs that have no entry in AnalyticsConfig's table, so
		/// GetCommonTrackingEvent gives null for them. Their ids continue from 516.
		/// </summary>
		ADJUST_HANDLER,
		ADOBE_HANDLER,
		AUTO_CHALLENGE_SKIP,
		AUTO_CHALLENGE_TAP,
		AdOffer_CancelAd,
		AdOffer_OpenAd,
		ApplicationFocusChange,
		BONUSGAME_FINISHED,
		BONUS_END,
		BONUS_GAME_END,
		BackButtonPress,
		BonusGameEnd,
		BonusWin,
		Bonus_Game_Finished,
		BundleSlidePage,
		BuyOffer,
		CHIPS_EARNED,
		COMMON_EVENT_BONUSGAME_CLAIMED,
		COMMON_EVENT_BONUSGAME_LOADING_COMPLETE,
		COMMON_EVENT_BONUSGAME_LOADING_START,
		ChallengeChestOpen,
		ChallengeComplete,
		ChallengeDialogClosed,
		ChallengeDialogShown,
		ChallengeProgress,
		ChallengeProgressNewlyCompleted,
		ChallengeSkipClicked,
		ChallengeStatus,
		ClickComplete,
		CollectibleAward,
		CommonUiEvent,
		Common_ChallengeInRealMoneyGamePressed,
		Common_GameLoyaltyAwardPayout,
		Common_GameSession,
		CompletedBonusGame,
		DBLO_ImpressionBecauseARewardedVideoAdIsPlayable,
		DOUBLEXP_CLICKED_FROM_METER,
		DOUBLE_XP_PURCHASE,
		DadeEvents_WheelBonusCompleted,
		DialogClicked,
		DialogClosed,
		DialogShown,
		EARNED_CHIPS,
		EARNED_LOYALTY,
		EARNED_XP,
		ETC_PROGRESSIVE_HELP_DIALOG,
		EVENT_MAIN_MENU_POP_OUT,
		Engagement_NoRateReview,
		Engagement_RateReview_Deferred,
		Engagement_RateReview_Yes,
		Entry_Point,
		EventBlocker,
		Event_Challenge_AWARD_INFO,
		Event_Challenge_SKIP,
		Event_CloseInfo_Challenge,
		Event_Connection_Error,
		Event_Connection_Restored,
		FACEBOOK_PURCHASE_PURCHASED,
		FACEBOOK_SHARE,
		FAILED_REWARD_PURCHASE,
		FB_LOGIN_DIALOG,
		FB_SHARE_INBOX,
		FB_SHARE_WALLETINBOX,
		FD_BONUSGAME_COMPLETE,
		FIRST_PURCHASE,
		FTUE_StartFirstTimeUserExperienceDialog,
		FUNNEL_END_OF_BASE_SPINS,
		FirstPurchaseEvent,
		FirstSpin,
		FirstSpinLeanplumLog,
		GAIN_HANDLER,
		GAME_BONUS_GAME_AMOUNT,
		GAME_COMPLETED,
		GAME_STRIP_CHALLENGE,
		GA_AddToCart,
		GA_OpenStore,
		GENERAL_CLICK,
		GameCollectDecline,
		GameCollectSuccess,
		GameGambleDecision,
		GameGambleFailure,
		GameGambleInstructionsOpened,
		GameGambleMax,
		GameGambleSuccess,
		GameLoadingGameIndex,
		Games_BonusGameComplete,
		HIGHROLLERS_HANDLER,
		HUD_InviteFriend_View,
		HUD_PromoBanner_View,
		HomeSlidePage,
		Home_Card_View,
		IAP_ClickBuyChips,
		IAP_ClickOpenStore,
		IAP_OutboundAttemptBuy,
		IAP_ShowBuyChipMenu,
		IAP_StoreOrigin,
		IN_APP_PURCHASE,
		InAppCurrencyMenuOpened,
		InvalidPushNotification,
		Journeys_JourneysCardSelected,
		LEVEL_UP,
		LOBBY_CLOSE,
		LOBBY_OPEN,
		LOW_FUNDS_STORE_VIEW,
		LOW_FUNDS_STORE_VIEW_STORE,
		LOYALTY_STORE_DIALOG,
		LoadComplete,
		LowFundsDialogShown,
		LowFundsVisitStore,
		MKTG_Event,
		MM_Clicked_GooglePlay,
		MOBILE_COUPON_DIALOG,
		MOBILE_COUPON_HELP_OPEN_BUTTON,
		MW_SHARE_BONUS,
		MW_SHARE_FREESPIN,
		MiragePickBonusCompleted,
		NetworkDelay,
		NetworkDelayTimeout,
		NetworkDelayTimeoutCancel,
		NetworkDelayTimeoutWait,
		OTHER,
		PRINTED_PROMO_CLICK,
		PRINTED_PROMO_CLOSE,
		PRINTED_PROMO_SHOW,
		PROMO_CHIPS_CLAIMED,
		PROMO_LP_CLAIMED,
		PROMO_RAWCOUPON,
		PROMO_REJECTED,
		PURCHASED_REWARD_DETAILED_DIALOG,
		PURCHASE_COMPLETE,
		PURCHASE_SPIN_BUY,
		PURCHASE_SPIN_FINISH_PURCHASE,
		PURCHASE_SPIN_MULTIPLIER,
		PURCHASE_SPIN_NOTHANKS,
		PURCHASE_SPIN_OPEN_DIALOG,
		PlayOnFBViewOpened,
		Popup_Quests_ItemCollect,
		Popup_Quests_MilestoneAchieved,
		Popup_Quests_MilestoneAward,
		PurchaseFailed,
		PurchaseWheelWheelSpin,
		PushNotificationOpened,
		PushNotificationReceived,
		Quest_Action_Common,
		Quest_Unique_Common,
		RECEIPT_VALIDATION_ATTEMPT,
		REWARDS_CROSS_PROMO,
		RewardsPartnerBlackJackCrossPromoCard,
		S2S_APEX_LINK_FIRST_TIME_USER,
		S2S_APEX_LINK_LOBBYBANNER,
		S2S_APEX_LINK_ONBOARDING,
		S2S_APEX_LINK_PROMOBLOCKER,
		S2S_APEX_LINK_SELLSCREEN1,
		S2S_APEX_LINK_SELLSCREEN2,
		S2S_APEX_LINK_SPLASH,
		S2S_APEX_LINK_WINDOW_LOBBY,
		SP_Views_Continue_Games_Frontier_FrontierPickBonus,
		SUCCESSFUL_CHIP_PURCHASE_SPIN_NOW,
		SUCCESSFUL_CHIP_PURCHASE_VIEW_RESULT,
		SWRVE_HANDLER,
		SinglePurchaseDialogBuy,
		SinglePurchaseDialogView,
		Slot_Bonus_Payout,
		Strip_StripCardSelected,
		Swoosh,
		TRACK_BONUS_GAME_COMPLETE,
		TRACK_REMOTE_NOTIFICATION_CLICKED,
		TRACK_REMOTE_NOTIFICATION_RECEIVED,
		TRACK_REMOTE_NOTIFICATION_RECEIVED_ERROR,
		TREASURE_CLICKED,
		Toggle,
		TreasureHuntJourney_LaunchedPage,
		Tutorial,
		UNIBILL_FAILURE,
		UNIBILL_STARTED,
		UNIBILL_SUCCESS,
		USER_CANCELED_PURCHASE,
		VIEW_SUBVIEW,
		VIP_REWARDS_FACEBOOK,
		ViewActivated,
		ViewPreviousPurchase,
		VipMenuOpened,
		VisitMyStrip,
		VisitMyStripEnd,
		Wallet_WalletOpened,
		WheelBonus_Complete,
		WidgetClick_WheelBonusEnd,

		/// <summary>
		/// What incorporates all the seens as well as defines the end. 
		/// This one is not counted. It is effectively the "null" term.
		/// </summary>
		_MAX,
	}
}
