/*
 * Colors a progressive level card and adds its crown image. Awake switches the card's renderer,
 * and the custom color sprite's renderer if present, to the Custom/OverlayBlend shader. Initialize
 * needs Awake done first; it then sets the card tint, builds the crown sprite under crownObject
 * and tints the custom sprite.
 */
using UnityEngine;

/// Class definition for the Progressive level color card view
public class MysteryProgressiveCardView : MonoBehaviour
{
  [SerializeField]
  private Transform crownObject;
  [SerializeField]
  private tk2dBaseSprite customColorSprite;
  [SerializeField]
  private MysteryProgressiveCounterView counterView;

  private Renderer cardViewRenderer;
  private Renderer customColorRenderer;

  void Awake()
  {
    // Get the Renderer component
    cardViewRenderer = GetComponent<Renderer>();
    // Reading Renderer.material gives this renderer its own material instance, so the shader and
    // color set later affect only this card.
    cardViewRenderer.material.shader = Shader.Find("Custom/OverlayBlend");

    if (customColorSprite != null)
    {
      customColorRenderer = customColorSprite.gameObject.GetComponent<Renderer>();
      if (customColorRenderer != null)
      {
        customColorRenderer.material.shader = Shader.Find("Custom/OverlayBlend");
      }
    }
  }

  public MysteryProgressiveCounterView GetProgressiveCounterView()
  {
    return counterView;
  }

  // Sets the values of the card view
  public void Initialize(ProgressiveLevelData levelData, Color customColor)
  {
    // Set the color
    cardViewRenderer.material.SetColor ("_Color", levelData.CardColor);

    // Set the crown object
    if (crownObject != null && levelData.JTexGamesMenu != null)
    {
      // Create the crown object sprite
      tk2dSprite crownSprite = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(levelData.JTexGamesMenu);
      // The sprite is parented to crownObject, reset to its origin and unit scale, then moved by
      // the level's offset with z lowered by a further 10, so an offset of (2, 3, 0) gives a local
      // position of (2, 3, -10).
      Transform crownTransform = crownSprite.transform;
      crownSprite.gameObject.name = "J";
      crownTransform.parent = crownObject;
      crownTransform.localPosition = Vector3.zero;
      crownTransform.localScale = Vector3.one;

      // Adjust the offsets
      crownTransform.localPosition += new Vector3 (levelData.JTexGamesMenuOffset.x, levelData.JTexGamesMenuOffset.y, levelData.JTexGamesMenuOffset.z - 10.0f);
    }

    if (customColorSprite != null)
    {
      // Only the sprite's color is set here; its renderer's shader was already set in Awake.
      customColorSprite.color = customColor;
    }
  }

}
