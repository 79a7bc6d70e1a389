/*
 * Drives one milestone display: a "COLLECT" target text, a chip prize with optional reward text,
 * and a check mark with sparkles. Awake caches the child objects by path and resets the state.
 * SetupMilestone must come next to fill the texts and show either the prize or the check mark.
 * coAnimateComplete plays the completion: it starts the chip move and grow coroutines side by
 * side, waits about 0.25 s, hides the given icon, waits about 0.25 s again, then starts the
 * check-mark pop. Every tween is created paused and stepped by hand with TimeManager's DeltaTime,
 * so these animations follow that clock rather than Unity's own tween updates.
 */
using System.Collections;
using UnityEngine;

public class BasicMilestoneController : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Hidden from the Inspector because Awake always overwrites it with the "Prize/Chips" child;
    /// the move and grow coroutines tween this object.
    /// </summary>
    [HideInInspector]
    public GameObject ChipStacks = null;
    public int SymbolCollectionTarget { get; private set; } 
    public int ChipReward { get; private set; } 
    public bool MilestoneCompleted { get; private set; }
    private tk2dSprite checkMark;
    private tk2dTextMesh targetMilestone;
    private tk2dTextMesh chipRewardText;
    private GameObject prizeGO;
    private ParticleSystem completeCheckFX;
    #endregion

    #region Mono Functions
    private void Awake()
    {
        // The prefab must contain the children "CheckMark", "TargetText", "Prize", "Prize/Chips"
        // and "CheckMark/Sparkles", because GetComponent is called straight on these lookups; only
        // "Prize/PrizeText" is checked first.
        checkMark = GameObjectUtils.GetChildGameObjectByName(gameObject, "CheckMark").GetComponent<tk2dSprite>();
        targetMilestone = GameObjectUtils.GetChildGameObjectByName(gameObject, "TargetText").GetComponent<tk2dTextMesh>();
        prizeGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "Prize");
        ChipStacks = GameObjectUtils.GetChildGameObjectByName(gameObject, "Prize/Chips");
        completeCheckFX = GameObjectUtils.GetChildGameObjectByName(gameObject, "CheckMark/Sparkles").GetComponent<ParticleSystem>();
        // The sparkles are stopped so they only play from coAnimateCheckMark.
        completeCheckFX.Stop();

        // chipRewardText stays null when there is no PrizeText child, and every later use checks
        // for that.
        if(GameObjectUtils.GetChildGameObjectByName(gameObject, "Prize/PrizeText") != null)
        {
            chipRewardText = GameObjectUtils.GetChildGameObjectByName(gameObject, "Prize/PrizeText").GetComponent<tk2dTextMesh>();            
        }          

        SymbolCollectionTarget = 0;
        MilestoneCompleted = false;
        ChipReward = 0;
    }

    private void Start()
    {
    }

    private void Update() 
    {
    }
    #endregion

    /// <summary>
    /// Example: target 50, reward 25000 and rewardName "CHIPS" give "COLLECT\n50" and, when
    /// PrizeText exists, the reward in NumberFormatter's SHORT form with "\nCHIPS" on a second
    /// line; a null rewardName drops that second line.
    /// </summary>
    public void SetupMilestone(int symbolCollectTarget, int chipReward, string rewardName, bool alreadyComplete)
    {
        SymbolCollectionTarget = symbolCollectTarget;
        ChipReward = chipReward;
        MilestoneCompleted = alreadyComplete;
        tk2dTextMeshUtils.SetText(targetMilestone, "COLLECT\n" + SymbolCollectionTarget);
        if(chipRewardText != null)
        {
            if(rewardName != null)
            {
                tk2dTextMeshUtils.SetText(chipRewardText, NumberFormatter.FormatNumber(ChipReward, NumberFormatter.FORMATTING.SHORT) + "\n" + rewardName);
            }
            else
            {
                tk2dTextMeshUtils.SetText(chipRewardText, NumberFormatter.FormatNumber(ChipReward, NumberFormatter.FORMATTING.SHORT));
            }
        }
        
        // A milestone that is already complete shows only the check mark, and an open one shows
        // only the prize; the sparkles stay stopped either way.
        if(MilestoneCompleted)
        {
            prizeGO.SetActive(false);
            checkMark.gameObject.SetActive(true);
            completeCheckFX.Stop();
        }
        else
        {
            prizeGO.SetActive(true);
            checkMark.gameObject.SetActive(false);
            completeCheckFX.Stop();            
        }
    }

    /// <summary>
    /// Brings the prize back after SetupMilestone hid it for a completed milestone; nothing happens
    /// if it is already active.
    /// </summary>
    public void ShowPrize()
    {
        if(!prizeGO.activeSelf)
        {
            prizeGO.SetActive(true);
        }
    }

    /// <summary>
    /// MilestoneCompleted is set before any waiting, so callers see the new state at once. The two
    /// chip coroutines each take 0.45 s and run beside this one. Icon must not be null. Each wait
    /// loop ends on the first frame where the summed deltas reach 0.25 s, so at a steady 1/60 s
    /// delta that is 15 frames.
    /// </summary>
    public virtual IEnumerator coAnimateComplete(GameObject Icon)
    {        
        MilestoneCompleted = true;
        StartCoroutine(coAnimateMoveChips());
        StartCoroutine(coAnimateGrowChips());
        float waittime = 0.0f;
        while(waittime < 0.25f)
        {
            waittime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }
        Icon.SetActive(false);
        waittime = 0.0f;
        while(waittime < 0.25f)
        {
            waittime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }        
        // The check mark runs as its own coroutine and is not awaited, so a caller yielding on
        // this coroutine resumes before the check mark finishes.
        StartCoroutine(coAnimateCheckMark());
    }

    /// <summary>
    /// The check mark grows to scale 3 over 0.35 s with QuintOut easing, then shrinks back to the
    /// scale it had on entry over 0.15 s linear, for 0.5 s in total. With no check mark the
    /// coroutine just waits one frame.
    /// </summary>
    public virtual IEnumerator coAnimateCheckMark()
    {
        if(checkMark != null)
        {              
            var StartScale = checkMark.transform.localScale;
            checkMark.gameObject.SetActive(true);
            // UnpausableEffect is added to the sparkles right before they play.
            completeCheckFX.gameObject.AddComponent<UnpausableEffect>();
            completeCheckFX.Play();           
            GoTween scaleTween = checkMark.transform.scaleTo(0.35f, Vector3.one * 3, false);
            scaleTween.easeType = GoEaseType.QuintOut;     
            // The tween is paused so it only moves through the manual update calls in the loop
            // below.
            scaleTween.pause();            
            while (scaleTween.totalElapsedTime < scaleTween.totalDuration)
            {                
                scaleTween.update(TimeManager.GetInstance().DeltaTime);
                yield return null;
            }            
            if (scaleTween != null)
            {
                // The first tween is destroyed before the second one is made on the same
                // transform.
                scaleTween.destroy();          
            }
            // StartScale was captured before the first tween started, so the check mark returns to
            // its original size.
            scaleTween = checkMark.transform.scaleTo(0.15f, StartScale, false);
            scaleTween.easeType = GoEaseType.Linear;     
            scaleTween.pause();
            while (scaleTween.totalElapsedTime < scaleTween.totalDuration)
            {                
                scaleTween.update(TimeManager.GetInstance().DeltaTime);
                yield return null;
            }
            if (scaleTween != null)
            {
                scaleTween.destroy();          
            }
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// The chip stack moves to screen centre at z -100 and the reward text to screen centre at z
    /// -250, both over 0.45 s with ExpoOut easing. The loop stops on the chip tween's elapsed time,
    /// and both tweens have the same duration, so they end together.
    /// </summary>
    protected virtual IEnumerator coAnimateMoveChips()
    {      
        Vector3 newPos = new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y, -100.0f);        
        GoTween posMove = ChipStacks.transform.positionTo(0.45f, newPos, false);
        posMove.easeType = GoEaseType.ExpoOut;
        posMove.pause();                        
        newPos = new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y, -250.0f);                
        GoTween textMove = null;
        if (chipRewardText != null)
        {
            textMove = chipRewardText.transform.positionTo(0.45f, newPos, false);
            textMove.easeType = GoEaseType.ExpoOut;
            textMove.pause();
        }
        while (posMove.totalElapsedTime < posMove.totalDuration)
        {
            if (textMove != null)
            {
                textMove.update(TimeManager.GetInstance().DeltaTime);
            }
            posMove.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }
        if (posMove != null)
        {
            posMove.destroy();
        }    
        if (textMove != null)
        {
            textMove.destroy();
        }            
    }

    protected virtual IEnumerator coAnimateGrowChips()
    {
        // The chips grow to 2.5 on x and y while z stays at 1. The reward text grows to 2 on all
        // three axes. Both tweens last 0.45 s and advance by the same delta each frame.
        Vector3 newScale = new Vector3(2.5f, 2.5f, 1.0f);            
        GoTween growStack = ChipStacks.transform.scaleTo(0.45f, newScale);        
        growStack.easeType = GoEaseType.Linear;
        growStack.pause();                
        newScale = new Vector3(2f, 2f, 2f);         
        GoTween growText = null;
        if (chipRewardText != null)
        {
            growText = chipRewardText.transform.scaleTo(0.45f, newScale);
            growText.easeType = GoEaseType.Linear;
            growText.pause();
        }
        while (growStack.totalElapsedTime < growStack.totalDuration)
        {
            growStack.update(TimeManager.GetInstance().DeltaTime);
            if (growText != null)
            {
                growText.update(TimeManager.GetInstance().DeltaTime);
            }
            yield return null;            
        }    
        if (growStack != null)
        {            
            growStack.destroy();          
        }                
        if (growText != null)
        {
            growText.destroy();
        }
    }
}
