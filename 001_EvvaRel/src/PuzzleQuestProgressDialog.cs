/*
 * Drives the puzzle-quest progress dialog. It builds the dialog's art from the quest's
 * PuzzleQuestUIConfig, reveals one puzzle piece per completed milestone in a per-player shuffled
 * order, and shows the chips prize of the current or just-finished milestone. Awake gathers child
 * references by hierarchy path, and SetupDialogForQuest must then run before the dialog animates
 * in, because OnAnimateInComplete reads the justCompletedMilestone it stores. When a milestone has
 * just been completed, the celebration plays the piece and puzzle effects, flies and grows the
 * prize chips, and hands the chip objects to the quest CelebrationFactory. OnAnimateOutComplete
 * destroys those objects unless the factory asks to keep them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Dialog for one SymbolQuest; Milestones always holds exactly six piece slots, built in Awake.
/// </summary>
class PuzzleQuestProgressDialog : Dialog
{
    private tk2dTextMesh questTimer;
    public SymbolQuest QuestInfo { get; private set; }
    public IList<PuzzleQuestProgressMilestone> Milestones { get; private set; }
    private CustomUIObjectController topHalfBg;
    private CustomUIObjectController bottomHalfBg;
    private CustomUIObjectController background;
    private CustomUIObjectController character;
    private CustomUIObjectController customSubHeader;
    private CustomUIObjectController PuzzleImage;
    private CustomUIObjectController flankLeftController;
    private CustomUIObjectController flankRightController;
    private CustomUIObjectController frameTopController;
    private CustomUIObjectController frameBottomController;

    private CompUIEffectController PieceEffect;
    private CompUIEffectController PuzzleEffect;

    private CustomUIObjectController underglowColor;

    private tk2dTextMesh prizeTextMesh;
    private tk2dTextMesh prizeTextMeshShadowed;

    /// <summary>
    /// Index into the quest milestones, or -1 when the dialog only shows progress; a value of 0 or
    /// more switches on the celebration path and the "Collect" button.
    /// </summary>
    private int justCompletedMilestone = -1;
    /// <summary>
    /// coAnimateOut waits while this is false before animating the dialog out.
    /// </summary>
    private bool animationComplete = true;

    private ProgressBarController progressBar;
    private GameObject progressText;

    private GameObject prizeGO;
    private GameObject prizeGOShadowed;
    /// <summary>
    /// Prize chip pile; during the celebration it is moved under the MetaControllers object and
    /// recorded in rewardToDestroy.
    /// </summary>
    public GameObject ChipStacks;
    private GameObject ChipStacksShadowed;

    private GameObject effectPlacement;

    private GameObject PostcardFrameObject;

    private GameObject flankRight;

    /// <summary>
    /// Effect instance created by the ChipPurchaseEffect callback, destroyed in
    /// OnAnimateOutComplete unless the celebration factory keeps reward objects.
    /// </summary>
    private GameObject chipRewardEffect;
    private GameObject rewardToDestroy;

    /// <summary>
    /// Permutation of the piece numbers 1..6; entry k is the 1-based piece revealed by milestone
    /// index k, which is why every lookup subtracts 1.
    /// </summary>
    int[] unlockOrder;
    PuzzleQuestUIConfig UIConfig;

    /// <summary>
    /// Resolves every controller by a fixed child path, so renaming or moving nodes in the dialog's
    /// hierarchy breaks the lookups here.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        GameObject mainObject = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Base");

        flankLeftController = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/FlankLeft/[FlankLeft]").GetComponent<CustomUIObjectController>();
        flankRight = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/FlankRight");
        flankRightController = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/FlankRight/[FlankRight]").GetComponent<CustomUIObjectController>();
        frameTopController = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/FrameTop/[FrameTop]").GetComponent<CustomUIObjectController>();
        frameBottomController = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/FrameBottom/[FrameBottom]").GetComponent<CustomUIObjectController>();

        questTimer = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/TimerAlertBanner/AlertCountText").GetComponent<tk2dTextMesh>();
        topHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/[backgroundTop]").GetComponent<CustomUIObjectController>();
        bottomHalfBg = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/[backgroundBottom]").GetComponent<CustomUIObjectController>();
        character = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/UnlockArrow/Symbol/[Symbol]").GetComponent<CustomUIObjectController>();
        background = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Background/Background/[Background]").GetComponent<CustomUIObjectController>();
        customSubHeader = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/SubHeader/[Message]").GetComponent<CustomUIObjectController>();
        PuzzleImage = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/Puzzle/[Puzzle]").GetComponent<CustomUIObjectController>();

        progressBar = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/UnlockArrow/ProgressBar").GetComponent<ProgressBarController>();
        progressText = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/UnlockArrow/ProgressBar/ProgressText");

        prizeTextMesh = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/Prize/PrizeText").GetComponent<tk2dTextMesh>();
        prizeTextMeshShadowed = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/PrizeShadowed/PrizeText").GetComponent<tk2dTextMesh>();
        ChipStacks = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/Prize/Chips");
        ChipStacksShadowed = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/PrizeShadowed/Chips");
        prizeGO = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/Prize");
        prizeGOShadowed = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/QuestProgress/PrizeShadowed");
        effectPlacement = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/EffectPlacement");
        underglowColor = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame/underGlow").GetComponent<CustomUIObjectController>();

        PostcardFrameObject = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PostcardFrame");

        // The puzzle always has six piece slots, named "Peice1" to "Peice6" in the hierarchy with
        // that spelling.
        this.Milestones = new PuzzleQuestProgressMilestone[6];
        for (int i = 0; i < 6; i++)
        {
            PuzzleQuestProgressMilestone milestone = new PuzzleQuestProgressMilestone();
            milestone.obj = GameObjectUtils.GetChildGameObjectByName(mainObject, "InnerContentArea/PuzzlePeices/Peice" + (i + 1).ToString() + "/[Peice" + (i + 1).ToString() + "]");
            milestone.controller = milestone.obj.GetComponent<CustomUIObjectController>();
            Milestones[i] = milestone;
        }
    }

    /// <summary>
    /// Refreshes the timer text every frame once a quest is assigned, so the countdown and the
    /// expired state stay current.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (QuestInfo != null)
        {
            UpdateFormattedQuestTimer(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft());
        }
    }

    /// <summary>
    /// Pass justCompletedMilestone to play the reveal and collect flow for that milestone; the
    /// default of -1 only shows the current state.
    /// </summary>
    public void SetupDialogForQuest(SymbolQuest quest, int justCompletedMilestone = -1)
    {
        this.QuestInfo = quest;
        // The as-cast yields null for any other config type, and then only the title and progress
        // meter are set up.
        this.UIConfig = this.QuestInfo.UIConfig as PuzzleQuestUIConfig;
        SetTitle(false, QuestInfo.UIConfig.QuestTitle);
        SetProgressMeter();
        if (UIConfig != null)
        {
            // A missing bottom-frame image makes the bottom frame reuse the top sprite and be
            // flipped vertically further down; a missing right-flank image makes the right flank
            // reuse the left sprite, mirrored on x.
            bool flankMir = UIConfig.FrameBottom.Image.Image == null;
            bool borderMir = UIConfig.FlankingImageRight.Image.Image == null;
            if (flankMir)
            {
                frameBottomController.SetupController(UIConfig.FrameTopMirrored, "main");
            }
            else
            {
                frameBottomController.SetupController(UIConfig.FrameBottom, "main");
            }

            if (borderMir)
            {
                // Negative x scale mirrors the left flank art so it can serve as the right flank.
                flankRight.transform.localScale = new Vector3(-1, 1, 1);
                flankRightController.SetupController(UIConfig.FlankingImageLeftMirrored, "main");
            }
            else
            {
                flankRightController.SetupController(UIConfig.FlankingImageRight, "main");
            }
            topHalfBg.SetupController(UIConfig.TopColor, "main");
            bottomHalfBg.SetupController(UIConfig.BottomColor, "main");
            character.SetupController(UIConfig.Symbol, "main");
            background.SetupController(UIConfig.Background, "main");
            customSubHeader.SetupController(UIConfig.SubTitle, "main");
            frameTopController.SetupController(UIConfig.FrameTopMirrored, "main");
            flankLeftController.SetupController(UIConfig.FlankingImageLeftMirrored, "main");
            underglowColor.SetupController(UIConfig.UnderglowColor, "main");
            (underglowColor.GetComponent<SpriteRenderer>()).color = UIConfig.UnderglowColor.ObjectColor;
            // Negating the y scale turns the reused top frame upside down so it reads as a bottom
            // frame.
            if(flankMir)
            {
                Vector3 tempScale = frameBottomController.gameObject.transform.localScale;
                frameBottomController.gameObject.transform.localScale = new Vector3(tempScale.x, tempScale.y * -1, tempScale.z);
            }

            // Pairs slot i with Pieces[i], so Pieces needs at least six entries; all slots start
            // hidden and only completed ones are shown again below.
            int i = 0;
            foreach (PuzzleQuestProgressMilestone milestone in Milestones)
            {
                milestone.controller.SetupController(UIConfig.Pieces[i].Image, "main");
                milestone.chipStacks = UIConfig.Pieces[i].NumberOfChipStacks;
                milestone.obj.SetActive(false);
                i++;
            }

            // Must be computed before the slot reveal below, which indexes it by milestone count.
            unlockOrder = GetUnlockOrder();

            // The finished-puzzle art replaces the pieces only when all milestones are done, no
            // celebration is pending and a completed image exists; otherwise the back is shown
            // with the earned pieces on top.
            if (QuestInfo.ssQuestProgress.CompletedMilestones >= UIConfig.MilestoneConfig.Length && justCompletedMilestone == -1 && UIConfig.PuzzleComplete.Image.Image != null)
            {
                PuzzleImage.SetupController(UIConfig.PuzzleComplete, "main");
            }
            else
            {
                PuzzleImage.SetupController(UIConfig.PuzzleBack, "main");
                // Example: with unlockOrder {3,1,6,2,5,4} and 2 completed milestones, slots 2 and
                // 0 (pieces 3 and 1) become visible.
                for (int ip = 0; ip < QuestInfo.ssQuestProgress.CompletedMilestones; ip++)
                {
                    Milestones[unlockOrder[ip] - 1].obj.SetActive(true);
                }
            }

            if (QuestInfo.ssQuestProgress.CompletedMilestones >= UIConfig.MilestoneConfig.Length && justCompletedMilestone == -1 && PostcardFrameObject != null)
            {
                PostcardFrameObject.SetActive(false);
            }

            // The just-earned piece is hidden again so it only appears through the drop effect in
            // coAnimateComplete.
            if (justCompletedMilestone != -1)
            {
                Milestones[unlockOrder[justCompletedMilestone] - 1].obj.SetActive(false);
            }

            this.justCompletedMilestone = justCompletedMilestone;

            UpdateFormattedQuestTimer(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft());
            // temp selects the milestone whose prize is shown: the just-completed one when
            // celebrating, otherwise the quest's current milestone.
            int temp = QuestInfo.ssQuestProgress.CurrentMilestone();
            if (justCompletedMilestone != -1)
            {
                temp = justCompletedMilestone;
                // The shadowed copy shows the same chips and amount with a black-and-white shader,
                // staying behind as a grey placeholder while the coloured pile flies away.
                ChipPileController cpc = this.ChipStacksShadowed.GetComponent<ChipPileController>();
                cpc.SetupStacks(Milestones[temp].chipStacks);
                // Amount is formatted in short form with 2 as the third argument, followed by a
                // line break and "CHIPS".
                tk2dTextMeshUtils.SetText(prizeTextMeshShadowed, NumberFormatter.FormatNumber(QuestInfo.QuestMilestones[temp].PrizeAmount, NumberFormatter.FORMATTING.SHORT, 2) + "\nCHIPS");
                GameObjectUtils.SetShaderRecursivly(prizeGOShadowed.transform.FindChild("Chips").gameObject, "main", "Shaders/BlackAndWhite");
            }
            else
            {
                prizeGOShadowed.SetActive(false);
            }
            ChipPileController chipPile = this.ChipStacks.GetComponent<ChipPileController>();
            chipPile.SetupStacks(Milestones[temp].chipStacks);
            tk2dTextMeshUtils.SetText(prizeTextMesh, NumberFormatter.FormatNumber(QuestInfo.QuestMilestones[temp].PrizeAmount, NumberFormatter.FORMATTING.SHORT, 2) + "\nCHIPS");

            // While celebrating, the OK button is hidden; coAnimateComplete shows it again with
            // the "Collect" label once the animation has run.
            if (justCompletedMilestone >= 0 )
            {
                okButtonComp.SetButtonText("Collect");
                okButton.SetActive(false);
            }
            else if (quest.IsQuestComplete())
            {
                okButtonComp.SetButtonText("OK");
                GameObject postcardFrame = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Base/InnerContentArea/PostcardFrame");
                postcardFrame.SetActive(false);
                GameObject subHeader = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/SubHeader");
                subHeader.SetActive(false);
                GameObject timerAlertBanner = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Base/InnerContentArea/TimerAlertBanner");
                timerAlertBanner.SetActive(false);
                GameObject completedText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Base/InnerContentArea/CompletedText");
                completedText.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Builds the banner text from the quest controller's countdown string; a completed quest takes
    /// precedence over an expired one, and the chosen text is both shown and returned.
    /// </summary>
    protected string UpdateFormattedQuestTimer(TimeSpan timeLeft)
    {
        string finalQuestTimerString = "ENDS IN: " + MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeftString();
        if (QuestInfo.IsQuestComplete())
        {
            finalQuestTimerString = "QUEST COMPLETED";
        }
        else if (!MetaControllers.GetInstance().QuestController.IsCurrentQuestActive())
        {
            finalQuestTimerString = "QUEST EXPIRED";
        }
        tk2dTextMeshUtils.SetText(this.questTimer, finalQuestTimerString);
        return finalQuestTimerString;
    }

    /// <summary>
    /// Celebration only starts after the in-animation finishes; it is started by name through
    /// StartCoroutine.
    /// </summary>
    public override void OnAnimateInComplete()
    {
        base.OnAnimateInComplete();
        if (justCompletedMilestone >=0)
        {
            StartCoroutine("coShowDialogCelebration");
        }
    }

    /// <summary>
    /// Runs the full piece/puzzle/chips sequence first, then adds a star burst and three shining
    /// stars at fixed offsets around the chip pile.
    /// </summary>
    private IEnumerator coShowDialogCelebration()
    {
        yield return StartCoroutine(this.coAnimateComplete());
        EffectsManager.GetInstance().CreateAndAttachEffects("main",
            "Prefabs/Widgets/StarBurst",
            this.ChipStacks,
            new Vector3(0, 0, 0));
        EffectsManager.GetInstance().CreateAndAttachEffects("main",
           "Prefabs/Widgets/ShiningStar",
           this.ChipStacks,
           new Vector3(120.0f, 140.0f, -15.0f));
        EffectsManager.GetInstance().CreateAndAttachEffects("main",
           "Prefabs/Widgets/ShiningStar",
           this.ChipStacks,
           new Vector3(-140, 10, -15));
        EffectsManager.GetInstance().CreateAndAttachEffects("main",
           "Prefabs/Widgets/ShiningStar",
           this.ChipStacks,
           new Vector3(80, -110, -15));
        // The callback runs with the created effect and moves the chip pile out of the dialog,
        // under the MetaControllers object, so it is no longer a child of the dialog.
        EffectsManager.GetInstance().CreateAndAttachEffects("main",
                  "Prefabs/Widgets/ChipPurchaseEffect",
                  this.ChipStacks,
                  Vector3.zero,
                  delegate (GameObject go)
                  {
                      this.chipRewardEffect = go;
                      // Both the effect and the reparented chips are put on the dialog layer so
                      // the dialog camera keeps drawing them.
                      CameraUtils.SetLayerRecursively(this.chipRewardEffect, CommonConfig.LAYER_INDEX_DIALOG);
                      this.rewardToDestroy = this.ChipStacks.gameObject;
                      this.rewardToDestroy.transform.parent = MetaControllers.GetInstance().gameObject.transform;
                      CameraUtils.SetLayerRecursively(this.rewardToDestroy, CommonConfig.LAYER_INDEX_DIALOG);
                      
ChipPileController chipPileController = this.ChipStacks.GetComponent<ChipPileController>();
                      // Each chip stack is registered with the celebration factory, which also
                      // gets the pile as its parent object.
                      foreach (ChipStackController stackObject in chipPileController.Stacks)
                      {
                          MetaControllers.GetInstance().QuestController.CelebrationFactory.CurrentRewardObjects.Add(stackObject.gameObject);
                      }
                      MetaControllers.GetInstance().QuestController.CelebrationFactory.CurrentRewardParentObject = this.rewardToDestroy;
                      // When the factory keeps the alpha background, ownership of the mask passes
                      // to it: the dialog stops hiding it and drops its own reference.
                      if (MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepAlphaForCelebration())
                      {
                          this.shouldHideAlphaMask = false;
                          MetaControllers.GetInstance().QuestController.CelebrationFactory.AlphaBackground = tk2dSpriteAlphaMask;
                          this.tk2dSpriteAlphaMask = null;
                      }
                  }
            );
    }

    /// <summary>
    /// Fills the bar from the milestone progress and writes the "current" and "total" symbol counts
    /// into the left and right labels.
    /// </summary>
    private void SetProgressMeter()
    {
        this.progressBar.SetProgressMeter(QuestInfo.ssQuestProgress.CurrentMilestoneProgress());
        tk2dTextMesh progressSymbolCurrent = this.progressText.gameObject.transform.FindChild("ProgressTextL").gameObject.GetComponent<tk2dTextMesh>();
        tk2dTextMesh progressSymbolTotal = this.progressText.gameObject.transform.FindChild("ProgressTextR").gameObject.GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(progressSymbolCurrent, QuestInfo.ssQuestProgress.CurrentMilestoneSymbolProgress() + "");
        tk2dTextMeshUtils.SetText(progressSymbolTotal, QuestInfo.ssQuestProgress.CurrentMilestoneSymbolTotal() + "");
        // Shifts the label group by the width difference of the two texts; e.g. a left label 30
        // units wide and a right label 50 wide move the group 20 units to the left.
        Transform Temp =  progressSymbolCurrent.gameObject.transform.parent;
        Temp.localPosition += new Vector3(progressSymbolCurrent.GetComponent<Renderer>().bounds.size.x - progressSymbolTotal.GetComponent<Renderer>().bounds.size.x, 0);
    }

    /// <summary>
    /// Produces a piece order that is the same for the same account and quest on every call,
    /// because the random generator is seeded from them.
    /// </summary>
    int[] GetUnlockOrder()
    {
        // Seed is the sum of the character codes of the support code plus the quest's asset bundle
        // name, e.g. "AB" gives 65 + 66 = 131.
        string key = PlayerProgressManager.GetInstance().GetAccountSupportCode() + QuestInfo.GetAssetBundleName();
        int seed = 0;
        foreach(char temp in key)
        {
            seed += temp;
        }
        // Starting order before shuffling; each step only swaps two entries, so the result always
        // contains each piece number 1..6 exactly once.
        int[] output = new int[] { 1, 3, 6, 2, 5, 4 };
        System.Random rnd = new System.Random(seed);
        int ind = 0;
        // For each position i, swaps it with a random position in 0..5 drawn from the seeded
        // generator.
        for (int i = 0; i < output.Length; i++)
        {
            int temp = output[i];
            int randomIndex = rnd.Next(0, 6);
            output[i] = output[randomIndex];
            output[randomIndex] = temp;
            ind++;
        }
        return output;
    }


    /// <summary>
    /// Lifts the prize forward to z -100 and tweens it to 100 units above screen centre over 0.5 s
    /// with quad-in easing.
    /// </summary>
    protected virtual IEnumerator coAnimateMoveChips()
    {
        this.prizeGO.transform.localPosition = new Vector3(this.prizeGO.transform.localPosition.x, this.prizeGO.transform.localPosition.y, -100);
        Vector3 newPos = new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y + 100, -100);
        GoTween posMove = this.prizeGO.transform.positionTo(0.5f, newPos);

        posMove.easeType = GoEaseType.QuadIn;
        // The tween is advanced by hand with TimeManager's delta each frame until its elapsed time
        // reaches its duration, then destroyed.
        while (posMove.totalElapsedTime < posMove.totalDuration)
        {
            posMove.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }
        if (posMove != null)
        {
            posMove.destroy();
        }
    }

    /// <summary>
    /// Scales the prize to 1.5x on x and y over 0.45 s, linear.
    /// </summary>
    protected virtual IEnumerator coAnimateGrowChips()
    {
        GoTween growStack = this.prizeGO.transform.scaleTo(0.45f, new Vector3(1.5f, 1.5f, 1));

        growStack.easeType = GoEaseType.Linear;
        // Paused so that only the manual updates in the loop below move it forward.
        growStack.pause();
        while (growStack.totalElapsedTime < growStack.totalDuration)
        {
            growStack.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }
        if (growStack != null)
        {
            growStack.destroy();
        }
    }

    /// <summary>
    /// Plays the reveal for justCompletedMilestone and then the chip animation; it indexes
    /// MilestoneConfig with that value, so it needs it to be 0 or more, as OnAnimateInComplete
    /// ensures.
    /// </summary>
    protected virtual IEnumerator coAnimateComplete()
    {
        okButton.SetActive(false);
        float currentTime = 0f;

        if (justCompletedMilestone != -1)
        {
            // The unlock effect is placed at the effect anchor and shows the sprite of the piece
            // this milestone reveals.
            this.PieceEffect = this.effectPlacement.AddComponent<CompUIEffectController>();
            PieceEffect.Data = UIConfig.NewPuzzlePieceUnlock;
            if (PieceEffect.Data.effectRoot != null)
            {
                PieceEffect.Data.ReplaceSprite.Image = UIConfig.Pieces[unlockOrder[justCompletedMilestone] - 1].Image.Image.Image;
                PieceEffect.Create();
                PieceEffect.Apply();
            }
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_dailybonus_widow_appear, 1f, 0f, false, true, null, null);
            // Each wait adds fixedDeltaTime once per rendered frame, so it lasts waitTime /
            // fixedDeltaTime frames; e.g. waitTime 3 with a step of 0.02 is 150 frames.
            while (currentTime < UIConfig.NewPuzzlePieceUnlock.waitTime)
            {
                currentTime += Time.fixedDeltaTime;
                yield return null;
            }

            if (UIConfig.FlyFromUnlock)
            {
                // Target is the slot's parent position plus its grandparent's, both local, with z
                // set to -1.
                Vector3 positonTo = Milestones[unlockOrder[justCompletedMilestone] - 1].obj.transform.parent.localPosition + Milestones[unlockOrder[justCompletedMilestone] - 1].obj.transform.parent.parent.localPosition;
                Vector3 newPos = new Vector3(positonTo.x, positonTo.y, -1);
                GoTween posMove = PieceEffect.gameObject.transform.localPositionTo(0.5f, newPos);

                posMove.easeType = GoEaseType.QuadIn;
                while (posMove.totalElapsedTime < posMove.totalDuration)
                {
                    posMove.update(TimeManager.GetInstance().DeltaTime);
                    yield return null;
                }
                currentTime = 0f;
                while (currentTime < 0.25f)
                {
                    currentTime += Time.fixedDeltaTime;
                    yield return null;
                }
            }
            // The unlock effect is hidden and a drop effect is added on the slot's parent, so the
            // piece lands in place.
            this.PieceEffect.gameObject.SetActive(false);
            this.PieceEffect = Milestones[unlockOrder[justCompletedMilestone] - 1].obj.transform.parent.gameObject.AddComponent<CompUIEffectController>();
            PieceEffect.Data = UIConfig.NewPuzzlePieceDrop;
            if (PieceEffect.Data.effectRoot != null)
            {
                PieceEffect.Data.ReplaceSprite.Image = UIConfig.Pieces[unlockOrder[justCompletedMilestone] - 1].Image.Image.Image;
                PieceEffect.Create();
                PieceEffect.Apply();
                // The spawned drop effect child is moved to the piece's configured offset so it
                // lines up with the slot art.
                Transform childPieceEffect = this.PieceEffect.transform.FindChild("PeiceEffect(Clone)");
                if (childPieceEffect != null && UIConfig != null && UIConfig.Pieces[unlockOrder[justCompletedMilestone] - 1] != null && UIConfig.Pieces[unlockOrder[justCompletedMilestone] - 1].Image != null)
                {
                    childPieceEffect.localPosition = UIConfig.Pieces[unlockOrder[justCompletedMilestone] - 1].Image.Position.Offset;
                }
            }
            currentTime = 0f;
            while (currentTime < UIConfig.NewPuzzlePieceDrop.waitTime)
            {
                currentTime += Time.fixedDeltaTime;
                yield return null;
            }
        }
        // On the last milestone, waits one more drop interval, then plays the full-puzzle effect
        // on the puzzle image's parent with z reset to 0.
        if (justCompletedMilestone == UIConfig.MilestoneConfig.Length - 1)
        {
            float puzzlePieceDropTime = UIConfig.NewPuzzlePieceDrop.waitTime;
            while (puzzlePieceDropTime > 0)
            {
                puzzlePieceDropTime -= Time.fixedDeltaTime;
                yield return null;
            }
            this.PuzzleEffect = PuzzleImage.gameObject.transform.parent.gameObject.AddComponent<CompUIEffectController>();
            PuzzleEffect.Data = UIConfig.FullPuzzleComplete;
            if (PuzzleEffect.Data.effectRoot != null)
            {
                PuzzleEffect.Data.ReplaceSprite.Image = UIConfig.PuzzleComplete.Image.Image;
                PuzzleEffect.Create();
                PuzzleEffect.Apply();
                PuzzleEffect.transform.localPosition = new Vector3(PuzzleEffect.transform.localPosition.x, PuzzleEffect.transform.localPosition.y, 0);
            }
            currentTime = 0f;
            Debug.Log(UIConfig.FullPuzzleComplete.waitTime);
            while (currentTime < UIConfig.FullPuzzleComplete.waitTime)
            {
                currentTime += Time.fixedDeltaTime;
                yield return null;
            }
        }
        // Sound choice: a milestone's own clip plays through a new AudioSource when configured;
        // otherwise the sixth slot gets the cheer and other milestones get the window-appear
        // effect.
        if (justCompletedMilestone == Milestones.Count - 1)
        {
            if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
            {
                AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_welcome_cheer, 0.5f, 0f, false, true, null, null);
            }
        }
        else if (QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound != null)
        {
            AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.PlayOneShot(QuestInfo.UIConfig.MilestoneConfig[justCompletedMilestone].MilestoneCompleteSound);
        }
        else
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_dailybonus_widow_appear, 0.5f, 0f, false, true, null, null);
        }
        // The move runs alongside the grow; the sequence continues once the grow finishes.
        this.StartCoroutine(this.coAnimateMoveChips());
        yield return this.StartCoroutine(this.coAnimateGrowChips());
        currentTime = 0f;
        // Holds for about 1.25 seconds worth of fixed steps before the OK/Collect button returns.
        while (currentTime < 1.25)
        {
            currentTime += UnityEngine.Time.fixedDeltaTime;
            yield return null;
        }
        okButton.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Reward objects were moved out of the dialog, so they are destroyed here unless the
    /// celebration factory keeps them for later use.
    /// </summary>
    public override void OnAnimateOutComplete()
    {
        if (!MetaControllers.GetInstance().QuestController.CelebrationFactory.ShouldKeepRewardObject())
        {
            if (this.chipRewardEffect != null)
            {
                Destroy(this.chipRewardEffect);
            }
            if (this.rewardToDestroy != null)
            {
                Destroy(rewardToDestroy);
            }
        }
        base.OnAnimateOutComplete();
    }

    protected override IEnumerator coAnimateIn()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear, 0.5f, 0f, false, true, null, null);
        yield return StartCoroutine(Base_Dialog_coAnimateIn());
    }

    /// <summary>
    /// Waits for animationComplete before playing the vanish sound and the base out-animation.
    /// </summary>
    protected override IEnumerator coAnimateOut()
    {
        while (!animationComplete)
        {
            yield return null;
        }
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish, 0.5f, 0f, false, true, null, null);
        yield return StartCoroutine(Base_Dialog_coAnimateOut());
    }
}
