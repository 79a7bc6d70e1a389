/*
 * Animates the full-screen transition into and out of a bonus game, using a set of background
 * items, a character sprite and a dialog bubble whose texts depend on whether TransitionType is
 * BONUSGAME_IN or BONUSGAME_OUT. The ViewTransition base drives it through PrepareToLoad, which
 * resets every element, adds a blocking mask, fills the texts, decides whether to offer sharing
 * and then plays the show animation. coEndTransition later runs PrepareToExit and then either
 * finishes at once or shows Share and Cancel buttons with a four-second auto-cancel. The hide
 * animation ends by destroying this transform's parent GameObject. The public Base_ coroutines let
 * subclasses that override the virtual steps still run the default sequence.
 */
using UnityEngine;
using System.Collections;
using DorveRo.Social;

public class BonusGameTransition : ViewTransition
{
    // Config

    private const float BACKGROUND_ITEM_SCALE_INTERVAL = 0.25f;
    private const float BACKGROUND_ITEM_SCALE_FACTOR_MIN = 0.75f;
    private const float BACKGROUND_ITEM_SCALE_FACTOR_MAX = 1.0f;
    /// <summary>
    /// Near-zero starting scale that background items are set to just before they are activated, so
    /// they appear to grow out of nothing.
    /// </summary>
    private static Vector3 BACKGROUND_ITEM_SCALE_MIN = Vector3.one * 0.01f;
    private const float CHARACTER_POSITION_INTERVAL = 0.4f;
    private const float CHARACTER_SCALE_INTERVAL = 0.4f;
    private const float CHARACTER_VISIBLE_XPOS = -600f;
    private const float DIALOG_BUBBLE_SCALE_INTERVAL = 0.4f;
    private static Vector3 DIALOG_BUBBLE_SCALE_MAX = new Vector3(0.75f, 0.75f, 1f);
    /// <summary>
    /// Message text style for each direction, applied by ConfigDialogBubbleMessageText; the IN and
    /// OUT scale values are protected so subclasses can reuse them.
    /// </summary>
    protected static Vector3 DIALOG_BUBBLE_MSG_SCALE_IN = new Vector3(0.5f, 0.5f, 1f);
    protected static Color DIALOG_BUBBLE_MSG_COLOR_TOP_IN = new Color(128f / 255f, 115f / 255f, 103f / 255f, 1f);
    protected static Color DIALOG_BUBBLE_MSG_COLOR_BOTTOM_IN = new Color(0f, 0f, 0f, 1f);
    protected static Vector3 DIALOG_BUBBLE_MSG_SCALE_OUT = new Vector3(0.6f, 0.6f, 1f);
    private static Color DIALOG_BUBBLE_MSG_COLOR_TOP_OUT = new Color(151f / 255f, 100f / 255f, 224f / 255f, 1f);
    private static Color DIALOG_BUBBLE_MSG_COLOR_BOTTOM_OUT = new Color(121f / 255f, 45f / 255f, 176f / 255f, 1f);
    private const float TRANSITION_IN_PAUSE_INTERVAL = 0.25f;
    private const float TRANSITION_OUT_PAUSE_INTERVAL = 0.25f;
    private static Vector3 ALPHA_MASK_POS = new Vector3(0f, 0f, -29f);

    /// <summary>
    /// Share UI references; when ShareRoot is assigned, UpdateShareStatus looks all three up again
    /// by path under DialogBubble/shareRoot.
    /// </summary>
    public GameObject ShareButton;
    public GameObject CancelButton;
    public GameObject ShareRoot;

    /// <summary>
    /// Recomputed by UpdateShareStatus during PrepareToLoad; when true, the exit path waits for
    /// Share or CancelShare instead of hiding straight away.
    /// </summary>
    public bool shouldShowShareButton;

    // Data
    protected string gameName;

    // References
    protected GameObject backgroundItems;
    protected GameObject character;
    protected GameObject dialogBubble;

