using UnityEngine;

public class ScalingSpriteButton : ScalingButton
{

    #region Member Variables

    /// <summary>
    /// Found in Awake among this object and its children; the first tk2dSprite found is the one
    /// swapped.
    /// </summary>
    protected tk2dSprite buttonSprite;
    /// <summary>
    /// The sprite name to use when the button is enabled
    /// </summary>
    public string enabledSpriteName;

    /// <summary>
    /// The sprite name to use when the button is disabled
    /// </summary>
    public string disabledSpriteName;
    #endregion

    #region MonoBehavior Functions

    /// <summary>
    /// Derived Awake gets and caches components up the hierarchy.
    /// Make sure any scripts using anything from the initialization
    /// here are executing after BaseButton. For instance,
    /// [ExecuteInEditMode,RequireComponent(typeof(BaseButton))]
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        buttonSprite = gameObject.GetComponentInChildren<tk2dSprite>();

        // Throws if no tk2dSprite exists under the button.
        string spriteName = buttonSprite.GetCurrentSpriteDef().name;
        // An empty enabled name is filled from whatever sprite the button was authored with, so
        // ButtonUp always has a sprite to restore.
        if (string.IsNullOrEmpty(enabledSpriteName))
        {
            // Then its not set, so lets get the current one
            enabledSpriteName = spriteName;
        }
        // Lets set it to our enabled sprite, may it match or not
        else if (spriteName != enabledSpriteName)
        {
            buttonSprite.SetSprite(enabledSpriteName);
        }
    }


    #endregion

    #region Virtual function implementation

    /// <summary>
    /// Virtual function for graphic up state.
    /// </summary>
    protected override void ButtonUp(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        // The sprite is swapped before the base class scales and recolors the button.
        if (!string.IsNullOrEmpty(enabledSpriteName))
        {
            buttonSprite.SetSprite(enabledSpriteName);
        }
        base.ButtonUp(isPlayingSound, isFiringEvent);
    }


    /// <summary>
    /// Virtual function call when button is disabled.
    /// </summary>
    protected override void ButtonDisabled()
    {
        // Without a disabled name the enabled sprite stays and only the grey tint and scale reset
        // apply.
        if (!string.IsNullOrEmpty(disabledSpriteName))
        {
            buttonSprite.SetSprite(disabledSpriteName);
        }
        base.ButtonDisabled();
    }
    #endregion

}
