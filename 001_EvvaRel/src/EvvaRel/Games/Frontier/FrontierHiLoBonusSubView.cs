/*
 * Runs the Frontier hi-lo bonus round. The player shoots a high or low target to predict whether
 * the next of six cards beats the one shown, and the server decides each flip. PrepareView must
 * call SetBonusState before BuildGameView, because building reads past decisions and pays from
 * hiLoBonusState. InitializeHiLoGame runs last because it fills the card and target lists built
 * there. Each HiLoPick spins card state+1 and asks the server to advance; the reply raises state,
 * and revealPick shows the result, adds the award to totalWinnings, and either enables the next
 * targets or starts the game-over sequence, which later leaves through Exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using UnityEngine;
using EvvaRel.Audio;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace EvvaRel.Games.Frontier
{
    public class FrontierHiloBonusSubView : SubViewController
    {
        /// <summary>
        /// Cleared by the first HiLoPick, which slides the total and the lower rules text out of
        /// the way only once.
        /// </summary>
        private bool isFirstPick = true;
        private GameObject bonusTextPrefab;
        private GameObject winningsRoot;
        private GameObject winningsDescInstance;
        private GameObject winningsNumberInstance;
        private GameObject GameRulesInstance;
        private GameObject GameRulesInstanceTop;
        private GameObject CardBurnPrefab;
        private GameObject CelebrationPrefab;
        private GameObject ShroudPrefab;
        /// <summary>
        /// Running total shown on screen. It starts as the sum of PastPays and grows by each flip's
        /// award plus any game-over prize; Exit reports and records this value.
        /// </summary>
        private int totalWinnings;

        private GameObject BG;
        private List<FrontierHiLoTargetController> hiLoTargets;
        private List<CardController> cards;

        protected int currentChoice;
        /// <summary>
        /// Set once the game-over sequence has finished. While it is set, a tap in Update or the
        /// 7.5 second timer calls Exit, which clears it again.
        /// </summary>
        protected bool isReadyToExit;
        /// <summary>
        /// Server-supplied progress read from the game's metadata; its PastShown, PastActuals,
        /// CurrentShown, PastDecisions and PastPays rebuild a round already under way.
        /// </summary>
        private HiLoBonusState hiLoBonusState;
        public override List<string> GetBundleDependencies()
        {
            // Adds the shared "main" bundle, which supplies the text prefab, and the Frontier
            // bundle, which supplies every other prefab loaded in BuildGameView.
            List<string> dependencyBundleNames = base.GetBundleDependencies();
            dependencyBundleNames.AddRange(new List<string>
            {
                "main",
                ConfigManager.Config.GetBundleForGame("Frontier")
            });
            return dependencyBundleNames;
        }

        /// <summary>
        /// Set this subviews' bonus state
        /// </summary>
        protected void SetBonusState()
        {
            // Must run before BuildGameView and InitializeHiLoGame, both of which read this state.
            hiLoBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).HiloBonusState;
        }

        /// <summary>
        /// Sets the visibility of Main View HUD items.
        /// </summary>
        /// <returns><c>true</c>, if main view were HUD itemed, <c>false</c> otherwise.</returns>
        /// <param name="type">Type.</param>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            // Only the header bar, chips, loyalty and level items stay visible during the bonus;
            // every other type is hidden.
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    return true;
                default:
                    return false;
            }
        }

        public override IEnumerator PrepareView()
        {
            // Order matters: the state is needed to build the view, and InitializeHiLoGame needs
            // the cards and targets that BuildGameView creates.
            SetBonusState();
            yield return StartCoroutine(BuildGameView());
            yield return StartCoroutine(Base_ViewController_PrepareView());
            InitializeHiLoGame();
        }

        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Started without waiting, so the HUD items come in alongside the base opening
            // animation.
            StartCoroutine(ShowSubViewHUDItems());
            yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
        }

        protected virtual IEnumerator BuildGameView()
        {
            // Index i of both lists belongs to screen slot Location{i}; target i sits with card i
            // and records the pick made to reach it.
            hiLoTargets = new List<FrontierHiLoTargetController>();
            cards = new List<CardController>();
            GameObject hiLoTargetPrefab = null;
            GameObject cardPrefab = null;

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/HiloBonus/BPF-Hi Low", (GameObject prefab) =>
            {
                // BG holds the Location slots and is the parent for the ambient effect, the
                // celebration and the shroud, so later steps rely on this load having set it.
                BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
            }, false);
            
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/HiloBonus/PlayingCard", (GameObject prefab) =>
            {
                cardPrefab = prefab;
            }, false);
            
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/HiloBonus/Target Arrangment", (GameObject prefab) =>
            {
                hiLoTargetPrefab = prefab;
            }, false);
            
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/Slots/MPF/AmbientFF", (GameObject prefab) =>
            {
                // Makes a copy under BG, lowered 100 units, and removes its TumbleWeed1 child.
                prefab = Instantiate(prefab);
                prefab.transform.parent = BG.transform;
                prefab.transform.localPosition = Vector3.down * 100f;
                Destroy(prefab.transform.FindChild("TumbleWeed1").gameObject);
            }, false);

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"),
                "Prefabs/HiloBonus/CardLoseEffectFF", (GameObject obj) =>
                {
                    CardBurnPrefab = obj;
                });
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"),
                "Prefabs/WinningFireworksFF", (GameObject obj) =>
                {
                    CelebrationPrefab = obj;
                });
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"),
                "Prefabs/Shroud", (GameObject obj) =>
                {
                    ShroudPrefab = obj;
                });

            // The card and target prefabs arrive through callbacks, so this waits until both are
            // set before anything is instantiated from them.
            while (hiLoTargetPrefab == null || cardPrefab == null)
            {
                yield return null;
            }
            
            GameObject gunShotFx = null;
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"),
                "Prefabs/HiloBonus/GunshotEffect", (GameObject obj) =>
                {
                    gunShotFx = obj;
                });
            
            // Six slots, Location0 to Location5. Slot 0 holds the starting card and has no pick
            // before it, so its targets are hidden. Target i, for i above 0, shows
            // PastDecisions[i-1]: true as a shot high target and false as a shot low one. With
            // PastDecisions [true, false], target 1 shows high shot, target 2 low shot, and
            // targets 3 to 5 stay unshot.
            for (int i = 0; i < 6; i++)
            {
                Transform location = BG.transform.FindChild("Middle Things").FindChild("Location" + i);
                FrontierHiLoTargetController targets = Instantiate(hiLoTargetPrefab, new Vector3(0f, 0f, 0.1f), Quaternion.identity).AddComponent<FrontierHiLoTargetController>();
                targets.init(location, this.gameObject, gunShotFx);

                if (i > 0)
                {
                    if ((i - 1) < hiLoBonusState.PastDecisions.Count)
                    {
                        if (hiLoBonusState.PastDecisions[i - 1])
                        {
                            targets.SetHighTargetShot(true);
                        }
                        else
                        {
                            targets.SetLowTargetShot(true);
                        }
                    }
                }
                else
                {
                    targets.hideTargets();
                }
                hiLoTargets.Add(targets);

                // Each card is placed at the same slot as its target and given its index.
                cards.Add(Instantiate(cardPrefab).AddComponent<CardController>().init(location, i));
            }


            yield return AssetBundleManager.GetAssetFromBundle("main", "Prefabs/System/CoopText-Purple", (GameObject prefab) =>
			{
                bonusTextPrefab = prefab;
            }, false);

            // Rebuilds the total from every pay already earned, so a resumed round shows its
            // earlier winnings; with no past pays it starts at 0.
            totalWinnings = 0;
            hiLoBonusState.PastPays.ForEach(x => totalWinnings += x); 

            // The label and the number share this parent so the first pick can slide both
            // together.
            winningsRoot = new GameObject();
            winningsRoot.transform.parent = viewAnchors.lowerCenter.transform;
            winningsRoot.transform.localPosition = new Vector3(0f, -100f, 0f);

            winningsDescInstance = GameObjectUtils.AddAndPosition(bonusTextPrefab, winningsRoot);
            winningsDescInstance.transform.localPosition = new Vector3(-585f,0f ,-225f);
            tk2dTextMesh winningsDescText = winningsDescInstance.GetComponent<tk2dTextMesh>();

            winningsDescText.anchor = TextAnchor.MiddleLeft;
            winningsDescText.scale = new Vector3(0.5f, 0.5f, 1);
            winningsDescText.spacing = 20;
            TextColorConfig.SetTextMeshColor(winningsDescText,TextColorConfig.TitleText);
            tk2dTextMeshUtils.SetText(winningsDescText,"TOTAL");

            winningsNumberInstance = GameObjectUtils.AddAndPosition(bonusTextPrefab, winningsRoot);
            winningsNumberInstance.transform.localPosition = new Vector3(5f, 0f, -225f);
            tk2dTextMesh winningsNumberText = winningsNumberInstance.GetComponent<tk2dTextMesh>();

            winningsNumberText.scale = new Vector3(0.5f, 0.5f, 1);
            winningsNumberText.spacing = 30;
            winningsNumberText.anchor = TextAnchor.MiddleLeft;
            tk2dTextMeshUtils.SetText(winningsNumberText, totalWinnings.ToString());

            // Rules text under the cards; the first pick slides it down out of view.
            GameRulesInstance = GameObjectUtils.AddAndPosition(bonusTextPrefab, viewAnchors.lowerCenter.gameObject);
            GameRulesInstance.transform.Translate(new Vector3(0f, 55f, -225f));
            tk2dTextMesh gamerulesText = GameRulesInstance.GetComponent<tk2dTextMesh>();
           
            gamerulesText.anchor = TextAnchor.MiddleCenter;
            gamerulesText.scale = new Vector3(0.5f, 0.5f, 1);
            gamerulesText.spacing = 20;
            TextColorConfig.SetTextMeshColor(gamerulesText,TextColorConfig.TitleText);
            tk2dTextMeshUtils.SetText(gamerulesText,"ACE IS HIGH");

            // Rules text at the top; it stays until the game-over sequence moves it away.
            GameRulesInstanceTop = GameObjectUtils.AddAndPosition(bonusTextPrefab, viewAnchors.upperCenter.gameObject);
            GameRulesInstanceTop.transform.Translate(new Vector3(0f, -150f, -225f));
            tk2dTextMesh gamerulesTextTop = GameRulesInstanceTop.GetComponent<tk2dTextMesh>();

            gamerulesTextTop.anchor = TextAnchor.UpperCenter;
            gamerulesTextTop.scale = new Vector3(0.5f, 0.5f, 1);
            gamerulesTextTop.spacing = 20;
            TextColorConfig.SetTextMeshColor(gamerulesTextTop, TextColorConfig.TitleText);
            tk2dTextMeshUtils.SetText(gamerulesTextTop,"PICK HI-LO");
        }

        /// <summary>
        /// Blocks further picks from the moment one is made until revealPick runs for the server
        /// reply.
        /// </summary>
        private bool hasJustPicked = false;
        /// <summary>
        /// Index of the card now face up and being judged. It starts at PastShown.Count and each
        /// server reply raises it by one, so card and target state+1 are the next to be played.
        /// </summary>
        public int state;

        public void HiLoPick(string choice)
        {
            if (hasJustPicked) //Because single touch
            {
                return;
            }
            hasJustPicked = true;
            //Get rid of text on the first pick.
            if (isFirstPick)
            {
                winningsRoot.transform.localPositionTo(0.8f, new Vector3(0f, 55, 0), false);
                GameRulesInstance.transform.localPositionTo(0.8f, new Vector3(0f, -100f, 0), false);
                isFirstPick = false;
            }
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_hilo_ricochet, .5f, 0f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_hilo_cardspin, 0.5f, 0f, true);

            bool high = false;
            // Only "high" and "low" are accepted; any other string logs an error and returns
            // without spinning a card or calling the server.
            if (choice == "high")
            {
                high = true;
                hiLoTargets[state + 1].SetHighTargetShot(false);
            }
            else if (choice == "low")
            {
                high = false;
                hiLoTargets[state + 1].SetLowTargetShot(false);
            }
            else
            {
                Trace.TraceError("Unexpected HiLo pick choice");
                return;
            }
            // The next card spins while the request is out; revealPick stops it on the value the
            // server returns.
            cards[state +1].spinCard();
            // On success the reply's common events fire, state advances to the spun card and the
            // reveal starts; the failure callback does nothing.
            DotNetMobileServer.GetInstance().Frontier_Hilo_Advance(high,
                response => 
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
                    state++;
                    StartCoroutine(revealPick(response.ActualValueFlipped, response));
                }, () => { });

        }


        private IEnumerator revealPick(int valueFlipped, HiLoBonusAdvanceResponse response)
        {
            // Cleared before the reveal animation, so the next pick is accepted from here on.
            hasJustPicked = false;
            HiLoBonusGameOver gameOver = response.GameOver;

            // The second argument is true when the round goes on or has been won, and false only
            // when it ended in a loss.
            yield return StartCoroutine(cards[state].FinalizeSpin(valueFlipped, gameOver == null || (gameOver.won)));

            // The counter reads totalWinnings every frame, so the update on the next line takes
            // effect from its second frame on. With a total of 100, an award of 50 and a game-over
            // prize of 200, the new total is 350; without a game over only the award is added.
            StartCoroutine(IncrementWinnings(totalWinnings, totalWinnings + response.AwardForSuccessfulFlip + ((gameOver != null) ? gameOver.PossibleGameOverPrize : 0)));
            
            totalWinnings = totalWinnings + response.AwardForSuccessfulFlip + ((gameOver != null) ? gameOver.PossibleGameOverPrize : 0);

            // The targets after the revealed card are enabled for the next pick; a game over
            // instead starts its sequence, which is not awaited here.
            if (gameOver == null) //There's more from here
            {
                hiLoTargets[state + 1].enableTargets(false);
            }
            else
            {
                StartCoroutine(ExecuteGameOverState(gameOver));   
            }

            yield return null;
        }


        /// <summary>
        /// Animates the displayed total from oldTotal toward the current totalWinnings for about
        /// two seconds, then writes newValue so the display ends on the final sum.
        /// </summary>
        private IEnumerator IncrementWinnings(long oldTotal, int newValue)
        {
            long growingTotal = oldTotal;

            float timeElapsed = 0f;
            
            tk2dTextMesh totalWinningsText = winningsNumberInstance.GetComponent<tk2dTextMesh>();


            while (timeElapsed < 2f)
            {
                timeElapsed += Time.deltaTime;
                growingTotal = (long)Mathf.Lerp(oldTotal, totalWinnings, timeElapsed / 3f);
                tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.SHORT, 2));
                yield return null;
            }
            tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(newValue, NumberFormatter.FORMATTING.SHORT, 2));
        }


        /// <summary>
        /// Restores a round in progress. Cards before state take their PastShown values, and their
        /// following targets are disabled as already played. Card state shows CurrentShown, or
        /// PastActuals[state-1] when CurrentShown is -1. Unless it is the last card, target state+1
        /// is enabled. With three cards already shown, cards 0 to 2 get their values, targets 1 to
        /// 3 are disabled, card 3 gets the current value and target 4 is enabled.
        /// </summary>
        public void InitializeHiLoGame()
        {
            state = hiLoBonusState.PastShown.Count;

            for (int i = 0; i < 6; ++i)
            {
                if (i < state)
                {
                    cards[i].setCard(hiLoBonusState.PastShown[i]);
                    hiLoTargets[i + 1].disableTargets(false);
                }

                if (i == state)
                {
                    if (hiLoBonusState.CurrentShown == -1)
                    {
                        cards[i].setCard(hiLoBonusState.PastActuals[i - 1]);
                    }
                    else
                    {
                        cards[i].setCard(hiLoBonusState.CurrentShown);
                    }

                    if (i < 5)
                    {
                        hiLoTargets[i + 1].enableTargets(true);
                    }
                }

            }

        }


        /// <summary>
        /// Plays out the end of the round. It tells the server the amount won, shows one of three
        /// messages, burns the remaining cards on a loss, passes the text through the middle of the
        /// screen, moves the HUD text away and runs the celebration transition before allowing
        /// exit.
        /// </summary>
        IEnumerator ExecuteGameOverState(HiLoBonusGameOver gameOver)
        {
            DotNetMobileServer.GetInstance().Frontier_Hilo_Acknowledge_Gameover(gameOver.totalWon, () => { });

            GameObject gameoverReadout = GameObjectUtils.AddAndPosition(bonusTextPrefab, viewAnchors.lowerCenter.gameObject);
            gameoverReadout.transform.localPosition = new Vector3(0, -300, -225);
            tk2dTextMesh gameoverText = gameoverReadout.GetComponent<tk2dTextMesh>();

            gameoverText.anchor = TextAnchor.MiddleCenter;
            gameoverText.scale = new Vector3(0.5f, 0.5f, 1);
            gameoverText.spacing = 20;
            gameoverText.formatting = true;
            gameoverText.wordWrapWidth = 500;
            TextColorConfig.SetTextMeshColor(gameoverText,TextColorConfig.TitleText);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_award_large, .5f,
                0f);

            string outText = string.Empty;

            // A win gives the first message; a loss with a positive PossibleGameOverPrize gives
            // the second; a loss with no such prize gives the third.
            if (gameOver.won)
            {
                outText = "YEEHAW! YOU WIN!";
            }
            else if (gameOver.PossibleGameOverPrize > 0)
            {
                outText = "AWWW SHUCKS! BETTER LUCK NEXT TIME.";
            }
            else
            {
                outText = "NICE SHOOT'N, GUNSLINGER!";
            }

            tk2dTextMeshUtils.SetText(gameoverText, outText);

            if (gameOver.won == false)
            {
                yield return StartCoroutine(BurnCards());
            }
            else
            {
                yield return new WaitForSeconds(2.0f);
            }
            // Stops the burning loop started in BurnCards; on a win it was never started.
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_frontier_card_burning);

            // Converts the middle-center anchor into the lower-center anchor's local space, since
            // the readout is a child of the lower anchor, and keeps z at -225 like the other text.
            Vector3 target = viewAnchors.lowerCenter.transform.InverseTransformPoint(viewAnchors.middleCenter.transform.position);
            target.z = -225f;
            GoTween textIn = gameoverReadout.transform.localPositionTo(0.5f, target, false);
            textIn.easeType = GoEaseType.BackOut;
            yield return StartCoroutine(textIn.waitForCompletion());
            yield return new WaitForSeconds(1.0f);
            GoTween textOut = gameoverReadout.transform.localPositionTo(0.5f, new Vector3(0f, -300f, -225f), false);
            textOut.easeType = GoEaseType.CubicIn;
            yield return StartCoroutine(textOut.waitForCompletion());

            // Slides the total's label and number 200 units down and sends the top rules text away
            // before the celebration.
            winningsNumberInstance.transform.localPositionTo(0.3f, winningsNumberInstance.transform.localPosition + (Vector3.down * 200), false);
            winningsDescInstance.transform.localPositionTo(0.3f, winningsDescInstance.transform.localPosition + (Vector3.down * 200), false);
            GameRulesInstanceTop.transform.localPositionTo(0.8f, new Vector3(0, 500, 0), false);

            if (gameOver.won)
            {
                // Fireworks only on a win, placed one unit further along back than the shroud.
                GameObjectUtils.AddAndPosition(CelebrationPrefab, BG, Vector3.back * 51f);
            }
            GameObject shroud = GameObjectUtils.AddAndPosition(ShroudPrefab, BG, Vector3.back * 50f);

            // Tweens the shroud sprite's alpha while the celebration transition for the final
            // totalWinnings is awaited.
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(shroud.GetComponent<tk2dSprite>(), 0.5f, 0.3f));
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalWinnings, 0f, string.Empty, false, long.MinValue));
            

            // From here a tap in Update can leave early; otherwise the 7.5 second wait ends in
            // Exit, unless a tap has already cleared the flag.
            isReadyToExit = true;
            yield return new WaitForSeconds(7.5f);
            if (isReadyToExit)
            {
                Exit();
            }
            
        }


        /// <summary>
        /// Burns the card that lost and every card after it, starting one every 0.3 seconds without
        /// waiting for each to finish, then waits one more second. With state 3 and six cards,
        /// cards 3, 4 and 5 burn and this takes about 1.9 seconds.
        /// </summary>
        private IEnumerator BurnCards()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_card_burning, 0.5f, 0f, true);
            for (int i = state; i < cards.Count; i++)
            {
                StartCoroutine(BurnCard(cards[i].gameObject));
                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForSeconds(1.0f);
        }

        /// <summary>
        /// Attaches the burn effect to the card at its origin and unit scale, hides the card's
        /// Front and Back after one second, then tweens the alpha of the effect's Burnt sprite.
        /// </summary>
        private IEnumerator BurnCard(GameObject card)
        {
            GameObject obj = Instantiate(CardBurnPrefab);
            obj.transform.parent = card.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(1.0f);
            card.transform.FindChild("Front").gameObject.SetActive(false);
            card.transform.FindChild("Back").gameObject.SetActive(false);
            yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(
                obj.transform.FindChild("Burnt").GetComponent<tk2dSprite>(), 0f, 0.5f));
        }
        

        /// <summary>
        /// Update this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // A tap counts only after the game-over sequence has set isReadyToExit; besides
            // leaving, it also clears all slot effects.
            if (isReadyToExit && Input.GetMouseButtonDown(0))
            {
                Exit();
                StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
            }
        }

        /// <summary>
        /// Exits the bonus game.
        /// </summary>
        protected void Exit()
        {
            
            // Reports the completed bonus, with totalWinnings as its value, to both analytics
            // services before the winnings are stored and the view returns to the game.
            DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.TRACK_BONUS_GAME_COMPLETE),
                new Dictionary<string, string> {
                    {"st1", "Games"},
                    {"st2", "Frontier"},
                    {"st3", "Frontier_HiLoBonus"},
                    {"n", "paid"},
                    {"v", totalWinnings.ToString()}
                }, null);

            DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BONUS_GAME_COMPLETE,
                new Dictionary<string, object>
                {
                    {"game", "Frontier"},
                    {"bonusGame", "Frontier_HiLoBonus"},
                    {"chips", totalWinnings}
                });
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            // Records the final total with the GameManager before switching back to the Frontier
            // game.
            GameManager.GetInstance().SetLastBonusGameWinnings(totalWinnings);
            EventManager.OnTransitionToGame("Frontier", null,
                ViewTransition.Type.BONUSGAME_OUT, true);
            // Clearing the flag stops Update and the game-over timer from calling Exit a second
            // time.
            this.isReadyToExit = false;
        }



        /// <summary>
        /// Raises the back button pressed event.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
