/*
 * Runs a swipe bonus round from loading to exit. PrepareView takes the sibling game, dialog and
 * musketeer controllers, reads the bonus state from metadata and loads assets in BuildGameView. It
 * then either starts the game with the server waves or, when a critics prize is already pending,
 * goes straight to Exit. Each frame, mouse input is turned into a swipe trail and raycasts.
 * GameOver sends the results to the server and starts Exit, which polls the shared
 * clamAndClearResponseReceived flag, handles any critics prize, shows the winnings, destroys
 * leftover effects and transitions back to the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using UnityEngine;
using System.Linq;

using EvvaRel.Games.Glee;
using DorveRo.Network.Models.Games.Glee;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using EvvaRel.Audio;

namespace EvvaRel.Games.Glee
{
	/// <summary>
	/// GameName, BuildGameView and Exit are virtual, so a subclass can swap the game name, the
	/// asset set or the exit sequence.
	/// </summary>
	public class GleeSwipeBonusSubView : SubViewController
	{
		/// <summary>
		/// Set on press only when the game controller allows swiping. It is cleared on release or
		/// when a move finds swiping unavailable, so a drag that was cut off stays dead until the
		/// next press.
		/// </summary>
		protected bool touchSwipeActive = false;
		/// <summary>
		/// World-space press point, forced to gameplayZDepth. Update measures the release point
		/// against it to detect a tap.
		/// </summary>
		protected Vector3 touchCurrPosition;
		protected Vector3 touchNextPosition;
		/// <summary>
		/// Last world point used for the move-sound check; it is refreshed every frame, so the
		/// check measures per-frame travel.
		/// </summary>
		protected Vector3 touchMovePosition;
		/// <summary>
		/// Added to every screen-space pointer position before conversion. Screen y grows upward,
		/// so hits and the trail sit 50 pixels above the pointer.
		/// </summary>
		protected Vector3 touchOffsetVector = new Vector3(0.0f, 50.0f, 0.0f);
		/// <summary>
		/// False until PrepareView finishes. GameOver acts only while it is true and clears it, so
		/// repeated calls start Exit once.
		/// </summary>
		protected bool isReadyToExit = false;

		protected GameObject swipeTrail;

		protected GleeSwipeBonusGameController gameController;
		protected GleeSwipeBonusDialogController dialogController;
		protected GleeSwipeBonusMusketeerController muskController;
		
		//Public Objects
		public Camera perspectiveCam;
		public GameObject shroud;

		/// <summary>
		/// Compared against the world-space distance between the press and release points; anything
		/// closer counts as a tap.
		/// </summary>
		public float moveThreshold = 80.0f;
		/// <summary>
		/// World distance a single frame of dragging must exceed to play a swipe sound. For
		/// example, a 150-unit jump plays one, while 100 does not.
		/// </summary>
		public float moveThresholdLaser = 120.0f;
		/// <summary>
		/// The z value forced onto converted pointer points and onto the trail's local position, so
		/// the trail stays on the gameplay plane.
		/// </summary>
		public float gameplayZDepth = -198.0f;
		
		public GameObject swipeTrailPrefab; //contains the collider
		public GameObject watermelonHitEffect;
		public GameObject tomatoHitEffect;
		public GameObject cabbageHitEffect;
		public GameObject watermelonCollideEffect;
		public GameObject tomatoCollideEffect;
		public GameObject cabbageCollideEffect;
		public GameObject dustEffect;

		protected GleeSwipeBonusRaycastSelection rayCaster;
		protected RollUpDownTextField totalText;

		/// <summary>
		/// Every effect created by AddEffectToPosition or AddEffectToTargetPosition is kept here so
		/// Exit can destroy whatever is left.
		/// </summary>
		protected List<GameObject> currentEffects = new List<GameObject>();
		protected GameObject swipeBonusFrame;

		private SwipeBonusState state;
		/// <summary>
		/// Set by both the success and the failure callbacks, so Exit's polling loops also end when
		/// a request fails.
		/// </summary>
		protected bool clamAndClearResponseReceived;
		
		/// <summary>
		/// Non-null means the critics prize flow runs in Exit. It comes from the bonus state and
		/// may be replaced by the claim response.
		/// </summary>
		protected CriticsPrizeStateDTO CriticsPrize;

		public override List<string> GetBundleDependencies()
		{
			List<string> retval = base.GetBundleDependencies();
            // Adds the shared main bundle and the Glee game bundle to the base dependencies.
            retval.AddRange(new List<string>{"main", ConfigManager.Config.GetBundleForGame("Glee")});
			return retval;
		}

        protected void SetBonusState()
        {
            // Reads the bonus state once from the game metadata; PrepareView and Exit both rely on
            // this snapshot.
            state = ((MetaData)GameManager.GetInstance().GetMetaData()).SwipeBonusState;
            if(state == null)
            {
                Trace.TraceError("Musketeer Bonus State is NULL!");

            }
            if(state.CriticsPrize != null)
            {
                Trace.TraceInformation("Critics Prize DETECTED! : " + state.CriticsPrize.ToString());
            }
            CriticsPrize    = state.CriticsPrize;

        }
        /// <summary>
        /// Sends the credits, stars, win amount, wave count and consolation to the server. On
        /// success, the first triggered critics prize (or null if none) replaces CriticsPrize. Exit
        /// reads it only after the flag is set, so a prize awarded here still gets its dialog.
        /// </summary>
        protected void claimAndClearBonus()
        {
            var server = DotNetMobileServer.GetInstance();

            server.Glee_SwipeBonus_Advance(gameController.GetCreditsWavesDrops(), gameController.GetStars(),
                                           gameController.GetWinAmount(), gameController.GetNumWaves(), 
                                           gameController.GetConsolation(),
                                           (x) => 
                {
                    
                    TriggerCommonDtoEvents.TriggerAllEvents(x.Common);

                    clamAndClearResponseReceived = true;
                    this.CriticsPrize = x.CriticsPrizeTriggered.FirstOrDefault();

                }, () =>
                {
                
                    clamAndClearResponseReceived = true;
                });

        }
        /// <summary>
        /// Acknowledges the critics prize; Exit resets the flag before calling this so it can wait
        /// for this reply.
        /// </summary>
        protected void ackCriticsPrizeBonus()
        {
            var server = DotNetMobileServer.GetInstance();
            server.Glee_CriticsPrize_Acknowledge((x) => 
                {
                    
                    TriggerCommonDtoEvents.TriggerAllEvents(x.Common);

                    clamAndClearResponseReceived = true;


                }, () =>
                {
                        
                    clamAndClearResponseReceived = true;
                });
        }


		protected virtual string GameName(){ return "Glee";}
		/// <summary>
		/// Loads each asset in turn; every yield waits for one load and its callback. The dialog
		/// controller callbacks depend on PrepareView having fetched that component first.
		/// </summary>
		protected virtual IEnumerator BuildGameView(){

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"),
                                                                                          "Prefabs/SwipeBonus/SwipeTrailCollider", (GameObject prefab) => 
                {
				    swipeTrailPrefab = prefab;
			    });


			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
                                                                                          "Prefabs/SwipeBonus/TotalText", (GameObject prefab) => 
				{
					prefab = GameObject.Instantiate(prefab);
					prefab.transform.parent = transform;
					// Starts at local y 1200. Exit moves it to y -40 to show winnings and then to
					// y 1300.
					prefab.transform.localPosition = new Vector3(0.0f, 1200.0f, -200.0f);
					totalText = prefab.GetComponent<RollUpDownTextField>();
				});
            
            
        
            
				//Credit Doober for Dialog Controller
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"Prefabs/SwipeBonus/CreditDoober", (GameObject prefab) => 
					{
						dialogController.SetCreditDoober(prefab);
					});

				//Total Meter for Dialog Controller
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
			  "Prefabs/SwipeBonus/TotalMeter", (GameObject prefab) => 
			    {
			        dialogController.SetTotalMeter(prefab);
			    });

			//Collision/Hit effects
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_sliceWatermelon", (GameObject prefab) => 
					{
						watermelonHitEffect = prefab;
					});

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_sliceTomato", (GameObject prefab) => 
					{
						tomatoHitEffect = prefab;
					});

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_sliceCabbage", (GameObject prefab) => 
					{
						cabbageHitEffect = prefab;
					});
			 
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_splatterTomato", (GameObject prefab) => 
					{
						tomatoCollideEffect = prefab;
					});

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_dust", (GameObject prefab) => 
					{
						dustEffect = prefab;
					});

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_splatterWatermelon", (GameObject prefab) => 
					{
						watermelonCollideEffect = prefab;
					});

		 	yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"FX/fx_splatterCabbage", (GameObject prefab) => 
					{
						cabbageCollideEffect = prefab;
					});

            

			//Main CELL background prefab
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Glee"), 
				"prefabs/Slots/MPF/GleeMPFBG", (GameObject prefab) => 
					{
						//Instantiate bg at bottom center, offset upwards to keep slightly away from frame edge
                        swipeBonusFrame = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter, new Vector3(-7f, 94.0f, 128.0f));
                        // Hides the background centre, dividers and regular effects children and
                        // shows the tomato meter, which the dialog controller uses for text.
                        swipeBonusFrame.transform.Find("BackgroundCenter").gameObject.SetActive(false);
                        viewObjects.Add(swipeBonusFrame);

						//Remove the 'dividers' object since we don't need it
						swipeBonusFrame.transform.Find("dividers").gameObject.SetActive(false);

						//Add the tomato meter object to the dialog controller so we can use it for dialog text
						GameObject dialogObj = swipeBonusFrame.transform.Find("TomatoMeter").gameObject;
						dialogObj.SetActive(true);
						dialogController.SetTomatoMeter(dialogObj);

						//Finally, remove the 'GleeRegularEffects' object as we have no need of it
						swipeBonusFrame.transform.Find("GleeRegularEffects").gameObject.SetActive(false);
					});


			//Disable the skybox for this mode (since we have added a background sprite instead)
			CameraManager.GetInstance().GetMainCamera().clearFlags = CameraClearFlags.Nothing;
        }

		/// <summary>
		/// Components and the raycaster must exist before BuildGameView, because its callbacks use
		/// dialogController. Gameplay starts only after both view coroutines finish.
		/// </summary>
		public override IEnumerator PrepareView(){
			gameController = this.GetComponent<GleeSwipeBonusGameController>();
			dialogController = this.GetComponent<GleeSwipeBonusDialogController>();
			muskController = this.GetComponent<GleeSwipeBonusMusketeerController>();

			// Raycasts go through perspectiveCam, while pointer-to-world conversion elsewhere uses
			// Camera.main.
			rayCaster = new GleeSwipeBonusRaycastSelection(perspectiveCam);
			
			this.SetBonusState();

			yield return StartCoroutine(BuildGameView());
            yield return StartCoroutine(Base_ViewController_PrepareView());
            
            isReadyToExit = true;
            shroud.SetActive(false);

            // A critics prize already in the bonus state skips gameplay. Exit then shows the prize
            // dialog without waiting on a claim response.
            if(CriticsPrize == null)
            {
			    gameController.SetServerData(state.Waves, state.ConsolationRemainingMax, state.ActNumber - 1, state.UnclaimedFullWinMusketeersRemainingToWinAmount);
			    this.gameController.StartGame();
            }
            else
            {
               StartCoroutine(Exit());
            }



		}

        private SwipeBonusState.GleeProjectile[][] FakeGleeSwipeData(){

            int waveIndex = 0;
            int maxWaveCount = 6 + (int)(UnityEngine.Random.value * 12.0f);

            SwipeBonusState.GleeProjectile[][] newData = new  SwipeBonusState.GleeProjectile[maxWaveCount][];            
            for(int i=0; i<maxWaveCount; i++){
                
                int projCount = 1 + (i/2);

                newData[waveIndex]  = new SwipeBonusState.GleeProjectile[projCount];
                int projectileIndex = 0;
                for(int inWaveIndex=0; inWaveIndex<projCount; inWaveIndex++){
                    
                    int colorIndex = (int)(UnityEngine.Random.value * 2);
                    if(UnityEngine.Random.value > 0.85f){
                        colorIndex = 2;
                    }
                    int payloadIndex = ((int)( UnityEngine.Random.value * 5 ) * 100 ) + 50;
                    colorIndex = 0;
                    newData[waveIndex][projectileIndex] = new SwipeBonusState.GleeProjectile(colorIndex,payloadIndex);
                    projectileIndex++;
                }
                
                waveIndex++;
            }

            return newData;
        }

		public override void OnViewWillAppear()
		{
			// Locks the view and suppresses popups while the bonus is shown.
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}
		public override void OnViewWillDisappear()
		{
			// Turns back on the depth clear that BuildGameView replaced with no clearing.
			CameraManager.GetInstance().GetMainCamera().clearFlags = CameraClearFlags.Depth;
			base.OnViewWillDisappear();
		}
		public override IEnumerator PlayOpeningAnimation()
		{
		
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}

		/// <summary>
		/// Input is polled in the order down, held, up. GetMouseButton is also true on the press
		/// frame, so OnTouchMove runs straight after OnTouchDown. The release frame skips the move
		/// step.
		/// </summary>
		public override void Update()
		{
			if(IsActive())
			{
				if(Input.GetMouseButtonDown(0))
				{
					OnTouchDown(Input.mousePosition + touchOffsetVector);
				}

				if(Input.GetMouseButton(0))
				{
					OnTouchMove(Input.mousePosition + touchOffsetVector);
				}

				if(Input.GetMouseButtonUp(0))
				{
					OnTouchUp();

					// If the release point is closer than moveThreshold to the last press point,
					// the input counts as a tap. touchCurrPosition changes only on presses where
					// swiping was available.
					Vector3 upPos = Camera.main.ScreenToWorldPoint(Input.mousePosition + touchOffsetVector);
					upPos.z = gameplayZDepth;
					if(Vector3.Distance(this.touchCurrPosition, upPos) < moveThreshold)
					{
						OnTouchTap();
					}
				}
			}
		}

		/// <summary>
		/// The effect is placed in local space under this view and tracked for cleanup in Exit.
		/// </summary>
		public void AddEffectToPosition(GameObject prefab, Vector3 pos){
			GameObject newEffect = GameObject.Instantiate(prefab);
			newEffect.transform.parent = transform;					
			newEffect.transform.localPosition = pos;
			currentEffects.Add(newEffect);
		}

		/// <summary>
		/// Same as AddEffectToPosition, but the position is local to the target, so the effect
		/// follows the target.
		/// </summary>
		public void AddEffectToTargetPosition(GameObject prefab, GameObject target, Vector3 pos){
			GameObject newEffect = GameObject.Instantiate(prefab);
			newEffect.transform.parent = target.transform;					
			newEffect.transform.localPosition = pos;
			currentEffects.Add(newEffect);
		}

		/// <summary>
		/// Ignored while swiping is unavailable. Otherwise it replaces any previous trail, raycasts
		/// at the offset screen point and spawns a new trail at the world press point.
		/// </summary>
		protected void OnTouchDown(Vector3 pos) {
			if(!gameController.IsSwipeAvailable()){
				return;
			}

			touchCurrPosition = Camera.main.ScreenToWorldPoint(pos);
			touchCurrPosition.z = gameplayZDepth;

			if(swipeTrail != null){
				Destroy(swipeTrail);
				swipeTrail = null;
			}

			rayCaster.CheckRayCollision(pos);

			swipeTrail = GameObject.Instantiate(swipeTrailPrefab);
			swipeTrail.transform.parent = transform;
			swipeTrail.transform.position = touchCurrPosition;
			touchMovePosition = touchCurrPosition;

			// Setting the world position can leave a z other than gameplayZDepth in local space,
			// so the local z is forced afterwards.
			Vector3 trailPos = swipeTrail.transform.localPosition;
			trailPos.z = gameplayZDepth;
			swipeTrail.transform.localPosition = trailPos;

			//Sound
			int soundIndex = UnityEngine.Random.Range(1, 5);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_launcherPowerUp_1+(soundIndex-1), 0.5f);

			touchSwipeActive = true;

		}

		/// <summary>
		/// Stops the swipe and removes the trail as soon as swiping becomes unavailable. Otherwise
		/// it raycasts the new point and moves the trail there.
		/// </summary>
		protected void OnTouchMove(Vector3 pos) {
			if(!gameController.IsSwipeAvailable() || !touchSwipeActive){
				touchSwipeActive = false;
				if(swipeTrail != null){
					Destroy(swipeTrail);
					swipeTrail = null;
				}
				return;
			}

			rayCaster.CheckRayCollision(pos);
			touchNextPosition = Camera.main.ScreenToWorldPoint(pos);
			touchNextPosition.z = gameplayZDepth;
			swipeTrail.transform.position = touchNextPosition;

			Vector3 trailPos = swipeTrail.transform.localPosition;
			trailPos.z = gameplayZDepth;
			swipeTrail.transform.localPosition = trailPos;

			//Sound
			if((touchMovePosition - touchNextPosition).magnitude > moveThresholdLaser){
				int soundIndex = UnityEngine.Random.Range(1, 5);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_launcherPowerUp_1+(soundIndex-1), 0.5f);
			}

			touchMovePosition = touchNextPosition;
		}

		/// <summary>
		/// Ends the swipe and removes the trail; it runs on release even if no swipe was active.
		/// </summary>
		protected void OnTouchUp() {
			touchSwipeActive = false;
			if(swipeTrail != null){
				Destroy(swipeTrail);
				swipeTrail = null;
			}
		}

		protected void OnTouchTap() {
			
		}

		/// <summary>
		/// Runs only once per ready period: it claims the bonus on the server and starts the exit
		/// sequence.
		/// </summary>
		public void GameOver(){
			if(isReadyToExit){
				isReadyToExit = false;
                this.claimAndClearBonus();
				StartCoroutine(Exit());
			}
		}

		/// <summary>
		/// Waits the given number of seconds, then shows the hint text at the given size (1500 by
		/// default).
		/// </summary>
		protected IEnumerator ShowTextWithDelay(string txt, float delay, int textSize = 1500){
			yield return new WaitForSeconds(delay);
            EvvaRel.Framework.SlotsEffectsManager.GetInstance().DisplayHintText(txt, false, textSize);
		}

		/// <summary>
		/// Waits for the claim reply, then runs any critics prize dialog, then the winnings
		/// display. The flag and CriticsPrize must be settled before each step reads them.
		/// </summary>
		protected virtual IEnumerator Exit(){

            // When the game was played, CriticsPrize is null here, so this waits for
            // claimAndClearBonus. When a prize came from the bonus state, no claim was sent, so
            // the wait is skipped.
            if(CriticsPrize == null)
            {
                while(!clamAndClearResponseReceived){
                    yield return new WaitForSeconds(0.5f);
                }
            }

            if(CriticsPrize != null)
            {             
                yield return StartCoroutine(dialogController.ShowCriticsChoiceDialog(CriticsPrize));

                // The dialog coroutine can return before the player picks, so completion is polled
                // on the game controller every half second.
                while(!gameController.GetCriticPickComplete()){
                  yield return new WaitForSeconds(0.5f);
                }

                // Cleared here so the next loop waits for the acknowledgement rather than the
                // earlier claim reply.
                clamAndClearResponseReceived = false;
                ackCriticsPrizeBonus();

                while(!clamAndClearResponseReceived)
                {
                    yield return new WaitForSeconds(0.5f);
                }
             

            }

            // With zero winnings, the total text, chip claim and celebration are skipped and the
            // flow goes straight to cleanup.
            if(gameController.GetWinnings() != 0){
				shroud.SetActive(true);
				totalText.transform.localPositionTo(0.5f, new Vector3(0.0f, -40.0f, -35.0f));
				
				totalText.SetRollUpTarget(gameController.GetWinnings());

				//Celebration text
				tk2dTextMesh displayText = null;
				// The celebration text is set only when the total text has a "txt" child with a
				// tk2dTextMesh.
				if(totalText.transform.FindChild("txt")){
					displayText = totalText.transform.FindChild("txt").gameObject.GetComponent<tk2dTextMesh>();
				}

				if(displayText != null){
                    tk2dTextMeshUtils.SetText(displayText, "NICE GAME!");
				}
				
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_TranstionOut, 0.5f);
					
				yield return new WaitForSeconds(3.0f);
				
				
				totalText.transform.localPositionTo(0.5f, new Vector3(0.0f, 1300.0f, -35.0f));

				// The claim id from adding the chips is passed to the win celebration.
				long claimId = ViewManager.GetInstance().GetMainView().AddChipClaim(gameController.GetWinnings());
				
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(gameController.GetWinnings(), 0f, string.Empty, false, claimId));		
                
				isReadyToExit = true;
				yield return new WaitForSeconds(7.0f);
			}

			

			//Destroy any effects left
			for(int i=0; i<currentEffects.Count(); i++){
				Destroy(currentEffects[i]);
			}
            
            currentEffects.Clear();

            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
			
			// Stores the winnings before the transition back to the Glee game.
			GameManager.GetInstance().SetLastBonusGameWinnings(gameController.GetWinnings());
			EventManager.OnTransitionToGame("Glee", null, ViewTransition.Type.BONUSGAME_OUT);

			// Logs the end of the bonus game with the game name, the configured swipe-bonus name
			// and the winnings.
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent( TrackingCommon.BONUS_GAME_END ),
				
				new Dictionary<string, string>(){
				{ "st2", GameName() },
				{ "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.SwipeBonus)},
				{ "v", gameController.GetWinnings().ToString() }});

			LeanplumManager.Instance.Track( LeanplumEventId.COMPLETE_TYPE_5, new Dictionary<string, object>(){

				{ "game", GameName() },
				{ "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.SwipeBonus)},
				{ "chips", gameController.GetWinnings() }

			});
			
			// Ends with the flag false, so a GameOver call after exit does nothing.
			isReadyToExit = false;
		}
		
		/// <summary>
		/// Only the header bar, chips, loyalty and level HUD items show during this view; every
		/// other type is hidden.
		/// </summary>
		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			bool result = false;
			
			switch(type)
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
	}

    /// <summary>
    /// Holds a critics prize type with its value and multiplier, set once through the constructor.
    /// </summary>
    public class CriticsPrizeRecord
    {
        public CriticsPrizeType type;
        public int value;
        public int multiplier;

        public CriticsPrizeRecord(CriticsPrizeType t, int val, int mul)
        {
            this.type = t;
            this.value = val;
            this.multiplier = mul;
        }
    }
}