    protected tk2dTextMesh dialogBubbleGameText;
    protected tk2dTextMesh dialogBubbleBonusText;
    protected tk2dTextMesh dialogBubbleMessageText;

    /// <summary>
    /// Latches the first Share or CancelShare call so only one exit coroutine ever starts, and this
    /// includes the delayed auto-cancel.
    /// </summary>
    bool HasPressed = false;

    /// <summary>
    /// Set as the last step of PrepareToExit; CoShare and CoCancelShare poll it every 0.2 s, so an
    /// early press cannot start the hide before the exit pause has run.
    /// </summary>
    public bool readyToExit = false;

    /// <summary>
    /// Caches children by fixed names, so the prefab must contain BackgroundItems, Character and
    /// DialogBubble, and the bubble must hold gameText, bonusText and messageText; if one is
    /// missing, Find returns null and the following dereference throws.
    /// </summary>
    protected virtual void Awake()
    {
        // Paired with the unsubscribe in EndTransition, so a session restart while this transition
        // is alive ends it.
        EventManager.SessionRestart += OnSessionRestart;
        backgroundItems = transform.Find("BackgroundItems").gameObject;
        character = transform.Find("Character").gameObject;
        dialogBubble = transform.Find("DialogBubble").gameObject;
        dialogBubbleGameText = dialogBubble.transform.Find("gameText").GetComponent<tk2dTextMesh>();
        dialogBubbleBonusText = dialogBubble.transform.Find("bonusText").GetComponent<tk2dTextMesh>();
        dialogBubbleMessageText = dialogBubble.transform.Find("messageText").GetComponent<tk2dTextMesh>();
        EffectsManager.GetInstance().ReattachAllDefaultChildren(this.gameObject);
    }

    /// <summary>
    /// Ends the transition with restartingSession set to true; EndTransition also removes this
    /// handler.
    /// </summary>
    private void OnSessionRestart() {
        this.EndTransition(true);
    }

    // Animations
    public IEnumerator Base_BonusGameTransition_coShowTransition()
    {
        // Runs after PrepareToLoad has deactivated every background item and zeroed the bubble.
        // Each item is reactivated at a tiny scale and tweened back to its own stored scale, the
        // character slides in, and the bubble grows. The two 0.4 s pauses keep the coroutine
        // running until the bubble tween has had time to finish.
        Transform child = null;
        for (int i = 0; i < backgroundItems.transform.childCount; i++)
        {
            // Grab Child
            child = backgroundItems.transform.GetChild(i);
            if (child == null)
            {
                continue;
            }

            // Store Child's Original Scale
            Vector3 originalScale = child.localScale;

            // Set Child to Invisible State
            child.localScale = BACKGROUND_ITEM_SCALE_MIN;

            // Show Child
            child.gameObject.SetActive(true);

            // Only even indices wait, and even a tiny WaitForSeconds resumes on a later frame, so
            // items start in pairs: 0 and 1 together, then 2 and 3 after the next resume, and so
            // on.
            if (i % 2 == 0)
            {
                // Stagger Item Animations
                float randomWaitTime = UnityEngine.Random.Range(0f, 0.000000002f);
                yield return new WaitForSeconds(randomWaitTime);
            }

            // Grow Child
            GoTween tweenBackgroundItem = child.transform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, originalScale, true);
            // Items grow over the configured DIALOG_SCALE_INTERVAL; BACKGROUND_ITEM_SCALE_INTERVAL
            // is only used by the hide.
            tweenBackgroundItem.easeType = GoEaseType.BackOut;
        }

        // Only x changes: the character moves linearly to CHARACTER_VISIBLE_XPOS over 0.4 s, at
        // the y set in PrepareToLoad. The tween is not awaited, so it overlaps the waits that
        // follow.
        GoTween tweenCharacter = character.transform.localPositionTo(CHARACTER_POSITION_INTERVAL, new Vector3(CHARACTER_VISIBLE_XPOS, character.transform.localPosition.y, character.transform.localPosition.z));
        tweenCharacter.easeType = GoEaseType.Linear;


