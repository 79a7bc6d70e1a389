/*
 * Holds a progressive game's colors and jackpot label as a Unity asset, plus a
 * ProgressiveLevelData that is assigned at runtime through the setter.
 */
using UnityEngine;

public class ProgressiveGameData : ScriptableObject
{
  public Color colorTop;
  public Color colorBottom;
  public Color menuCard;
  public string JackpotLevelString; 
  public Color inGameMeterInactiveTextColor = new Color(.89f,.753f, .243f);
  public Color inGameMeterActiveTextColor = new Color(1f,.992f, .51f);
  
  protected ProgressiveLevelData jackpotLevel; 
  
  public ProgressiveLevelData getJackpotLevel()
  {
    return jackpotLevel;
  }  
  
  public void setJackpotLevel(ProgressiveLevelData level){
	jackpotLevel = level;
  }
}
