/*
 * Adds a contract for paging the slider to a named game's card.
 */
using UnityEngine;

public abstract class GamesViewBase : CardSliderView
{
    public abstract void GoToPageByGameName(string gameName);
}
