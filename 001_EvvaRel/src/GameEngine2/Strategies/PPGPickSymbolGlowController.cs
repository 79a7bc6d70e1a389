using UnityEngine;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
  /// <summary>
  /// Progressive pick game pick symbol glow controller
  /// </summary>
  public class PPGPickSymbolGlowController : APPGPickSymbolGlowController
  {
    #region Protected members

    /// <summary>
    /// Cached in Start from DoorGlow. It stays null if DoorGlow was not set before Start, and
    /// ShowLevel then does nothing.
    /// </summary>
    protected MultiObjectColorControl colorControl;

    #endregion Protected members

    #region Private Members

    private void Start()
    {
      if(DoorGlow != null)
      {
        // GetComponent gives null when DoorGlow lacks the component, which also turns ShowLevel
        // into a no-op.
        colorControl = DoorGlow.GetComponent<MultiObjectColorControl>();  
      }
      else
      {
        Trace.TraceWarning("PPGPickSymbolGlowController.Start:  Invalid DoorGlow game object.");
      }
    }

    #endregion Private Members

    #region Getters & Setters

    /// <summary>
    /// Gets/Sets the glow game object
    /// </summary>
    /// <value>The glow.</value>
    public GameObject DoorGlow { get; set; }

    /// <summary>
    /// Gets/Sets the level01.
    /// </summary>
    /// <value>The level01.</value>
    public string Level01 { get; set; }

    /// <summary>
    /// Gets/Sets the level02.
    /// </summary>
    /// <value>The level02.</value>
    public string Level02 { get; set; }

    /// <summary>
    /// Gets/Sets the level03.
    /// </summary>
    /// <value>The level03.</value>
    public string Level03 { get; set; }

    /// <summary>
    /// Gets/Sets the level04.
    /// </summary>
    /// <value>The level04.</value>
    public string Level04 { get; set; }

    /// <summary>
    /// Gets/Sets the level01 color.
    /// </summary>
    /// <value>The level01 color.</value>
    public Color Level01Color { get; set; }

    /// <summary>
    /// Gets/Sets the level02 color.
    /// </summary>
    /// <value>The level02 color.</value>
    public Color Level02Color { get; set; }

    /// <summary>
    /// Gets/Sets the level03 color.
    /// </summary>
    /// <value>The level03 color.</value>
    public Color Level03Color { get; set; }

    /// <summary>
    /// Gets/Sets the level04 color.
    /// </summary>
    /// <value>The level04 color.</value>
    public Color Level04Color { get; set; }

    #endregion Getters & Setters

    #region Public Methods

    /// <summary>
    /// Show the specified show.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public override void Show(bool show)
    {
      if(DoorGlow != null)
      {
        // A null DoorGlow makes Show a no-op rather than an error.
        DoorGlow.SetActive(show);
      }
    }

    /// <summary>
    /// Showls the level.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="show">If set to <c>true</c> show.</param>
    public override void ShowLevel(string level, bool show)
    {
      // Do each color
      if(colorControl != null)
      {
        // The color is set before Show so the glow appears in that level's color. All levels share
        // the one DoorGlow, so the color from the last call wins. An unknown level name changes
        // neither color nor visibility.
        if(level == Level01)
        {
          colorControl.ColorPicker = Level01Color;
          Show(show);
        }
        else if(level == Level02)
        {
          colorControl.ColorPicker = Level02Color;
          Show(show);
        }
        else if(level == Level03)
        {
          colorControl.ColorPicker = Level03Color;
          Show(show);
        }
        else if(level == Level04)
        {
          colorControl.ColorPicker = Level04Color;
          Show(show);
        }
      }
    }

    #endregion Public Methods
  } // PPGPickSymbolGlowController
} // GameEngine2.Strategies
