using System.Collections;
using System.Collections.Generic;
using DorveRo.LiteConfig;
using UnityEngine;

/// <summary>
/// A progress card whose art comes from a download (the rewards cards): coWaitForDownload waits
/// for the card bundle, and once the art is built coShowCardLoadedEffects swaps the default
/// sprite for it with a squash-and-grow.
/// </summary>
public abstract class MenuCardDynamic : ProgressCard
{
    protected List<string> downloadBundleNames = null;

    public bool prepared { get; protected set; }

    /// <summary>
    /// Polls the card bundle until CheckCardReady finds it loaded (which builds the card once).
    /// </summary>
    protected virtual IEnumerator coWaitForDownload()
    {
        ConfigureCardDownloadRequired();
        StartCardDownload();
        while (!IsDestroyed() && !CheckCardReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Hides the default sprite and shows the loaded art.
    /// </summary>
    protected virtual void ShowCard()
    {
        if (defaultSprite != null)
        {
            defaultSprite.gameObject.SetActive(false);
        }
        if (background != null)
        {
            background.gameObject.SetActive(true);
        }
        if (foreground != null)
        {
            foreground.gameObject.SetActive(true);
        }
        if (logo != null)
        {
            logo.gameObject.SetActive(true);
        }
        if (availability != Availability.ComingSoon)
        {
            ConfigureAvailable();
        }
    }

    /// <summary>
    /// Squashes the card to zero width, shows the card while it is hidden, then grows it back.
    /// </summary>
    protected IEnumerator coShowCardLoadedEffects()
    {
        Vector3 savedScale = transform.localScale;
        GoTween tweenOut = transform.scaleTo(0.125f, new Vector3(0f, savedScale.y, savedScale.z), false);
        tweenOut.easeType = GoEaseType.SineIn;
        EffectsManager.GetInstance().ForceTweenPlay(tweenOut);
        yield return new WaitForSeconds(0.125f);

        ShowCard();

        GoTween tweenIn = transform.scaleTo(0.125f, savedScale, false);
        tweenIn.easeType = GoEaseType.SineOut;
        EffectsManager.GetInstance().ForceTweenPlay(tweenIn);
        yield return new WaitForSeconds(0.125f);
    }
}
