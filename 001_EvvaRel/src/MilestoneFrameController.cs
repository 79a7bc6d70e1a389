/*
 * Drives one milestone frame in a quest dialog. Awake caches the frame's child objects by path and
 * hides the lock, check mark and sparkles. SetupMilestoneController must then run to apply the
 * per-milestone config, progress and reward text, and the locked, highlighted or completed state.
 * coAnimateComplete plays the completion sequence: the reward moves and grows, the symbol dims and
 * a check mark pops in. All animation time comes from TimeManager's delta time, with the tweens
 * advanced by hand each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MilestoneFrameController : MonoBehaviour
{
    public bool Locked
    {
        get;
        protected set;
    }

    /// <summary>
    /// Set from the highlighted argument of SetupMilestoneController; like Locked, only this class
    /// or a subclass can change it.
    /// </summary>
    public bool Selected
    {
        get;
        protected set;    
    }

    public SingleSymbolQuestMilestone questMilestone
    {
        get;
        protected set;
    }

    protected GameObject lockObject;

    protected CustomUIObjectController subHeader;
    protected CustomUIObjectController insetFrame;
    protected CustomUIObjectController frame;
    protected CustomUIObjectController glow;
    protected CustomUIObjectController particle;
    protected CustomUIObjectController rays;
    protected CustomUIObjectController symbol;
    protected ProgressBarController progressBar;
    protected tk2dTextMesh progressText;
    protected tk2dSprite checkMark;
    protected ParticleSystem completeCheckFX;

    [HideInInspector]
    public ChipPileController ChipStacks;
    protected tk2dTextMesh chipRewardText;

    /// <summary>
    /// Public, but Awake overwrites any value assigned in the inspector with the child found by
    /// path.
    /// </summary>
    public GameObject RewardObject;

    protected MultiSymbolV1QuestUIConfig v1UIConfig;

    /// <summary>
    /// Each child is looked up by a fixed path under this object and used without a null check, so
    /// renaming or moving one in the prefab breaks setup. The lock, check mark and sparkles start
    /// hidden or stopped, so only setup or the completion animation reveals them.
    /// </summary>
    public virtual void Awake()
    {
        lockObject = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame/LockGO");
        lockObject.SetActive(false);
        RewardObject = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/Reward/RewardObject");

        insetFrame = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame").GetComponent<CustomUIObjectController>();
        subHeader = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/SubHeader").GetComponent<CustomUIObjectController>();
        frame = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame").GetComponent<CustomUIObjectController>();
        glow = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame/Glow-CustomUISprite/Glow").GetComponent<CustomUIObjectController>();
        particle = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame/Particle-CustomUIGameObject/Particle").GetComponent<CustomUIObjectController>();
        rays = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame/Rays-CustomUISprite/Rays").GetComponent<CustomUIObjectController>();
        symbol = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/insetFrame/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();
        progressBar = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/ProgressBar").GetComponent<ProgressBarController>();
        progressText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/ProgressBar/ProgressText").GetComponent<tk2dTextMesh>();
        checkMark = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/Reward/CheckMark").GetComponent<tk2dSprite>();
        checkMark.gameObject.SetActive(false);
        completeCheckFX = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/Reward/CheckMark/Sparkles").GetComponent<ParticleSystem>();
        completeCheckFX.Stop();
        ChipStacks = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/Reward/RewardObject/ChipStack").GetComponent<ChipPileController>();
        chipRewardText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Frame/Reward/RewardObject/RewardText").GetComponent<tk2dTextMesh>();
        
    }

    /// <summary>
    /// Every per-milestone lookup indexes DialogMilestoneConfigs by milestone.MilestoneIndex, so
    /// the config must hold an entry at that index. Locked takes precedence over highlighting: a
    /// locked frame shows the lock and never the check mark.
    /// </summary>
    public void SetupMilestoneController(SingleSymbolQuestMilestone milestone, MultiSymbolV1QuestUIConfig v1Config, bool highlighted, bool isLocked)
    {
        Locked = isLocked;

        questMilestone = milestone;
        v1UIConfig = v1Config;
        Selected = highlighted;

        subHeader.SetupController(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].SubHeader);

        CustomUIColor activeFrame = v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].ActiveFrame;
        CustomUIColor activeInsetFrame = v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].ActiveInsetFrame;

        // Unhighlighted frames use the inactive frame colors instead of the active ones.
        if (!highlighted)
        {
            activeFrame = v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].InactiveFrame;
            activeInsetFrame = v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].InactiveInsetFrame;
        }
            

        insetFrame.SetupController(activeInsetFrame);
        frame.SetupController(activeFrame);
        // Each default path is passed to every controller created for that part. Only a
        // CustomUIGameObject field among them loads from its path, and only when it has no prefab
        // set.
        glow.SetupController(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].Glow, defaultPath : "QuestAssets/dialogBgGlow");
        particle.SetupController(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].ParticleGlow, defaultPath : "insertSymbol/GlowSymbolDialogv2");
        rays.SetupController(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].Rays, defaultPath : "QuestAssets/rays");
        symbol.SetupController(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].Symbol);

        // Example: 3 accrued toward a target of 10 shows 3 of 10, and the bar below is filled to
        // 0.3.
        tk2dTextMeshUtils.SetText(progressText, milestone.GoalAccrued.ToString() + " of " + milestone.GoalTarget.ToString());
        
        tk2dTextMeshUtils.SetText(chipRewardText, NumberFormatter.FormatNumber(milestone.PrizeAmount, NumberFormatter.FORMATTING.SHORT, 2) + "\nCHIPS");

        // The cast forces float division. A GoalTarget of 0 gives Infinity, or NaN when nothing is
        // accrued, and the bar receives that value as is.
        float progress = milestone.GoalAccrued/(float)milestone.GoalTarget;

        progressBar.SetProgressMeter(progress);

        // The number of chip stacks shown comes from the milestone's config entry, not from the
        // prize amount.
        ChipStacks.SetupStacks(v1Config.DialogMilestoneConfigs[milestone.MilestoneIndex].NumberOfChipStacks);

        if (Locked)
        {
            LockMilestoneFrame();
        }
        else
        {
            // A highlighted, unlocked frame keeps its glow, rays and particle as the prefab has
            // them.
            if (!highlighted)
            {
                glow.gameObject.SetActive(false);
                rays.gameObject.SetActive(false);
                particle.gameObject.SetActive(false);

                // Only an exact match counts as complete, so an accrued value above the target
                // keeps the chips showing. A completed frame swaps the chip reward for the check
                // mark.
                if (milestone.GoalAccrued == milestone.GoalTarget)
                {
                    ChipStacks.gameObject.SetActive(false);
                    chipRewardText.gameObject.SetActive(false);
                    checkMark.gameObject.SetActive(true);
                }
            }
        }                           
    }

    /// <summary>
    /// Starts the chip move and grow tweens in parallel and waits a quarter second. It then dims
    /// the symbol, waits another quarter second and starts the half-second check-mark animation.
    /// The method ends as soon as that coroutine starts, so yielding on it does not wait for the
    /// check mark.
    /// </summary>
    public virtual IEnumerator coAnimateComplete()
    {
        StartCoroutine(coAnimateMoveChips());
        StartCoroutine(coAnimateGrowChips());


        float waitTime = 0;
        while (waitTime < 0.25f)
        {
            waitTime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        // The symbol must carry a SpriteRenderer, which the sprite controller removes when its
        // config has no image. Alpha becomes 80/255, about 0.31, and the color channels are kept.
        SpriteRenderer spriteRend = symbol.GetComponent<SpriteRenderer>();
        spriteRend.color = new Color(spriteRend.color.r, spriteRend.color.g, spriteRend.color.b, 80 / 255f);

        waitTime = 0;
        while (waitTime < 0.25f)
        {
            waitTime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        StartCoroutine(coAnimateCheckMark(.5f));
    }

    /// <summary>
    /// Shows the check mark and plays its sparkles. It then scales the mark to three times size
    /// over the first 75 percent of totalTime with a CircOut ease, and back to 1 over the last 25
    /// percent. With totalTime 0.5, that is 0.375 s up and 0.125 s down, starting from the mark's
    /// current scale.
    /// </summary>
    protected virtual IEnumerator coAnimateCheckMark(float totalTime)
    {
        checkMark.gameObject.SetActive(true);

        // Each call adds another UnpausableEffect component to the sparkles object.
        completeCheckFX.gameObject.AddComponent<UnpausableEffect>();


        completeCheckFX.Play();

        GoTween checkMarkScaleIn = checkMark.transform.scaleTo(totalTime * 0.75f, Vector3.one * 3f);
        checkMarkScaleIn.easeType = GoEaseType.CircOut;
        // Paused so the tween advances only through the update calls below, which use
        // TimeManager's delta time.
        checkMarkScaleIn.pause();

        // Steps the tween one frame at a time until its elapsed time reaches its duration.
        while (checkMarkScaleIn.totalElapsedTime < checkMarkScaleIn.totalDuration)
        {
            checkMarkScaleIn.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }

        if (checkMarkScaleIn != null)
            checkMarkScaleIn.destroy();

        GoTween checkMarkSettle = checkMark.transform.scaleTo(totalTime * 0.25f, Vector3.one);
        checkMarkSettle.easeType = GoEaseType.Linear;
        checkMarkSettle.pause();

        while (checkMarkSettle.totalElapsedTime < checkMarkSettle.totalDuration)
        {
            checkMarkSettle.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }

        if (checkMarkSettle != null)
            checkMarkSettle.destroy();
    }

    protected virtual IEnumerator coAnimateMoveChips()
    {
        // The target is the symbol's world position moved 100 units down on y and 10 lower on z.
        // Example: a symbol at (200, 50, 0) sends the reward to (200, -50, -10).
        Vector3 newPos = new Vector3(symbol.gameObject.transform.position.x, symbol.gameObject.transform.position.y-100, symbol.gameObject.transform.position.z-10);
        // Moves the whole reward object over 0.5 s with a BackInOut ease, which overshoots at both
        // ends.
        GoTween chipStackMove = RewardObject.transform.positionTo(0.5f, newPos);
        chipStackMove.easeType = GoEaseType.BackInOut;


        while (chipStackMove.totalElapsedTime < chipStackMove.totalDuration)
        {
            chipStackMove.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }

        if (chipStackMove != null)
            chipStackMove.destroy();
    }


    protected virtual IEnumerator coAnimateGrowChips()
    {
        // Grows the reward to 1.5 times on x and y over 0.45 s, with z kept at 1. Started together
        // with the move, it finishes just before the move does.
        GoTween chipStackGrow = RewardObject.transform.scaleTo(0.45f, new Vector3(1.5f, 1.5f, 1f));
        chipStackGrow.easeType = GoEaseType.Linear;
        chipStackGrow.pause();

        while (chipStackGrow.totalElapsedTime < chipStackGrow.totalDuration)
        {
            chipStackGrow.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }

        if (chipStackGrow != null)
            chipStackGrow.destroy();

    }

    /// <summary>
    /// Shows the lock and hides the three highlight effects; the chip reward and progress bar stay
    /// visible.
    /// </summary>
    protected void LockMilestoneFrame()
    {
        lockObject.SetActive(true);
        glow.gameObject.SetActive(false);
        rays.gameObject.SetActive(false);
        particle.gameObject.SetActive(false);
    }

}
