/*
 * Carries the title text and the foreground and background image names for one card, all fixed at
 * construction; showCardSnipe starts false and remains publicly settable.
 */
using UnityEngine;

public class MoreGamesCardConfig
{
    public MoreGamesCardConfig(string titleText, string foregroundImageName, string backgroundImageName)
    {
        this.titleText = titleText;
        this.foregroundImageName = foregroundImageName;
        this.backgroundImageName = backgroundImageName;
        showCardSnipe = false;
    }

    public string titleText { private set; get; }

    public string foregroundImageName { private set; get; }

    public string backgroundImageName { private set; get; }

    public bool showCardSnipe { set; get; }
}
