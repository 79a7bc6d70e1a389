/*
 * Runs a two-sided pick bonus in which the player taps the left or right side, but the outcome
 * comes from the PickBonusState read in PrepareView: the picked side wins only when PlayerWon is
 * the string "True", otherwise the other side wins. The first pick blocks later picks, greys out
 * the unpicked panel and shrinks both panels. At the same time a timed fight plays, after which
 * the losing ship is blackened and a fire particle rises over it. The pick is then reported to the
 * server, a victory celebration or a "better luck" panel is shown, the winnings are recorded, the
 * view transitions back to the slot game and completion is logged for analytics. The steps are
 * coroutines chained by fixed waits, so changing one delay shifts everything after it.
 */
namespace EvvaRel.Games.PiratesCove
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using EvvaRel.Framework;
    using EvvaRel.Games.Generic;
    using DorveRo.Analytics;
    using UnityEngine;
    using EvvaRel.Audio;

    public class PiratescovePickBonusSubView : SubViewController
    {
        /* PUBLIC */
        public GameObject LeftUI;
        /// <summary>
        /// LeftUI and RightUI are the pick panels; a pick removes their ScalingButton components
        /// and switches the unpicked one to a black-and-white shader.
        /// </summary>
        public GameObject RightUI;
        public GameObject Hint;
        /// <summary>
        /// Each fighter has two fade copies whose animations start 0.1 s and 0.2 s after the main
        /// fighter's.
        /// </summary>
        public GameObject LeftFighter;
        public GameObject RightFighter;
        public GameObject LeftFighterFade;
        public GameObject LeftFighterFade1;
        public GameObject RightFighterFade;
        public GameObject RightFighterFade1;
        /// <summary>
        /// Only the losing side's Lose sprite is animated; the winning side's Win object is just
        /// activated.
        /// </summary>
        public GameObject LeftLose;
        public GameObject RightLose;
        public GameObject LeftWin;
        public GameObject RightWin;
        /// <summary>
        /// When the left side loses, LeftShip, LeftShipFront and Cannon are blackened; when the
        /// right side loses, only RightShip is.
        /// </summary>
        public GameObject LeftShip;
        public GameObject LeftShipFront;
        public GameObject Cannon;
        public GameObject RightShip;
        public GameObject LeftUIEffect;
        public GameObject RightUIEffect;
        /// <summary>
        /// Only the cannonball object matching the winning side is activated during the fight.
        /// </summary>
        public GameObject LeftWinCannonBall;
        public GameObject RightWinCannonBall;
        public GameObject CannonFight;
        /// <summary>
        /// On a loss, BetterLuck is scaled to one over 0.5 s in transitionOut.
        /// </summary>
        public GameObject BetterLuck;

        /* PRIVATE */
        private PickBonusState state;
        /// <summary>
        /// Set by the first pick and never cleared, so both pick handlers ignore every later tap
        /// for the life of this view.
        /// </summary>
        private bool hasPicked = false;
        /// <summary>
        /// Prefab delivered asynchronously by loadParticles; it stays null until that load callback
        /// has run, and coSetLeftBlack and coSetRightBlack instantiate it.
        /// </summary>
        private GameObject fireParticle;

        /// <summary>
        /// Adds the shared "main" bundle, which holds the shaders loaded in coSetBlackAndWhite and
        /// coSetBlack, and the game's own bundle, which holds the BoatFire prefab and is passed to
        /// the sound calls.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> list = base.GetBundleDependencies();
            list.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("Piratescove") });
            return list;
        }

        /// <summary>
        /// Takes the pick state from the shared metadata. The particle load is started but not
        /// awaited, so initialization is reported complete before the prefab arrives.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            this.state = metaData.PickBonusState;
            StartCoroutine(loadParticles());
            InitializationHasCompleted();
            yield return null;
        }

        /// <summary>
        /// Locks the view and suppresses popups while the bonus plays.
        /// </summary>
        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        /// <summary>
        /// Only the header bar, chips, loyalty and level HUD items stay visible; every other type
        /// is hidden.
        /// </summary>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            bool bShow = false;
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    bShow = true;
                    break;
                default:
                    bShow = false;
                    break;
            }
            return bShow;
        }

        /// <summary>
        /// Reports the pick with the state's MoneyLeft. The first callback passes the result's
        /// common values to TriggerAllEvents, and the second callback is empty. Nothing waits for
        /// the reply, so the end sequence continues on its own timer.
        /// </summary>
        protected void sendMessageToServer()
        {
            DotNetMobileServer.GetInstance().Generic_PickBonus_Pick(
              "Piratescove",
              null,
              true,
              state.MoneyLeft,
              ((IPickResult pickResult) => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue)),
              (() => { }));
        }

        /// <summary>
        /// Runs the UI coroutine and the fight coroutine side by side. If PlayerWon is exactly
        /// "True", the left side wins; any other value, including other casing, lets the right side
        /// win.
        /// </summary>
        public void LeftSidePicked()
        {
            if(hasPicked)
            {
                return;
            }
            hasPicked = true;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Piratescove"), SoundList.generic_slots_button_down, 1.0f);
            StartCoroutine(handleUILeftPicked());
            if (state.PlayerWon == "True")
            {
                StartCoroutine(playLeftWinAnimation());
            }
            else
            {
                StartCoroutine(playRightWinAnimation());
            }
        }

        /// <summary>
        /// Mirror of LeftSidePicked: a win makes the right side win, anything else makes the left
        /// side win.
        /// </summary>
        public void RightSidePicked()
        {
            if (hasPicked)
            {
                return;
            }
            hasPicked = true;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Piratescove"), SoundList.generic_slots_button_down, 1.0f);
            StartCoroutine(handleUIRightPicked());
            if (state.PlayerWon == "True")
            {
                StartCoroutine(playRightWinAnimation());
            }
            else
            {
                StartCoroutine(playLeftWinAnimation());
            }
        }

        /// <summary>
        /// Removes the buttons from both panels so neither can be tapped again. It greys the right
        /// panel and waits for the shader load, then hides the hint, shows the left highlight
        /// effect and after 1.5 s shrinks the panels.
        /// </summary>
        protected IEnumerator handleUILeftPicked()
        {
            Destroy(LeftUI.GetComponent<ScalingButton>());
            Destroy(RightUI.GetComponent<ScalingButton>());
            yield return StartCoroutine(coSetBlackAndWhite(RightUI));
            Hint.SetActive(false);
            LeftUIEffect.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            this.playUIAnimation();
        }

        /// <summary>
        /// Same as handleUILeftPicked, but it greys the left panel and shows the right highlight
        /// effect.
        /// </summary>
        protected IEnumerator handleUIRightPicked()
        {
            Destroy(LeftUI.GetComponent<ScalingButton>());
            Destroy(RightUI.GetComponent<ScalingButton>());
            yield return StartCoroutine(coSetBlackAndWhite(LeftUI));
            Hint.SetActive(false);
            RightUIEffect.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            this.playUIAnimation();
        }

        /// <summary>
        /// Both panels scale to half size over 0.5 s and move by offsets that are both taken from
        /// LeftUI's position, with the right one mirrored horizontally. For example, LeftUI at
        /// (400, 300) gives an offset of (-180, -80) for the left panel and (180, -80) for the
        /// right one.
        /// </summary>
        protected void playUIAnimation()
        {
            Vector3 pos = LeftUI.transform.position;
            LeftUI.transform.scaleTo(0.5f, Vector3.one * 0.5f);
            RightUI.transform.scaleTo(0.5f, Vector3.one * 0.5f);
            LeftUI.transform.positionTo(0.5f, Vector3.left * (pos.x - 220.0f) + Vector3.down * (pos.y - 220.0f), true);
            RightUI.transform.positionTo(0.5f, Vector3.right * (pos.x - 220.0f) + Vector3.down * (pos.y - 220.0f), true);
        }

        /// <summary>
        /// Loads the black-and-white shader from the "main" bundle and puts it on the object's own
        /// renderer and on each direct child that has a tk2dSprite; deeper descendants keep their
        /// shader.
        /// </summary>
        protected IEnumerator coSetBlackAndWhite(GameObject gameObjectToSet)
        {
            yield return AssetBundleManager.GetAssetFromBundle<Shader>(
              "main",
              "Shaders/BlackAndWhite",
              ((Shader shader) =>
              {
                  gameObjectToSet.GetComponent<Renderer>().material.shader = shader;
                  for (int i = 0; i < gameObjectToSet.transform.childCount; ++i)
                  {
                      if (gameObjectToSet.transform.GetChild(i).GetComponent<tk2dSprite>() != null)
                      {
                          gameObjectToSet.transform.GetChild(i).gameObject.GetComponent<Renderer>().material.shader = shader;
                      }
                  }
              }),
              false,
              false,
              false,
              true
            );
        }

        /// <summary>
        /// Starts the main fighter, then each fade copy 0.1 s later. The coroutine ends as soon as
        /// the last animation is started, not when the animations finish.
        /// </summary>
        protected IEnumerator startLeftFightAnimation()
        {
            LeftFighter.GetComponent<tk2dAnimatedSprite>().Play();
            yield return new WaitForSeconds(0.1f);
            LeftFighterFade.GetComponent<tk2dAnimatedSprite>().Play();
            yield return new WaitForSeconds(0.1f);
            LeftFighterFade1.GetComponent<tk2dAnimatedSprite>().Play();
        }

        protected IEnumerator startRightFightAnimation()
        {
            RightFighter.GetComponent<tk2dAnimatedSprite>().Play();
            yield return new WaitForSeconds(0.1f);
            RightFighterFade.GetComponent<tk2dAnimatedSprite>().Play();
            yield return new WaitForSeconds(0.1f);
            RightFighterFade1.GetComponent<tk2dAnimatedSprite>().Play();
        }

        /// <summary>
        /// Timeline from the start of this coroutine: the sound plays at 1.7 s, the left fighter,
        /// cannon fight and winning cannonball start at 3.5 s, and the right fighter starts at 4.5
        /// s. It then returns at 11.9 s for a left win (2.4 + 5.0 more) or at 12.4 s for a right
        /// win (2.9 + 5.0). The left fighter always moves first, whichever side wins.
        /// </summary>
        protected IEnumerator startFightAnimation(bool leftWin)
        {
            StartCoroutine(handleSound(leftWin));
            yield return new WaitForSeconds(3.5f);
            StartCoroutine(startLeftFightAnimation());
            CannonFight.SetActive(true);
            if (leftWin)
            {
                LeftWinCannonBall.SetActive(true);
            }
            else
            {
                RightWinCannonBall.SetActive(true);
            }
            yield return new WaitForSeconds(1.0f);
            StartCoroutine(startRightFightAnimation());
            if (leftWin)
            {
                yield return new WaitForSeconds(2.4f);
            }
            else
            {
                yield return new WaitForSeconds(2.9f);
            }
            yield return new WaitForSeconds(5.0f);
        }

        /// <summary>
        /// Runs in parallel with startFightAnimation, so the fight sound lands 1.7 s into the
        /// sequence at half volume.
        /// </summary>
        protected IEnumerator handleSound(bool leftWin)
        {
            yield return new WaitForSeconds(1.7f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Piratescove"), SoundList.pirate_versus_fight_win_v2, 0.5f);
        }

        /// <summary>
        /// After the whole fight, freezes the left fighter on its reset frame, hides its first fade
        /// copy and starts burning the right ship in parallel. After 0.1 s it swaps both fighters
        /// for their win and lose objects and starts the end sequence without waiting for the burn.
        /// </summary>
        protected IEnumerator playLeftWinAnimation()
        {
            yield return StartCoroutine(startFightAnimation(true));
            LeftFighter.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();
            LeftFighterFade.SetActive(false);
            StartCoroutine(coSetRightBlack());
            yield return new WaitForSeconds(0.1f);
            RightFighter.SetActive(false);
            RightLose.SetActive(true);
            RightLose.GetComponent<tk2dAnimatedSprite>().Play();
            LeftFighter.SetActive(false);
            LeftWin.SetActive(true);
            StartCoroutine(playEndAnimation());
        }

        /// <summary>
        /// Mirror of playLeftWinAnimation, with the left ship burned and the right side shown as
        /// the winner.
        /// </summary>
        protected IEnumerator playRightWinAnimation()
        {
            yield return StartCoroutine(startFightAnimation(false));
            RightFighter.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();
            RightFighterFade.SetActive(false);
            StartCoroutine(coSetLeftBlack());
            yield return new WaitForSeconds(0.1f);
            LeftFighter.SetActive(false);
            LeftLose.SetActive(true);
            LeftLose.GetComponent<tk2dAnimatedSprite>().Play();
            RightFighter.SetActive(false);
            RightWin.SetActive(true);
            StartCoroutine(playEndAnimation());
        }

        /// <summary>
        /// The last four arguments are passed exactly as in the other bundle loads of this class.
        /// </summary>
        protected IEnumerator loadParticles()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
              ConfigManager.Config.GetBundleForGame("Piratescove"),
              "Prefabs/PickBonus/BoatFire",
              ((GameObject prefab) => fireParticle = prefab),
              false,
              false,
              false,
              true);
        }

        /// <summary>
        /// Parents a fire instance to the left ship at local (0, -500, -100). It blackens the ship,
        /// its front and the cannon one after another, each waiting for its shader load, and then
        /// moves the fire up until its local y reaches 600.
        /// </summary>
        protected IEnumerator coSetLeftBlack()
        {
            GameObject particle = Instantiate(fireParticle);
            particle.transform.parent = LeftShip.transform;
            particle.transform.localPosition = new Vector3(0, -500, -100);
            yield return StartCoroutine(coSetBlack(LeftShip, 2.0f));
            yield return StartCoroutine(coSetBlack(LeftShipFront, 1.1f));
            yield return StartCoroutine(coSetBlack(Cannon, 1.7f));
            while (particle.transform.localPosition.y < 600)
            {
                // The step uses the frame's deltaTime, not the 0.1 s wait, so the distance per
                // step depends on the frame rate: at 60 fps, deltaTime is about 0.0167, giving
                // about 133 units per step.
                particle.transform.Translate(Vector3.up * Time.deltaTime * 8000);
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Same as coSetLeftBlack, but only the right ship's body is blackened.
        /// </summary>
        protected IEnumerator coSetRightBlack()
        {
            GameObject particle = Instantiate(fireParticle);
            particle.transform.parent = RightShip.transform;
            particle.transform.localPosition = new Vector3(0, -500, -100);
            yield return StartCoroutine(coSetBlack(RightShip, 2.0f));
            while (particle.transform.localPosition.y < 600)
            {
                particle.transform.Translate(Vector3.up * Time.deltaTime * 8000);
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Swaps the object's shader for the BlackShip shader, then sets _timer to now plus height
        /// / 4 and _speed to 400. For example, the default height of 2.0 gives now + 0.5, and
        /// LeftShipFront's 1.1 gives now + 0.275. The floats are set after the load returns, so
        /// they land on the same renderer material whose shader was just replaced.
        /// </summary>
        protected IEnumerator coSetBlack(GameObject gameObjectToSet, float height = 2.0f)
        {
            float factor = 4.0f;
            yield return AssetBundleManager.GetAssetFromBundle<Shader>(
              "main",
              "Shaders/BlackShip",
              ((Shader shader) => gameObjectToSet.GetComponent<Renderer>().material.shader = shader),
              false,
              false,
              false,
              true);
            gameObjectToSet.GetComponent<Renderer>().material.SetFloat("_timer", Time.time + height / factor);
            gameObjectToSet.GetComponent<Renderer>().material.SetFloat("_speed", 100 * factor);
        }

        /// <summary>
        /// Fires the server report without waiting for it and leaves the bonus view 2 s later.
        /// </summary>
        protected IEnumerator playEndAnimation()
        {
            sendMessageToServer();
            yield return new WaitForSeconds(2.0f);
            StartCoroutine(transitionOut());
        }

        public string GameName()
        {
            return "Piratescove";
        }

        /// <summary>
        /// A win shows a "VICTORY!" celebration for MoneyLeft and then waits 8 s. A loss scales in
        /// BetterLuck and waits 2 s. Both paths then clear the effects and finish identically.
        /// </summary>
        protected IEnumerator transitionOut()
        {
            if (state.PlayerWon == "True")
            {
                yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)state.MoneyLeft, 0, "VICTORY!", true, long.MinValue));
                yield return new WaitForSeconds(8.0f);
            }
            else
            {
                BetterLuck.transform.scaleTo(0.5f, Vector3.one);
                yield return new WaitForSeconds(2.0f);
            }


            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
            // The same MoneyLeft value is recorded as the bonus winnings on both the win and the
            // loss path.
            GameManager.GetInstance().SetLastBonusGameWinnings((int)state.MoneyLeft);
            EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
            // Completion event: st2 carries the game key, st3 the configured pick-bonus name and v
            // the MoneyLeft amount as text.
            UniversalAnalyticsManager instance = UniversalAnalyticsManager.Instance;
            CommonTrackingEvent commonTrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GAME_COMPLETED);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("st2", this.GameName());
            dictionary.Add("st3", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.PickBonus));
            dictionary.Add("v", this.state.MoneyLeft.ToString());
            instance.LogEventWithParameters(commonTrackingEvent, dictionary, null);

            // Sends a second play-game event to the segmentation tracker with the same game, bonus
            // name and chip amount.
            DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(
                DorveRo.Segmentation.LeanplumEventId.PLAY_GAME,
                new Dictionary<string, object>()
                {
                    {"game", this.GameName()},
                    {"bonusGame", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.PickBonus)},
                    {"chips", this.state.MoneyLeft}
                }
            );
        }
    }
}
