using UnityEngine;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// PPG pick symbol diamond controller
  /// </summary>
  public class PPGPickSymbolDiamondController : APPGPickSymbolDiamondController
  {
    #region Getters & Setters

    /// <summary>
    /// Gets/Sets the Level 01 diamond
    /// </summary>
    /// <value>The level01 diamond.</value>
    public GameObject Level01Diamond { get; set; }

    /// <summary>
    /// Gets/Sets the level 02 diamond.
    /// </summary>
    /// <value>The level02 diamond.</value>
    public GameObject Level02Diamond { get; set; }

    /// <summary>
    /// Gets/Sets the level 03 diamond.
    /// </summary>
    /// <value>The level03 diamond.</value>
    public GameObject Level03Diamond { get; set; }

    /// <summary>
    /// Gets/Sets the level 04 diamond.
    /// </summary>
    /// <value>The level04 diamond.</value>
    public GameObject Level04Diamond { get; set; }

    /// <summary>
    /// Gets or sets the level01 name
    /// </summary>
    /// <value>The level01.</value>
    public string Level01 { get; set; }

    /// <summary>
    /// Gets or sets the 2 level name
    /// </summary>
    /// <value>The level02.</value>
    public string Level02 { get; set; }

    /// <summary>
    /// Gets or sets the level03 name
    /// </summary>
    /// <value>The level03.</value>
    public string Level03 { get; set; }

    /// <summary>
    /// Gets or sets the level04 name
    /// </summary>
    /// <value>The level04.</value>
    public string Level04 { get; set; }

    #endregion Getters & Setters

    #region Public Methods

    /// <summary>
    /// Gets the diamond for the supplied level
    /// </summary>
    /// <returns>The diamond.</returns>
    /// <param name="level">Level.</param>
    public override GameObject GetDiamond(string level)
    {
      // Do each color
      if (level == Level01)
      {
        // Level names are compared in order 01 to 04, so if two levels share a name the
        // lower-numbered diamond is returned.
        return Level01Diamond;
      }
      else if (level == Level02)
      {
        return Level02Diamond;
      }
      else if (level == Level03)
      {
        return Level03Diamond;
      }
      else if (level == Level04)
      {
        return Level04Diamond;
      }

      // An unknown or null level name gives null, which callers must handle.
      return null;
    }

    /// <summary>
    /// Shows all the diamonds
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public override void ShowAll(bool show)
    {
      // All four diamonds must be assigned; a null one throws here, while ShowLevel touches only
      // the diamond whose level matches.
      Level01Diamond.SetActive(show);
      Level02Diamond.SetActive(show);
      Level03Diamond.SetActive(show);
      Level04Diamond.SetActive(show);
    }

    /// <summary>
    /// Shows the level diamond.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="show">If set to <c>true</c> show.</param>
    public override void ShowLevel(string level, bool show)
    {
      // Do each color
      if (level == Level01)
      {
        // A level name that matches none of the four is ignored, leaving every diamond as it was.
        Level01Diamond.SetActive(show);
      }
      else if (level == Level02)
      {
        Level02Diamond.SetActive(show);
      }
      else if (level == Level03)
      {
        Level03Diamond.SetActive(show);
      }
      else if (level == Level04)
      {
        Level04Diamond.SetActive(show);
      }
    }

    #endregion Public Methods
  } // PPGPickSymbolDiamondController
}// GameEngine2.Strategies
