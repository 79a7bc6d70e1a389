/*
 * Runs the golf bonus round as a subview. PrepareView saves the camera far planes and raises them
 * to 2000, collects the game, dialog and swing controllers from this object, reads the bonus state
 * from game metadata, loads the bonus prefabs, then gives the server data and starting hole to the
 * game controller and starts play. Update turns mouse input into touch down, move, up and tap
 * calls. GameOver starts Exit once. Exit shows the outro, acknowledges the game over with the
 * server, celebrates any winnings, clears effects, returns to the base game and logs the result.
 * DestroyView restores the lighting and far planes saved on the way in.
 */
using EvvaRel.Framework;
using Ninject;
using DorveRo.Analytics;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.CaddyShaq;
using DorveRo.Segmentation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.CaddyShaq
{
    public class CaddyShaqGolfBonusSubView : SubViewController
    {
        /// <summary>
        /// World z given to every converted touch point, so the start, move and release positions
        /// are compared on one plane.
        /// </summary>
        public float gameplayZDepth = -198f;
        /// <summary>
        /// A release within this world distance of the touch-down point counts as a tap. For
        /// example, a press at (100, 50) and a release at (150, 90) are about 64 apart, which is
        /// under 80.
        /// </summary>
        public float moveThreshold = 80f;
        public float moveThresholdLaser = 120f;
        public int golfHoleOverride;
        public Camera perspectiveCam;
        public GameObject shroud;
        /// <summary>
        /// Holds the effects made by AddEffectToPosition and AddEffectToTargetPosition, so Exit can
        /// destroy them all before leaving.
        /// </summary>
        protected List<GameObject> currentEffects = new List<GameObject>();
        protected Color ambienLightDefault;
        /// <summary>
        /// Set by both the success and failure callbacks of claimAndClearBonus, so Exit's wait ends
        /// whether or not the server call succeeds.
        /// </summary>
        protected bool clamAndClearResponseReceived;
        protected CaddyShaqGolfBonusDialogController dialogController;
        protected CaddyShaqGolfBonusGameController gameController;
        /// <summary>
        /// Becomes true only after PrepareView has built the view. GameOver clears it before
        /// starting Exit, so a second GameOver call starts no second Exit.
        /// </summary>
        protected bool isReadyToExit;
        protected GolfGameOverDTO PossibleGolfGameOver;
        protected CaddyShaqGolfBonusSwingController swingController;
        protected GameObject swipeTrail;
        protected Vector3 touchCurrPosition;
        protected Vector3 touchMovePosition;
        protected Vector3 touchNextPosition;
        protected bool touchSwipeActive;
        /// <summary>
        /// These hold the camera far clip planes found in PrepareView before they are raised to
        /// 2000. DestroyView puts them back.
        /// </summary>
        private float farPlane;
        private float diagFarPlane;
        private GolfBonusState state;
        private State stateSlots;
        /// <summary>
        /// Added to the mouse position before conversion, so touches register 50 screen units above
        /// the pointer.
        /// </summary>
        protected Vector3 touchOffsetVector = new Vector3(0f, 50f, 0f);

        public void AddEffectToPosition(GameObject prefab, Vector3 pos)
        {
            GameObject newObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
            // The effect is parented to this view and placed in its local space.
            // AddEffectToTargetPosition instead parents to a given target.
            newObject.transform.parent = base.transform;
            newObject.transform.localPosition = pos;
            this.currentEffects.Add(newObject);
        }
         
        protected void PreLoadSFXs()
        {
            // Each effect in the CaddyShaq bundle is handed to SoundManager to cache ahead of
            // play.
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_aquarium_chest, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_boombox, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_goldSneaker_fireworks, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_golfcart_driveUp, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_gopher_backward_hit, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_gopher_forward_hit, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_gopher_slamdunk, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freethrow, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_magicWand, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_score_doober, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_scorecard_glimmer, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_shaq_autoSculpture, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_shaq_hammer, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_splash, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_swingButton_appear, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_topiary, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_totalWin_meter, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_japanese_garden, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_golfcart_driveUp, null);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_golfBallInHole, null);
        }

        public void AddEffectToTargetPosition(GameObject prefab, GameObject target, Vector3 pos)
        {
            GameObject newObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
            newObject.transform.parent = target.transform;
            newObject.transform.localPosition = pos;
            this.currentEffects.Add(newObject);
        }

        public override void DestroyView()
        {
            RenderSettings.ambientLight = this.ambienLightDefault;
            CameraManager.GetInstance().GetMainCamera().farClipPlane = this.farPlane;
            CameraManager.GetInstance().GetDialogCamera().farClipPlane = this.diagFarPlane;
            base.DestroyView();
        }

        public void GameOver()
        {
            if (this.isReadyToExit)
            {
                this.isReadyToExit = false;
                base.StartCoroutine(this.Exit());
            }
        }

        public override List<string> GetBundleDependencies()
        {
            // The base dependencies are kept, and the shared main bundle and this game's bundle
            // are appended.
            List<string> bundleDependencies = base.GetBundleDependencies();
            bundleDependencies.AddRange(new List<string>
            {
                "main",
                ConfigManager.Config.GetBundleForGame("CaddyShaq")
            });

            return bundleDependencies;
        }

        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            bool result = false;
            // Only the header bar, chips, loyalty and level HUD items are shown during the bonus;
            // every other type returns false.
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    result = true;
                    break;
            }
            return result;
        }

        public override void OnViewWillAppear()
        {
            // The scene's ambient light is saved before it is replaced with mid grey, and
            // DestroyView restores the saved value.
            this.ambienLightDefault = RenderSettings.ambientLight;
            RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        public override void OnViewWillDisappear()
        {
            base.OnViewWillDisappear();
        }

        public override IEnumerator PlayOpeningAnimation()
        {
           yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
        }

        public override IEnumerator PrepareView()
        {
            // Each far plane is read before it is overwritten, so DestroyView can restore the real
            // previous value.
            farPlane = CameraManager.GetInstance().GetMainCamera().farClipPlane;
            CameraManager.GetInstance().GetMainCamera().farClipPlane = 2000f;
            diagFarPlane = CameraManager.GetInstance().GetDialogCamera().farClipPlane;
            CameraManager.GetInstance().GetDialogCamera().farClipPlane = 2000f;

            this.transform.localPosition = new Vector3(-900f, -600f, 0f);
            this.gameController = base.GetComponent<CaddyShaqGolfBonusGameController>();
            this.dialogController = base.GetComponent<CaddyShaqGolfBonusDialogController>();
            this.swingController = base.GetComponent<CaddyShaqGolfBonusSwingController>();
            
            // Bonus and slots state must be loaded before the build and SetServerData below, which
            // both depend on it.
            SetBonusState();

            yield return StartCoroutine(BuildGameView());

            // Exit is allowed only from here on, so a GameOver that arrives while the view is
            // still loading does nothing.
            isReadyToExit = true; 
            gameController.SetServerData(stateSlots.CourseHoleHistory, stateSlots.CourseHoleData, state.PositionAlongLength, state.ChipPayHistoryAlreadyPaid);
            // A positive golfHoleOverride replaces the hole from the bonus state.
            int holeNumber = golfHoleOverride > 0 ? golfHoleOverride : state.GolfHole;
            if (PossibleGolfGameOver != null)
            {
                // A pending game over replaces the hole entirely, even an override. For example,
                // with no override, a state hole of 4 and a game over that finished on hole 6,
                // course 6 is loaded.
                gameController.ParseGameOverData(PossibleGolfGameOver);
                holeNumber = gameController.GetGameOverFinishedGolfHole();               
            }
            
            gameController.LoadCourse(holeNumber);
            gameController.SetNextMoveSet(state.NextMoveSet);
            gameController.StartGame();
            // Play gets three seconds before the base PrepareView runs and the voice line plays.
            yield return new WaitForSeconds(3f);
            yield return StartCoroutine(Base_ViewController_PrepareView());

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_77, 0.5f, 0.0f, false, true, null, null);
        }

        public override void Update()
        {
            if (this.IsActive())
            {
                // All three mouse checks can fire in one frame. A press and release in the same
                // frame gives down, move and up in that order.
                if (Input.GetMouseButtonDown(0))
                {
                    this.OnTouchDown(Input.mousePosition+this.touchOffsetVector);
                }

                if (Input.GetMouseButton(0))
                {
                    this.OnTouchMove(Input.mousePosition +  this.touchOffsetVector);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    this.OnTouchUp();

                    // The release point is converted the same way as the touch-down point, with
                    // the same offset and z depth, so the distance check compares like with like.
                    Vector3 releasePosition = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition +  this.touchOffsetVector);
                    releasePosition.z = this.gameplayZDepth;

                    // touchCurrPosition is set only by OnTouchDown when a swipe is available, so
                    // otherwise this compares against the last stored start point.
                    if (Vector3.Distance(this.touchCurrPosition, releasePosition) < this.moveThreshold)
                    {
                        this.OnTouchTap();
                    }
                }
            }
        }

        protected virtual IEnumerator BuildGameView()
        {
            // The prefabs load one after another, and each is handed to its controller in the load
            // callback before the next load starts.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Bonus/CourseMeter", delegate(GameObject prefab)
            {
                this.dialogController.SetCourseMeter(prefab);
            }, false, false, false, true);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Bonus/CreditDoober", delegate(GameObject prefab)
            {
                this.dialogController.SetCreditDoober(prefab);
            }, false, false, false, true);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Prefabs/Bonus/SwingButton", delegate(GameObject prefab)
            {
                swingController.SetSwingButton(prefab);
            }, false, false, false, true);

            // The HintText child is moved under the lower-centre anchor at y -200, with its own z
            // kept, so it follows the screen edge.
            this.gameController.hintText = base.transform.Find("HintText").gameObject;
            this.gameController.hintText.transform.parent = this.viewAnchors.lowerCenter.transform;
            this.gameController.hintText.transform.localPosition = new Vector3(0f, -200f, this.gameController.hintText.transform.localPosition.z);
            // SetSwingMeter stores show and hide positions. The meter and button are then slid to
            // their hidden positions until the game calls for a swing.
            this.swingController.SetSwingMeter();
            this.swingController.HideMeter();
            this.swingController.HideButton();

            yield return null;
        }

        protected void claimAndClearBonus()
        {
            // The game over is acknowledged with 0. The success path fires the common DTO events
            // before setting the flag.
            DotNetMobileServer.GetInstance().CaddyShaq_GolfBonus_AckGolfGameOver(0, (GolfGameOverResultDTO x) =>
            {
                TriggerCommonDtoEvents.TriggerAllEvents(x.Common);
                clamAndClearResponseReceived = true;
            }
            , () =>
            {
                clamAndClearResponseReceived = true;
            });
        }

        protected virtual IEnumerator Exit()
        {

            yield return StartCoroutine(dialogController.ShowOutroDialog());
            // Exit polls every half second until the player confirms the outro, and only then
            // contacts the server.
            while (!gameController.GetOKOutroPressed())
            {
                yield return new WaitForSeconds(0.5f);
            }

            claimAndClearBonus();
            while (!clamAndClearResponseReceived)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // The chip claim and celebration happen only for nonzero winnings. The celebration
            // shows winnings plus courseCompleteBonus, while the claim is for winnings alone.
            if (gameController.GetWinnings() != 0L)
            {
                long claimId = ViewManager.GetInstance().GetMainView().AddChipClaim(gameController.GetWinnings());
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(this.gameController.GetWinnings() + this.gameController.courseCompleteBonus, 0f, string.Empty, false, claimId));
                // A fixed seven-second pause follows the celebration before the effects are
                // cleared.
                yield return new WaitForSeconds(7f);
            }

            // Effects are destroyed before coClearAllEffects and before the transition out, so
            // none are left behind in the base game.
            for (int i = 0; i < this.currentEffects.Count<GameObject>(); i++)
            {
                UnityEngine.Object.Destroy(this.currentEffects[i]);
            }

            this.currentEffects.Clear();
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            GameManager.GetInstance().SetLastBonusGameWinnings((int)gameController.GetWinnings());
            // This returns to the CaddyShaq base game with a BONUSGAME_OUT transition.
            EventManager.OnTransitionToGame("CaddyShaq", null, ViewTransition.Type.BONUSGAME_OUT, true);

            UniversalAnalyticsManager uam = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance;
            ITrackingEvent ev = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Swoosh);
            var meta = new Dictionary<string, string>();
            // The analytics event carries the game name, the golf bonus name and the winnings as a
            // string. GameName is virtual, so a subclass changes the first two keys.
            meta.Add("st2", GameName());
            meta.Add("st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.GolfBonus));
            meta.Add("v", gameController.GetWinnings().ToString());
            uam.LogEventWithParameters(ev, meta, null);

            var leanPlumVariables = new Dictionary<String, object>() {
                            { "game", GameName()},
                            { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.GolfBonus)},
                            { "chips", gameController.GetWinnings()}
            };

            LeanplumManager lpm = DorveRo.Segmentation.Singleton<LeanplumManager>.Instance;
            lpm.Track(LeanplumEventId.Purchasing, leanPlumVariables);
            // The flag is cleared again at the end, so GameOver stays inert after Exit finishes.
            this.isReadyToExit = false;
        }

        protected virtual String GameName()
        {
            return "CaddyShaq";
        }
        protected void OnTouchDown(Vector3 pos)
        {
            // A touch that starts while no swipe is available is ignored, and touchSwipeActive
            // stays as it was.
            if (!this.gameController.IsSwipeAvailable())
            {
                return;
            }
            this.touchCurrPosition = UnityEngine.Camera.main.ScreenToWorldPoint(pos);
            this.touchCurrPosition.z = this.gameplayZDepth;
            // The move position starts at the touch-down point, so the first move compares against
            // it.
            this.touchMovePosition = this.touchCurrPosition;
            this.touchSwipeActive = true;
        }

        protected void OnTouchMove(Vector3 pos)
        {
            // A swipe ends as soon as swipes become unavailable, or when no touch-down started
            // one. It cannot resume until the next touch-down.
            if (!this.gameController.IsSwipeAvailable() || !this.touchSwipeActive)
            {
                this.touchSwipeActive = false;
                return;
            }
            this.touchNextPosition = UnityEngine.Camera.main.ScreenToWorldPoint(pos);
            this.touchNextPosition.z = this.gameplayZDepth;
            if ((this.touchMovePosition - this.touchNextPosition).magnitude > this.moveThresholdLaser)
            {

            }

            // The move position advances every frame, so the threshold check measures per-frame
            // movement rather than total drag.
            this.touchMovePosition = this.touchNextPosition;
        }

        protected void OnTouchTap()
        {

        }

        protected void OnTouchUp()
        {
            this.touchSwipeActive = false;
        }

        protected void SetBonusState()
        {
            // Both states come from the shared game metadata. A missing state is reported as a
            // trace error only.
            state = ((MetaData)GameManager.GetInstance().GetMetaData()).GolfBonusState;
            if (state == null)
            {
                Trace.TraceError("GolfBonus Bonus State is NULL!");
            }
            stateSlots = ((MetaData)GameManager.GetInstance().GetMetaData()).SlotsState;
            if (stateSlots == null)
            {
                Trace.TraceError("GolfBonus Slots State is NULL!");
            }
            if (state.PossibleGolfGameOver != null)
            {
                Trace.TraceInformation("PossibleGolfGameOver DETECTED! : " + state.PossibleGolfGameOver.ToString());
            }
            // The pending game over is kept in a field, and PrepareView uses it to pick the hole
            // and parse the finished game.
            PossibleGolfGameOver = state.PossibleGolfGameOver;
        }

        /// <summary>
        /// The hint appears after the given delay in seconds, with a default text size of 1500.
        /// </summary>
        protected IEnumerator ShowTextWithDelay(string txt, float delay, int textSize = 1500)
        {
            yield return new WaitForSeconds(delay);
            SlotsEffectsManager.GetInstance().DisplayHintText(txt, false, textSize, 0);
        }

        public override IEnumerator PlayClosingAnimation()
        {
            // The transition-to-freespin sound starts before the base closing animation, so it
            // plays over the closing animation.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_transitionToFreespin, 0.5f, 0.0f, false, true, null, null);
            yield return base.PlayClosingAnimation();
        }
    }
}
