/*
 * Adds the active journey's logo to a challenge accumulator and keeps its tint in step with the
 * item's state. Initialize runs the base setup, then starts a coroutine that loads the journey's
 * card data from an asset bundle. If that data holds an accumulator logo, a sprite is built under
 * core/LogoPlaceholder and colored with the base active or inactive color.
 */
using System.Collections;
using DorveRo.Network;
using DorveRo.Network.Models;
using UnityEngine;

internal class SlotsChallengeAccumulator : ChallengeAccumulator
{
  protected tk2dSprite LogoSprite;

  // Public functions

  public override void Initialize(DorveRo.Network.Models.Challenges.ChallengeProgress challenge, string currentGameName)
  {
    base.Initialize(challenge, currentGameName);


    StartCoroutine(TreatWithJourneyInfo(challenge));
  }

  public IEnumerator TreatWithJourneyInfo(DorveRo.Network.Models.Challenges.ChallengeProgress challenge)
  {
    // Cleared first, so colorThisActive skips the logo until the new sprite exists.
    this.LogoSprite = null;

    string toLoad = "_menus/_journeys/" + MetaControllers.GetInstance().JourneyController.getActiveJourney();
    GameObject journeyLogo = transform.FindChild("core/LogoPlaceholder").gameObject;

    yield return AssetBundleManager.GetAssetFromBundle<JourneyCardData>(toLoad, "journeycarddata", (JourneyCardData cardData) =>
    {
      if (cardData != null && cardData.AccumulatorLogo != null)
      {
        LogoSprite = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(cardData.AccumulatorLogo);
        LogoSprite.gameObject.name = "Logo";
        LogoSprite.gameObject.layer = journeyLogo.transform.gameObject.layer;
        LogoSprite.transform.parent = journeyLogo.transform;
        LogoSprite.transform.localPosition = new Vector3(0, 0, -10);

        // Applies the current state at once, because colorThisActive may already have run before
        // the asset arrived.
        colorThisActive(isColoredActive);
      }
    }, true, true, false, true); // Wait for get

    yield return null;
  }

  protected override void colorThisActive(bool active)
  {
    base.colorThisActive(active);


    if (active)
    {
      if (LogoSprite != null)
      {
        LogoSprite.color = base.ActiveColor;
      }
    }
    else
    {
      if (LogoSprite != null)
      {
        LogoSprite.color = base.InactiveColor;
      }
    }
  }
}
