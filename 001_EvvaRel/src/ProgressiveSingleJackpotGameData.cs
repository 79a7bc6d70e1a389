/*
 * Adds a logo texture to the game data, with a scale defaulting to one and an offset defaulting to
 * zero.
 */
using UnityEngine;

public class ProgressiveSingleJackpotGameData : ProgressiveGameData
{
  public Texture2D LogoTexture;
  public Vector3 LogoScale = Vector3.one;
  public Vector3 LogoOffSet = Vector3.zero;
}
