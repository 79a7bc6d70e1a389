/*
 * Describes a game sub-view for the view stack. It fixes the type to GAME, uses the GAME
 * transition both back and forward with both overrides on, and also keeps the game's name.
 */
using UnityEngine;

public class GameViewStackData : SubViewStackData
{
    private string gameName;

    public GameViewStackData(
                    string                              gameName,
                    string                              bundleName,
                    string                              prefabPath,
                    bool                                initDataRequired
                    ) : base(   SubViewStackData.Type.GAME,
                                bundleName,
                                prefabPath,
                                initDataRequired,
                                ViewTransition.Type.GAME,
                                true,
                                ViewTransition.Type.GAME,
                                 true)
    {
        // The name is held only in this subclass; the base class never sees it, so callers read it
        // back through GetGameName.
        this.gameName = gameName;
    }

    public string GetGameName()
    {
        return gameName;
    }
};
