using FlatBuffers;
using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity can keep the skin settings in an asset or inspector.
/// </summary>
[Serializable]
public class AdventureHelpUIConfig
{
	private const string HELP_DIALOG = "AdventureHelpDialog";

	public string TitleCaption;

	public string SubtitleCaption;

	public CustomUISprite HelpIcon;

	public CustomUIScale HelpIconScale;

	public CustomUISprite BackgroundImage;

	public CustomUIPosition BackgroundPosition;

	public CustomUIScale BackgroundScale;

	public int NodesPerStage;

	public int StagesPerAdventure;

	public CustomUIColor FrameColor;

	public CustomUIColor BackgroundTop;

	public CustomUIColor BackgroundBottom;

	public ColorlessSprite AdventureLogo;

	public ColorlessSprite[] FrameDecorations;

	/// <summary>
	/// Defaults: empty captions, unit scales, zero offset, five nodes by five stages, white frame,
	/// cyan backgrounds, and four empty frame slots.
	/// </summary>
	public AdventureHelpUIConfig()
	{
		TitleCaption = string.Empty;
		SubtitleCaption = string.Empty;
		HelpIcon = new CustomUISprite();
		HelpIconScale = new CustomUIScale();
		HelpIconScale.Scale = Vector3.one;
		BackgroundImage = new CustomUISprite();
		BackgroundPosition = new CustomUIPosition();
		BackgroundPosition.Offset = Vector3.zero;
		BackgroundScale = new CustomUIScale();
		BackgroundScale.Scale = Vector3.one;
		NodesPerStage = 5;
		StagesPerAdventure = 5;
		FrameColor = new CustomUIColor();
		FrameColor.ObjectColor = Color.white;
		FrameColor.ObjectColor2 = Color.white;
		BackgroundTop = new CustomUIColor();
		BackgroundTop.ObjectColor = Color.cyan;
		BackgroundTop.ObjectColor2 = Color.cyan;
		BackgroundBottom = new CustomUIColor();
		BackgroundBottom.ObjectColor = Color.cyan;
		BackgroundBottom.ObjectColor2 = Color.cyan;
		AdventureLogo = new ColorlessSprite();
		// Four slots, one for each name in the framing list used by ProcessHelpDialog.
		FrameDecorations = new ColorlessSprite[4];
	}

	/// <summary>
	/// Shallow copy: reference fields, including the FrameDecorations array, are shared with
	/// helpConfig, so changes through one config show in the other.
	/// </summary>
	public AdventureHelpUIConfig(AdventureHelpUIConfig helpConfig)
	{
		TitleCaption = helpConfig.TitleCaption;
		SubtitleCaption = helpConfig.SubtitleCaption;
		HelpIcon = helpConfig.HelpIcon;
		HelpIconScale = helpConfig.HelpIconScale;
		BackgroundImage = helpConfig.BackgroundImage;
		BackgroundPosition = helpConfig.BackgroundPosition;
		BackgroundScale = helpConfig.BackgroundScale;
		NodesPerStage = helpConfig.NodesPerStage;
		StagesPerAdventure = helpConfig.StagesPerAdventure;
		FrameColor = helpConfig.FrameColor;
		BackgroundTop = helpConfig.BackgroundTop;
		BackgroundBottom = helpConfig.BackgroundBottom;
		AdventureLogo = helpConfig.AdventureLogo;
		FrameDecorations = helpConfig.FrameDecorations;
	}

	public bool ApplyHelp(Transform root)
	{
		ProcessHelpDialog(root);
		return true;
	}

