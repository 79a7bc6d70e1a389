/*
 * Shows a quest's milestones as a row of frames that slides sideways, with a timer, character art
 * and a celebration for a milestone that was just completed. Awake finds the child objects by
 * path. SetupDialogForQuest must then be called with the quest: it styles those objects from the
 * quest's MultiSymbolV1QuestUIConfig. Once the milestone prefab is handed back, it builds one
 * frame per milestone into Milestones and the base slider's cards list, and picks the starting
 * card. Drags and the arrow buttons both go through OnSliderEndDrag, which moves cardIndex in
 * steps of 450 units. After the dialog animates in, a just-completed milestone plays its sound and
 * effects and passes its reward objects to the quest controller's celebration factory, whose
 * answer on animate-out decides whether they are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class MultiSymbolV1QuestProgressDialog : SliderDialog
{

	/// <summary>
	/// Distance between the centres of neighbouring milestone frames. SetupSlider's CARD_OFFSET and
	/// the -450 slider offset use the same value, so one page step moves exactly one frame.
	/// </summary>
	private const float milestoneFrameWidth = 450.0f;

	/// <summary>
	/// These references are found through fixed child paths in Awake, so those paths must stay in
	/// step with the dialog prefab's hierarchy.
	/// </summary>
	private tk2dTextMesh questTimer;
	private GameObject milestoneSlider;
	private CustomUIObjectController topHalfBg;
	private CustomUIObjectController bottomHalfBg;
	private CustomUIObjectController background;
	private CustomUIObjectController character;
	private CustomUIObjectController reverseCharacter;
	private CustomUIObjectController customCharacter;
	private CustomUIObjectController customReverseCharacter;
	private CustomUIObjectController customSubHeader;

	private MultiSymbolV1QuestUIConfig UIConfig;
	/// <summary>
	/// Reward objects made by the celebration. OnAnimateOutComplete destroys them unless the
	/// celebration factory asks to keep them.
	/// </summary>
	private GameObject chipRewardEffect;
	private GameObject rewardToDestroy;

	/// <summary>
	/// -1 means no milestone was just completed. Any other value is the milestone index that gets
	/// the Collect button, the sliding lock and the celebration.
	/// </summary>
	private int justCompletedMilestone = -1;

	/// <summary>
	/// Filled in quest milestone order by the prefab callback in SetupDialogForQuest, so it is
	/// empty until that callback runs. coShowDialogCelebration reads it by justCompletedMilestone.
	/// </summary>
	public IList<MilestoneFrameController> Milestones { get; private set; }

	public SymbolQuest QuestInfo { get; private set; }

	protected override void Awake()
	{
		base.Awake ();
		questTimer = GameObjectUtils.GetChildGameObjectByName (this.gameObject, "Body/TimerAlertBanner/AlertCountText").GetComponent<tk2dTextMesh> ();
		Milestones = new List<MilestoneFrameController>();
		topHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/NP-backgroundTop").GetComponent<CustomUIObjectController>();
		bottomHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/NP-backgroundBottom").GetComponent<CustomUIObjectController>();
		milestoneSlider = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/MilestoneSlider/anchor/ui");
		character = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/MilestoneSlider/anchor/ui/DefaultCharacter-CustomUIObject/Character").GetComponent<CustomUIObjectController>();
		reverseCharacter = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/MilestoneSlider/anchor/ui/DefaultReverseCharacter-CustomUIObject/ReverseCharacter").GetComponent<CustomUIObjectController>();
		customCharacter = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/MilestoneSlider/anchor/ui/NewCharacter-CustomUISprite/Character").GetComponent<CustomUIObjectController>();
		customReverseCharacter = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/MilestoneSlider/anchor/ui/NewReverseCharacter-CustomUISprite/ReverseCharacter").GetComponent<CustomUIObjectController>();
		background = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/backgroundImage-CustomUISprite/backgroundImage").GetComponent<CustomUIObjectController>();
		customSubHeader = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/SubHeader/NP-messageText").GetComponent<CustomUIObjectController>();
	}

	protected override void Update()
	{
		base.Update ();
		// QuestInfo is set only by SetupDialogForQuest, so from then on the timer text is
		// refreshed every frame.
		if (QuestInfo != null) 
		{
			UpdateFormattedQuestTimer (MetaControllers.GetInstance ().QuestController.CurrentQuestTimeLeft ());
		}
	}

	/// <summary>
	/// Expects quest.UIConfig to be a MultiSymbolV1QuestUIConfig; otherwise UIConfig is null and
	/// the first SetupController call throws. The default of -1 shows plain progress, and a
	/// milestone index shows that milestone as just completed.
	/// </summary>
	public void SetupDialogForQuest(SymbolQuest quest, int justCompletedMilestone = -1)
	{
		QuestInfo = quest;

		UIConfig = QuestInfo.UIConfig as MultiSymbolV1QuestUIConfig;

		SetTitle(false, QuestInfo.UIConfig.QuestTitle);
		this.justCompletedMilestone = justCompletedMilestone;
		UpdateFormattedQuestTimer (MetaControllers.GetInstance ().QuestController.CurrentQuestTimeLeft ());

		character.SetupController (UIConfig.DefaultCharacters);
		reverseCharacter.SetupController (UIConfig.DefaultCharacters);
		customCharacter.SetupController (UIConfig.Character);
		SetSubHeaderText ();
		customReverseCharacter.SetupController (UIConfig.ReverseCharacter);
		topHalfBg.SetupController (UIConfig.TopHalfDialogGradient);
		bottomHalfBg.SetupController (UIConfig.BottomHalfDialogGradient);
		background.SetupController (UIConfig.BackgroundImage);

		// Every frame shares yPos. xPos is reset to 0 after the left character is placed, so the
		// first frame is centred at x = 0.
		float xPos = 0.0f;
		float yPos = -125.0f;

		// move the old character to the start of the milestone bar

		// buffer for width of the padding reverse character
		if(customCharacter.gameObject.GetComponent<Renderer>() != null)
		{
			xPos -= customCharacter.gameObject.GetComponent<Renderer> ().bounds.size.x / 2.0f;
		}

		// now move back by half the width of a frame
		xPos += (-1 * milestoneFrameWidth) / 2.0f;

		// The left custom character lands half its own width plus half a frame to the left of the
		// first frame's centre. For example, a renderer 100 wide gives x = -50 - 225 = -275.
		customCharacter.gameObject.transform.parent.localPosition = new Vector3(xPos, yPos, -1);

		xPos = 0.0f;

		// Runs once the prefab is handed back. It reads the justCompletedMilestone parameter
		// captured here.
		Action<GameObject> postLoadAction = (GameObject prefab) => {
			foreach(SingleSymbolQuestMilestone q in QuestInfo.QuestMilestones)
			{
				GameObject milestoneObj = GameObject.Instantiate(prefab);
				milestoneObj.transform.parent = milestoneSlider.transform;
				MilestoneFrameController milestone = milestoneObj.GetComponent<MilestoneFrameController>();
				Milestones.Add(milestone);

				bool isCurrent = false;
				// true if there was a completed quest, this is the quest that was completed, and it hasn't shown as completed yet
				if (justCompletedMilestone != -1 && justCompletedMilestone == q.MilestoneIndex)
				{
					isCurrent = true;
					// cardIndex belongs to the base slider. It ends on the current milestone so
					// the view opens on that frame.
					cardIndex = q.MilestoneIndex;
				}
				// true if no completed quest, but the index is the last unlocked quest and the quests aren't'completed
				else if (justCompletedMilestone == -1 && QuestInfo.QuestProgress.CurrentMilestone() == q.MilestoneIndex && !QuestInfo.QuestProgress.IsQuestComplete())
				{
					isCurrent = true;
					cardIndex = q.MilestoneIndex;
				}

				bool isLocked = false;
				// if this isn't the just completed quest, and it isn't the current _completed_ quest
				if (QuestInfo.QuestProgress.CurrentMilestone() < q.MilestoneIndex || (justCompletedMilestone != -1 && justCompletedMilestone < q.MilestoneIndex))
				{
					isLocked = true;   
				}
				milestone.SetupMilestoneController (q, QuestInfo.UIConfig as MultiSymbolV1QuestUIConfig, isCurrent, isLocked);
				milestoneObj.transform.localScale = Vector3.one;
				// Frames sit at x = 0, 450, 900 and so on along milestoneSlider, so frame i is
				// centred at i times milestoneFrameWidth.
				milestoneObj.transform.localPosition = new Vector3 (xPos, yPos, 0.0f);

				xPos += milestoneFrameWidth;
				cards.Add (milestoneObj);
			}

			// Steps back half a frame from the next free slot, which gives the right edge of the
			// last frame. With three milestones, xPos goes from 1350 to 1125.
			xPos += (-1 * milestoneFrameWidth) / 2.0f;

			// calculate this before scaling it because we can't seem to calculate content size for the label after it changes (and the bounds reflect that job)
			tk2dBaseSprite reverseSprite = reverseCharacter.gameObject.GetComponent<tk2dBaseSprite> ();
			// The default reverse character sits past that edge by its sprite width times its own
			// x scale and its parent's. Abs keeps the shift positive when a scale is negative.
			reverseCharacter.transform.parent.localPosition = new Vector3 (xPos + System.Math.Abs (reverseSprite.GetBounds ().size.x
				* reverseSprite.gameObject.transform.localScale.x * reverseSprite.gameObject.transform.parent.localScale.x),
				reverseCharacter.gameObject.transform.parent.localPosition.y, 0.0f);

			// adjust for the padding of the characters
			if(customCharacter.gameObject.GetComponent<Renderer>() != null)
			{
				// The custom reverse character moves right by half of the forward custom
				// character's renderer width, which mirrors the left-side offset.
				xPos += customCharacter.gameObject.GetComponent<Renderer> ().bounds.size.x / 2.0f;
			}

			customReverseCharacter.transform.parent.localPosition = new Vector3(xPos, yPos, -1);

			// A just-completed milestone shows Collect and turns sliding off. A finished quest
			// with nothing to collect opens on the last frame instead.
			if (justCompletedMilestone >= 0)
			{
				okButton.SetActive(true);
				okButtonComp.SetButtonText ("Collect");
				allowSliding = false;
			}
			else if (quest.IsQuestComplete())
			{
				okButtonComp.SetButtonText ("OK");
				cardIndex = QuestInfo.QuestMilestones.Count - 1;
			}

			// Shifting the slider by -450 per card puts the chosen frame at the slider's origin;
			// for example, cardIndex 2 gives x = -900.
			milestoneSlider.transform.localPosition = new Vector3(cardIndex * -450, 0.0f, -1);

			// SetupSlider runs only after cards is filled, so UpdateSlider sees the whole row.
			SetupSlider();
		};

		// The prefab is fetched from the main bundle by path. All frame building and the final
		// slider setup happen in postLoadAction.
		AssetBundleManager.GetAssetFromBundle<GameObject> (
			"main", 
			"Prefabs/Meta/QuestPlatform/MilestoneSymbolObject", 
			(GameObject prefab) => 
		{
			postLoadAction(prefab);
		});

	}

	protected void SetupSlider()
	{
		// Sets the base slider's step to the frame width, then has UpdateSlider apply it.
		CARD_OFFSET = 450.0f;
		SLIDE_SPEED = 6;
		PAGE_DRAG_THRESHOLD = 50;

		UpdateSlider ();
	}

	protected void SetSubHeaderText()
	{
		// The backer is widened to the rendered subheader plus 60 units of padding and keeps its
		// height. Bounds are read after SetupController so they match the new text. If the backer
		// or its sprite is missing, the resize is skipped.
		customSubHeader.SetupController (UIConfig.SubHeaderText);
		GameObject textBacker = GameObjectUtils.GetChildGameObjectByName (this.gameObject, "Body/SubHeader/TextBacker");
		if (textBacker != null) 
		{
			tk2dSlicedSprite backerSprite = textBacker.GetComponent<tk2dSlicedSprite> ();
			if (backerSprite != null) 
			{
				backerSprite.dimensions = new Vector2 (customSubHeader.gameObject.GetComponent<Renderer> ().bounds.size.x + 60.0f, backerSprite.dimensions.y);
			}
		}
	}
	
	protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		// A drag counts only past half a card (225). Each further full 450 adds one more card.
		// Positive x steps toward index 0 and negative x steps forward, both clamped to the card
		// range. Example: cardIndex 1 and a drag of +1000 give dragExtra 775 and offset 1 + 1 = 2,
		// clamped to 1, so cardIndex becomes 0.
		if (Mathf.Abs(dragOffset.x) > CARD_OFFSET / 2)
		{
			if (dragOffset.x > 0 && cardIndex > 0)
			{
				int cardOffset = 1;
				int dragExtra = (int) (dragOffset.x - (CARD_OFFSET / 2));
				cardOffset += dragExtra / (int)CARD_OFFSET;
				if (cardIndex - cardOffset < 0) 
				{
					cardOffset = cardIndex;
				}
				cardIndex -= cardOffset;
			}
			else if (dragOffset.x < 0 && cardIndex < (cards.Count - 1))
			{
				int cardOffset = 1;
				int dragExtra = (int) (Mathf.Abs (dragOffset.x) - (CARD_OFFSET / 2));
				cardOffset += dragExtra / (int)CARD_OFFSET;
				if (cardIndex + cardOffset > cards.Count - 1) 
				{
					cardOffset = cards.Count - 1 - cardIndex;
				}
				cardIndex += cardOffset;
			}
		}
		// UpdateUI runs at the end of every drag, including short drags that leave cardIndex
		// unchanged.
		UpdateUI(dragOffset);
	}


	protected override IEnumerator coAnimateIn()
	{
		SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_challenge_window_appear);		
		yield return StartCoroutine(Base_SliderDialog_coAnimateIn());
	}
	
	protected override IEnumerator coAnimateOut()
	{
		SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_message_click_vanish_generic_V2_flourish);
		yield return StartCoroutine(Base_Dialog_coAnimateOut());
	}

	public override void OnAnimateOutComplete()
	{
		// When the factory keeps the rewards for its celebration, both objects survive. Otherwise
		// the chip effect and the reparented reward are destroyed before base cleanup.
		if (!MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepRewardObject())
		{
			if(chipRewardEffect != null)
			{
				Destroy(chipRewardEffect);
			}
			
			if(rewardToDestroy != null)
			{
				Destroy(rewardToDestroy);
			}
		}
		base.OnAnimateOutComplete();
	}

	protected override IEnumerator coCreateDialogMasks()
	{
		yield return StartCoroutine(Base_SliderDialog_coCreateDialogMasks());

		// The body is hidden and set to full scale while the mask is built. Afterwards it is
		// collapsed to zero scale and shown again, so the animate-in grows it from nothing.
		bodyTransform.gameObject.SetActive(false);

		// so that when we animate in, it will actually scale the body
		bodyTransform.localScale = Vector3.one;

		GameObject dialogMaskGO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background");
		DialogMask mask = dialogMaskGO.AddComponent<DialogMask>();
		yield return StartCoroutine(mask.coCreate (DialogMask.AnchorType.GAMEOBJECT, 0.0f, 0.0f, 0.0f, 0.0f));

		bodyTransform.localScale = Vector3.zero;

		bodyTransform.gameObject.SetActive(true);
	}

	protected string UpdateFormattedQuestTimer(TimeSpan timeLeft)
	{
		// The text's priority is completed first, then expired, then the remaining-time string
		// from the quest controller. The text that is set is also returned.
		string timeText = "ENDS IN: " + MetaControllers.GetInstance ().QuestController.CurrentQuestTimeLeftString ();

		if (QuestInfo.IsQuestComplete ()) 
		{
			timeText = "QUEST COMPLETED";
		}
		else if(!MetaControllers.GetInstance().QuestController.IsCurrentQuestActive())
		{
			timeText = "QUEST EXPIRED";
		}

		tk2dTextMeshUtils.SetText(questTimer, timeText);

		return timeText;
	}

	public override void OnAnimateInComplete ()
	{
		base.OnAnimateInComplete ();
		// Only a dialog opened for a just-completed milestone runs the celebration, and the
		// coroutine is started by name.
		if (justCompletedMilestone >= 0)
		{
			StartCoroutine ("coShowDialogCelebration");
		}
	}

	private IEnumerator coShowDialogCelebration()
	{
		// justCompletedMilestone must be a valid index into both Milestones and
		// UIConfig.MilestoneConfig. If no custom clip is set, the last milestone falls back to the
		// cheer sound and the others to the daily-bonus sound. A set clip plays through a new
		// AudioSource added to the dialog.
		if (justCompletedMilestone == (Milestones.Count - 1))
		{
			if (QuestInfo.UIConfig.MilestoneConfig [justCompletedMilestone].MilestoneCompleteSound != null) 
			{
				AudioSource source = this.gameObject.AddComponent<AudioSource> ();
				source.playOnAwake = false;
				source.PlayOneShot (QuestInfo.UIConfig.MilestoneConfig [justCompletedMilestone].MilestoneCompleteSound);
			}
			else 
			{
				SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_welcome_cheer);
			}
		}
		else
		{
			if (QuestInfo.UIConfig.MilestoneConfig [justCompletedMilestone].MilestoneCompleteSound != null) 
			{
				AudioSource source = this.gameObject.AddComponent<AudioSource> ();
				source.playOnAwake = false;
				source.PlayOneShot (QuestInfo.UIConfig.MilestoneConfig [justCompletedMilestone].MilestoneCompleteSound);
			} 
			else 
			{
				SoundManager.GetInstance ().PlaySoundEffect ("main", SoundList.SFX_dailybonus_widow_appear);
			}
		}
		// The effects start only after the frame's completion animation has finished.
		yield return StartCoroutine (Milestones [justCompletedMilestone].coAnimateComplete ());

		// Three sparkles at fixed offsets around the milestone's chip stacks.
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones [justCompletedMilestone].ChipStacks.gameObject, new Vector3(120.0f, 140.0f, -15.0f));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones [justCompletedMilestone].ChipStacks.gameObject, new Vector3(-140.0f, 10.0f, -15.0f));
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones [justCompletedMilestone].ChipStacks.gameObject, new Vector3(80.0f, -110.0f, -15.0f));

		// when selecting the reward, make sure our reward object is in our symbols scene hierarchy
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ChipPurchaseEffect", Milestones [justCompletedMilestone].ChipStacks.gameObject, Vector3.zero, (effect) =>
		{
			// The callback stores the effect for OnAnimateOutComplete and moves it to the dialog
			// mask layer.
			chipRewardEffect = effect;

			CameraUtils.SetLayerRecursively(chipRewardEffect, CommonConfig.LAYER_INDEX_DIALOG_MASK);
		});


		rewardToDestroy = Milestones [justCompletedMilestone].RewardObject;

		// we want to move the child up to the parent so it doesn't get cleared with the symbol being destroyed, 
		// also when the reward celebration is done we'll clear it then
		rewardToDestroy.transform.parent = MetaControllers.GetInstance ().gameObject.transform;

		// Each chip stack, and then the reward parent, is registered with the celebration factory,
		// which runs the reward celebration after this dialog.
		foreach (ChipStackController cntrl in Milestones[justCompletedMilestone].ChipStacks.Stacks)
		{
			MetaControllers.GetInstance ().QuestController.CelebrationFactory.CurrentRewardObjects.Add (cntrl.gameObject);
		}

		MetaControllers.GetInstance ().QuestController.CelebrationFactory.CurrentRewardParentObject = rewardToDestroy;

		// When the factory keeps the alpha background, the dialog hands it over: it stops hiding
		// the mask and drops its own reference.
		if (MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepAlphaForCelebration())
		{
			shouldHideAlphaMask = false;
			MetaControllers.GetInstance ().QuestController.CelebrationFactory.AlphaBackground = tk2dSpriteAlphaMask;
			tk2dSpriteAlphaMask = null;

		}
	}

	protected override void LeftButtonPressed()
	{
		// Each button acts like a one-card drag. +CARD_OFFSET gives dragExtra 225, and 225 / 450 =
		// 0, so the step is exactly one card. The right button mirrors this.
		OnSliderEndDrag(slider, new Vector2(CARD_OFFSET, 0.0f));
	}
	
	protected override void RightButtonPressed()
	{
		OnSliderEndDrag(slider, new Vector2(-CARD_OFFSET, 0.0f));
	}
}
