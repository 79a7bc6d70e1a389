/*
 * Holds a help dialog that looks up its child art and text objects under "Body" by path and
 * exposes them as properties. Awake does the lookups once; SkinHelpDialog repeats them when Awake
 * has not yet run. AdventureHelpUIConfig.ApplyHelp reads these properties to set captions, logo,
 * framing, gradients and icons, so the lookups must happen before it.
 */
using UnityEngine;

public class AdventureHelpDialog : Dialog
{
	/// <summary>
	/// Holds the config last passed to SetUpDialog or SkinHelpDialog.
	/// </summary>
	AdventureHelpUIConfig _config = null;
	public AdventureHelpDialog() : base() { }

	// --- PROPERTIES -------------------------

	public bool HasSetup { get; protected set; }

	public GameObject TextBackground { get ; protected set; }

	public GameObject BackgroundSprite { get; protected set; }

	public GameObject BackgroundTop { get; protected set; }

	public GameObject BackgroundBottom { get; protected set; }

	public GameObject FramingContainer { get; protected set; }

	public GameObject LogoContainer { get; protected set; }

	public GameObject TitleObject { get; protected set; }

	public GameObject SubtitleObject { get; protected set; }

	// ---------------------------------------

	/// <summary>
	/// Unity Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// grabbing our background sprite for filling up the dialog area
		TextBackground = this.transform.FindChild("Body/Base").gameObject;

		// grabbing our background sprite for stretching behind
		BackgroundSprite = this.transform.FindChild("Body/Background_Sprite").gameObject;

		BackgroundTop = this.transform.FindChild("Body/NP-backgroundTop").gameObject;

		BackgroundBottom = this.transform.FindChild("Body/NP-backgroundBottom").gameObject;

		FramingContainer = this.transform.FindChild("Body/FramingContainer").gameObject;

		LogoContainer = this.transform.FindChild("Body/LogoContainer").gameObject;

		TitleObject = this.transform.FindChild("Body/NP-titleText").gameObject;

		// The subtitle sits under Base, unlike the title, so its path goes through that node.
		SubtitleObject = this.transform.FindChild("Body/Base/Subtitle_Text").gameObject;

		// AdventureHelpUIConfig reads this flag to decide whether to call SkinHelpDialog before
		// using the references.
		HasSetup = true;
	}

	/// <summary>
	/// Sets up the dialog.
	/// </summary>
	public void SetUpDialog(AdventureHelpUIConfig config)
	{
		_config = config;

		// ApplyHelp searches from this transform's root for the object named after this dialog,
		// then skins it.
		_config.ApplyHelp(this.transform);
	}

	public void SkinHelpDialog(AdventureHelpUIConfig config)
	{
		_config = config;

		// Covers a config applied before Awake has run; this path leaves HasSetup unchanged.
		if (HasSetup == false)
		{
			// grabbing our background sprite for filling up the dialog area
			TextBackground = this.transform.FindChild("Body/Base").gameObject;

			// grabbing our background sprite for stretching behind
			BackgroundSprite = this.transform.FindChild("Body/Background_Sprite").gameObject;

			BackgroundTop = this.transform.FindChild("Body/NP-backgroundTop").gameObject;

			BackgroundBottom = this.transform.FindChild("Body/NP-backgroundBottom").gameObject;

			FramingContainer = this.transform.FindChild("Body/FramingContainer").gameObject;

			LogoContainer = this.transform.FindChild("Body/LogoContainer").gameObject;

			TitleObject = this.transform.FindChild("Body/NP-titleText").gameObject;

			SubtitleObject = this.transform.FindChild("Body/Base/Subtitle_Text").gameObject;
		}
	}
}
