/*
 * A slider dialog that explains progressive jackpots with a looping animated tutorial and lists
 * recent jackpot winners as horizontally scrolling cards. Awake finds every child object it needs
 * by its hierarchy path. SetupDialog then builds winner cards from a bundle prefab, sets the
 * slider bounds and the first bet text, and initializes the step-three subsymbol. Once the dialog
 * has animated in, coHelpSequence loops without end: it fakes bet-plus presses from bet level 5
 * until the minimum progressive bet is reached, then slides help section two in and back out. The
 * bet text meshes and both help sections are shared by setup and the tutorial loop, so whichever
 * writes last sets what is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Progressive Help Dialog will show a help section to explain progressive jackpots, followed by
/// a list of recent jackpot winners.
/// </summary>
public class SlotsProgressiveHelpDialog : SliderDialog
{
    /// <summary>
    /// Delays in seconds, passed to WaitForSeconds in the tutorial loop: a pause before each bet
    /// sequence and the time a fake press is held.
    /// </summary>
    protected const float INITIAL_TUTORIAL_HOLD_TIME = 0.25f;
    protected const float BET_BUTTON_TUTORIAL_HOLD_TIME = 0.15f;
    protected const float BET_BUTTON_TUTORIAL_INTERVAL_TIME = 0.85f;

    /// <summary>
    /// How long the activated jackpot state stays on screen before help section two flies in.
    /// </summary>
    protected const float TUTORIAL_END_TIME = 2f;

    protected const float HELP_SECTION_FLY_TIME = 0.5f;
    protected const float STEP3_TUTORIAL_TIME = 4f; //should be a multiple of HELP_SECTION_FLY_TIME.  time that step 3 is enabled before reseting the help sequence

    /// <summary>
    /// Spin button fill during the bet-raising phase; the loop restores it at the start of each
    /// pass.
    /// </summary>
    protected Color NORMAL_BUTTON_COLOR = new Color(126f / 255f, 1f, 0f, 1f);
    /// <summary>
    /// SetupDialog replaces this value with the caller's color, and the tutorial applies it once
    /// the target bet is reached.
    /// </summary>
    protected Color JACKPOT_BUTTON_COLOR = new Color(250f / 255f, 175f / 255f, 25f / 255f, 1f);

    private GameObject winnerSlider;

    private tk2dBaseSprite step2ButtonFill;
    private tk2dTextMesh step2ButtonText;
    private tk2dTextMesh step1Text;
    private GameObject step1GO;
    private SlotsProgressiveSubsymbol step3Symbol;

    private GameObject step1ButtonEffectActive;
    private GameObject step1ButtonEffectIdle;
    private GameObject step2ButtonEffectActive;

    private GameObject helpSection1GO;
    private GameObject helpSection2GO;

    /// <summary>
    /// Horizontal spacing of winner cards; it becomes CARD_OFFSET and sets the slider's paging
    /// offset.
    /// </summary>
    private float winnerObjectWidth = 420f;

    /// <summary>
    /// Rebuilt on each coSetupDialog run and holds only wins with a positive amount.
    /// </summary>
    public IList<ProgressiveWinner> Winners { get; private set; }

    protected override void Awake()
    {
        // Assigned before base.Awake, so the base initialization already sees these values.
        shouldCreateLeftRightButtons = false;
        shouldCreateDialogMask = false;

        base.Awake();

        //winnerSlider
        winnerSlider = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/RecentWinners/WinnersSlider/anchor/ui");

        //bet buttons
        step2ButtonFill = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepTwo/SpinButton/Fill").GetComponent<tk2dBaseSprite>();
        step2ButtonText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepTwo/SpinButton/amount").GetComponent<tk2dTextMesh>();
        step1Text = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepOne/BetBox/BetAmount/Text").GetComponent<tk2dTextMesh>();
        step1GO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepOne/BetBox/NP-betLinePlusButton");

        step1ButtonEffectActive = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepOne/BetBox/NP-betLinePlusButton/progressiveBetLineActive");
        step1ButtonEffectIdle = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepOne/BetBox/NP-betLinePlusButton/progressiveBetLineIdle");
        step2ButtonEffectActive = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1/StepTwo/SpinButton/progressiveSpinButtonEffect");

        // The two panels the tutorial alternates between: section one holds the bet steps and
        // section two holds the subsymbol.
        helpSection1GO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection1");
        helpSection2GO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection2");
        step3Symbol = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/HelpSection2/ProgressiveSubsymbol").GetComponent<SlotsProgressiveSubsymbol>();
    }

    public override void OnAnimateInComplete()
    {
        base.OnAnimateInComplete();
        // The tutorial starts only after the dialog has animated in. The coroutine has no exit, so
        // it runs until it is stopped along with this object.
        StartCoroutine(coHelpSequence());
    }

    protected override IEnumerator coCreateDialogMasks()
    {
        // The base masks are built first, then the body is hidden while its scale is set to one,
        // so the inner mask is measured against the full-size layout.
        yield return StartCoroutine(Base_SliderDialog_coCreateDialogMasks());

        bodyTransform.gameObject.SetActive(false);

        //Adjust scale back to 1;  will be hidden
        bodyTransform.localScale = Vector3.one;

        GameObject dialogMaskGO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/InnerContentArea/InnerTextBackground");

        DialogMask mask = dialogMaskGO.AddComponent<DialogMask>();
        yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.GAMEOBJECT, 4f, 4f, 0f, 0f));
        // Scale goes back to zero before the body is shown again, which returns it to the state it
        // was in before the mask was built.
        bodyTransform.localScale = Vector3.zero;
        bodyTransform.gameObject.SetActive(true);

    }

    /// <summary>
    /// The setup coroutine is started but not returned, so callers cannot wait for the cards or the
    /// subsymbol to be ready.
    /// </summary>
    public void SetupDialog(ProgressiveDataElement progressiveData, Color buttonColor)
    {
        JACKPOT_BUTTON_COLOR = buttonColor;

        StartCoroutine(coSetupDialog(progressiveData));
    }

    protected IEnumerator coSetupDialog(ProgressiveDataElement progressiveData)
    {
        Winners = new List<ProgressiveWinner>();

        //winners
        float xPos = -550f;
        // The first card sits at x = -550, and each later card is 420 further right: -550, -130,
        // 290, and so on.
        float yPos = 0;
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Meta/Progressives/ProgressiveWinnerObj", (prefab) =>
        {
            //Create the card GameObjects
            foreach (ProgressiveWin winEvent in progressiveData.GetSingleJackpotDataWrapper().WinEvents)
            {
                // Wins of zero or less get no card, so the number of cards can be smaller than the
                // number of WinEvents.
                if (winEvent.AmountWon > 0)
                {
                    GameObject o = Object.Instantiate(prefab);
                    // Cards are parented to the slider so that moving the slider moves all of them
                    // together.
                    o.transform.parent = winnerSlider.transform;

                    ProgressiveWinner winner = o.GetComponent<ProgressiveWinner>();
                    this.Winners.Add(winner);
                    winner.SetupWinner(winEvent.AppScopeID, winEvent.AmountWon);

                    o.transform.localScale = Vector3.one;
                    o.transform.localPosition = new Vector3(xPos, yPos, 0f);
                    xPos += 420f;

                    // cards is the base slider's list, and it drives the scroll bounds and the
                    // drag clamping below.
                    cards.Add(o);

                    // The layer is set on the whole hierarchy so the dialog mask can clip the
                    // cards.
                    Util.SetLayerRecursively(o, CommonConfig.LAYER_INDEX_DIALOG_MASK);
                }
            }
        });
        // The slider is offset to the current page; for example, cardIndex 2 gives x = 2 × -420 =
        // -840.
        winnerSlider.transform.localPosition = new Vector3(cardIndex * (-winnerObjectWidth), 0, -1); //Z is negative to make winnerSlider in front of dim and dialog print

        SetupSlider();

        int startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetCurrentBetAmount();
        int startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetCurrentBetPerLine();
        int targetBetAmount = MetaControllers.GetInstance().ProgressiveController.getCurrentProgressiveMinBet();

        // When the player's bet already meets the progressive minimum, the level-5 values are
        // shown instead, which matches the level the tutorial starts from.
        if (startingBetAmount >= targetBetAmount)
        {
            startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(5);
            startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetBetPerLineForBetLevel(5);
        }

        tk2dTextMeshUtils.SetText(step1Text, startingBetPerLine.ToString());
        tk2dTextMeshUtils.SetText(step2ButtonText, NumberFormatter.FormatNumber(startingBetAmount, NumberFormatter.FORMATTING.SPACE_IN_BETWEEN, 2));

        //reusing the subsymbol from the meta game
        yield return StartCoroutine(step3Symbol.coInitialize(SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveGameData.colorTop, SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveGameData.colorBottom, 300, SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData));

        // Execution reaches here only after the subsymbol has finished initializing.
        yield break;
    }

    protected void SetupSlider()
    {
        //Setup the Slider
        this.CARD_OFFSET = winnerObjectWidth;
        this.SLIDE_SPEED = 6.0f;
        this.PAGE_DRAG_THRESHOLD = 50.0f;
        UpdateSlider();

        // Three cards are treated as visible at once, so the scroll limit covers the rest; with 5
        // cards it is (5 - 3) × 420 = 840.
        slider.SetUIBounds(0f, 0f, (cards.Count - 3) * this.CARD_OFFSET, 0f);

    }

    protected override void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
    { 
        // A drag of half a card or less (210 units) leaves cardIndex unchanged and only snaps
        // back.
        if (Mathf.Abs(dragOffset.x) > this.CARD_OFFSET / 2f)
        {
            if (dragOffset.x > 0 && cardIndex > 0)
            {

                int incrementIndex = 1;
                // The first 210 units earn one step and each further full 420 adds one; a 700-unit
                // drag gives 1 + (700 - 210) / 420 = 1 + 1 = 2 pages.
                int addIndex = (int)(dragOffset.x - this.CARD_OFFSET / 2f);

                incrementIndex += addIndex / (int)this.CARD_OFFSET;

                // Clamps so a long drag stops at the first page instead of going below index 0.
                if (cardIndex - incrementIndex < 0)
                {
                    incrementIndex = cardIndex;
                }

                cardIndex -= incrementIndex;
            }
            else if (dragOffset.x < 0 && cardIndex < cards.Count - 3)
            {
                int incrementIndex = 1;
                int addIndex = (int)(Mathf.Abs(dragOffset.x) - this.CARD_OFFSET / 2f);

                incrementIndex += addIndex / (int)this.CARD_OFFSET;

                if (cardIndex + incrementIndex > cards.Count - 3)
                {
                    incrementIndex = cards.Count - 3 - cardIndex;
                }

                cardIndex += incrementIndex;
            }
        }

        // Called on every drag end, so the UI also updates when cardIndex did not change.
        UpdateUI(dragOffset);
    }

    // ************** Help Tutorial Sequence **************

    protected IEnumerator coHelpSequence()
    {
        int targetBetAmount = MetaControllers.GetInstance().ProgressiveController.getCurrentProgressiveMinBet();

        // The tutorial always starts from level 5, whatever the player's current bet.
        int startingBetLevel = 5;
        int startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(startingBetLevel);
        int startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetBetPerLineForBetLevel(startingBetLevel);

        tk2dTextMeshUtils.SetText(step2ButtonText, NumberFormatter.FormatNumber(startingBetAmount, NumberFormatter.FORMATTING.SPACE_IN_BETWEEN, 2));
        tk2dTextMeshUtils.SetText(step1Text, startingBetPerLine.ToString());

        helpSection2GO.SetActive(false);

        // Section two is parked two world widths to the right so it can fly in from off-screen.
        helpSection2GO.transform.position = new Vector3(ScreenUtils.WorldWidth * 2f, helpSection2GO.transform.position.y, helpSection2GO.transform.position.z);

        while (true)
        {
            step2ButtonFill.color = NORMAL_BUTTON_COLOR;

            yield return new WaitForSeconds(INITIAL_TUTORIAL_HOLD_TIME);

            int currentBetAmount = startingBetAmount;
            int iterationCounter = startingBetLevel;

            // Each pass fakes one bet-plus press and moves up one level. If the level-5 amount
            // already meets the target, no presses are shown.
            while (currentBetAmount < targetBetAmount)
            {
                yield return new WaitForSeconds(BET_BUTTON_TUTORIAL_INTERVAL_TIME);

                // Tweens the plus button's scale to 0.85 over 0.1 s to look like a press, and
                // waits for the tween to finish.
                GoTween buttonPress = step1GO.transform.scaleTo(.1f, BET_BUTTON_TUTORIAL_INTERVAL_TIME);
                yield return StartCoroutine(buttonPress.waitForCompletion());

                Vector3 pos = new Vector3(step1GO.transform.position.x, step1GO.transform.position.y, step1GO.transform.position.z - 10f);
                // The tap effect is offset 10 units toward the camera on z so it draws over the
                // button.
                EffectsManager.GetInstance().SmallEffectsCtrller.CreateTapEffectAtPosition(pos, 14);

                yield return new WaitForSeconds(BET_BUTTON_TUTORIAL_HOLD_TIME);

                GoTween buttonRelease = step1GO.transform.scaleTo(.1f, 1f);
                SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bet_increase, 1f, 0f, false, true, null, null);
                yield return StartCoroutine(buttonRelease.waitForCompletion());

                iterationCounter++;
                // The bet amount and bet per line are read from the controller for the new level,
                // and that amount ends the loop once it reaches the target.
                currentBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(iterationCounter);
                tk2dTextMeshUtils.SetText(step1Text, MetaControllers.GetInstance().ProgressiveController.GetBetPerLineForBetLevel(iterationCounter).ToString());
                tk2dTextMeshUtils.SetText(step2ButtonText, NumberFormatter.FormatNumber(currentBetAmount, NumberFormatter.FORMATTING.SPACE_IN_BETWEEN, 2));
            }

            // Swaps the button effects to show the progressive as activated; they are swapped back
            // after section one is hidden.
            step1ButtonEffectActive.SetActive(false);
            step1ButtonEffectIdle.SetActive(true);
            step2ButtonEffectActive.SetActive(true);

            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_activate, 1f, 0f, false, true, null, null);

            step2ButtonFill.color = JACKPOT_BUTTON_COLOR;

            yield return new WaitForSeconds(TUTORIAL_END_TIME);

            helpSection2GO.SetActive(true);

            yield return StartCoroutine(step3Symbol.coInitialize(SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveGameData.colorTop, SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveGameData.colorBottom, 0, SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData));

            // Both panels tween together with the same duration: section one leaves to three world
            // widths left while section two moves to local x = 0.
            helpSection1GO.transform.positionTo(HELP_SECTION_FLY_TIME, new Vector3(-ScreenUtils.WorldWidth * 3f, helpSection1GO.transform.position.y, helpSection1GO.transform.position.z)).easeType = GoEaseType.BounceIn;
            helpSection2GO.transform.localPositionTo(HELP_SECTION_FLY_TIME, new Vector3(0f, helpSection2GO.transform.localPosition.y, helpSection2GO.transform.localPosition.z)).easeType = GoEaseType.BounceIn;

            yield return new WaitForSeconds(HELP_SECTION_FLY_TIME);

            step3Symbol.showEffect(4);
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_index_05, 1f, .5f, false, true, null, null);
            // Section one is hidden before its texts, effects and position are reset, so none of
            // the reset is visible.
            helpSection1GO.SetActive(false);

            tk2dTextMeshUtils.SetText(step1Text, startingBetPerLine.ToString());
            tk2dTextMeshUtils.SetText(step2ButtonText, NumberFormatter.FormatNumber(startingBetAmount, NumberFormatter.FORMATTING.SPACE_IN_BETWEEN, 2));

            step1ButtonEffectActive.SetActive(true);
            step1ButtonEffectIdle.SetActive(false);
            step2ButtonEffectActive.SetActive(false);

            // Parked on the right so section one flies in from that side on the way back.
            helpSection1GO.transform.position = new Vector3(ScreenUtils.WorldWidth * 2f, helpSection1GO.transform.position.y, helpSection1GO.transform.position.z);

            yield return new WaitForSeconds(STEP3_TUTORIAL_TIME);

            helpSection1GO.SetActive(true);
            step2ButtonFill.color = NORMAL_BUTTON_COLOR;

            // The reverse of the earlier swap: section two leaves to the left and section one
            // returns to local x = 0.
            helpSection2GO.transform.positionTo(HELP_SECTION_FLY_TIME, new Vector3(-ScreenUtils.WorldWidth * 3f, helpSection2GO.transform.position.y, helpSection2GO.transform.position.z)).easeType = GoEaseType.BounceIn;
            helpSection1GO.transform.localPositionTo(HELP_SECTION_FLY_TIME, new Vector3(0f, helpSection1GO.transform.localPosition.y, helpSection1GO.transform.localPosition.z)).easeType = GoEaseType.BounceIn;

            step3Symbol.hideEffect();

            yield return new WaitForSeconds(HELP_SECTION_FLY_TIME);

            // Restores the parked, hidden state of section two that the loop started with, so the
            // next pass repeats cleanly.
            helpSection2GO.transform.position = new Vector3(ScreenUtils.WorldWidth * 2f, helpSection2GO.transform.position.y, helpSection2GO.transform.position.z);
            helpSection2GO.SetActive(false);
        }
    }

}
