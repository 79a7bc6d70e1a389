/*
 * Sets a lobby game card up from its config entry and, once the card is ready, loads its three
 * texture layers from an asset bundle. Init copies the game id, which then keys every bundle
 * lookup through ConfigManager.Config. OnCardReady builds the texture names from that id and the
 * card's availability. It hands parallel lists to DynamicSpriteManager, then stores and doubles
 * the scale of each returned sprite. After that it gives the foreground and logo to an optional
 * GameCardParallaxer.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCardV2Dynamic : ProgressCard
{
    /// <summary>
    /// Null until the first GetDownloadBundles call, which fills it and then returns this same list
    /// on every later call.
    /// </summary>
    protected List<string> downloadBundleNames;

    public GameCardV2Dynamic()
    {
    }

    public override void Init(DorveRo.LiteConfig.GameCardConfig cardConfig)
    {
        base.Init(cardConfig);

        gameName = cardConfig.GameId;
        unlockLevel = cardConfig.UnlockLevel;

        if (gameName == "TBD")
        {
            logo.gameObject.SetActive(false);
        }

        ConfigureAvailability(cardConfig.Availability);
    }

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
        // The list is built once from the gameName current at that moment, so a later change to
        // gameName does not change the returned bundle.
        if (downloadBundleNames == null)
        {
            downloadBundleNames = new List<string> ();
            downloadBundleNames.Add(ConfigManager.Config.GetBundleForGame(gameName));
        }
        return downloadBundleNames;
    }

    protected override void OnCardReady()
    {
        // For a gameName of "Foo" with ComingSoon availability the tag is "Foo_ComingSoon", giving
        // routes like "Foo_ComingSoon_Logo"; any other availability gives "Foo_Logo".
        string cardTextureTag = gameName + (availability == DorveRo.LiteConfig.Availability.ComingSoon ? "_ComingSoon" : string.Empty);

        Transform parent = gameObject.transform.FindChild("Top");


        // These four lists are parallel: entry i of each describes one sprite, and the callback
        // reads results by the same index (0 background, 1 foreground, 2 logo).
        List <string> texturesToApply = new List<string> () { "Background", "Foreground", "Logo" };
        List <string> texturesRoute = new List<string> () {
            cardTextureTag + "_Background",
            cardTextureTag + "_Foreground",
            cardTextureTag + "_Logo"
        };
        List <Transform> parentList = new List<Transform> () { parent, parent, parent };
        // One vector per sprite, in list order; the z values differ per layer (-1, -3, -2) and
        // only the logo entry carries a y of 256.
        List<Vector3> depthList = new List<Vector3> ()
        {
            new Vector3 (0.0f, 0.0f, -1.0f ),
            new Vector3 (0.0f, 0.0f, -3.0f ),
            new Vector3 (0.0f, 256.0f, -2.0f )
        };

        DynamicSpriteManager.GetInstance().CreateSpritesFromTexturesInBundle(ConfigManager.Config.GetBundleForGameCard(gameName),
            texturesToApply, texturesRoute, parentList, depthList,
            (cardSprites) =>
            {
                // A null result leaves the existing field unchanged; each non-null sprite replaces
                // it and has its scale doubled.
                if (cardSprites[0] != null)
                {
                    background = cardSprites[0];
                    background.scale *= 2.00f;
                }

                if (cardSprites[1] != null)
                {
                    foreground = cardSprites[1];
                    foreground.scale *= 2.00f;
                }

                if (cardSprites[2] != null)
                {
                    logo = cardSprites[2];
                    logo.scale *= 2.00f;
                }

                // The parallaxer is optional, and it is set up only after the sprite fields have
                // been assigned above.
                GameCardParallaxer gcp = this.GetComponent<GameCardParallaxer>();
                if (gcp != null)
                {
                    gcp.Initialize(foreground.transform, logo.transform);
                }
            }
        );
    }
}