	/// <summary>
	/// Skins the help dialog found anywhere under root's scene root. A null root does nothing.
	/// </summary>
	private void ProcessHelpDialog(Transform root)
	{
		if (root != null)
		{
			// Searches from the top of the hierarchy, so the dialog need not be root itself or
			// under it; a match is any name that contains HELP_DIALOG.
			Transform achievementDialog = FindObjectOrSelf(root.root, HELP_DIALOG);

			// No null check: if no object matches, or it has no AdventureHelpDialog, the next line
			// throws.
			AdventureHelpDialog helpDialog = achievementDialog.GetComponent<AdventureHelpDialog>();
			// this lets us ensure that the content has skinned refs before any content does
			if (helpDialog.HasSetup == false)
			{
				helpDialog.SkinHelpDialog(this);
			}

			tk2dTextMesh _titleText = helpDialog.TitleObject.GetComponent<tk2dTextMesh>();
			tk2dTextMesh _subtitleText = helpDialog.SubtitleObject.GetComponent<tk2dTextMesh>();


			tk2dTextMeshUtils.SetText(_titleText, TitleCaption);
			tk2dTextMeshUtils.SetText(_subtitleText, SubtitleCaption);

			// update logo
			CustomUIObjectController _logoController = helpDialog.LogoContainer.GetComponentInChildren<CustomUIObjectController>();
			SetUpControllerObject(_logoController, AdventureLogo);

			// now that we've set up our logo, we handle the framing decorations
			Transform _toTransform = helpDialog.FramingContainer.transform;
			int childCount = _toTransform.childCount;
			string[] names = new string[4] {
			"LeftFraming",
			"RightFraming",
			"TopFraming",
			"BottomFraming"
			};
			// Walks by the container's child count but looks children up by name, so the count
			// must not exceed four and each named child must exist.
			for (int index = 0; index < childCount; index++)
			{
				Transform frameObj = _toTransform.FindChild(names[index]);
				// A slot that is out of range, null or has no image hides its frame piece instead
				// of skinning it.
				if (FrameDecorations.Length -1 < index || FrameDecorations[index] == null || FrameDecorations[index].Image.Image == null)
				{
					frameObj.gameObject.SetActive(false);
				}
				else
				{
					CustomUIObjectController customUIObjectController = frameObj.GetComponentInChildren<CustomUIObjectController>();
					ColorlessSprite _frameData = FrameDecorations[index];
					SetUpControllerObject(customUIObjectController, _frameData);
				}
			}

			// next set colors
			GradientController _textBG = helpDialog.TextBackground.GetComponent<GradientController>();
			GradientController _backgroundTop = helpDialog.BackgroundTop.GetComponent<GradientController>();
			GradientController _backgroundBot = helpDialog.BackgroundBottom.GetComponent<GradientController>();

			// FrameColor drives the gradient on the text base, not on the framing pieces.
			SetUpGradientController(_textBG, FrameColor);
			SetUpGradientController(_backgroundTop, BackgroundTop);
			SetUpGradientController(_backgroundBot, BackgroundBottom);

			// only apply a background if we're given one
			if (BackgroundImage.Image != null)
			{
				SpriteRenderer backSprite = helpDialog.BackgroundSprite.GetComponent<SpriteRenderer>();
				backSprite.sprite = BackgroundImage.Image;
				backSprite.gameObject.transform.localScale = BackgroundScale.Scale;
				backSprite.gameObject.transform.localPosition = BackgroundPosition.Offset;
			}


			// last thing to do in setup, go through and make any references for in window art
			if (HelpIcon.Image != null)
			{
				GameObject iconContainer = helpDialog.TextBackground;

				// x loops to get all 6 possible helper icons if they have them
				string[] childrenNames = new string[6]
				{
					"Item_0",
					"Item_1",
					"Item_2",
					"Item_3",
					"Item_4",
					"Item_5"
				};
				for (int x = 0; x < childrenNames.Length; x++)
				{
					// get the "root" of the child's object so that we can manipulate booth
					// the icon sprite and the TMP child components
					Transform childContainer = iconContainer.transform.FindChild(childrenNames[x]);
					// this bool variable is so that we can determine when we're at image index 1
					// since we need to set up the text after we get the correct number of nodes per stage
					bool isText = x == 1;

					// only try to do the sprite when it gets found
					if (childContainer != null)
					{
						// get the SpriteRenderer
						SpriteRenderer imageSprite = childContainer.GetComponentInChildren<SpriteRenderer>();
						imageSprite.sprite = HelpIcon.Image;
						imageSprite.transform.localScale = HelpIconScale.Scale;

						if (isText == true)
						{
							// original text example is "Earn X nodes per set of Y stages"
							// where we need to replace X with the set nodes per stage
							// and Y with the set number of stages per adventure

							tk2dTextMesh testText = childContainer.GetComponentInChildren<tk2dTextMesh>();
							string workWith = testText.text;
							// Replaces every capital X and Y in the text, not just the
							// placeholders; with the defaults, "Earn X nodes per set of Y stages"
							// becomes "Earn 5 nodes per set of 5 stages". After one run the
							// letters are gone, so applying again cannot change the numbers.
							workWith = workWith.Replace("X", NodesPerStage.ToString());
							workWith = workWith.Replace("Y", StagesPerAdventure.ToString());
							tk2dTextMeshUtils.SetText(testText, workWith);
						}
					}
				}
			}
		}
	}

	private void SetUpControllerObject(CustomUIObjectController controller, ColorlessSprite sprite)
	{
		// The sprite argument and its Image must not be null. With a controller and no image, the
		// object is hidden; with no controller, nothing happens.
		if (controller != null && sprite.Image.Image != null)
		{
			controller.SetupController(sprite, "main", string.Empty);
		}
		else if (controller != null && sprite.Image.Image == null)
		{
			controller.gameObject.SetActive(false);
		}
	}

	private void SetUpGradientController(GradientController controller, CustomUIColor colorGradient)
	{
		if (controller != null)
		{
			controller.startColor = colorGradient.ObjectColor;
			controller.endColor = colorGradient.ObjectColor2;
			controller.RefreshGradient();
		}
	}

	/// <summary>
	/// Depth-first search that returns the first transform, root included, whose name contains obj,
	/// or null.
	/// </summary>
	private Transform FindObjectOrSelf(Transform root, string obj)
	{
		if (root.name.Contains(obj))
		{
			return root;
		}

		// now we check the children
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);

			Transform foundObj = FindObjectOrSelf(child, obj);
			if (foundObj != null)
			{
				return foundObj;
			}
		}

		return null;
	}
}
