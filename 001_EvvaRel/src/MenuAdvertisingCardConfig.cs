/*
 * Holds the settings for one menu advertising card: the asset bundles and prefab to load, tracking
 * values, texts and their colours, an optional snipe message and what the card's button does. The
 * full constructor forwards every argument to Create, which copies them into the fields and
 * derives useSnipe and buttonAction from them. The parameterless constructor leaves every field at
 * its declared default, so Create can also be called on such an instance later.
 */
using UnityEngine;
using DorveRo.Analytics;

public class MenuAdvertisingCardConfig
{
    /// <summary>
    /// Channels are written as 0–255 values divided by 255 because Unity's Color takes floats from
    /// 0 to 1; 99/255 is about 0.388.
    /// </summary>
    public static UnityEngine.Color MENU_GRAY = new UnityEngine.Color(99f / 255f, 99f / 255f, 99f / 255f);
    public static UnityEngine.Color MENU_BLUE = new UnityEngine.Color(0f, 154f / 255f, 227f / 255f);

    public enum ButtonType
    {
        NONE,
        LAUNCH_BROWSER,
        LAUNCH_DIALOG
    }

    public string assetBundle = null;
    public string cardPrefabBundle = null;
    public string cardPrefab = null;

    public TrackingCommon trackEvent;
    public string st2Value;

    public string mainText = null;
    public Color mainTextColor = MENU_GRAY;
    public string secondaryText = null;
    public Color secondaryTextColor = MENU_GRAY;

    public bool useSnipe = false;
    public string snipeMessage = null;

    public ButtonType buttonAction = ButtonType.NONE;
    public string dialogBundle = null;
    public string dialogPrefab = null;
    public string browserURL = null;

    public MenuAdvertisingCardConfig() { }

    public MenuAdvertisingCardConfig(string assetBundle, string cardPrefabBundle, string cardPrefab, TrackingCommon eventName, string st2Value,
        string mainText = null, Color? mainTextColor = null, string secondaryText = null, Color? secondaryTextColor = null, 
        string snipeMessage = null, string dialogBundle = null, string dialogPrefab = null, string browserURL = null)
    {
        Create(assetBundle, cardPrefabBundle, cardPrefab, eventName, st2Value, mainText, mainTextColor, secondaryText, secondaryTextColor, snipeMessage, dialogBundle, dialogPrefab, browserURL);
    }

    public void Create(string assetBundle, string cardPrefabBundle, string cardPrefab, TrackingCommon eventName, string st2Value,
        string mainText, Color? mainTextColor, string secondaryText, Color? secondaryTextColor,
        string snipeMessage, string dialogBundle, string dialogPrefab, string browserURL)
    {
        this.assetBundle = assetBundle;
        this.cardPrefabBundle = cardPrefabBundle;
        this.cardPrefab = cardPrefab;

        this.trackEvent = eventName;
        this.st2Value = st2Value;

        this.mainText = mainText;
        // A null colour keeps the field's current value, which starts as MENU_GRAY, so callers
        // pass a colour only to override the gray.
        if (mainTextColor.HasValue)
        {
            this.mainTextColor = mainTextColor.Value;
        }

        this.secondaryText = secondaryText;
        if (secondaryTextColor.HasValue)
        {
            this.secondaryTextColor = secondaryTextColor.Value;
        }

        // Any non-null message turns the snipe on, even an empty string.
        this.useSnipe = snipeMessage != null;
        this.snipeMessage = snipeMessage;

        this.dialogBundle = dialogBundle;
        this.dialogPrefab = dialogPrefab;
        this.browserURL = browserURL;
        // The dialog takes priority: with both dialog names non-null, LAUNCH_DIALOG is chosen even
        // when browserURL is also set. The dialog names are only checked for null, while the URL
        // must also be non-empty to give LAUNCH_BROWSER.
        if (dialogBundle != null && dialogPrefab != null)
        {
            this.buttonAction = ButtonType.LAUNCH_DIALOG;
        }
        else if (!string.IsNullOrEmpty(browserURL))
        {
            this.buttonAction = ButtonType.LAUNCH_BROWSER;
        }
        else
        {
            this.buttonAction = ButtonType.NONE;
        }
    }
}
