namespace DorveRo.Segmentation
{
    /// <summary>
    /// These are the event names as they appear in Leanplum.
    /// </summary>
    public enum LeanplumEventId
    {
        /// <summary>
        /// No explicit values are set, so each member's number is its position:
        /// Leanplum_TriggerNextBlocker is 0, Coupon_SuccessChips is 1 and DailyBonus_Collect is 3.
        /// </summary>
        Leanplum_TriggerNextBlocker,
        Coupon_SuccessChips,
        Coupon_SuccessLP,
        DailyBonus_Collect,
        Gamble_Wager,
        Game_BonusPayout,
        Game_Exit,
        Game_FirstSessionSpin,
        Game_Win,
        HourlyBonus_Collect,
        LevelUp_BenefitsView,
        LevelUp_Milestone,
        LowFunds_Chips,
        LowFunds_ChipsGoToStore,
        LowFunds_HighRollerChips,
        LowFunds_HighRollerChipsGoToStore,
        LowFunds_HighRollerChipsReduceBet,
        Monetization_Cancel,
        Monetization_Error,
        Monetization_Success,
        Monetization_SuccessFirst,
        Navigation_BackButton,
        Navigation_BuyButtonClick,
        Navigation_CrossPromoMenuCardClick,
        Navigation_GameCardClick,
        Navigation_GamesView,
        Navigation_HomeView,
        Navigation_MainMenuView,
        Navigation_PlayOnFacebookMenuCardClick,
        Notification_AppOpened,
        Notification_CouponRedeemed,
        Progressive_Win,
        Promo_BannerClick,
        Promo_BlockerClick,
        Promo_BlockerClose,
        Promo_BlockerView,
        Promo_BlockerShow,
        PurchaseBonusWheel_Close,
        PurchaseBonusWheel_Collect,
        PurchaseBonusWheel_View,
        PurchaseBonusWheel_Error,
        PurchaseBonusWheel_Success,
        Quest_Completed,
        Quest_ItemCollect,
        Quest_MilestoneAchieved,
        Quest_MilestoneAward,
        Quest_MilestoneCompleted,
        Quest_Started,
        Rating_Later,
        Rating_No,
        Rating_Yes,
        Rewards_Purchase,
        Rewards_View,
        Revenue_Purchase,
        Settings_View,
        SPP_BundleClick,
        SPP_View,
        Store_BundleClick,
        Store_View,
        Strip_ChallengeAwardChips,
        Tutorial_FirstSpin,
        Tutorial_Step,
        VideoAdBonus_Collect,
        VIP_StatusScreen_Shown,
        VIP_Benefits_Shown,
        VIP_HowTo_Shown,
        VIP_LevelUp_Shown,
        VIP_Maintain_Shown,
        VIP_PeriodEnd_Shown,
        VIP_Collect_Daily,
        VIP_Collect_Hourly,
        /// <summary>
        /// Add new members after this one. Inserting or reordering earlier members shifts every
        /// later number and changes any numeric value already stored or serialized.
        /// </summary>
        VIP_Collect_Purchase
    }
}
