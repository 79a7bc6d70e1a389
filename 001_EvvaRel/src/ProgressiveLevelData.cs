/*
 * Unity asset with a jackpot level's colors, resource path strings, two sets of seven textures
 * (plain and Bold), a games-menu texture with its offset, and edge, sub-symbol and banner
 * textures.
 */
using UnityEngine;

public class ProgressiveLevelData : ScriptableObject
{
  public Color CardColor;
  public Color BannerColor;
  public Color SpinButtonColor;
  public string CardViewPath;
  public string ContainerPath;
  public string SymbolPath;
  public string WinCelebrationPath;
  public string SpinButtonEffectPath;
  
  public Texture2D JTex;
  public Texture2D ATex;
  public Texture2D CTex;
  public Texture2D KTex;
  public Texture2D PTex;
  public Texture2D OTex;
  public Texture2D TTex;
  
  public Texture2D JTexBold;
  public Texture2D ATexBold;
  public Texture2D CTexBold;
  public Texture2D KTexBold;
  public Texture2D PTexBold;
  public Texture2D OTexBold;
  public Texture2D TTexBold;
  
  public Texture2D JTexGamesMenu;
  public Vector3 JTexGamesMenuOffset;
	
  public Texture2D EdgeTexture;
  public Texture2D SubSymbolTop;
  public Texture2D SubSymbolBottom;
  public Texture2D BannerTexture;
  
  public ProgressiveLevelData()
  {
  }
}
