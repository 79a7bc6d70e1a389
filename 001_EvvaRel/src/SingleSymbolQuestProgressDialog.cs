/*
 * Dialog that shows a single-symbol quest's progress. Awake looks up child controllers along fixed
 * prefab paths. SetupDialogForQuest must then bind a SymbolQuest: it fills the progress bar,
 * timer, artwork and three milestone slots, and Update refreshes the timer only once a quest is
 * bound. When a just-completed milestone index was passed, OnAnimateInComplete starts a
 * celebration that animates that milestone and attaches reward effects to its chip stacks.
 * OnAnimateOutComplete destroys those effects unless the quest controller's CelebrationFactory
 * keeps them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SingleSymbolQuestProgressDialog : Dialog 
{
	private ProgressBarController progressBar;
	private tk2dTextMesh questTimer;
	private CustomUIObjectController pinwheel;
	private CustomUIObjectController glow;
	private CustomUIObjectController symbolPlane;
	private CustomUIObjectController glowParticleGO;	
	private CustomUIObjectController background;	
	private CustomUIObjectController topHalfBg;	
	private CustomUIObjectController bottomHalfBg;	
	private CustomUIObjectController subheaderText;
	/// <summary>
	/// The Body/Background object that coCreateDialogMasks adds a DialogMask to.
	/// </summary>
	private GameObject dialogMaskObject;
	private SingleSymbolQuestUIConfig UIConfig;
	private tk2dTextMesh progressText;
	/// <summary>
	/// Set in the ChipPurchaseEffect callback in coShowDialogCelebration, and destroyed in
	/// OnAnimateOutComplete unless the celebration factory keeps reward objects.
	/// </summary>
	private GameObject chipRewardEffect;
	/// <summary>
	/// The just-completed milestone's ChipStacks after it is reparented under the QuestController.
	/// It is destroyed on animate-out under the same rule as chipRewardEffect.
	/// </summary>
	private GameObject RewardChipStacks;
	
	/// <summary>
	/// Holds the three controllers Milestone0 to Milestone2 in that order. SetupDialogForQuest
	/// pairs each one with QuestMilestones at the same index, so the quest needs at least three
	/// milestones.
	/// </summary>
	public IList<BasicMilestoneController> Milestones
	{
		get;
		private set;
	}
	
	public SymbolQuest QuestInfo
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		
		topHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/NP-backgroundTop").GetComponent<CustomUIObjectController>();
		bottomHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/NP-backgroundBottom").GetComponent<CustomUIObjectController>();
		background = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/Background-CustomUISprite/Background").GetComponent<CustomUIObjectController>();
		subheaderText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/subheader-CustomUIText/NP-messageText").GetComponent<CustomUIObjectController>();
		symbolPlane = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();
		pinwheel = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/Pinwheel-CustomUISprite/Pinwheel").GetComponent<CustomUIObjectController>();
		glow = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/Glow-CustomUISprite/Glow").GetComponent<CustomUIObjectController>();
		glowParticleGO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/ParticleGlow-CustomUIGameObject/ParticleGlow").GetComponent<CustomUIObjectController>();
		Milestones = new List<BasicMilestoneController>();
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/QuestProgress/Milestones/Milestone0").GetComponent<BasicMilestoneController>());
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/QuestProgress/Milestones/Milestone1").GetComponent<BasicMilestoneController>());
		Milestones.Add(GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/QuestProgress/Milestones/Milestone2").GetComponent<BasicMilestoneController>());
		progressBar = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/QuestProgress/ProgressBar").GetComponent<ProgressBarController>();		
		questTimer = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/TimerAlertBanner/AlertCountText").GetComponent<tk2dTextMesh>();
		progressText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/QuestProgress/ProgressBar/ProgressText").GetComponent<tk2dTextMesh>();
		dialogMaskObject = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background");
	}
	
	protected override void Update()
	{
		base.Update();

		// Skips timer refresh until SetupDialogForQuest has set QuestInfo, because
		// UpdateFormattedQuestTimer calls QuestInfo.IsQuestComplete.
		if (QuestInfo != null) {

			UpdateFormattedQuestTimer (MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft(string.Empty));  
		}
	}
	
	/// <summary>
	/// The bar value is the start of the segment for the completed count, plus that segment's width
	/// times the current milestone's ratio. With 1 completed and the current milestone at 10 of 20,
	/// it is 0.24 + 0.27 * 0.5 = 0.375. Counts above 3 reach the default case, leaving both values
	/// 0.
	/// </summary>
	void SetProgressMeter()
	{
		float adjustment = 0;
		float partial = 0;

		switch(QuestInfo.ssQuestProgress.CompletedMilestones)
		{
			case 0:
			{
				adjustment = 0f;
				partial = 0.24f;
				break;
			}
			case 1:
			{
				adjustment = 0.24f; //Offsetting 
				partial = 0.27f;
				break;
			}			
			case 2:
			{
				adjustment = 0.52f; //Offsetting 
				partial = 0.48f;
				break;
			}
			case 3:
			{
				adjustment = 1f; //Offsetting 
				partial = 1f;
				break;
			}			
			default:
				break;
		}	
		progressBar.SetProgressMeter(adjustment + (partial * QuestInfo.ssQuestProgress.CurrentMilestoneProgress()));
		// Shows the summed totals across all milestones, such as "30 of 120".
		tk2dTextMeshUtils.SetText(progressText, QuestInfo.ssQuestProgress.SymbolCount + " of " + QuestInfo.ssQuestProgress.SymbolGoal);
	}
	
	/// <summary>
	/// QuestInfo is assigned first because SetProgressMeter and UpdateFormattedQuestTimer read it.
	/// A justCompletedMilestone of -1 means none.
	/// </summary>
	public void SetupDialogForQuest (SymbolQuest quest, int justCompletedMilestone = -1)
	{
		QuestInfo = quest;
		
		// The quest's UIConfig must be a SingleSymbolQuestUIConfig; otherwise the as cast leaves
		// UIConfig null and the first SetupController call below throws.
		UIConfig = QuestInfo.UIConfig as SingleSymbolQuestUIConfig;
		
		SetTitle (false, QuestInfo.UIConfig.QuestTitle);		
		SetProgressMeter();
		
		this.justCompletedMilestone = justCompletedMilestone;
		UpdateFormattedQuestTimer(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft(string.Empty));
		
		int currentMilestoneIndex = QuestInfo.QuestProgress.CompletedMilestones;
		
		// When every milestone is complete, CompletedMilestones equals the count, so it is stepped
		// back to the last valid index, for example 3 of 3 becomes 2.
		if(currentMilestoneIndex == QuestInfo.QuestProgress.MilestoneProgress.Count)
		{
			currentMilestoneIndex--;
		}

		symbolPlane.SetupController(UIConfig.MainDialogTexture, "main", string.Empty);

		glowParticleGO.SetupController(UIConfig.DialogParticleGlow, "main", "insertSymbol/GlowSymbolDialog");

		pinwheel.SetupController(UIConfig.DialogRays, "main", "QuestAssets/rays");

		glow.SetupController(UIConfig.DialogGlow, "main", "QuestAssets/dialogBgGlow");
		
		topHalfBg.SetupController(UIConfig.DialogTopInsetGradient, "main", string.Empty);
		bottomHalfBg.SetupController(UIConfig.DialogBottomInsetGradient, "main", string.Empty);
		background.SetupController(UIConfig.DialogBG, "main", string.Empty);
		
		subheaderText.SetupController(UIConfig.SubHeaderText, "main", string.Empty);
		
		// Targets are summed so each slot shows a cumulative threshold: targets 10, 20 and 30
		// display as 10, 30 and 60.
		int symbolCount = 0;
		for(int i = 0; i < Milestones.Count; i++)
		{
			// The just-completed milestone gets false for its completed flag; OnAnimateInComplete
			// later runs its coAnimateComplete.
			if(justCompletedMilestone == i)
			{				
				SingleSymbolQuestMilestone ssqm = (SingleSymbolQuestMilestone)QuestInfo.QuestMilestones[i];
				symbolCount += ssqm.GoalTarget;
				Milestones[i].SetupMilestone(symbolCount, QuestInfo.QuestMilestones[i].PrizeAmount, QuestInfo.QuestMilestones[i].GetRewardName(), false);
			}
			else
			{				
				SingleSymbolQuestMilestone ssqm = (SingleSymbolQuestMilestone)QuestInfo.QuestMilestones[i];
				symbolCount += ssqm.GoalTarget;
				Milestones[i].SetupMilestone(symbolCount, ssqm.PrizeAmount, ssqm.GetRewardName(), QuestInfo.QuestProgress.MilestoneProgress[i]);
			}
		}

		// A just-completed milestone shows a Collect button. Otherwise a finished quest gets OK,
		// and in any other case the button is left as it is.
		if(justCompletedMilestone >= 0)
		{
			okButton.SetActive(true);
			okButtonComp.SetButtonText("Collect");
		}
		else if(quest.IsQuestComplete())
		{
			okButtonComp.SetButtonText("OK");
		}
	}
	
	/// <summary>
	/// Priority is completed, then expired, then the "ENDS IN:" countdown from the QuestController.
	/// The text is written to questTimer and also returned.
	/// </summary>
	protected string UpdateFormattedQuestTimer(System.TimeSpan timeLeft)
	{
		string formattedText = "ENDS IN: " + MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeftString(string.Empty);
		
		if (QuestInfo.IsQuestComplete())
		{
			formattedText = "QUEST COMPLETED";
		} 
		else if (!MetaControllers.GetInstance().QuestController.IsCurrentQuestActive(string.Empty))
		{
			formattedText = "QUEST EXPIRED";
		}
		
		tk2dTextMeshUtils.SetText(questTimer, formattedText);
		
		return formattedText;
	}
	
	public override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		if(justCompletedMilestone >= 0)
		{
			StartCoroutine("coShowDialogCelebration");
		}
	}

	/// <summary>
	/// The index of the milestone to celebrate, or -1 for none. It is set by SetupDialogForQuest
	/// and read after animate-in.
	/// </summary>
	int justCompletedMilestone = -1;

	/// <summary>
	/// Only the last slot falls back to the cheer sound; the others fall back to the window-appear
	/// sound. A configured MilestoneCompleteSound overrides either one and plays through an
	/// AudioSource newly added to the dialog on each call. The effects are attached only after the
	/// milestone animation finishes.
	/// </summary>
	IEnumerator coShowDialogCelebration()
	{
		if(justCompletedMilestone == Milestones.Count - 1)
		{
			if(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
			{
				AudioSource clip = this.gameObject.AddComponent<AudioSource>();
				clip.playOnAwake = false;
				clip.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_welcome_cheer, 0.5f, 0, false);
			}
		}
		else
		{
			if(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
			{
				AudioSource clip = this.gameObject.AddComponent<AudioSource>();
				clip.playOnAwake = false;
				clip.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_dailybonus_widow_appear, 0.5f, 0, false);
			}
		}
		yield return StartCoroutine(Milestones[justCompletedMilestone].coAnimateComplete(symbolPlane.gameObject));
		
		// Three ShiningStar effects at fixed offsets, plus a ChipPurchaseEffect, are attached to
		// that milestone's ChipStacks.
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones[justCompletedMilestone].ChipStacks, new Vector3(120f, 140f, -15f), null);
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones[justCompletedMilestone].ChipStacks, new Vector3(-140f, 10f, -15f), null);
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", Milestones[justCompletedMilestone].ChipStacks, new Vector3(80f, -110f, -15f), null);
		EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ChipPurchaseEffect", Milestones[justCompletedMilestone].ChipStacks, new Vector3(0f, 0f, 0f), (GameObject go) => 
			{
				chipRewardEffect = go;
				CameraUtils.SetLayerRecursively(chipRewardEffect, CommonConfig.LAYER_INDEX_DIALOG_MASK);
				Milestones[justCompletedMilestone].ChipStacks.transform.parent = MetaControllers.GetInstance().QuestController.transform;
				RewardChipStacks = Milestones[justCompletedMilestone].ChipStacks;
				if(MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepAlphaForCelebration())
				{
					shouldHideAlphaMask = false;
					MetaControllers.GetInstance().QuestController.CelebrationFactory.AlphaBackground = tk2dSpriteAlphaMask;
					tk2dSpriteAlphaMask = null;
				}
			});		
	}
	
	protected override IEnumerator coAnimateIn()
	{
		// The masks are built before the appear sound and the base scale-in animation.
		yield return StartCoroutine(coCreateDialogMasks());
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear, 0.5f, 0, false);
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}
	
	protected IEnumerator coCreateDialogMasks()
	{
		// The body stays inactive at full scale while the mask is created, then is reactivated at
		// zero scale for Base_Dialog_coAnimateIn.
		bodyTransform.gameObject.SetActive(false);
		bodyTransform.localScale = Vector3.one;
		
		DialogMask mask = dialogMaskObject.AddComponent<DialogMask>();
		yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.GAMEOBJECT));
		
		bodyTransform.localScale = Vector3.zero;
		bodyTransform.gameObject.SetActive(true);
	}

	protected override IEnumerator coAnimateOut()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish, 0.5f, 0, false);
			yield return StartCoroutine(Base_Dialog_coAnimateOut());
	}
	
	public override void OnAnimateOutComplete()
	{
		// The reward effect and chip stacks survive only when the CelebrationFactory asks to keep
		// the reward object. The base handler runs after this cleanup.
		if(!MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepRewardObject())
		{
			if(chipRewardEffect != null)
			{
				Destroy(chipRewardEffect);
			}
			if(RewardChipStacks != null)
			{
				Destroy(RewardChipStacks);
			}
		}
		base.OnAnimateOutComplete();
	}
}
