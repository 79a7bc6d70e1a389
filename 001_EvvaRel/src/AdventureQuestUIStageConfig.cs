/*
 * Moves stage layout between this config and a stage GameObject in both directions. BuildStage
 * reads the scene. It finds the background, midground, foreground, node and roundel objects by
 * name, then copies sprite, visibility and local pose from their renderers into StageBackground,
 * NodeConfigs and StageRoundel. ApplyStage goes the other way for the three art layers. It hands
 * each stored sprite to the layer's CustomUIObjectController and clones the first midground layer
 * until there is one object per midground sprite. All lookups go through FindObjectOrSelf, a
 * depth-first substring search over the hierarchy.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;

[Serializable]
public class AdventureQuestUIStageConfig
{
	/// <summary>
	/// Each name is matched as a substring by FindObjectOrSelf, not as an exact name.
	/// </summary>
	const string BACKGROUND = "Background-CustomUISprite";
	const string MIDGROUND = "MidgroundContainer";
	const string FOREGROUND = "Foreground-CustomUISprite";
	const string NODES = "Nodes";
	const string CHARACTER = "Roundel";

	public string StageID;
	public int StageEffectIndex;
	public float StageCompletionDuration;
	public float DialogDuration;
	public StageRoundelUIConfig StageRoundel;
	public StageUIConfig StageBackground;
	public CustomUIText BackgroundTitle;
	public AdventureQuestUINodeConfig[] NodeConfigs;
	public CustomUIGameObject StageEffectPrefab;

	public AdventureQuestUIStageConfig()
	{
		StageID = string.Empty;
		StageEffectIndex = 0;
		StageCompletionDuration = 2f;
		DialogDuration = 2f;
		StageRoundel = new StageRoundelUIConfig();
		StageBackground= new StageUIConfig();
		BackgroundTitle = new CustomUIText();
		// Five empty slots; BuildFromObjectsToNodes fills a null slot with a new config, and it
		// only runs when the node container has exactly as many children as this array has
		// entries.
		NodeConfigs = new AdventureQuestUINodeConfig[5];
		StageEffectPrefab = new CustomUIGameObject();
	}

	/// <summary>
	/// Shallow copy: the arrays and the StageRoundelUIConfig and StageUIConfig instances are shared
	/// with the source, so a change to a node config or midground entry through one shows in the
	/// other.
	/// </summary>
	public AdventureQuestUIStageConfig(AdventureQuestUIStageConfig stageConfig)
	{
		StageID = stageConfig.StageID;
		StageEffectIndex = stageConfig.StageEffectIndex;
		StageCompletionDuration = stageConfig.StageCompletionDuration;
		DialogDuration = stageConfig.DialogDuration;
		StageRoundel = stageConfig.StageRoundel;
		StageBackground= stageConfig.StageBackground;
		BackgroundTitle = stageConfig.BackgroundTitle;
		NodeConfigs = stageConfig.NodeConfigs;
		StageEffectPrefab = stageConfig.StageEffectPrefab;
	}

	/// <summary>
	/// Reads the scene into this config; midground is read only when its container has children,
	/// and the result is true even when no named object was found.
	/// </summary>
	public bool BuildStage(GameObject stage)
	{
		Transform background = FindObjectOrSelf(stage.transform, BACKGROUND);
		Transform midground = FindObjectOrSelf(stage.transform, MIDGROUND);
		Transform foreground = FindObjectOrSelf(stage.transform, FOREGROUND);
		Transform nodeContainer = FindObjectOrSelf(stage.transform, NODES);
		Transform roundel = FindObjectOrSelf(stage.transform, CHARACTER);

		if (background != null)
		{
			BuildImage(background, StageBackground.Background);
		}

		if(midground != null && midground.childCount > 0)
		{
			BuildImages(midground, StageBackground.Midground);
		}

		if(foreground != null)
		{
			BuildImage(foreground, StageBackground.Foreground);
		}

		if(nodeContainer != null)
		{
			BuildFromObjectsToNodes(nodeContainer, NodeConfigs);
		}

		if(roundel != null)
		{
			BuildFromObjectToRoundel(roundel, StageRoundel);
		}

		return true;
	}

	/// <summary>
	/// A null stage or an empty Midground array leaves those parts of the scene untouched; the
	/// result is always true.
	/// </summary>
	public bool ApplyStage(GameObject stage)
	{
		if(stage != null)
		{
			Transform background = FindObjectOrSelf(stage.transform, BACKGROUND);
			Transform midground = FindObjectOrSelf(stage.transform, MIDGROUND);
			Transform foreground = FindObjectOrSelf(stage.transform, FOREGROUND);

			if(background != null && StageBackground.Background != null)
			{
				ProcessImage(background, StageBackground.Background);
			}
			
			if(midground != null && StageBackground.Midground.Length > 0)
			{
				ProcessImages(midground, StageBackground.Midground);
			}
			
			if(foreground != null && StageBackground.Foreground != null)
			{
				ProcessImage(foreground, StageBackground.Foreground);
			}
		}

		return true;
	}

	/// <summary>
	/// Copies the sprite, enabled flag, local position, rotation as Euler angles, and scale from
	/// the first controller under parent into sprite.
	/// </summary>
	private void BuildImage(Transform parent, ColorlessSprite sprite)
	{
		CustomUIObjectController image = parent.GetComponentInChildren<CustomUIObjectController>();
		SpriteRenderer renderer = image.GetComponent<SpriteRenderer>();

		if(renderer != null && sprite != null)
		{
			sprite.Image.Image = renderer.sprite;
			sprite.Visibility.Show = renderer.enabled;
			sprite.Position.Offset = image.transform.localPosition;
			sprite.Rotation.Rotation = image.transform.localRotation.eulerAngles;
			sprite.Scale.Scale = image.transform.localScale;
		}
	}

	/// <summary>
	/// Captures a layer like BuildImage but into a fresh ColorlessSprite that is appended; with two
	/// stored sprites the new array has three entries, indexes 0 and 1 copied and index 2 the new
	/// one.
	/// </summary>
	private void CreateNewImage(Transform parent)
	{
		ColorlessSprite newSprite = new ColorlessSprite();
		CustomUIObjectController image = parent.GetComponentInChildren<CustomUIObjectController>();
		SpriteRenderer renderer = image.GetComponent<SpriteRenderer>();

		newSprite.Image.Image = renderer.sprite;
		newSprite.Visibility.Show = renderer.enabled;
		newSprite.Position.Offset = image.transform.localPosition;
		newSprite.Rotation.Rotation = image.transform.localRotation.eulerAngles;
		newSprite.Scale.Scale = image.transform.localScale;
		
		// No art set, so we'll start a new spriteset
		if (StageBackground.Midground.Length < 1)
		{
			StageBackground.Midground = new[] { newSprite };
		}
		else
		{
			// there's already art so we'll extend the art array and add new sprite to it
			var extendedSprites = new ColorlessSprite[StageBackground.Midground.Length + 1];
			for (int i = 0; i < extendedSprites.Length; i++)
			{
				ColorlessSprite sourceSprite = (i < StageBackground.Midground.Length) ? StageBackground.Midground[i] : newSprite;
				extendedSprites.SetValue(sourceSprite, i);
			}
			StageBackground.Midground = extendedSprites;
		}
	}

	private void ProcessImage(Transform parent, ColorlessSprite sprite)
	{
		CustomUIObjectController image = parent.GetComponentInChildren<CustomUIObjectController>();
		image.SetupController(sprite, "main", string.Empty);
	}
	
	/// <summary>
	/// Walks indexes 0 to childCount-1 and looks up the layer with that index anywhere under
	/// container; layers with a stored sprite update it in place, and extra layers holding a sprite
	/// are appended, so the list grows to cover art added in the scene.
	/// </summary>
	private void BuildImages(Transform container, ColorlessSprite[] sprites)
	{
		int numOfChildren = container.childCount;

		for (int i = 0; i < numOfChildren; i++)
		{
			string layerName = string.Format("MidgroundImage-CustomUISprite_{0}", i);
			Transform currentLayer = FindObjectOrSelf(container, layerName);
		
			if(sprites.Length > i && currentLayer != null)
			{
				ColorlessSprite layerSprite = sprites[i];
				BuildImage(currentLayer, layerSprite);
			}
			else if(currentLayer != null && ShouldCreateNewImage(currentLayer))
			{
				CreateNewImage(currentLayer);
			}
		}
	}

	private void BuildFromObjectsToNodes(Transform container, AdventureQuestUINodeConfig[] nodes)
	{
		int numOfChildren = container.childCount;
		
		// A count mismatch logs a warning and reads no node at all.
		if(numOfChildren != nodes.Length)
		{
			Trace.TraceWarning("NODE COUNTS DO NOT MATCH BETWEEN CONTAINER AND CONFIGS");
			return;
		}
		
		for (int i = 0; i < numOfChildren; i++)
		{
			// Matched by substring, so searching "Node_1" can return "Node_10" if that is reached
			// first in the hierarchy.
			string nodeName = string.Format("Node_{0}", i);
			Transform currentNode = FindObjectOrSelf(container, nodeName);
			SpriteRenderer image = currentNode.gameObject.GetComponent<SpriteRenderer>();
			AdventureQuestUINodeConfig nodeConfig = nodes[i] ?? (nodes[i] = new AdventureQuestUINodeConfig());
			// A texture name containing "active" in any case picks ActiveNode. A name containing
			// "inactive" picks InactiveNode.
			string textureName = image.sprite.texture.name.ToLowerInvariant();
			// Example: "node_active" picks ActiveNode, while "node_inactive" and "node_locked"
			// both pick InactiveNode, since any name without "active" falls through.
			ColorlessSprite sprite = textureName.Contains("active") && !textureName.Contains("inactive") ? nodeConfig.ActiveNode: nodeConfig.InactiveNode;
			nodeConfig.BuildFromNode(currentNode.gameObject, sprite);
		}
	}
	
	private void BuildFromObjectToRoundel(Transform container, StageRoundelUIConfig roundelConfig)
	{
		// Takes the first run of digits directly followed by an underscore in the parent's name,
		// so "Stage_3_A" gives "3" and a search for "Character_3"; with no match the value is
		// empty and the first object whose name contains "Character_" is used.
		Match reg = Regex.Match (container.parent.name, @"\d+(?=_)");
		string roundelName = string.Format("Character_{0}", reg.Value);
	    Transform currentRoundel = FindObjectOrSelf(container, (roundelName));
		
		if(currentRoundel != null)
		{
			roundelConfig.BuildFromRoundel(currentRoundel.gameObject, roundelConfig.RoundelCharacter);
		}
	}

	/// <summary>
	/// True only when a controller exists under the layer and its SpriteRenderer holds a sprite, so
	/// empty placeholder layers are not added.
	/// </summary>
	private bool ShouldCreateNewImage(Transform layer)
	{
		if(layer != null && layer.GetComponentInChildren<CustomUIObjectController>() != null)
		{
			CustomUIObjectController imageController = layer.GetComponentInChildren<CustomUIObjectController>();
			SpriteRenderer image = imageController.GetComponent<SpriteRenderer>();

		    return image.sprite != null;
		}

		return false;
	}

	/// <summary>
	/// The layer ending in _0 is the template; BuildArtLayers returns it plus clones, one layer per
	/// sprite, and each layer gets the sprite at the same index.
	/// </summary>
	private void ProcessImages(Transform container, ColorlessSprite[] sprites)
	{
		int numOfSprites = sprites.Length;
		Transform prototypeObject = FindObjectOrSelf(container, "MidgroundImage-CustomUISprite_0");

		if(numOfSprites >= 1)
		{
			Transform[] artLayers = BuildArtLayers(prototypeObject, numOfSprites);

			for(int i = 0; i < numOfSprites; i++)
			{
				Transform layer = artLayers[i];
				ColorlessSprite sprite = sprites[i];
				ProcessImage(layer, sprite);
			}
		}
		else
		{
			// editor artwork exists but no image so it should be destroyed and not saved
			GameObject.Destroy(prototypeObject.gameObject);
		}
	}

	/// <summary>
	/// Slot 0 is the prototype itself; clones keep its world position and rotation, and are renamed
	/// from the text before the first underscore, so "MidgroundImage-CustomUISprite_0" yields
	/// "MidgroundImage-CustomUISprite_1", "_2" and so on.
	/// </summary>
	private Transform[] BuildArtLayers(Transform prototype, int count)
	{
		Transform parent = prototype.parent;
		Transform[] layers = new Transform[count];
		layers.SetValue(prototype, 0);
		string name = prototype.name;
		int i = name.IndexOf('_');

		for(int j = 1; j < count; j++)
		{
			GameObject aLayer = UnityEngine.Object.Instantiate(prototype.gameObject, prototype.transform.position, prototype.transform.rotation);
			aLayer.transform.SetParent(parent);
			aLayer.name = name.Substring(0, i) + string.Format("_{0}", j);
			layers.SetValue(aLayer.transform, j);
		}

		return layers;
	}

	/// <summary>
	/// Depth-first pre-order: root is tested first, then each child subtree in index order; the
	/// first name containing obj wins, and null means no match anywhere.
	/// </summary>
	private Transform FindObjectOrSelf(Transform root, string obj)
	{
		if(root.name.Contains(obj))
		{
			return root;
		}

		for(int i = 0; i < root.childCount; i++)
		{
			Transform child = FindObjectOrSelf(root.GetChild(i), obj);
			if(child != null)
				return child;
		}

		return null;
	}
}
