/*
 * Per-node visuals for a quest stage: active and inactive sprites plus a completion effect and its
 * duration. BuildFromNode captures a scene node's current look back into these sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class AdventureQuestUINodeConfig
{
   public ColorlessSprite ActiveNode;
   public ColorlessSprite InactiveNode;

   public CustomUIGameObject NodeCompleteEffect;
   public int NodeEffectIndex;
   public float NodeCompletionDuration;

   public AdventureQuestUINodeConfig()
   {
      ActiveNode = new ColorlessSprite();
      InactiveNode = new ColorlessSprite();
      NodeCompleteEffect = new CustomUIGameObject();
      NodeEffectIndex = 0;
      NodeCompletionDuration = 2.0f;
   }

   /// <summary>
   /// Shares the source's sprite and effect objects instead of duplicating them.
   /// </summary>
   public AdventureQuestUINodeConfig(AdventureQuestUINodeConfig nodeConfig)
   {
      ActiveNode = nodeConfig.ActiveNode;
      InactiveNode = nodeConfig.InactiveNode;
      NodeCompleteEffect = nodeConfig.NodeCompleteEffect;
      NodeEffectIndex = nodeConfig.NodeEffectIndex;
      NodeCompletionDuration = nodeConfig.NodeCompletionDuration;
   }

   /// <summary>
   /// First copies the node's sprite, visibility and transform into the given sprite. It then
   /// copies the transform again into ActiveNode if that is the same object, otherwise into
   /// InactiveNode. So capturing any other sprite also overwrites InactiveNode's placement.
   /// </summary>
   public void BuildFromNode(GameObject nodeContainer, ColorlessSprite sprite)
   {
      // Get component
      var component = nodeContainer.GetComponent<CustomUIObjectController>();
      var uiRenderer = component.GetComponent<SpriteRenderer>();

      // Set variables
      sprite.Image.Image = uiRenderer.sprite;
      sprite.Visibility.Show = uiRenderer.enabled;
      sprite.Position.Offset = component.transform.localPosition;
      sprite.Rotation.Rotation = component.transform.localRotation.eulerAngles;
      sprite.Scale.Scale = component.transform.localScale;

      // Active config
      var config = ActiveNode == sprite ? ActiveNode : InactiveNode;
      config.Position.Offset = component.transform.localPosition;
      config.Rotation.Rotation = component.transform.localRotation.eulerAngles;
      config.Scale.Scale = component.transform.localScale;
   }
}
