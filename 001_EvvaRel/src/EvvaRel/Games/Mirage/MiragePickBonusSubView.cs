/*
 * Runs the Mirage pick bonus. PrepareView fills three prize queues from the game metadata:
 * upcoming outcomes, the history of earlier picks and the outcomes for cards never picked. It then
 * builds the counters and card playfield and replays any history when a bonus is resumed. Each
 * card tap takes the next upcoming outcome whatever card was chosen, replaces pickState with new
 * picks-left and chip totals, reports the pick to the server and animates the reveal. When picks
 * run out, endGame reveals the remaining cards from the unpicked queue, records the winnings and
 * passes through the celebration and analytics to the base view's next-view loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.Mirage
{
    public class MiragePickBonusSubView : PickBonusSubView
    {

        public GameObject RevealChipsTextPrefab;
        public GameObject RevealMorePicksTextPrefab;
        public GameObject RevealChipsDarkTextPrefab;
        public GameObject RevealMorePicksDarkTextPrefab;
        public GameObject ChipTotalPrefab;
        public GameObject PicksLeftPrefab;
        public GameObject numIncreaseEffectPrefab;
        public GameObject ScrimPrefab;

        /// <summary>
        /// Picks a fresh bonus starts with; HandleRecovery also starts its count from here before
        /// replaying history.
        /// </summary>
        private const int startingPicks = 5;
        private const float threeQuartersXPos = 840f;
        private GameObject picksLeftContainer;
        private tk2dTextMesh numPicksLeftText;
        private tk2dTextMesh wordagePicksLeftText;
        private GameObject chipTotalContainer;
        private RollUpTextField chipTotalText;
        private GameObject scrimInstance;
        /// <summary>
        /// Current picks left and chip total; it is replaced by a new PickState after every pick
        /// rather than changed in place.
        /// </summary>
        private PickState pickState;
        private PickBonusState state;
        /// <summary>
        /// Upcoming outcomes in server order; each tap consumes the head, so the prize does not
        /// depend on which card is tapped.
        /// </summary>
        private DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue prizes;
        /// <summary>
        /// Earlier picks, emptied by HandleRecovery while it rebuilds the board.
        /// </summary>
        private DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue prizesPast;
        /// <summary>
        /// Outcomes shown on the still-hidden cards at the end, consumed in the order of the cards
        /// list.
        /// </summary>
        private DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue prizesUnpicked;

        /// <summary>
        /// Adds the shared "main" bundle and this game's configured bundle to whatever the base
        /// class needs.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> dependentBundles = base.GetBundleDependencies();
            dependentBundles.AddRange(
                new List<string>() { "main", ConfigManager.Config.GetBundleForGame(GameName()) }
            );

            return dependentBundles;
        }

        public override string GameName()
        {
            return "Mirage";
        }

        public override IEnumerator PrepareView()
        {
            var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            state = metaData.PickBonusState;
            // All three queues come from the pick bonus state carried in the game metadata.
            prizes = new DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue().fromFutureData(state.ChipPicksFuture);
            prizesPast = new DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue().fromPastData(state.ChipPicksWinHistory);
            prizesUnpicked = new DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.PrizeQueue().fromFutureData(state.ChipPicksUnpicked);

            BuildPlayfield();

            // Cards exist only after BuildMPF has finished, and HandleRecovery looks them up by
            // index, so this wait must come first.
            yield return StartCoroutine(BuildMPF());

            InitializationHasCompleted();
            yield return null;

            // True only when pick history exists; in that case HandleRecovery has already set
            // pickState.
            bool recoveryComplete = HandleRecovery();

            if (recoveryComplete == true)
            {
                // History exists but no upcoming prizes remain, so the bonus was already used up.
                // A final empty pick is sent with the game-ending flag and MoneyLeft, and the end
                // sequence runs at once.
                if(prizes.Count == 0)
                {
                    DotNetMobileServer.GetInstance().Mirage_PickBonus_Pick(new int[]{}, true, state.MoneyLeft, (BonusGameResultDTO pickResult) => {
                        TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common);
                    }, () => {});

                    StartCoroutine(endGame());
                }
                else
                {
                    showHint();
                }
                
            }
            else
            {
                // No history means a fresh game: five picks and zero chips.
                pickState = new PickState(startingPicks, 0);
            }
        }

        /// <summary>
        /// Replays every history entry. It finds the card whose CardIndex equals pastIndex, shows
        /// its prize text, collapses and deactivates the card, then re-derives the totals. For
        /// example, history (2, 500 chips, 0 picks) then (4, 0 chips, 3 picks) gives picks 5 - 1 -
        /// 1 + 3 = 6 and chips 500.
        /// </summary>
        private bool HandleRecovery()
        {
            if (prizesPast.Count > 0)
            {
                int picksLeft = startingPicks;
                int chipTotal = 0;

                while (prizesPast.Count > 0)
                {
                    var prize = prizesPast.Dequeue();

                    // First throws InvalidOperationException if no card has a matching index.
                    var cardObject = cards.First(x => x.GetComponent<MiragePickBonusCard>().CardIndex == prize.pastIndex);
                    var cardComp = cardObject.GetComponent<MiragePickBonusCard>();
                    revealPrize(prize, cardComp.gameObject);

                    // Zero x and y scale hides the card face, matching where the tap animation in
                    // coCardSelected ends.
                    cardComp.cardCenter.transform.localScale = new Vector3(0, 0, 1);
                    cardComp.SetInteractive(false);
                    cardComp.Deactivate();


                    // Every pick costs one pick, and a positive numPicks adds extra picks back.
                    // Chip values are truncated to int.
                    picksLeft -= 1;
                    if(prize.numPicks > 0)
                    {
                        picksLeft += (int)prize.numPicks;
                    }
                    chipTotal += (int)prize.numChips;
                }
                pickState = new PickState(picksLeft, chipTotal);

                refreshPicksLeftText(picksLeft);
                chipTotalText.SetRollUpTarget(chipTotal, false);
                return true;
            }        
            return false;
        }

        /// <summary>
        /// Looks up the chip total text inside the background rather than in a separate container,
        /// sets the two-zeros short format and resets it to zero.
        /// </summary>
        private void prepareTotalUI(GameObject prefab)
        {
            chipTotalText = background.transform.Find("ChipTotal/Number").GetComponent<RollUpTextField>();
            chipTotalText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            chipTotalText.SetRollUpTarget(0, false);
        }

        /// <summary>
        /// Creates the background and both counters. The picks-left counter starts at startingPicks
        /// and double scale near the screen centre, ready for PlayOpeningAnimation to shrink and
        /// move it.
        /// </summary>
        protected override void BuildPlayfield()
        {
            //Inits the BG, loads in the bg prefab, position
            background = InstantiateAndAnchorPrefab(GameBackgroundPrefab, NinePointAnchor.Location.MiddleCenter);
            background.transform.localPosition = new Vector3(0, 0, 15);

            //Instantiating the pick amount UI
            picksLeftContainer = InstantiateAndAnchorPrefab(PicksLeftPrefab, NinePointAnchor.Location.LowerCenter);
            numPicksLeftText = picksLeftContainer.transform.Find("Number").GetComponent<tk2dTextMesh>();
            wordagePicksLeftText = picksLeftContainer.transform.Find("Wordage").GetComponent<tk2dTextMesh>();
            refreshPicksLeftText(startingPicks);
            picksLeftContainer.transform.position = viewAnchors.middleCenter.transform.position + new Vector3(-234f, 0f, 0f);
            picksLeftContainer.transform.localScale = new Vector3(2, 2, 2);
            // Adds to the offset set two lines above, so the counter ends 464 units left of the
            // middle anchor.
            picksLeftContainer.transform.position += new Vector3(-230f, 0, 0);

            //Instantiating the bonus total UI
            chipTotalContainer = InstantiateAndAnchorPrefab(ChipTotalPrefab, NinePointAnchor.Location.LowerCenter);
            chipTotalText = chipTotalContainer.transform.Find("Number").GetComponent<RollUpTextField>();
            chipTotalText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            chipTotalText.SetRollUpTarget(0, false);
            // Starting spot for the chip total; PlayOpeningAnimation later slides it to 63 units
            // above the lower anchor.
            chipTotalContainer.transform.localPosition = new Vector3(610f, -100f, 0);


        }

        /// <summary>
        /// Loads the MPF prefab from the Mirage bundle. The callback builds the playfield, lays out
        /// the cards and puts the scrim 10 units in front, and it leaves the cards non-interactive
        /// until the opening animation re-enables them.
        /// </summary>
        protected IEnumerator BuildMPF()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "Prefabs/MPF/MPF", delegate(GameObject prefab)
            {
                playField = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 50f));
                LayoutCards();
                playField.transform.localPosition = new Vector3(0, 0, 15);
                scrimInstance = GameObjectUtils.AddAndPosition(ScrimPrefab, playField);
                scrimInstance.transform.Translate(new Vector3(0f, 0f, -10f));
                SetCardsInteractive(false);
            }, false, false, false);
        }

        /// <summary>
        /// After a 3 s pause it shrinks the picks-left counter from double to normal scale while
        /// flying it along a Bezier curve set from the view anchors. It then bounces the counter up
        /// 100 and back, then up 40 and back (0.15, 0.15, 0.09 and 0.09 s). The chip total slides
        /// in, the scrim fades out, the base class flips the cards and only then do taps work.
        /// </summary>
        public override IEnumerator PlayOpeningAnimation()
        {


            yield return new WaitForSeconds(3f);
            //move pick left UI elements
            picksLeftContainer.transform.scaleTo(.4f, new Vector3(1f, 1f, 1f), false);
            yield return StartCoroutine(BezierCurve.BezierAnimation(picksLeftContainer, 0.4f, new Vector3(viewAnchors.middleCenter.transform.position.x - 823f, viewAnchors.lowerCenter.transform.position.y + 63f, picksLeftContainer.transform.position.z), new Vector3(viewAnchors.middleCenter.transform.position.x - 30f, picksLeftContainer.transform.position.y + 300f, picksLeftContainer.transform.position.z), new Vector3(viewAnchors.middleCenter.transform.position.x - 870f, picksLeftContainer.transform.position.y + 300f, picksLeftContainer.transform.position.z), new BezierCurve.EasingDelegate(GoEaseCubic.EaseIn)));


            picksLeftContainer.transform.positionTo(0.15f, new Vector3(picksLeftContainer.transform.position.x, picksLeftContainer.transform.position.y + 100f, picksLeftContainer.transform.position.z), false).easeType = GoEaseType.CubicOut;
            yield return new WaitForSeconds(0.15f);
            picksLeftContainer.transform.positionTo(0.15f, new Vector3(picksLeftContainer.transform.position.x, picksLeftContainer.transform.position.y - 100f, picksLeftContainer.transform.position.z), false).easeType = GoEaseType.CubicIn;
            yield return new WaitForSeconds(0.15f);
            picksLeftContainer.transform.positionTo(0.09f, new Vector3(picksLeftContainer.transform.position.x, picksLeftContainer.transform.position.y + 40f, picksLeftContainer.transform.position.z), false).easeType = GoEaseType.CubicOut;
            yield return new WaitForSeconds(0.09f);
            picksLeftContainer.transform.positionTo(0.09f, new Vector3(picksLeftContainer.transform.position.x, picksLeftContainer.transform.position.y - 40f, picksLeftContainer.transform.position.z), false).easeType = GoEaseType.CubicIn;
            yield return new WaitForSeconds(0.09f);

            chipTotalContainer.transform.positionTo(0.23f, new Vector3(chipTotalContainer.transform.position.x, viewAnchors.lowerCenter.gameObject.transform.position.y + 63f, chipTotalContainer.transform.position.z), false).easeType = GoEaseType.CubicIn;


            // Not yielded, so the scrim fade runs alongside the card flip.
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimInstance.GetComponent<tk2dBaseSprite>(),0f,0.3f));

            //cards flip up here
            yield return StartCoroutine(base.Base_SubViewController_PlayOpeningAnimation());

            SetCardsInteractive(true);

        }
        // --------------- card click handling --------------
        protected override void OnCardSelected(GameObject cardObject)
        {
            // Snapshot of the totals before this pick; pickState itself is only replaced at the
            // end of the method.
            PickState iterating = pickState;
            // allow only single card selection
            base.OnCardSelected(cardObject);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Mirage"), SoundList.SFX_mirage_bonus_ballpop, 0.5f, 0f, false, true, null, null);

            MiragePickBonusCard card = cardObject.GetComponent<MiragePickBonusCard>();


            bool endingGame = false;
            decimal endingMoneyLeft = 0;
            // Dequeue throws InvalidOperationException if no upcoming prizes are left.
            var balancedPrize = prizes.Dequeue();

            // The counter first shows the count minus this pick. For example, with 3 left and a +2
            // prize it shows 2 now, pickState becomes 4, and coCardSelected later shows 4.
            int newPicks = iterating.picksLeft - 1;
            refreshPicksLeftText(newPicks);

            //Add new picks to the pool straight away, so it shows correctly in the UI
            newPicks += (int)balancedPrize.numPicks;

            // Chips are truncated to int before being added.
            int newTotalChips = iterating.chipsTotal + (int)balancedPrize.numChips;

            // Tested after extra picks are added, so a last pick that wins more picks keeps the
            // game going.
            if (gameOver(newPicks))
            {
                endingGame = true;
                // MoneyLeft is sent only with the final pick; earlier picks send 0.
                endingMoneyLeft = state.MoneyLeft;
            }

            // The result is only used to fire common DTO events, and the failure callback does
            // nothing; the shown outcome comes from the local queue.
            DotNetMobileServer.GetInstance().Mirage_PickBonus_Pick(new int[]{card.CardIndex}, endingGame, endingMoneyLeft, (BonusGameResultDTO pickResult) => {
                TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common);
            }, () => {});

            // Started before pickState is replaced, but its first step waits a frame, so it reads
            // the new totals set below.
            StartCoroutine(coCardSelected(cardObject, balancedPrize));

            if (gameOver(newPicks))
            {
                // Runs in parallel with the reveal; its 0.6 s wait outlasts the 0.5 s card
                // animation.
                StartCoroutine(endGame());
            }
            pickState = new PickState(newPicks, newTotalChips);
        }

        /// <summary>
        /// Squashes the card face to 0.7, grows it to 1.2, bursts particles and collapses it to
        /// zero. It then writes the prize text and refreshes both counters from pickState.
        /// </summary>
        IEnumerator coCardSelected(GameObject cardObject, MiragePickPrize prize)
        {
            MiragePickBonusCard cardComp = cardObject.GetComponent<MiragePickBonusCard>();
            yield return null;

            cardComp.cardCenter.transform.scaleTo(0.2f, new Vector3(0.7f, 0.7f, 1), false).easeType = GoEaseType.CubicOut;

            yield return new WaitForSeconds(0.2f);

            cardComp.cardCenter.transform.scaleTo(0.15f, new Vector3(1.2f, 1.2f, 1), false).easeType = GoEaseType.CubicIn;

            yield return new WaitForSeconds(0.15f);

            emitParticles(cardComp.bustedParticle, cardObject);
            cardComp.cardCenter.transform.scaleTo(0.15f, new Vector3(0, 0, 1), false);

            yield return new WaitForSeconds(0.15f);

            revealPrize(prize, cardObject);

            chipTotalText.SetRollUpTarget(pickState.chipsTotal, false);
            if (prize.numPicks > 0)
            {
                // Extra picks also trigger a burst on the picks-left number.
                emitParticles(numIncreaseEffectPrefab, numPicksLeftText.gameObject);
            }
            refreshPicksLeftText(pickState.picksLeft);
        }

        /// <summary>
        /// Spawns the effect at the hook's x and y with z forced to 340, under the subview root
        /// rather than the hook, so it does not follow the hook.
        /// </summary>
        void emitParticles(GameObject particlePrefab, GameObject hook)
        {
            var pos = hook.transform.position;

            var particles = Instantiate(particlePrefab);
            pos.z = 340;
            particles.transform.position = pos;
            particles.transform.parent = ScreenUtils.GetSubview();
        }

        /// <summary>
        /// A prize with positive numPicks is shown as picks even if it also carries chips. For
        /// example, 2 picks gives "+2\nPICKS!"; otherwise the chips are shown in the two-zeros
        /// short format.
        /// </summary>
        void revealPrize(MiragePickPrize prize, GameObject cardObject)
        {
            string text = string.Empty;
            CardWinTextType winType;
            if (prize.numPicks > 0)
            {
                text = "+" + (int)prize.numPicks + "\nPICKS!";
                winType = CardWinTextType.MorePicks;
            }
            else
            {
                text = NumberFormatter.FormatNumber((long)prize.numChips, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + "\nCHIPS!";
                winType = CardWinTextType.Chips;
                
            }
            createRevealText(text, cardObject, winType);

        }

        // ---------------------- Logic ---------------------
        bool gameOver(int picksLeft)
        {
            return picksLeft <= 0;
        }

        protected override bool isGameOver()
        {
            return (pickState.picksLeft <= 0);
        }

        /// <summary>
        /// Plays the multi-pop sound, locks the cards and waits 0.6 s. It then reveals the rest,
        /// records chipsTotal as the last bonus winnings and starts the exit without waiting for
        /// it.
        /// </summary>
        IEnumerator endGame()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Mirage"), SoundList.SFX_mirage_bonus_ballpop_multiple, 0.5f, 0f, false, true, null, null);
            SetCardsInteractive(false);

            yield return new WaitForSeconds(.6f);
            revealAllRemaining();

            GameManager.GetInstance().SetLastBonusGameWinnings(pickState.chipsTotal);

            StartCoroutine(WaitAndLoadNextView());
        }

        /// <summary>
        /// After 1.4 s it slides the chip total down 200 and fades the scrim to half opacity. It
        /// shows the win celebration for chipsTotal, waits 6 s, logs the completion with MoneyLeft
        /// as the value, then defers to the base transition.
        /// </summary>
        protected override IEnumerator WaitAndLoadNextView()
        {
            yield return new WaitForSeconds(1.4f);
            chipTotalContainer.transform.positionTo(0.3f, new Vector3(chipTotalContainer.transform.position.x, chipTotalContainer.transform.position.y - 200, chipTotalContainer.transform.position.z), false);
            yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimInstance.GetComponent<tk2dBaseSprite>(), 0.5f, 0.3f));
            yield return new WaitForSeconds(.3f);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(pickState.chipsTotal,0f));
            yield return new WaitForSeconds(6f);
            //Fire analytics and Leanplum events
            var tracking = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance;
            var pickBonusEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MiragePickBonusCompleted);
            tracking.LogEventWithParameters(pickBonusEvent, new Dictionary<string, string>() { { "st2", GameName() }, { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus) }, { "v", state.MoneyLeft.ToString() } }, null);
            DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BonusCompleted, new Dictionary<string, object> { { "game", GameName() }, { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus) }, { "chips", state.MoneyLeft } });

            yield return StartCoroutine(Base_PickBonusSubView_WaitAndLoadNextView());
        }

        /// <summary>
        /// Each card not yet revealed, in cards order, takes the next unpicked outcome, shown with
        /// the dark text styles. There must be at least as many unpicked entries as hidden cards,
        /// or Dequeue throws.
        /// </summary>
        void revealAllRemaining()
        {
            foreach (var x in cards)
            {
                MiragePickBonusCard hilo = x.GetComponent<MiragePickBonusCard>();
                if (!hilo.revealed)
                {
                    DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus.MiragePickPrize prize = prizesUnpicked.Dequeue();

                    hilo.cardCenter.transform.scaleTo(.25f, new Vector3(0, 0, 1), false);
                    string text = string.Empty;
                    CardWinTextType winType;
                    if (prize.numPicks > 0)
                    {
                        text = "+" + (int)prize.numPicks + "\nPICKS!";
                        winType = CardWinTextType.MorePicksDark;
                    }
                    else
                    {

                        text = NumberFormatter.FormatNumber((int)prize.numChips, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + "\nCHIPS!";
                        winType = CardWinTextType.ChipsDark;
                        
                    }
                    createRevealText(text, x, winType);
                    emitParticles(hilo.bustedParticle, x);
                    hilo.Deactivate();
                }
            }
        }

        /// <summary>
        /// Zero blanks both texts, 1 gives "PICK!", and any other value, negative included, shows
        /// the number with "PICKS!".
        /// </summary>
        void refreshPicksLeftText(int picksLeft)
        {
            string text = string.Empty;
            string wordageText = string.Empty;

            text = picksLeft.ToString();

            if (picksLeft == 0)
            {
                wordageText = string.Empty;
                text = string.Empty;
            }
            else if (picksLeft == 1)
            {
                wordageText = "PICK!";
            }
            else
            {
                wordageText = "PICKS!";
            }

            tk2dTextMeshUtils.SetText(numPicksLeftText, text);
            tk2dTextMeshUtils.SetText(wordagePicksLeftText, wordageText);
        }

        /// <summary>
        /// Picks a prefab by win type, with Chips and any unlisted type using the plain chip
        /// prefab. It parents the text to the card, nudges it 0.5 along z and scales it to 0.28.
        /// </summary>
        private void createRevealText(string text, GameObject cardObject, CardWinTextType winType)
        {
            GameObject prefab;
            switch (winType)
            {
                case CardWinTextType.MorePicks:
                    prefab = RevealMorePicksTextPrefab;
                    break;
                case CardWinTextType.ChipsDark:
                    prefab = RevealChipsDarkTextPrefab;
                    break;
                case CardWinTextType.MorePicksDark:
                    prefab = RevealMorePicksDarkTextPrefab;
                    break;
                default:
                    prefab = RevealChipsTextPrefab;
                    break;
            } 
            GameObject textObject = createWithTransform(prefab, cardObject.transform);
            textObject.transform.Translate(new Vector3(0f, 0f, 0.5f));
            var textMesh = textObject.GetComponent<tk2dTextMesh>();
            textMesh.scale = new Vector3(.28f, .28f, 1f);
            tk2dTextMeshUtils.SetText(textMesh, text);
        }
        /// <summary>
        /// Assigning parent keeps the world transform, so the text keeps identity world rotation
        /// while being moved to the card's world position.
        /// </summary>
        private GameObject createWithTransform(GameObject prefab, Transform transform)
        {
            var textObj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            textObj.transform.parent = transform;
            textObj.transform.position = transform.position;
            return textObj;
        }

        protected override bool OnBackButtonPressed()
        {
            //EXIT
            return true;
        }

    } // MiragePickBonusSubView class


} // EvvaRel.Games.Mirage