        // The bubble is now active but still at the zero scale set in PrepareToLoad, so it stays
        // invisible through the 0.4 s pause before it grows to DIALOG_BUBBLE_SCALE_MAX.
        dialogBubble.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        // Grow Dialog Bubble
        GoTween tweenBubble = dialogBubble.transform.scaleTo(DIALOG_BUBBLE_SCALE_INTERVAL, DIALOG_BUBBLE_SCALE_MAX, true);
        tweenBubble.easeType = GoEaseType.BackOut;
        dialogBubble.SetActive(true);

        yield return new WaitForSeconds(0.4f);

    }

    /// <summary>
    /// Overridable show step, awaited at the end of PrepareToLoad; the default just runs the base
    /// sequence to completion.
    /// </summary>
    public virtual IEnumerator coShowTransition()
    {
        yield return StartCoroutine(Base_BonusGameTransition_coShowTransition());
    }

    /// <summary>
    /// Reverses the show. The character and bubble shrink to zero together, and after their 0.4 s
    /// interval the background items shrink with the same pairwise stagger. Once the items' 0.25 s
    /// interval has passed, the parent GameObject is destroyed, and this object goes with it as its
    /// child.
    /// </summary>
    public virtual IEnumerator coHideTransition()
    {
        // Shrink Character
        GoTween tweenCharacter = character.transform.scaleTo(CHARACTER_SCALE_INTERVAL, Vector3.zero);
        tweenCharacter.easeType = GoEaseType.BackIn;

        // Shrink Dialog Bubble
        GoTween tweenBubble = dialogBubble.transform.scaleTo(DIALOG_BUBBLE_SCALE_INTERVAL, Vector3.zero);
        tweenBubble.easeType = GoEaseType.BackIn;

        // Transition Pause
        yield return new WaitForSeconds(DIALOG_BUBBLE_SCALE_INTERVAL);

        // Items are handled in index order, so with the stagger they shrink in the same pairs they
        // grew in.
        for (int i = 0; i < backgroundItems.transform.childCount; i++)
        {
            // Grab Child
            Transform child = backgroundItems.transform.GetChild(i);

            // Randomize Animation Time Per Object
            if (i % 2 == 0)
            {
                // Stagger Item Animations
                float randomWaitTime = UnityEngine.Random.Range(0f, 0.000000002f);
                yield return new WaitForSeconds(randomWaitTime);
            }

            GoTween tween = child.transform.scaleTo(BACKGROUND_ITEM_SCALE_INTERVAL, Vector3.zero);
            tween.easeType = GoEaseType.BackIn;
        }

        // Gives the last item tweens their full interval before the destroy.
        yield return new WaitForSeconds(BACKGROUND_ITEM_SCALE_INTERVAL);

        // Destroy Self
        Destroy(base.transform.parent.gameObject);
    }

    // Accessors
    protected IEnumerator Base_BonusGameTransition_PrepareToLoad()
    {
        // Resets everything before it is shown: hides all background items and the bubble, parks
        // the character and ensures a blocking mask exists. It then fills the pose and the three
        // texts through the virtual hooks, computes share status and awaits coShowTransition. The
        // hooks run after the reset, so anything an override sets is not overwritten by it.
        Transform child = null;
        for (int i = 0; i < backgroundItems.transform.childCount; i++)
        {
            // Grab Child
            child = backgroundItems.transform.GetChild(i);
            if (child == null)
            {
                continue;
            }

            // Hide Child
            child.gameObject.SetActive(false);
        }

        // Hide Dialog Bubble
        dialogBubble.SetActive(false);

        // Reset Character Position
        Vector2 scaledResolution = CameraUtils.GetScaledResolution();
        // Sets the character's y to minus half the scaled screen height and keeps x and z; for a
        // scaled height of 1280 that gives y = -640.
        character.transform.localPosition = new Vector3(character.transform.localPosition.x, -(scaledResolution.y / 2f), character.transform.localPosition.z);

        // Hide Dialog Bubble
        dialogBubble.SetActive(false);
        // Zero scale is the starting point the show animation grows the bubble from.
        dialogBubble.transform.localScale = Vector3.zero;

        // Add Alpha Mask
        bool hasAlphaMask = false;
        // On the way out, a mask already under this transform named BlockingPanelTransition is
        // reused and repositioned; in every other case a new one is loaded.
        if (TransitionType == Type.BONUSGAME_OUT)
        {
            Transform maskObj = transform.Find("BlockingPanelTransition");
            if (maskObj != null)
            {
                maskObj.localPosition = ALPHA_MASK_POS;
                hasAlphaMask = true;
            }
        }
        if (!hasAlphaMask)
        {


            // The load is awaited; once the callback receives the prefab from the main bundle, it
            // is instantiated under this transform at ALPHA_MASK_POS.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/BlockingPanelTransition", delegate (GameObject prefab)
            {
                GameObject alphaMaskObj = Instantiate(prefab);
                alphaMaskObj.transform.parent = transform;
                alphaMaskObj.transform.localPosition = ALPHA_MASK_POS;
            });
        }

        // Set Character Pose
        SetCharacterPose();

        // Configure Dialog Bubble's Game Text
        ConfigDialogBubbleGameText();
        SetDialogBubbleGameText();

        // Configure Dialog Bubble's Bonus Text
        ConfigDialogBubbleBonusText();
        SetDialogBubbleBonusText();

        // Configure Dialog Bubble's Message Text
        ConfigDialogBubbleMessageText();
        SetDialogBubbleMessageText();

        // Must run during preparation because PrepareToExit and coEndTransition read the flag it
        // sets.
        UpdateShareStatus();

        yield return StartCoroutine(coShowTransition());
    }

    protected override IEnumerator PrepareToLoad()
    {
        yield return StartCoroutine(Base_BonusGameTransition_PrepareToLoad());
    }

    /// <summary>
    /// Public entry for the share choice; only the first call to either Share or CancelShare does
    /// anything.
    /// </summary>
    public void Share()
    {
        if (!HasPressed)
        {
            HasPressed = true;

            StartCoroutine(CoShare());

        }
    }

    public void CancelShare()
    {
        if (!HasPressed)
        {
            HasPressed = true;

            StartCoroutine(CoCancelShare());

        }
    }

    /// <summary>
    /// Waits for PrepareToExit to finish, hides, then completes through OnEnding and the IDLE
    /// state, the same ending the no-share path reaches in coEndTransition.
    /// </summary>
    protected IEnumerator CoCancelShare()
    {
        while (!readyToExit)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return StartCoroutine(coHideTransition());

        OnEnding();

        SetState(State.IDLE);
    }
    /// <summary>
    /// Follows the same sequence as CoCancelShare and is virtual so subclasses can change the share
    /// exit; the share post itself comes from the press handler that UpdateShareStatus attaches.
    /// </summary>
    public virtual IEnumerator CoShare()
    {
        while (!readyToExit)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return StartCoroutine(coHideTransition());

        OnEnding();

        SetState(State.IDLE);
    }


    /// <summary>
    /// Pauses 0.25 s for either bonus direction, with no pause for other types. It hides right away
    /// only when no share choice will be offered, and sets readyToExit last so the share coroutines
    /// never hide first.
    /// </summary>
    protected override IEnumerator PrepareToExit()
    {
        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                yield return new WaitForSeconds(TRANSITION_IN_PAUSE_INTERVAL);
                break;
            case Type.BONUSGAME_OUT:
                yield return new WaitForSeconds(TRANSITION_OUT_PAUSE_INTERVAL);
                break;
        }

        if (!shouldShowShareButton)
        {
            yield return StartCoroutine(coHideTransition());

        }
        readyToExit = true;
    }

    /// <summary>
    /// Removes the session-restart handler before the base ends the transition.
    /// </summary>
    public override void EndTransition(bool restartingSession)
    {
        EventManager.SessionRestart -= OnSessionRestart;
        base.EndTransition(restartingSession);
    }

    /// <summary>
    /// Waits one frame, enters ENDING and awaits PrepareToExit. It then either shows the share
    /// choice and returns, leaving completion to CoShare or CoCancelShare, or completes at once.
    /// </summary>
    public IEnumerator Base_BonusGameTransition_coEndTransition()
    {
        // Add a Wait To Ensure OnState goes properly, there's a bug where this doesn't happen instantly.
        yield return null;

        SetState(State.ENDING);

        yield return StartCoroutine(PrepareToExit());

        // Switches the share button from the deactivated look set in UpdateShareStatus to an
        // active one, then reveals Cancel.
        if (shouldShowShareButton)
        {
            GuiWidgetManager.GetInstance().EnableInput(true);

            ShareButton.GetComponent<ScalingButton>().ColorButtonDeactivated(false);
            // These message names match the names of this class's public Share and CancelShare
            // methods.
            ShareButton.GetComponent<ScalingButton>().messageName = "Share";
            CancelButton.GetComponent<ScalingButton>().messageName = "CancelShare";
            ShareButton.transform.Find("btnText").GetComponent<tk2dTextMesh>().text = "Share";
            ShareButton.transform.Find("btnText").GetComponent<tk2dTextMesh>().Commit();
            ShareButton.transform.Find("Base/Fill").GetComponent<GradientController>().SetGradient(GradientController.Direction.TopToBottom, new Color(0.05f, 0.33f, 0.02f), new Color(0.1f, 0.73f, 0.02f), true);
            CancelButton.SetActive(true);
            // If neither button is pressed within 4 s, CancelShare runs; if Share was pressed
            // first, HasPressed makes this call do nothing.
            StartCoroutine(CoCandelShareWait(4f));
        }
        else
        {
            OnEnding();

            SetState(State.IDLE);
        }
    }

    public override IEnumerator coEndTransition()
    {

        yield return StartCoroutine(Base_BonusGameTransition_coEndTransition());
    }


    // Setters
    protected virtual void SetCharacterPose()
    {
        // Only OUT changes the sprite, to the frame named Win; IN keeps the pose the prefab
        // already has.
        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                // Leave as default, idle pose
                break;
            case Type.BONUSGAME_OUT:
                tk2dSprite sprite = character.GetComponent<tk2dSprite>();
                sprite.SetSprite("Win");
                break;
        }
    }

    // Configuration
    protected virtual void ConfigDialogBubbleGameText()
    {
        // Nothing to do here
    }

    /// <summary>
    /// Sets placeholder text for IN and clears the text for OUT; it is virtual, so subclasses can
    /// supply the real game name.
    /// </summary>
    protected virtual void SetDialogBubbleGameText()
    {
        string dialogBubbleGameTextMessage = string.Empty;

        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                dialogBubbleGameTextMessage = "GAME NAME HERE";
                break;
            case Type.BONUSGAME_OUT:
                // Not Used In Base BonusGameTransition
                dialogBubbleGameTextMessage = string.Empty;
                break;
        }

        tk2dTextMeshUtils.SetText(dialogBubbleGameText, dialogBubbleGameTextMessage);
    }

    protected virtual void ConfigDialogBubbleBonusText()
    {
        // Nothing to do here
    }


    /// <summary>
    /// IN shows BONUS, and OUT shows BONUS COMPLETE! on two lines. For OUT the text is also raised
    /// 170 units from its current position, so each call moves it up another 170.
    /// </summary>
    protected virtual void SetDialogBubbleBonusText()
    {
        string dialogBubbleBonusTextMessage = string.Empty;

        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                dialogBubbleBonusTextMessage = "BONUS";
                break;
            case Type.BONUSGAME_OUT:
                dialogBubbleBonusTextMessage = "BONUS\nCOMPLETE!";

                dialogBubbleBonusText.transform.localPosition += new Vector3(0, 170f);
                break;
        }

        tk2dTextMeshUtils.SetText(dialogBubbleBonusText, dialogBubbleBonusTextMessage);
    }

    /// <summary>
    /// Applies scale and both text colours according to direction, then calls Commit so the mesh is
    /// rebuilt with them.
    /// </summary>
    protected virtual void ConfigDialogBubbleMessageText()
    {
        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                // Configure In Message
                dialogBubbleMessageText.scale = DIALOG_BUBBLE_MSG_SCALE_IN;
                dialogBubbleMessageText.color = DIALOG_BUBBLE_MSG_COLOR_TOP_IN;
                dialogBubbleMessageText.color2 = DIALOG_BUBBLE_MSG_COLOR_BOTTOM_IN;
                break;
            case Type.BONUSGAME_OUT:
                // Configure Out Message
                dialogBubbleMessageText.scale = DIALOG_BUBBLE_MSG_SCALE_OUT;
                dialogBubbleMessageText.color = DIALOG_BUBBLE_MSG_COLOR_TOP_OUT;
                dialogBubbleMessageText.color2 = DIALOG_BUBBLE_MSG_COLOR_BOTTOM_OUT;
                break;
        }
        dialogBubbleMessageText.Commit();
    }

    /// <summary>
    /// Starts from false, so IN, or an OUT win below the threshold, never shows the share choice.
    /// </summary>
    protected virtual void UpdateShareStatus()
    {
        shouldShowShareButton = false;

        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                break;
            case Type.BONUSGAME_OUT:
                long winnings = GameManagerBase.GetInstance().GetLastBonusGameWinnings();
                // Offers sharing only when the last bonus win is at least six times the last
                // wager, for example 3000 or more on a 500 wager, and the Facebook manager reports
                // a logged-in user with bonus-game sharing enabled.
                if (winnings >= GameManagerBase.GetInstance().GetLastWageredAmount() * 6
                    && DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn
                    && DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn
                    && DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsSharingBonusGame)
                {
                    shouldShowShareButton = true;
                    // Only when ShareRoot is assigned are the buttons looked up, Share greyed out,
                    // Cancel hidden and the root shown; the press handler reads gameName at press
                    // time and uses this winnings value.
                    if (ShareRoot != null)

                    {

                        ShareButton = transform.Find("DialogBubble/shareRoot/ShareButton").gameObject;
                        CancelButton = transform.Find("DialogBubble/shareRoot/CancelButton").gameObject;
                        ShareRoot = transform.Find("DialogBubble/shareRoot").gameObject;
                        ShareButton.GetComponent<ScalingButton>().ColorButtonDeactivated(true);
                        CancelButton.SetActive(false);
                        ShareRoot.SetActive(true);
                        ShareButton.GetComponent<BaseButton>().ButtonPressedEvent += (btn) =>
                        {
                            DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.ShareBonusGame(gameName, winnings, () => { PSLog.Log("Bonus jackpot shared on " + gameName, false, false); });
                        };
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Delay before auto-cancelling the share choice; it goes through CancelShare so the HasPressed
    /// latch still applies.
    /// </summary>
    protected IEnumerator CoCandelShareWait(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        CancelShare();
    }

    protected virtual void SetDialogBubbleMessageText()
    {
        string dialogBubbleMessageTextMessage = string.Empty;

        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                break;
            // Only OUT has a message, YOU WON! with the formatted last bonus winnings on a second
            // line; IN leaves the text empty.
            case Type.BONUSGAME_OUT:
                // Configure Winnings
                dialogBubbleMessageTextMessage = "YOU WON!\n" + NumberFormatter.FormatNumber(GameManagerBase.GetInstance().GetLastBonusGameWinnings());
                break;
        }
        tk2dTextMeshUtils.SetText(dialogBubbleMessageText, dialogBubbleMessageTextMessage);
    }

    /// <summary>
    /// Stored for the share call and its log line, which read it when the share button is pressed.
    /// </summary>
    public void SetGameName(string gameName)
    {
        this.gameName = gameName;
    }

}
