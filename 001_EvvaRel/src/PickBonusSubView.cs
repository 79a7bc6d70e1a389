/*
 * Lays out a 5-by-3 grid of pick cards on an anchored playfield and sends each card's selection to
 * OnCardSelected. It also handles the shared parts of a pick bonus: a delayed "KEEP PICKING!"
 * hint, an analytics pick event, which HUD items stay visible, and the timed exit back to the game
 * named by GameName. PrepareView builds the playfield before the base preparation runs, so the
 * cards exist once the view is prepared. Derived classes supply GameName and the prefabs, and may
 * override OnCardSelected and isGameOver.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DorveRo.Analytics;

public abstract class PickBonusSubView : SubViewController
{
    public const int xCards = 5;
    public const int yCards = 3;
    public const int spacing = 10;

    protected GameObject background;
    protected GameObject playField;

    protected int spinAmount = 0;

    protected int leftXOffset = 0;

    protected GameObject[] cards;

    public GameObject GameBackgroundPrefab; //Update in inspector for derived class
    public GameObject CardBackPrefab;

    /// <summary>
    /// Subtracted from the first row's Y position, which moves the whole grid down by this amount.
    /// </summary>
    protected int headerYOffset = 58;

    /// <summary>
    /// True while coShowHint is waiting, so showHint does not start a second hint coroutine during
    /// that time.
    /// </summary>
    protected bool hintingIsRunning;
    /// <summary>
    /// Time.time of the most recent pick; coShowHint measures its 6 second wait from this value.
    /// </summary>
    protected float lastPickTime;

    public abstract string GameName();

    public override IEnumerator PrepareView()
    {
        BuildPlayfield();

        yield return StartCoroutine(Base_ViewController_PrepareView());
    }

    public override void OnViewWillAppear()
    {
		EventManager.OnLockView(true);
		EventManager.OnSuppressPopup (true);
    }

    protected virtual void BuildPlayfield()
    {
        // Background and playfield are both anchored at the middle centre, so card positions are
        // offsets from the screen centre.
        background = InstantiateAndAnchorPrefab(GameBackgroundPrefab, NinePointAnchor.Location.MiddleCenter);

        playField = InstantiateAndAnchorPrefab(new GameObject("PickBonusMPF"), NinePointAnchor.Location.MiddleCenter);

        LayoutCards();
    }

    /// <summary>
    /// Card size comes from the PickBonusCard on the prefab, and each row is centred horizontally
    /// and shifted by leftXOffset. Cards are numbered row by row from the top left, so index i is
    /// at row i / 5, column i % 5.
    /// </summary>
    protected virtual void LayoutCards()
    {
        cards = new GameObject[xCards * yCards];

        PickBonusCard meter = this.CardBackPrefab.GetComponent<PickBonusCard>();

        float w = meter.cardWidth;
        float h = meter.cardHeight;

        float totalWidth = (w * PickBonusSubView.xCards) + (4 * PickBonusSubView.spacing);
        float totalHeight = (h * PickBonusSubView.yCards) + (PickBonusSubView.spacing * 2);

        // Example: with a card width of 100, totalWidth is 5*100 + 4*10 = 540, so X starts at -270
        // + 50 = -220 and steps by 110 to -110, 0, 110 and 220.
        float currX = -(totalWidth / 2) + (w / 2) + this.leftXOffset;
        float currY = (totalHeight / 2) - (w / 2) - this.headerYOffset;
        float currZ = -1;

        for (int i = 0; i < PickBonusSubView.xCards * PickBonusSubView.yCards; i++)
        {
            GameObject go = GameObjectUtils.AddAndPosition(this.CardBackPrefab, this.playField);
            go.transform.localPosition = new Vector3(currX, currY, currZ);
            go.transform.localScale = Vector3.one;
            currX += w + PickBonusSubView.spacing;

            // After every fifth card, X returns to the left edge, Y drops by one card height plus
            // spacing, and Z drops by 1, so each row sits one unit lower in Z than the row above.
            if ((i + 1) % PickBonusSubView.xCards == 0)
            {
                currX = -(totalWidth / 2) + (w / 2) + this.leftXOffset;
                currY -= h + PickBonusSubView.spacing;
                currZ--;
            }

            this.cards[i] = go;
            PickBonusCard card = go.GetComponent<PickBonusCard>();
            // Gives the card this view, the selection callback and its grid index.
            card.Initialize(this, OnCardSelected, i);
        }
    }

    protected virtual void dooberManyChips(Transform where, int howMany)
    {
        StartCoroutine(ResourceFlyOffManager.GetInstance().ResourceFlyoffMultiples(where, ResourceFlyOffManager.ResourceFlyOffType.Chip, howMany));
    }

    /// <summary>
    /// cards is only filled by LayoutCards, so this must be called after the playfield is built.
    /// </summary>
    protected void SetCardsInteractive(bool interactive)
    {
        foreach (GameObject cardObject in this.cards)
        {
            PickBonusCard card = cardObject.GetComponent<PickBonusCard>();
            card.SetInteractive(interactive);
        }
    }

    protected virtual void OnCardSelected(GameObject cardObject)
    {
        // Every pick restarts the idle-hint timer before the analytics event is sent.
        showHint();
        SendBIPickEvent();
    }

    /// <summary>
    /// Clears wheel effects and stamps the pick time. A hint coroutine is started only when none is
    /// waiting and the game is not over.
    /// </summary>
    protected void showHint()
    {
        EffectsManager.GetInstance().ClearWheelEffects();
        lastPickTime = Time.time;
        if (!hintingIsRunning && !isGameOver())
        {
            StartCoroutine(coShowHint());
        }
    }

    protected virtual IEnumerator coShowHint()
    {
        hintingIsRunning = true;
        // Because each pick moves lastPickTime forward, the hint appears only after 6 seconds with
        // no pick. Example: picks at 10 s and 14 s make the loop run until 20 s.
        while (Time.time - lastPickTime < 6.0f)
        {
            yield return null;
        }
        // The game may have ended during the wait, so it is checked again before the hint is
        // shown.
        if (!isGameOver())
        {
            EffectsManager.GetInstance().DisplayHintText("KEEP PICKING!");
        }
        hintingIsRunning = false;
    }

    /// <summary>
    /// Default result; derived views override it to stop hints once their game has finished.
    /// </summary>
    protected virtual bool isGameOver()
    {
        return false;
    }

    /// <summary>
    /// Waits 2 seconds and lets all effects clear before leaving the bonus for the game named by
    /// GameName.
    /// </summary>
    protected IEnumerator Base_PickBonusSubView_WaitAndLoadNextView()
    {
        yield return new WaitForSeconds(2.0f);
        yield return StartCoroutine(EffectsManager.GetInstance().coClearAllEffects());
        EventManager.OnTransitionToGame(this.GameName(), null, ViewTransition.Type.BONUSGAME_OUT);
    }

    protected virtual IEnumerator WaitAndLoadNextView()
    {
        yield return StartCoroutine(this.Base_PickBonusSubView_WaitAndLoadNextView());
    }

    /// <summary>
    /// Only the header bar, chips, loyalty and level items are visible; every other HUD type gets
    /// false.
    /// </summary>
    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
        bool isVisible = false;

        switch (type)
        {
          case MainViewHUDItem.Type.HEADERBAR:
          case MainViewHUDItem.Type.CHIPS:
          case MainViewHUDItem.Type.LOYALTY:
          case MainViewHUDItem.Type.LEVEL:
            isVisible = true;
            break;
        }

        return isVisible;
    }
    
    protected override bool OnBackButtonPressed()
    {
		return true;
    }

    /// <summary>
    /// Logs the common Toggle tracking event, with the bonus game name as st2 and "Pick" as st3.
    /// </summary>
    protected void SendBIPickEvent()
    {
        UniversalAnalyticsManager.Instance.LogEventWithParameters(
            ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Toggle),
            new Dictionary<string, string>(){
                {"st2", this.GameName()},  //adding struct 2 data for bonus GameName 
                {"st3", "Pick"}  // adding struct 3 data for wheel type Meter, Pick, Spin
            }
            );
    }
}
