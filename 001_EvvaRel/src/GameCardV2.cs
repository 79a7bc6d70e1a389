/*
 * Sets up a game card from its config. It records the game id and unlock level and picks the logo,
 * foreground and background sprites, switching to the "_ComingSoon" art when the game is not yet
 * out. It passes the foreground and logo to a GameCardParallaxer if one is attached, and supplies
 * the bundle names for the card and for the game download. When the card becomes ready, it shows
 * an active-challenge banner and progress meter if a goal of the current challenge names this
 * game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorveRo.LiteConfig;

public class GameCardV2 : ProgressCard
{
    /// <summary>
    /// Built on the first GetDownloadBundles call and reused after that, so a later change to
    /// gameName does not change it.
    /// </summary>
    protected List<string> downloadBundleNames;


    #region Public Methods

    public override void Init(GameCardConfig cardConfig)
    {
        base.Init(cardConfig);
        gameName                    = cardConfig.GameId;
        unlockLevel                 = cardConfig.UnlockLevel;
        // Switch out to the "Coming Soon" art when the game is not yet available
        string animationPrefixName  = gameName + ((cardConfig.Availability == Availability.ComingSoon) ? "_ComingSoon" : string.Empty);

        // TBD logo is handled as a special case
        if (gameName != "TBD")
        {
            // The sprite collection is named after the game id. For a coming-soon game "Poker",
            // the sprite is "Poker_ComingSoon_Logo".
            tk2dUtil.SetCollectionAndSprite(logo, gameName, animationPrefixName + "_Logo");
        }
        else
        {
            // The "TBD" card has no logo art, so its logo is hidden.
            logo.gameObject.SetActive(false);
        }

        SetImages(gameName, animationPrefixName + "_Foreground", animationPrefixName + "_Background");

        // Initialize parent transforms
        GameCardParallaxer parallaxer = GetComponent<GameCardParallaxer>();
        if (parallaxer != null)
        {
            // Null transforms are passed through, and the parallaxer skips any part it was given
            // as null.
            parallaxer.Initialize((foreground == null) ? null : foreground.transform,
                                  (logo == null) ? null : logo.transform);
        }

        // Runs last, after the art and parallax are in place.
        ConfigureAvailability(cardConfig.Availability);
    }

    #endregion

    //this should anticipate the asset bundle that will need to be loaded for their assets
    protected override string GetCardDownloadBundle()
    {
        return ConfigManager.Config.GetBundleForGameCardDownload(gameName);
    }

    protected override string GetCardBundle()
    {
        return ConfigManager.Config.GetBundleForGameCard(gameName);
    }

    protected override List<string> GetDownloadBundles()
    {
        if (downloadBundleNames == null)
        {
            downloadBundleNames = new List<string>();
            downloadBundleNames.Add(ConfigManager.Config.GetBundleForGame(gameName));
        }
        
        return downloadBundleNames;
    }

    protected override void ConfigureReady()
    {
        base.ConfigureReady();

        int challengeID = PlayerProgressManager.GetInstance().currentChallengeId;

        // Only a positive id is treated as a current challenge.
        if (challengeID > 0)
        {
            DorveRo.Network.Models.Challenges.ChallengeProgress progress = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeID);

            foreach (DorveRo.Network.Models.Challenges.GoalProgress goal in progress.CurrentGoals)
            {
                // ActionId is lowercased but gameName is not, so a match needs gameName to be
                // lowercase already. If several goals match, each repeats the setup and the last
                // one's percentage stays.
                if (goal.ActionId.ToLower() == gameName)
                {
                    SetSnipeInfo("ACTIVE CHALLENGE", string.Empty, "PixelAlpha");

                    progressPanel.SetActive(true);
                    // The cast truncates: a PercentComplete of 0.456 becomes 45.
                    int initialProgressMeterValue = (int)(goal.PercentComplete * 100);
                    ConfigureProgressMeter(initialProgressMeterValue, false);
                }
            }
        }
    }
}
