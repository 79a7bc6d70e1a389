/*
 * Info dialog for a treasure hunt, built from that hunt's UI config. SetupDialog applies the
 * frame, logo, timer frame, character, three body lines, footer and three treasure icons. It also
 * stores the open and close sound clips and starts a countdown. The animate-in and animate-out
 * coroutines play those clips, or built-in sounds when a clip is null, so setup should run before
 * animation if the custom sounds are wanted. An analytics event is logged each time the object is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class TreasureHuntInfoDialog : Dialog
{
	/// <summary>
	/// Holds the hunt last passed to SetupDialog.
	/// </summary>
	public TreasureHunt QuestInfo { get; private set; }
	public const int TREASURE_TOTAL = 3;

	[SerializeField] private CustomUIObjectController backgroundImage = null;
	[SerializeField] private CustomUIObjectController headerImage = null;
	[SerializeField] private CustomUIObjectController timerFrameIamge = null;
	[SerializeField] private CustomUIObjectController characterImage = null;
	/// <summary>
	/// Sized to TREASURE_TOTAL; SetupDialog reads TreasureIcon at the same three indexes, so the
	/// config needs at least three icons.
	/// </summary>
	[SerializeField] private CustomUIObjectController[] treasureImages = new CustomUIObjectController[TREASURE_TOTAL];
	[SerializeField] private tk2dTextMesh textDisplayLn1 = null;
	[SerializeField] private tk2dTextMesh textDisplayLn2 = null;
	[SerializeField] private tk2dTextMesh textDisplayLn3 = null;
	[SerializeField] private TimerText timerCountDown = null;

	[SerializeField] private CustomUIObjectController footerBackground = null;
	[SerializeField] private tk2dTextMesh footerText = null;

	//sound SFX
	private AudioClip SFX_WindowsOpen;
	private AudioClip SFX_WindowsClose;

	public void SetupDialog(TreasureHunt th)
	{
		QuestInfo = th;

		//UI shared
		backgroundImage.SetupController(th.UIConfig.DialogFrame);
		headerImage.SetupController(th.UIConfig.DialogLogo);
		timerFrameIamge.SetupController(th.UIConfig.TimerFrame);

		characterImage.SetupController(th.UIConfig.DialogCharacter);

		tk2dTextMeshUtils.SetText(textDisplayLn1, th.UIConfig.BodyTextLine1);
		tk2dTextMeshUtils.SetText(textDisplayLn2, th.UIConfig.BodyTextLine2);
		tk2dTextMeshUtils.SetText(textDisplayLn3, th.UIConfig.BodyTextLine3);

		//footer
		footerBackground.SetupController(th.UIConfig.FooterBackground);
		tk2dTextMeshUtils.SetText(footerText, th.UIConfig.FooterText);

		//SFX
		SFX_WindowsOpen = th.UIConfig.SFX.DialogOpen;
		SFX_WindowsClose = th.UIConfig.SFX.DialogClose;

		//treasure Images
		for (int index = 0; index < TREASURE_TOTAL; index++)
		{
			treasureImages[index].SetupController(th.UIConfig.TreasureIcon[index]);
		}

		//Timer
		timerCountDown.Initialize(MetaControllers.GetInstance().TreasureHuntController.CurrentTreasureHuntTimeLeft(), () =>
		{
			Debug.LogWarning("Event Timer Expired.");
		});
	}

	protected override IEnumerator coAnimateIn()
	{
		if (SFX_WindowsOpen != null)
		{
			SoundManager.GetInstance().PlaySoundEffect(SFX_WindowsOpen, 1, false);
		}
		else
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear, 0.5f);
		}
		// The sound starts before the base dialog animation runs.
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}

	protected override IEnumerator coAnimateOut()
	{
		// The open clip is stopped by name so it is not still playing when the close sound starts.
		if (SFX_WindowsOpen != null)
		{
			Debug.LogWarning("Stopping sfx:" + SFX_WindowsOpen.name);
			SoundManager.GetInstance().StopSoundEffect(SFX_WindowsOpen.name);
		}
		if (SFX_WindowsClose != null)
		{
			SoundManager.GetInstance().PlaySoundEffect(SFX_WindowsClose, 1, false);
		}
		else
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish, 0.5f);
		}
		yield return StartCoroutine(Base_Dialog_coAnimateOut());
	}

	void OnEnable()
	{
		// Logged on every enable, not only the first, so re-showing the same instance counts
		// again.
		UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.TreasureHuntJourney_LaunchedPage));
	}
}
