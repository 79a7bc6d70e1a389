/*
 * Runs a two-pick matching bonus round in which the player opens one card and then a second, and
 * the server responses supply what each card shows and how many chips the pair pays. PrepareView
 * loads the backdrop, ambient effects, celebration and shroud prefabs from the game's bundle, lays
 * out the cards, restores a saved first pick and shows the intro banner before cards accept
 * clicks. OnCardSelected alternates between first and second picks through _pickADone and sends
 * each pick to the server. handlePickB then either ends the round through exit or closes both
 * cards and re-enables picking, and exit reports analytics, shows the result, records the winnings
 * and transitions out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Frontier
{
    public class FrontierMatchTwoBonusSubView : PickBonusSubView
    {
        /// <summary>
        /// Banner prefab placed under the playfield; exit destroys the first instance and builds a
        /// fresh one from this prefab.
        /// </summary>
        public GameObject bonusTextPrefab;

        // DTO Data
        private PickBonusState state;

        // Backing Variables
        private bool _pickADone;
        /// <summary>
        /// First card of the current pair, set by a first pick or by HandleRecovery; handlePickB
        /// reads it to play effects on both cards or close both, so it must be set before a second
        /// pick resolves.
        /// </summary>
        private GameObject _cardA;
        /// <summary>
        /// Overwritten, not summed, by each second-pick response; exit logs this value and passes
        /// it on as the bonus winnings.
        /// </summary>
        private int totalWinnings;
        /// <summary>
        /// Counts resolved second picks; for example, a match on the third pair leaves it at 3 and
        /// the win text reads "...CORRECTLY IN 3 TRIES".
        /// </summary>
        private int progress;

        //Misc Components
        private GameObject tutorialTextInstance;
        /// <summary>
        /// Text component of the current banner, replaced whenever the banner is re-created.
        /// </summary>
        private tk2dTextMesh scrimTextMesh;
        /// <summary>
        /// Kept as loaded prefabs and only instantiated at the end of exit.
        /// </summary>
        private GameObject CelebrationPrefab;
        private GameObject ShroudPrefab;

        /// <summary>
        /// Set once a pair pays; isGameOver hands it to the base class.
        /// </summary>
        private bool gameOver = false;
        /// <summary>
        /// Set in PrepareView from saved progress and used only to choose the win text.
        /// </summary>
        private bool isRecovery = false;

        public FrontierMatchTwoBonusSubView() : base() { }

        public override List<string> GetBundleDependencies()
        {
            List<string> bundles = base.GetBundleDependencies();

            // Adds the shared "main" bundle and the Frontier bundle to whatever the base class
            // needs.
            bundles.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("Frontier") });

            return bundles;
        }

        public override void OnViewWillAppear()
        {
            // Locks the view and holds back popups for the whole round.
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        public override string GameName()
        {
            return "Frontier";
        }

        public override IEnumerator PrepareView()
        {
            MetaData metaData = (GameManager.GetInstance().GetMetaData() as MetaData);

            state = metaData.PickBonusState;

            GameObject BG = null;
            // Loaded first because the ambient prefab is parented to BG, and the callback sets
            // playField, which both banners attach to.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/PickBonus/BPF-Picker", (GameObject prefab) =>
            {
                BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 0, 0));
                playField = BG.transform.FindChild("playfield").gameObject;
            }, false, false, false, true);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/Slots/MPF/AmbientFF", (GameObject prefab) =>
            {
                prefab = MonoBehaviour.Instantiate(prefab);
                prefab.transform.parent = BG.transform;
                // Only the local offset changes, so the effects follow BG wherever it is anchored.
                prefab.transform.localPosition = Vector3.down * 100.0f; //move the fire and other stuff down
                UnityEngine.Object.Destroy(prefab.transform.FindChild("TumbleWeed1").gameObject); //remove the tumbleweeds
            }, false, false, false, true);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Frontier"), "Prefabs/WinningFireworksFF", (GameObject obj) =>
            {
                CelebrationPrefab = obj;
            }, false, false, false, true);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Frontier"), "Prefabs/Shroud", (GameObject obj) =>
            {
                ShroudPrefab = obj;
            }, false, false, false, true);

            // Cards must exist before HandleRecovery indexes into cards.
            BuildPlayfield();

            //disable the buttons till the tutorial has been shown.
            SetCardsInteractive(false);

            //check if we are doing a recover
            isRecovery = state.progress > 1 ? true : false;

            InitializationHasCompleted();

            // When a saved first pick is reopened, the next click is treated as the second pick.
            if (HandleRecovery())
            {
                _pickADone = true;
            }

            gameOver = false;

            // Cards stay locked until the banner has shown for 2.5 seconds and started sliding to
            // its resting place.
            yield return StartCoroutine(ShowTutorialMessage());

            SetCardsInteractive(true);
        }

        protected override void BuildPlayfield()
        {
            // Frontier layout offsets are assigned before the cards are laid out.
            headerYOffset = -15;
            leftXOffset = 23;

            LayoutCards();
        }

        public IEnumerator ShowTutorialMessage()
        {
            //add the text to the display
            tutorialTextInstance = GameObjectUtils.AddAndPosition(bonusTextPrefab, playField);
            // exit applies the same z shift when it rebuilds the banner.
            tutorialTextInstance.transform.Translate(new Vector3(0, 0, -20.0f));

            //get the references to the text mesh
            scrimTextMesh = tutorialTextInstance.GetComponent<tk2dTextMesh>();
            scrimTextMesh.scale = new Vector3(0.5f, 0.5f, 1f);

            TextColorConfig.SetTextMeshColor(scrimTextMesh, TextColorConfig.TitleText);

            tk2dTextMeshUtils.SetText(scrimTextMesh, "MATCH TO WIN");

            yield return new WaitForSeconds(2.5f);

            // y -485 is the banner's resting spot, which WrongPickText and exit also return it to.
            tutorialTextInstance.transform.localPositionTo(.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, -485, tutorialTextInstance.transform.localPosition.z));
        }

        private IEnumerator WrongPickText()
        {
            // Slides the banner out to -985, swaps the text while it is away after 0.5 seconds,
            // then slides it back to -485.
            tutorialTextInstance.transform.localPositionTo(.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, -985, tutorialTextInstance.transform.localPosition.z));

            yield return new WaitForSeconds(.5f);

            tk2dTextMeshUtils.SetText(scrimTextMesh, "DANG! NO MATCH\nTRY AGAIN");

            tutorialTextInstance.transform.localPositionTo(.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, -485, tutorialTextInstance.transform.localPosition.z));
        }

        protected override void OnCardSelected(GameObject cardObject)
        {
            // Input is blocked at once so no further card can be clicked while a server call is
            // pending.
            SetCardsInteractive(false);
            // A false value means this click opens a new pair; a true value means it completes the
            // pair started by _cardA.
            if (!_pickADone)
            {
                _pickADone = true;
                _cardA = cardObject;

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_pickbonus_first_pick, 0.5f, 0.0f);
                // The server is told the card's index, and its response supplies the value shown;
                // picking is re-enabled only after the doors start opening.
                DotNetMobileServer.GetInstance().Frontier_MatchBonus_PickA(cardObject.GetComponent<FrontierMatchBonusCard>().CardIndex, delegate (PickBonusPickGameAResponse response)
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(response.Common);

                    FrontierMatchBonusCard card = cardObject.GetComponent<FrontierMatchBonusCard>();

                    card.showBottle(response.flippedValue);

                    StartCoroutine(card.openDoors());

                    SetCardsInteractive(true);
                }, delegate ()
                {
                    //Do nothing.
                });
            }
            else
            {
                // Cleared immediately, so the click after a missed pair starts a new pair.
                _pickADone = false;

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_pickbonus_second_pick, 0.5f, 0.0f);

                SetCardsInteractive(false);
                DotNetMobileServer.GetInstance().Frontier_MatchBonus_PickB(cardObject.GetComponent<FrontierMatchBonusCard>().CardIndex, delegate (PickBonusPickGameBResponse response)
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(response.Common);

                    // Runs as a coroutine so the reveal and result animations can be awaited in
                    // order.
                    StartCoroutine(handlePickB(response, cardObject));
                }, delegate ()
                {
                    //Do nothing.
                });
            }

            base.OnCardSelected(cardObject);
        }

        private IEnumerator handlePickB(PickBonusPickGameBResponse response, GameObject cardObject)
        {
            FrontierMatchBonusCard card = cardObject.GetComponent<FrontierMatchBonusCard>();

            card.showBottle(response.flippedValue);

            // The outcome is acted on only after the second card's doors finish opening.
            yield return StartCoroutine(card.openDoors());

            progress++;
            totalWinnings = response.chipsAwarded;
            // Any positive chip award counts as a match and ends the round.
            if (response.chipsAwarded > 0)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_bonus_right_answer, 0.5f, 0.0f);

                gameOver = true;

                // Card A's effect is started without waiting and card B's is awaited, so both play
                // together before exit.
                StartCoroutine(playWinFX(_cardA.GetComponent<FrontierMatchBonusCard>()));
                yield return StartCoroutine(playWinFX(card));

                yield return StartCoroutine(exit());
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_bonus_wrong_answer, 0.5f, 0.0f);

                // The no-match banner animates during the one-second pause before both cards
                // close.
                StartCoroutine(WrongPickText());

                yield return new WaitForSeconds(1f);
                // Both cards close together and picking is re-enabled so a new pair can start.
                yield return StartCoroutine(closeDoors(_cardA.GetComponent<FrontierMatchBonusCard>(), card));

                SetCardsInteractive(true);
            }
        }

        IEnumerator closeDoors(FrontierMatchBonusCard cardA, FrontierMatchBonusCard cardB)
        {
            // Both door animations run at once, and the wait ends when card B finishes.
            StartCoroutine(cardA.closeDoors());
            yield return StartCoroutine(cardB.closeDoors());

            SetCardsInteractive(true);

            yield return null;
        }

        IEnumerator playWinFX(FrontierMatchBonusCard card)
        {
            GameObject WinEffect = null;

            // The asset load is not awaited; the effect appears under the card whenever the
            // callback runs, while this coroutine only pauses for half a second and a frame.
            AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Frontier"), "Prefabs/PickBonus/DoorFrameWinEffect", (GameObject prefab) =>
            {
                WinEffect = MonoBehaviour.Instantiate(prefab);
                WinEffect.transform.parent = card.transform;
                WinEffect.transform.localPosition = Vector3.zero;
            }, false, false, false, true);

            yield return new WaitForSeconds(.5f);
            yield return null;
        }

        /// <summary>
        /// Ends the round in a fixed sequence: tracking, banner out, new win banner, celebration
        /// and shroud, chip celebration, an eight-second hold, then the transition out.
        /// </summary>
        IEnumerator exit()
        {
            // Leanplum & Analytics 
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.SP_Views_Continue_Games_Frontier_FrontierPickBonus),
                new Dictionary<string, string>
                {
                    {"st1", "Games" },
                    {"st2", "Frontier" },
                    {"st3", "Frontier_PickBonus" },
                    {"n", "paid" },
                    {"v", totalWinnings.ToString() }
                });
            LeanplumManager.Instance.Track(
                LeanplumEventId.BonusGameComplete,
                new Dictionary<string, object>
                {
                    {"game", "Frontier" }, 
                    {"bonusGame", "Frontier_PickBonus" },
                    {"chips", totalWinnings }
                });

            // Move upwards
            tutorialTextInstance.transform.localPositionTo(.3f,
                new Vector3(
                    tutorialTextInstance.transform.localPosition.x,
                    -985,
                    tutorialTextInstance.transform.localPosition.z));
            // The extra 0.1 seconds beyond the 0.3-second tween lets the banner finish moving away
            // before it is destroyed.
            yield return new WaitForSeconds(.4f);

            // Reset text
            UnityEngine.Object.Destroy(tutorialTextInstance);

            tutorialTextInstance = GameObjectUtils.AddAndPosition(bonusTextPrefab, playField);
            tutorialTextInstance.transform.Translate(new Vector3(0, 0, -20.0f));
            // Captures the prefab's default y before parking the banner off to -985, so the win
            // text can slide back to that spot.
            float yposition = tutorialTextInstance.transform.localPosition.y;
            tutorialTextInstance.transform.localPosition = new Vector3(tutorialTextInstance.transform.localPosition.x, -985, tutorialTextInstance.transform.localPosition.z); ;
            scrimTextMesh = tutorialTextInstance.GetComponent<tk2dTextMesh>();
            scrimTextMesh.scale = new Vector3(0.5f, 0.5f, 1f);

            // Set win text
            string text = string.Empty;
            // A resumed round gets a fixed message; otherwise progress 1 gives the "perfect" text
            // and any higher count is spelled out as tries.
            if (isRecovery)
                text = "YOU FOUND A MATCH!";
            else
                text = progress == 1 ? "PERFECT PICKING\nPARDNER!" : "YEEHAW! YOU MATCHED\nCORRECTLY IN " + progress + " TRIES";
            
            TextColorConfig.SetTextMeshColor(scrimTextMesh, TextColorConfig.TitleText);
            tk2dTextMeshUtils.SetText(scrimTextMesh, text);

            // Move back down
            tutorialTextInstance.transform.localPositionTo(.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, yposition, tutorialTextInstance.transform.localPosition.z));

            yield return new WaitForSeconds(2.5f);

            tutorialTextInstance.transform.localPositionTo(.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, -485, tutorialTextInstance.transform.localPosition.z));

            yield return new WaitForSeconds(1.25f);

            //add the celebration graphic
            GameObjectUtils.AddAndPosition(CelebrationPrefab, viewAnchors.middleCenter.gameObject, Vector3.back * 51);

            // Shroud and celebration sit at z -50 and -51 under the middle-center anchor.
            GameObject shroud = GameObjectUtils.AddAndPosition(ShroudPrefab, viewAnchors.middleCenter.gameObject, Vector3.back * 50);

            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(shroud.GetComponent<tk2dSprite>(), .5f, .3f));

            // Waits for the chip celebration for totalWinnings, then holds for another 8 seconds
            // before leaving.
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalWinnings, 0f, string.Empty, false, long.MinValue));

            yield return new WaitForSeconds(8f);

            // Send the "Exit" event to cause the view to cycle through its necessary events
            GameManager.GetInstance().SetLastBonusGameWinnings(totalWinnings);
            EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);

            UnityEngine.Object.Destroy(tutorialTextInstance);
        }

        protected override bool isGameOver()
        {
            return gameOver;
        }

        protected override IEnumerator coShowHint()
        {
            yield return null;
        }

        private bool HandleRecovery()
        {
            // A saved first pick counts only when its index is not negative and its ID is not
            // empty; for example, index 3 with a stored ID reopens cards[3] and shows that ID.
            if (state.firstPickIndex > -1 && state.firstPickID != string.Empty)
            {
                _cardA = cards[state.firstPickIndex];

                StartCoroutine(_cardA.GetComponent<FrontierMatchBonusCard>().openDoors());
                _cardA.GetComponent<FrontierMatchBonusCard>().showBottle(state.firstPickID);
                return true;
            }

            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
