/*
 * Drives a two-page sliding dialog for a repeatable symbol quest. One page shows the mystery box,
 * the progress bar and up to three milestones. The other is a viewing area of rewards, where
 * collected ones are shown and the rest are shrouded. Awake resolves every child by hierarchy
 * path, and SetupDialogForQuest must run before anything reads QuestInfo or UIConfig, including
 * Update's timer text. When the dialog is given a just-completed milestone, OnAnimateInComplete
 * starts a chain: coShowDialogCelebration runs coAnimateComplete, which cracks the box to its next
 * stage and, at the last milestone, arms the box button and a five-second timer. Either of those
 * calls HatchEgg, which runs coShowReward, which pages right and runs NewDragonInHatchery; the
 * crackEffect, timer and justCompletedMilestone fields carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models.Quests;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class RepeatableSymbolQuestProgressDialog : SliderDialog
{
	/// <summary>
	/// Gap added after half of a text's rendered width when placing a chip icon beside an amount,
	/// both in the viewing area and on the milestone prizes.
	/// </summary>
	private const float CHIP_OFFSET = 40f;

	/// <summary>
	/// Same kind of gap as CHIP_OFFSET, used for the single chip beside the reward amount that
	/// coShowReward shows.
	/// </summary>
	private const float CHIP_REWARD_OFFSET = 100f;

	private tk2dTextMesh questTimer;

	private GameObject repeatableProgressDialog;

	private GameObject repeatableViewingArea;

	private GameObject progressDialogQuestProgress;

	private GameObject progressDialogRewardText;

	private CustomUIObjectController progressDialogBackground;

	private CustomUIObjectController progressDialogMysteryBox;

	private CustomUIObjectController progressDialogReward;

	private CustomUIObjectController progressDialogSymbol;

	private CustomUIObjectController progressDialogSubHeader;

	private GameObject viewingAreaInnerContentArea;

	private CustomUIObjectController viewingAreaBackgroundImage;

	private CompUIEffectController crackEffect;

	private GameObject playAgain;

	private CustomUIObjectController playAgainTop;

	private CustomUIObjectController playAgainBot;

	private CustomUIObjectController playAgainImage;

	private RepeatableSymbolQuestUIConfig UIConfig;

	public GameObject ChipStacks;

	private GameObject effectPlacement;

	private Animator mysteryBoxShake;

	/// <summary>
	/// Index into UIConfig.MysteryBoxStages that SetupDialogForQuest uses for the box image; it
	/// keeps its previous value when no milestone is marked done.
	/// </summary>
	private int stage;

	private BaseButton boxButton;

	/// <summary>
	/// -1 means no milestone was just completed; otherwise this is the index whose check mark,
	/// crack and, for the last one, hatch sequence the dialog plays.
	/// </summary>
	private int justCompletedMilestone = -1;

	private ProgressBarController progressBar;

	private GameObject progressText;

	/// <summary>
	/// Auto-hatch timer, created only when the last milestone is celebrated; CrackEgg and HatchEgg
	/// use it, and the box button is enabled at that same point.
	/// </summary>
	private SimpleTimer timer;

	public RepeatableSymbolQuest QuestInfo { get; private set; }

	/// <summary>
	/// Holds exactly three entries, Milestone0 to Milestone2, whose indices line up with
	/// QuestInfo.QuestMilestones and MilestoneProgress.
	/// </summary>
	public IList<BasicMilestoneController> Milestones { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		// Every child is found by a fixed hierarchy path, so renaming or moving any of these
		// objects in the prefab breaks the lookups that follow.
		repeatableProgressDialog = GameObjectUtils.GetChildGameObjectByName(base.gameObject, "Body/Cards/anchor/ui/ProgressDialog");
		repeatableViewingArea = GameObjectUtils.GetChildGameObjectByName(base.gameObject, "Body/Cards/anchor/ui/ViewingArea");
		questTimer = GameObjectUtils.GetChildGameObjectByName(base.gameObject, "Body/TimerAlertBanner/AlertCountText").GetComponent<tk2dTextMesh>();
		progressDialogBackground = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "Background/backgroundImage-CustomUISprite/backgroundImage").GetComponent<CustomUIObjectController>();
		progressDialogMysteryBox = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/MysteryBox-CustomUISprite/[MysteryBox]/[MysteryBox]").GetComponent<CustomUIObjectController>();
		progressDialogReward = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/Reward/[Reward]").GetComponent<CustomUIObjectController>();
		progressDialogSymbol = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/Symbol/[Symbol]").GetComponent<CustomUIObjectController>();
		progressDialogSubHeader = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "SubHeader/NP-messageText").GetComponent<CustomUIObjectController>();
		progressDialogRewardText = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/RewardText");
		progressDialogQuestProgress = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress");
		// The button sits on the same object as the mystery box controller; it starts disabled and
		// only coAnimateComplete enables it, at the last milestone.
		boxButton = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/MysteryBox-CustomUISprite/[MysteryBox]/[MysteryBox]").GetComponent<BaseButton>();
		viewingAreaInnerContentArea = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "InnerContentArea");
		viewingAreaBackgroundImage = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "Background/backgroundImage-CustomUISprite/backgroundImage").GetComponent<CustomUIObjectController>();
		playAgain = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "InnerContentArea/PlayAgainMessage");
		playAgainTop = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "InnerContentArea/PlayAgainMessage/MessageTextTop/Text").GetComponent<CustomUIObjectController>();
		playAgainBot = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "InnerContentArea/PlayAgainMessage/MessageTextBottom/Text").GetComponent<CustomUIObjectController>();
		playAgainImage = GameObjectUtils.GetChildGameObjectByName(repeatableViewingArea, "InnerContentArea/PlayAgainMessage/MysteryBox-CustomUISprite/[MysteryBox]").GetComponent<CustomUIObjectController>();
		progressBar = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/ProgressBar").GetComponent<ProgressBarController>();
		progressText = GameObjectUtils.GetChildGameObjectByName(progressBar.gameObject, "ProgressText");
		ChipStacks = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestone0/Prize/Chips");
		Milestones = new List<BasicMilestoneController>();
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone0").GetComponent<BasicMilestoneController>());
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone1").GetComponent<BasicMilestoneController>());
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone2").GetComponent<BasicMilestoneController>());
		effectPlacement = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/MysteryBox-CustomUISprite/[MysteryBox]/[MysteryBox]/EffectPlacement");
		mysteryBoxShake = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/MysteryBox-CustomUISprite").GetComponent<Animator>();
		if ((bool)boxButton)
		{
			boxButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
			boxButton.ButtonPressedEvent += CrackEgg;
			boxButton.SetButtonEnabled(false);
		}
	}

	protected override void Update()
	{
		base.Update();
		// The timer text reads QuestInfo, so nothing refreshes until SetupDialogForQuest has
		// supplied a quest.
		if (QuestInfo != null)
		{
			UpdateFormattedQuestTimer(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft());
		}
	}

	public void SetupDialogForQuest(RepeatableSymbolQuest quest, int justCompletedMilestone = -1)
	{
		QuestInfo = quest;
		UIConfig = QuestInfo.UIConfig as RepeatableSymbolQuestUIConfig;
		SetTitle(false, QuestInfo.UIConfig.QuestTitle);
		SetProgressMeter();
		this.justCompletedMilestone = justCompletedMilestone;
		UpdateFormattedQuestTimer(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft());
		progressDialogReward.SetupController(UIConfig.RewardShroud, "main", string.Empty);
		progressDialogSymbol.SetupController(UIConfig.MilestoneSymbol, "main", string.Empty);
		SetSubHeaderText();
		progressDialogBackground.SetupController(UIConfig.ProgressDialogBackgroundImage, "main", string.Empty);
		viewingAreaBackgroundImage.SetupController(UIConfig.ViewingAreaBackgroundImage, "main", string.Empty);
		// Milestone goals are cumulative: with GoalTarget values 10, 15 and 20, the three markers
		// are set up with 10, 25 and 45.
		int goalTotal = 0;
		for (int i = 0; i < Milestones.Count; i++)
		{
			if (QuestInfo.QuestMilestones.Count > i)
			{
				SingleSymbolQuestMilestone milestone = (SingleSymbolQuestMilestone)QuestInfo.QuestMilestones[i];
				goalTotal += milestone.GoalTarget;
				// The just-completed milestone is set up unchecked so coAnimateCheckMark can
				// animate its mark in; the others show saved progress.
				if (justCompletedMilestone == i)
				{
					Milestones[i].SetupMilestone(goalTotal, QuestInfo.QuestMilestones[i].PrizeAmount, null, false);
				}
				else
				{
					Milestones[i].SetupMilestone(goalTotal, milestone.PrizeAmount, null, QuestInfo.QuestProgress.MilestoneProgress[i]);
				}
				Milestones[i].ShowPrize();
				// The loop runs upward, so stage ends at the last completed milestone. Normally it
				// is one past that milestone; with a just-completed milestone it is that milestone
				// itself, so the box shows its pre-crack image until coAnimateComplete swaps in
				// stage justCompletedMilestone + 1.
				if (QuestInfo.QuestProgress.MilestoneProgress[i])
				{
					if (justCompletedMilestone >= 0)
					{
						stage = i;
					}
					else
					{
						stage = i + 1;
					}
				}
			}
			else
			{
				Milestones[i].gameObject.SetActive(false);
			}
		}
		progressDialogMysteryBox.SetupController(UIConfig.MysteryBoxStages[stage].Image, "main", string.Empty);
		// A just-completed milestone hides OK and locks sliding until the celebration restores
		// them. An unfinished quest also animates its check mark, and a finished one hides the
		// timer banner.
		if (justCompletedMilestone >= 0)
		{
			okButtonComp.SetButtonText("Collect");
			okButton.SetActive(false);
			base.allowSliding = false;
			if (quest.IsQuestComplete())
			{
				stage = 0;
				questTimer.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				StartCoroutine(Milestones[justCompletedMilestone].coAnimateCheckMark());
			}
		}
		else if (quest.IsQuestComplete())
		{
			okButtonComp.SetButtonText("OK");
		}
		else
		{
			StartCoroutine(playIdleEffect());
		}
		foreach (KeyValuePair<string, MysteryBoxNode> mysteryBox in QuestInfo.mysteryBoxes)
		{
			// The slot comes from all digits in the box name joined together, minus one, so a name
			// whose only digit is 3 maps to index 2 and child Reward3. A name with no digits makes
			// Convert.ToInt32 throw.
			int rewardIndex = Convert.ToInt32(new string(mysteryBox.Value.Name.ToCharArray().Where((char c) => char.IsDigit(c)).ToArray())) - 1;
			CustomUIObjectController rewardImage = GameObjectUtils.GetChildGameObjectByName(viewingAreaInnerContentArea, "Reward" + (rewardIndex + 1) + "/Reward/[Reward]").GetComponent<CustomUIObjectController>();
			rewardImage.gameObject.transform.localPosition = UIConfig.Rewards[rewardIndex].ViewingAreaShroudPosition.Offset;
			rewardImage.gameObject.transform.localScale = UIConfig.Rewards[rewardIndex].ViewingAreaShroudScale.Scale;
			rewardImage.gameObject.transform.localEulerAngles = UIConfig.Rewards[rewardIndex].ViewingAreaShroudRotation.Rotation;
			MeshRenderer shroudGlow = GameObjectUtils.GetChildGameObjectByName(viewingAreaInnerContentArea, "Reward" + (rewardIndex + 1) + "/Reward/[Reward]/RewardShroud/Glow").GetComponent<MeshRenderer>();
			// A collected reward shows its real image, or an instantiated prefab with the sprite
			// renderer turned off, and its shroud glow is hidden.
			if (mysteryBox.Value.TimesCollected > 0)
			{
				rewardImage.SetupController(UIConfig.Rewards[rewardIndex].Image, "main", string.Empty);
				shroudGlow.transform.parent.gameObject.SetActive(false);
				if (UIConfig.Rewards[rewardIndex].ImageObject.go != null)
				{
					GameObject rewardObject = GameObjectUtils.AddAndPosition(UIConfig.Rewards[rewardIndex].ImageObject.go, rewardImage.gameObject);
					if (rewardObject != null)
					{
						rewardImage.gameObject.GetComponent<SpriteRenderer>().enabled = false;
						Vector3 offset = UIConfig.Rewards[rewardIndex].ViewingAreaPosition.Offset;
						rewardObject.transform.localPosition = offset;
						rewardObject.transform.rotation = UIConfig.Rewards[rewardIndex].ImageObject.go.transform.rotation;
						rewardObject.transform.localScale = UIConfig.Rewards[rewardIndex].ViewingAreaScale.Scale;
					}
				}
			}
			else
			{
				// An uncollected reward keeps a shroud. The glow quad is scaled to the full
				// texture size and shifted in its own space by a quarter of the texture-minus-rect
				// size: a 512x512 texture with a 256x256 rect moves it by 64 on each axis.
				float textureWidth = UIConfig.Rewards[rewardIndex].ImageShroud.Image.texture.width;
				float textureHeight = UIConfig.Rewards[rewardIndex].ImageShroud.Image.texture.height;
				float rectWidth = UIConfig.Rewards[rewardIndex].ImageShroud.Image.textureRect.width;
				float rectHeight = UIConfig.Rewards[rewardIndex].ImageShroud.Image.textureRect.height;
				float offsetX = (textureWidth - rectWidth) / 4f;
				float offsetY = (textureHeight - rectHeight) / 4f;
				shroudGlow.material.mainTexture = UIConfig.Rewards[rewardIndex].ImageShroud.Image.texture;
				shroudGlow.transform.localScale = new Vector3(textureWidth, textureHeight, shroudGlow.transform.localScale.z);
				shroudGlow.transform.Translate(offsetX, offsetY, 0f);
			}
			tk2dTextMesh rewardText = GameObjectUtils.GetChildGameObjectByName(viewingAreaInnerContentArea, "Reward" + (rewardIndex + 1) + "/RewardText/Text").GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(rewardText, NumberFormatter.FormatNumber((int)mysteryBox.Value.Award));
			rewardText.transform.localPosition = UIConfig.Rewards[rewardIndex].ChipTextPosition.Offset;
			GameObject rewardChip = GameObjectUtils.GetChildGameObjectByName(viewingAreaInnerContentArea, "Reward" + (rewardIndex + 1) + "/RewardText/Chip");
			// The chip sits to the right of the amount, at the text's x plus half its rendered
			// width plus CHIP_OFFSET, with the text's y and its own z.
			rewardChip.transform.localPosition = new Vector3(rewardText.transform.localPosition.x + rewardText.GetComponent<Renderer>().bounds.extents.x + CHIP_OFFSET, rewardText.transform.localPosition.y, rewardChip.transform.localPosition.z);
		}
		SetupSlider();
		// Only milestones 0 and 1 get their chips realigned after the prize text. A visible check
		// mark is moved onto the chips, adding the Prize parent's offset because the mark sits one
		// level higher.
		GameObject checkMark = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone0/CheckMark");
		GameObject chips = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone0/Prize/Chips");
		MeshRenderer prizeText = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone0/Prize/PrizeText").GetComponent<MeshRenderer>();
		chips.transform.localPosition = new Vector3(prizeText.transform.localPosition.x + prizeText.bounds.extents.x + CHIP_OFFSET, chips.transform.localPosition.y, chips.transform.localPosition.z);
		if (checkMark.activeSelf)
		{
			checkMark.transform.localPosition = chips.transform.localPosition + chips.transform.parent.localPosition;
		}
		chips = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone1/Prize/Chips");
		prizeText = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone1/Prize/PrizeText").GetComponent<MeshRenderer>();
		chips.transform.localPosition = new Vector3(prizeText.transform.localPosition.x + prizeText.bounds.extents.x + CHIP_OFFSET, chips.transform.localPosition.y, chips.transform.localPosition.z);
		checkMark = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/QuestProgress/Milestones/Milestone1/CheckMark");
		if (checkMark.activeSelf)
		{
			checkMark.transform.localPosition = chips.transform.localPosition + chips.transform.parent.localPosition;
		}
	}

	protected void SetupSlider()
	{
		// These values override the base slider's paging speed and drag threshold before
		// UpdateSlider lays out the pages.
		SLIDE_SPEED = 6f;
		PAGE_DRAG_THRESHOLD = 50f;
		UpdateSlider();
	}

	protected void SetSubHeaderText()
	{
		progressDialogSubHeader.SetupController(UIConfig.SubHeaderText, "main", string.Empty);
		GameObject textBacker = GameObjectUtils.GetChildGameObjectByName(progressDialogSubHeader.gameObject, "TextBacker");
		if (textBacker != null)
		{
			tk2dSlicedSprite slicedSprite = textBacker.GetComponent<tk2dSlicedSprite>();
			if (slicedSprite != null)
			{
				// The backer is stretched to the rendered sub-header width plus 60 units of
				// padding and keeps its height.
				slicedSprite.dimensions = new Vector2(progressDialogSubHeader.gameObject.GetComponent<Renderer>().bounds.size.x + 60f, slicedSprite.dimensions.y);
			}
		}
	}

	protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		// A drag turns pages only past half a card width, and each further full card width adds a
		// page, clamped to the ends. With CARD_OFFSET 100 and a drag of +260, the extra is 210 and
		// pages is 1 + 2 = 3. Positive drags lower cardIndex.
		if (Mathf.Abs(dragOffset.x) > CARD_OFFSET / 2f)
		{
			if (dragOffset.x > 0f && cardIndex > 0)
			{
				int pages = 1;
				int extraDrag = (int)(dragOffset.x - CARD_OFFSET / 2f);
				pages += extraDrag / (int)CARD_OFFSET;
				if (cardIndex - pages < 0)
				{
					pages = cardIndex;
				}
				cardIndex -= pages;
			}
			else if (dragOffset.x < 0f && cardIndex < cards.Count - 1)
			{
				int pages = 1;
				int extraDrag = (int)(Mathf.Abs(dragOffset.x) - CARD_OFFSET / 2f);
				pages += extraDrag / (int)CARD_OFFSET;
				if (cardIndex + pages > cards.Count - 1)
				{
					pages = cards.Count - 1 - cardIndex;
				}
				cardIndex += pages;
			}
		}
		// UpdateUI is called for every drag, including drags that leave cardIndex unchanged.
		UpdateUI(dragOffset);
	}

	protected override IEnumerator coAnimateIn()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear);
		yield return StartCoroutine(Base_SliderDialog_coAnimateIn());
	}

	protected override IEnumerator coCreateDialogMasks()
	{
		yield return StartCoroutine(Base_SliderDialog_coCreateDialogMasks());
		// The body is hidden and kept at unit scale while the masks are built; the coroutine ends
		// with it active at zero scale.
		bodyTransform.gameObject.SetActive(value: false);
		bodyTransform.localScale = Vector3.one;
		GameObject dialogMaskGO = GameObjectUtils.GetChildGameObjectByName(base.gameObject, "Body/NP-frame/DialogMask");
		if (dialogMaskGO != null)
		{
			dialogMaskGO.transform.localPosition = new Vector3(dialogMaskGO.transform.localPosition.x, dialogMaskGO.transform.localPosition.y, 1f);
		}
		Transform frame = base.transform.Find("Body/NP-uiDialogMask");
		if (frame != null)
		{
			DialogMask mask = frame.gameObject.AddComponent<DialogMask>();
			yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.GAMEOBJECT, 18f, 18f, 30f, 0f, default(Vector3), delegate(GameObject maskGO)
			{
				maskGO.name = "UIDialogMask";
				maskGO.transform.parent = frame;
				maskGO.transform.localPosition = new Vector3(maskGO.transform.localPosition.x, maskGO.transform.localPosition.y, 1f);
				// Layer 21 is also the layer playIdleEffect gives the idle effect.
				CameraUtils.SetLayerRecursively(maskGO, 21);
			}));
		}
		bodyTransform.localScale = Vector3.zero;
		bodyTransform.gameObject.SetActive(value: true);
	}

	protected override IEnumerator coAnimateOut()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);
		yield return StartCoroutine(Base_Dialog_coAnimateOut());
	}

	public override void OnAnimateOutComplete()
	{
		base.OnAnimateOutComplete();
	}

	protected string UpdateFormattedQuestTimer(TimeSpan timeLeft)
	{
		// A completed quest reads QUEST COMPLETED even after time runs out. Otherwise an inactive
		// quest reads QUEST EXPIRED, and anything else shows the controller's countdown string.
		string textToDisplay = "ENDS IN: " + MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeftString();
		if (QuestInfo.IsQuestComplete())
		{
			textToDisplay = "QUEST COMPLETED";
		}
		else if (!MetaControllers.GetInstance().QuestController.IsCurrentQuestActive())
		{
			textToDisplay = "QUEST EXPIRED";
		}
		tk2dTextMeshUtils.SetText(questTimer, textToDisplay);
		return textToDisplay;
	}

	public override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		// Only a dialog opened with a just-completed milestone runs the celebration, and only once
		// its animate-in has finished.
		if (justCompletedMilestone >= 0)
		{
			StartCoroutine("coShowDialogCelebration");
		}
	}

	private IEnumerator coShowDialogCelebration()
	{
		yield return StartCoroutine(coAnimateComplete());
		// Plays the milestone's configured completion sound, if there is one, through a newly
		// added AudioSource each time.
		if (justCompletedMilestone == Milestones.Count - 1)
		{
			if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
			{
				AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
				audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
			}
		}
		else if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
		{
			AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
		}
		yield return null;
		// After one frame, if the celebration keeps the alpha background, the mask is handed to
		// CelebrationFactory and this dialog clears its reference and its hide flag.
		if (MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepAlphaForCelebration())
		{
			shouldHideAlphaMask = false;
			MetaControllers.GetInstance().QuestController.CelebrationFactory.AlphaBackground = tk2dSpriteAlphaMask;
			tk2dSpriteAlphaMask = null;
		}
	}

	private void SetProgressMeter()
	{
		float baseProgress = 0f;
		float stageWeight = 0f;
		// Bar segments by completed count: 0 fills from 0 with weight 0.24, 1 starts at 0.24 with
		// weight 0.4, and 2 starts at 0.63 with weight 0.37. One milestone done with half the
		// current goal gives 0.24 + 0.4 * 0.5 = 0.44. Any other count leaves both values at zero.
		switch (QuestInfo.ssQuestProgress.CompletedMilestones)
		{
		case 0:
			baseProgress = 0f;
			stageWeight = 0.24f;
			break;
		case 1:
			baseProgress = 0.24f;
			stageWeight = 0.4f;
			break;
		case 2:
			baseProgress = 0.63f;
			stageWeight = 0.37f;
			break;
		case 3:
			baseProgress = 1f;
			stageWeight = 1f;
			break;
		}
		progressBar.SetProgressMeter(baseProgress + stageWeight * QuestInfo.ssQuestProgress.CurrentMilestoneProgress());
		tk2dTextMesh leftText = progressText.gameObject.transform.FindChild("ProgressTextL").gameObject.GetComponent<tk2dTextMesh>();
		tk2dTextMesh rightText = progressText.gameObject.transform.FindChild("ProgressTextR").gameObject.GetComponent<tk2dTextMesh>();
		tk2dTextMeshUtils.SetText(leftText, QuestInfo.ssQuestProgress.CurrentMilestoneSymbolProgress().ToString());
		tk2dTextMeshUtils.SetText(rightText, QuestInfo.ssQuestProgress.CurrentMilestoneSymbolTotal().ToString());
		Transform textParent = leftText.gameObject.transform.parent;
		// The shared parent moves by the left text's width minus the right text's, so a wider left
		// text shifts the pair right by the difference.
		textParent.localPosition += new Vector3(leftText.GetComponent<Renderer>().bounds.size.x - rightText.GetComponent<Renderer>().bounds.size.x, 0f);
	}

	/// <summary>
	/// This is reached through the celebration, where justCompletedMilestone is at least 0.
	/// </summary>
	protected virtual IEnumerator coAnimateComplete()
	{
		okButton.SetActive(false);
		float currentTime = 0f;
		if (justCompletedMilestone != -1)
		{
			crackEffect = effectPlacement.AddComponent<CompUIEffectController>();
			crackEffect.Data = UIConfig.MysteryBoxStages[justCompletedMilestone].TransitionEffect;
			if (crackEffect.Data.effectRoot != null)
			{
				crackEffect.Create();
				crackEffect.Apply();
			}
			currentTime = 0f;
			// Each frame adds Time.fixedDeltaTime, so the wait counts frames rather than real
			// seconds: a waitTime of 1 with a 0.02 step lasts 50 frames.
			while (currentTime < UIConfig.MysteryBoxStages[justCompletedMilestone].TransitionEffect.waitTime)
			{
				currentTime += Time.fixedDeltaTime;
				yield return null;
			}
			crackEffect.playSoundEffect();
			// After the crack the box shows the next stage, so MysteryBoxStages must have an entry
			// at justCompletedMilestone + 1.
			progressDialogMysteryBox.SetupController(UIConfig.MysteryBoxStages[justCompletedMilestone + 1].Image, "main", string.Empty);
			if (!QuestInfo.IsQuestComplete())
			{
				okButton.SetActive(true);
				base.allowSliding = true;
				rightButton.gameObject.SetActive(true);
			}
		}
		// At the last milestone, paging is locked and the box becomes the hatch button, with its
		// collider sized to the box sprite's rendered bounds. The five-second timer is created
		// only once and calls HatchEgg if the player never taps, and the shake runs until HatchEgg
		// turns it off.
		if (justCompletedMilestone == UIConfig.MilestoneConfig.Length - 1)
		{
			base.allowSliding = false;
			okButton.SetActive(false);
			boxButton.SetButtonEnabled(true);
			boxButton.gameObject.GetComponent<BoxCollider>().size = progressDialogMysteryBox.GetComponent<Renderer>().bounds.size;
			if (timer == null)
			{
				timer = SimpleTimer.CreateSimpleTimer("EggTimer", new TimeSpan(0, 0, 5), delegate
				{
					HatchEgg();
				});
				timer.StartTimer();
				mysteryBoxShake.enabled = true;
			}
			if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
			{
				AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
				audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
			}
		}
		else if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
		{
			AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
		}
		// Holds for another 1.25 of fixed steps, counted per frame, before returning to
		// coShowDialogCelebration.
		for (currentTime = 0f; currentTime < 1.25f; currentTime += Time.fixedDeltaTime)
		{
			yield return null;
		}
		yield return null;
	}

	protected override void LeftButtonPressed()
	{
		// A synthetic drag of exactly one card width turns one page: it passes the half-width
		// test, and its extra half card divides to zero.
		OnSliderEndDrag(slider, new Vector2(CARD_OFFSET, 0f));
	}

	protected override void RightButtonPressed()
	{
		OnSliderEndDrag(slider, new Vector2(0f - CARD_OFFSET, 0f));
	}

	protected virtual void CrackEgg(BaseButton button)
	{
		// Both branches hatch; a timer that has stopped is destroyed here, while HatchEgg handles
		// a running one.
		if (timer.Running)
		{
			HatchEgg();
			return;
		}
		timer.Destroy();
		HatchEgg();
	}

	protected void HatchEgg()
	{
		// Uses Unity's overloaded null check, so this also returns once the progress dialog object
		// has been destroyed.
		if (!(repeatableProgressDialog != null))
		{
			return;
		}
		if (timer.Running)
		{
			timer.StopTimer();
			timer.Destroy();
		}
		if (mysteryBoxShake != null)
		{
			mysteryBoxShake.enabled = false;
		}
		// The box is disabled before the reward sequence starts.
		boxButton.SetButtonEnabled(false);
		if (progressDialogQuestProgress != null)
		{
			progressDialogQuestProgress.SetActive(false);
		}
		if (progressDialogReward != null)
		{
			progressDialogReward.gameObject.SetActive(false);
		}
		if (progressDialogSymbol != null)
		{
			progressDialogSymbol.gameObject.SetActive(false);
		}
		if ((bool)progressDialogRewardText)
		{
			progressDialogRewardText.SetActive(true);
		}
		if (crackEffect != null)
		{
			// Hides the crack effect's first child before coShowReward reuses the same controller
			// for the next stage.
			crackEffect.transform.GetChild(0).gameObject.SetActive(false);
		}
		StartCoroutine(coShowReward());
	}

	protected virtual IEnumerator coShowReward()
	{
		if (repeatableProgressDialog != null)
		{
			// index stays -1 when no reward was just received or its Id is not a key in
			// mysteryBoxes, and NewDragonInHatchery then skips the burst.
			int index = -1;
			CustomUIObjectController messagetext = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/RewardText/Message/MessageText").GetComponent<CustomUIObjectController>();
			tk2dTextMesh chipRewardText = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/RewardText/ChipText").GetComponent<tk2dTextMesh>();
			GameObject rewardChip = GameObjectUtils.GetChildGameObjectByName(repeatableProgressDialog, "InnerContentArea/RewardText/Chip");
			// Reuses the crackEffect created in coAnimateComplete with the following stage's
			// transition, which again needs a stage at justCompletedMilestone + 1.
			crackEffect.Data = UIConfig.MysteryBoxStages[justCompletedMilestone + 1].TransitionEffect;
			crackEffect.gameObject.SetActive(value: true);
			if (crackEffect.Data.effectRoot != null)
			{
				crackEffect.Create();
				crackEffect.Apply();
				crackEffect.playSoundEffect();
			}
			float currentTime = 0f;
			if (QuestInfo.justRecievedReward != null)
			{
				if (QuestInfo.mysteryBoxes.ContainsKey(QuestInfo.justRecievedReward.Id))
				{
					// Uses the same digits-minus-one mapping as SetupDialogForQuest, here read
					// from the received reward's name.
					index = Convert.ToInt32(new string(QuestInfo.justRecievedReward.Name.ToCharArray().Where((char c) => char.IsDigit(c)).ToArray())) - 1;
					if (UIConfig.Rewards[index].ImageObject.go != null)
					{
						// A prefab reward hides the box sprite and takes ProgressDialogPosition
						// plus the prefab's own rotation and scale; without a prefab, the box
						// controller shows the reward image with the progress-dialog transform.
						GameObject rewardObject = GameObjectUtils.AddAndPosition(UIConfig.Rewards[index].ImageObject.go, progressDialogMysteryBox.gameObject);
						if (rewardObject != null)
						{
							progressDialogMysteryBox.gameObject.GetComponent<SpriteRenderer>().enabled = false;
							Vector3 newPosition = UIConfig.Rewards[index].ProgressDialogPosition.Offset;
							rewardObject.transform.localPosition = newPosition;
							rewardObject.transform.rotation = UIConfig.Rewards[index].ImageObject.go.transform.rotation;
							rewardObject.transform.localScale = UIConfig.Rewards[index].ImageObject.go.transform.localScale;
						}
					}
					else
					{
						progressDialogMysteryBox.SetupController(UIConfig.Rewards[index].Image, "main", string.Empty);
						progressDialogMysteryBox.transform.localPosition = UIConfig.Rewards[index].ProgressDialogPosition.Offset;
						progressDialogMysteryBox.transform.localScale = UIConfig.Rewards[index].ProgressDialogScale.Scale;
						progressDialogMysteryBox.transform.localEulerAngles = UIConfig.Rewards[index].ProgressDialogRotation.Rotation;
					}
					messagetext.SetupController(UIConfig.Rewards[index].RewardText, "main", string.Empty);
					tk2dTextMeshUtils.SetText(chipRewardText, NumberFormatter.FormatNumber((long)QuestInfo.justRecievedReward.Award));
					// The last milestone's prize is overwritten with the awarded amount, cast to
					// int.
					QuestInfo.QuestMilestones[QuestInfo.QuestMilestones.Count - 1].SetPrizeAmount((int)QuestInfo.justRecievedReward.Award);
					rewardChip.transform.localPosition = new Vector3(chipRewardText.transform.localPosition.x + chipRewardText.GetComponent<Renderer>().bounds.extents.x + CHIP_REWARD_OFFSET, rewardChip.transform.localPosition.y, rewardChip.transform.localPosition.z);
				}
				messagetext.gameObject.SetActive(value: true);
			}
			// Waits for the transition time and then 2 more of per-frame fixed steps before
			// paging.
			while (currentTime < UIConfig.MysteryBoxStages[justCompletedMilestone + 1].TransitionEffect.waitTime)
			{
				currentTime += Time.fixedDeltaTime;
				yield return null;
			}
			if (QuestInfo.justRecievedReward != null)
			{
				messagetext.gameObject.SetActive(value: true);
			}
			for (currentTime = 0f; currentTime < 2f; currentTime += Time.fixedDeltaTime)
			{
				yield return null;
			}
			// Sliding is turned on only around this scripted turn to the viewing area; afterwards
			// the left arrow is hidden and paging stays locked.
			base.allowSliding = true;
			RightButtonPressed();
			leftButton.gameObject.SetActive(value: false);
			base.allowSliding = false;
			StartCoroutine(NewDragonInHatchery(index));
		}
		else
		{
			yield return null;
		}
	}

	protected IEnumerator NewDragonInHatchery(int index)
	{
		if (!(repeatableViewingArea != null))
		{
			yield return null;
		}
		else
		{
			float currentTime = 0f;
			if (index >= 0)
			{
				// The burst plays on the matching viewing-area slot, and after
				// BurstEffect.waitTime the slot swaps its shroud for the real reward image.
				CustomUIObjectController rewardImage = GameObjectUtils.GetChildGameObjectByName(viewingAreaInnerContentArea, "Reward" + (index + 1) + "/Reward/[Reward]").GetComponent<CustomUIObjectController>();
				CompUIEffectController burstEffect = rewardImage.gameObject.AddComponent<CompUIEffectController>();
				burstEffect.Data = UIConfig.BurstEffect;
				if (burstEffect.Data.effectRoot != null)
				{
					burstEffect.Create();
					burstEffect.Apply();
					burstEffect.playSoundEffect();
				}
				while (currentTime < UIConfig.BurstEffect.waitTime)
				{
					currentTime += Time.fixedDeltaTime;
					yield return null;
				}
				rewardImage.SetupController(UIConfig.Rewards[index].Image, "main", string.Empty);
			}
			for (currentTime = 0f; currentTime < 2f; currentTime += Time.fixedDeltaTime)
			{
				yield return null;
			}
			// After a further pause, OK and the play-again message appear, with the message
			// showing the first box stage image.
			okButton.SetActive(true);
			playAgain.SetActive(true);
			playAgainImage.SetupController(UIConfig.MysteryBoxStages[0].Image, "main", string.Empty);
			playAgainTop.SetupController(UIConfig.PlayAgainTextTop, "main", string.Empty);
			playAgainBot.SetupController(UIConfig.PlayAgainTextBottom, "main", string.Empty);
		}
	}

	protected IEnumerator playIdleEffect()
	{
		// Picks the idle effect for stage CompletedMilestones, puts it on layer 21 like the dialog
		// mask, and yields for a single frame.
		crackEffect = effectPlacement.AddComponent<CompUIEffectController>();
		crackEffect.Data = UIConfig.MysteryBoxStages[QuestInfo.QuestProgress.CompletedMilestones].IdleEffect;
		if (crackEffect.Data.effectRoot != null)
		{
			crackEffect.Create();
			crackEffect.Apply();
			CameraUtils.SetLayerRecursively(crackEffect.gameObject, 21);
		}
		yield return null;
	}
}
