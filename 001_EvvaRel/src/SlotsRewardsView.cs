/*
 * Extends the rewards view with a blackjack cross-promo card in the post-menu advertising lists of
 * four rewards menus. The card is added only when the player's promo groups include the id
 * BJPromoBlocker. The advertising object is rebuilt on every PrepareView before that check, and
 * base preparation runs afterwards.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SlotsRewardsView : RewardsView
{
    /// <summary>
    /// Reset whenever AllMenuCardAdvertising is rebuilt on PrepareView, so the blackjack
    /// cards are added at most once per advertising config.
    /// </summary>
    private static bool blackjackDialogCheck = false;

    public override IEnumerator PrepareView()
    {
        // Marks later store views as opened from the rewards view.
        AnalyticsConfig.LastStoreViewSource = "rewards_view";

        List<DorveRo.Network.Models.Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_rewards_card_click);

        AllMenuCardAdvertising = new MenuCardAdvertising();
        blackjackDialogCheck = false;

        if (!blackjackDialogCheck)
        {
            // Matches on promo id ignoring case, so bjpromoblocker also counts.
            if (promos.Any(x => "BJPromoBlocker".Equals(x.Id, System.StringComparison.OrdinalIgnoreCase)))
            {
                // The same card config, including its promo dialog prefab, goes into the partners,
                // detail, featured and categories lists.
                AllMenuCardAdvertising.DefaultPostMenuAdvertisingCardConfig[MenuCardAdvertising.MenuType.REWARDS_PARTNERS].Add(new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForBlackJackRewardsCrossPromoCard(),
                "main", "prefabs/Menus/Common/DirectToBlackjackMenuCard", TrackingCommon.RewardsPartnerBlackJackCrossPromoCard, 
                "blackjack_cross_promo", null, null, null, null, null, "main", "prefabs/Dialogs/BlackjackPromoDialogSprite", null));
        
                AllMenuCardAdvertising.DefaultPostMenuAdvertisingCardConfig[MenuCardAdvertising.MenuType.REWARDS_DETAIL].Add(new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForBlackJackRewardsCrossPromoCard(),
                "main", "prefabs/Menus/Common/DirectToBlackjackMenuCard", TrackingCommon.RewardsPartnerBlackJackCrossPromoCard,
                "blackjack_cross_promo", null, null, null, null, null, "main", "prefabs/Dialogs/BlackjackPromoDialogSprite", null));
        
                AllMenuCardAdvertising.DefaultPostMenuAdvertisingCardConfig[MenuCardAdvertising.MenuType.REWARDS_FEATURED].Add(new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForBlackJackRewardsCrossPromoCard(),
                "main", "prefabs/Menus/Common/DirectToBlackjackMenuCard", TrackingCommon.RewardsPartnerBlackJackCrossPromoCard,
                "blackjack_cross_promo", null, null, null, null, null, "main", "prefabs/Dialogs/BlackjackPromoDialogSprite", null));
        
                AllMenuCardAdvertising.DefaultPostMenuAdvertisingCardConfig[MenuCardAdvertising.MenuType.REWARDS_CATEGORIES].Add(new MenuAdvertisingCardConfig(ConfigManager.Config.GetBundleForBlackJackRewardsCrossPromoCard(),
                "main", "prefabs/Menus/Common/DirectToBlackjackMenuCard", TrackingCommon.RewardsPartnerBlackJackCrossPromoCard,
                "blackjack_cross_promo", null, null, null, null, null, "main", "prefabs/Dialogs/BlackjackPromoDialogSprite", null));
            
                blackjackDialogCheck = true;
            }
        }

        // Base preparation runs last, so it sees the cards added above.
        yield return StartCoroutine(Base_RewardsView_PrepareView());
    }
}
