/*
 * Sets up the look of a progressive level card. coInitialize loads the overlay shader from the
 * "main" bundle onto the card renderer and onto the custom-color sprite's renderer, and each
 * request is yielded before the next step. It then colors the card from the level data, places a
 * sprite made from the level's texture under the crown, and tints the custom sprite.
 * GetProgressiveCounterView returns the serialized counter to callers.
 */
using UnityEngine;
using System.Collections;

public class ProgressiveCardView : MonoBehaviour
{
    [SerializeField]
    private Transform crownObject;
    [SerializeField]
    private tk2dBaseSprite customColorSprite;
    [SerializeField]
    private ProgressiveCounterView counterView;

    private Renderer cardViewRenderer;
    private Renderer customColorRenderer;

    public ProgressiveCounterView GetProgressiveCounterView()
    {
        return counterView;
    }

    public IEnumerator coInitialize(ProgressiveLevelData levelData, Color customColor)
    {
        cardViewRenderer = GetComponent<Renderer>();
        yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/OverlayShader", (Shader shader) =>
        {
            // The shader is replaced only when the renderer already has a material with a shader;
            // otherwise the loaded shader goes unused.
            if (cardViewRenderer != null && cardViewRenderer.material != null && cardViewRenderer.material.shader != null)
            {
                cardViewRenderer.material.shader = shader;
            }
        }, false, false, false, true);

        // The second load is skipped when there is no custom sprite or the sprite has no renderer.
        if (customColorSprite != null)
        {
            customColorRenderer = customColorSprite.gameObject.GetComponent<Renderer>();
            if (customColorRenderer != null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/OverlayShader", (Shader shader) =>
                {
                    if (customColorRenderer != null && customColorRenderer.material != null && customColorRenderer.material.shader != null)
                    {
                        customColorRenderer.material.shader = shader;
                    }
                }, false, false, false, true);
            }
        }

        if (cardViewRenderer != null && cardViewRenderer.material != null)
        {
            // The card color is set on "_Color" after both shader loads have been requested.
            cardViewRenderer.material.SetColor("_Color", levelData.CardColor);
        }

        if (crownObject != null && levelData.JTexGamesMenu != null)
        {
            tk2dSprite sprite = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(levelData.JTexGamesMenu);
            Transform spriteTransform = sprite.transform;
            sprite.gameObject.name = "J";
            spriteTransform.parent = crownObject;
            spriteTransform.localPosition = new Vector3();
            spriteTransform.localScale = new Vector3(1, 1, 1);
            // Position is reset to the crown's origin, then offset by the level's values with z
            // lowered by 10. For example, an offset of (2, 3, 0) ends at local (2, 3, -10).
            spriteTransform.localPosition += new Vector3(levelData.JTexGamesMenuOffset.x, levelData.JTexGamesMenuOffset.y, levelData.JTexGamesMenuOffset.z - 10);
        }
        if (customColorSprite != null)
        {
            customColorSprite.color = customColor;
        }
    }
}
