/*
 * Runs the missile bonus round view. It loads bonus prefabs from the game's asset bundle, passes
 * some to the dialog controller, reads the bonus state from game metadata and starts the game
 * controller. During play, Update turns left-button or touch input into a swipe trail object that
 * the pandas controller fires at. The trail is destroyed on release or when swiping stops being
 * available. GameOver reports the result to the server, plays the total and win celebration,
 * transitions back to the Panda game, logs the finish, then waits for the server reply.
 * PrepareView fetches the sibling controllers that input handling and GameOver rely on.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.Panda
{
	public class PandaMissileBonusSubView : SubViewController 
	{
		/// <summary>
		/// True from a touch-down that created a trail until release or loss of swipe availability;
		/// OnTouchMove only moves the trail while it holds.
		/// </summary>
		protected bool touchSwipeActive = false;
		/// <summary>
		/// World point of the last press at gameplay depth; Update compares the release point
		/// against it to detect a tap.
		/// </summary>
		protected Vector3 touchCurrPosition;
		protected Vector3 touchNextPosition;
		/// <summary>
		/// Added to every screen input position, so the trail sits 50 pixels above the pointer.
		/// </summary>
		protected Vector3 touchOffsetVector = new Vector3(0f, 50f, 0f);
		/// <summary>
		/// Trail position from the previous frame, used to measure per-frame swipe distance for the
		/// laser sound.
		/// </summary>
		protected Vector3 touchMovePosition;
		/// <summary>
		/// Gates GameOver. It is false until PrepareView finishes and cleared when GameOver starts,
		/// so a second call does nothing. Exit sets it true after the win celebration, then false
		/// again once the claim reply arrives.
		/// </summary>
		protected bool isReadyToExit = false;
		protected GameObject swipeTrail = null;
		
		/// <summary>
		/// World distance below which a press and release count as a tap.
		/// </summary>
		public float moveThreshold = 80f;
		/// <summary>
		/// World distance the trail must move within one frame to play the laser pulse sound.
		/// </summary>
		public float moveThresholdLaser = 80f;
		/// <summary>
		/// Z given to world touch points and to the trail's local position, keeping them on the
		/// gameplay plane.
		/// </summary>
		public float gameplayZDepth = 5f;
		
		protected PandaMissileBonusGameController gameController = null;
		protected PandeMissileBonusPandasController pandasController = null;
		protected PandeMissileBonusDialogController dialogController = null;
	
	
		public GameObject shroud;
		
		public GameObject saucerFinalExplodeEffect;
		public GameObject saucerSmallExplodeEffect;
		public GameObject bombExplodeEffect;
		public GameObject bombFreezeEffect;
		public GameObject bombSwipeFreezeEffect;
		public GameObject pandaFreezeEffect;
		public GameObject missileLaunchEffect;
		
		public GameObject swipeTrailPrefab;
		/// <summary>
		/// Instances created by the AddEffect methods; Exit destroys them all before leaving.
		/// </summary>
		protected List<GameObject> currentEffects = new List<GameObject>();
		
		protected RollUpDownTextField totalText = null;
		
		private MissileBonusState missileBonusState;
		
		/// <summary>
		/// Set by either callback of the claim request; Exit polls it once per second before
		/// finishing.
		/// </summary>
		protected bool clamAndClearResponseReceived = false;
		
		/// <summary>
		/// Adds "main" and the Panda bundle to the base list, so both are loaded for this view.
		/// </summary>
		public override List<string> GetBundleDependencies()
		{
			List<string> dependencies = base.GetBundleDependencies();
			
			List<string> thisBundle = new List<string>() {"main", ConfigManager.Config.GetBundleForGame("Panda")};
			dependencies.AddRange(thisBundle);
			
			return dependencies;
		}
		
		/// <summary>
		/// Must run before claimAndClearBonus or SetWavesAndConsolation, since both read
		/// missileBonusState.
		/// </summary>
		protected void SetBonusState()
		{
			missileBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).MissileBonusState;
		}
		
		/// <summary>
		/// Sends only when Waves is not null, with an empty jagged array, the wave count, missiles
		/// hit and winnings. Success fires the common DTO events, and both success and failure set
		/// the flag Exit waits on. hasBeenHandled runs as soon as the request is issued, not when
		/// it answers.
		/// </summary>
		protected void claimAndClearBonus()
		{
			if(missileBonusState.Waves != null)
			{
				DotNetMobileServer.GetInstance().Panda_MissileBonus_MissileAdvance(new int[0][], missileBonusState.Waves.Count(), gameController.GetMissilesHit(), gameController.GetWinnings(), 
				(advResult) => 
				{ 
					TriggerCommonDtoEvents.TriggerAllEvents(advResult.Common);
					clamAndClearResponseReceived = true;
				}, 
				() => 
				{ 
					// Fallback
					clamAndClearResponseReceived = true;
				});
				
				missileBonusState.hasBeenHandled();
			}
		}
		
		/// <summary>
		/// Game key used in the analytics calls; subclasses may override it, while the bundle
		/// lookups here still pass "Panda" directly.
		/// </summary>
		protected virtual string GameName()
		{
			return "Panda";
		}

		/// <summary>
		/// Loads each prefab in turn, each yield waiting for the previous fetch. The trail and
		/// effect prefabs stay on this view; meters, freeze text and credit doober go to the dialog
		/// controller; TotalText is instantiated at once.
		/// </summary>
		protected virtual IEnumerator BuildGameView()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/SwipeTrailCollider", delegate(GameObject prefab) 
			{
				swipeTrailPrefab = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/TotalMeter", delegate(GameObject prefab) 
			{
				dialogController.SetTotalMeter(prefab);
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/FreezeText", delegate(GameObject prefab) 
			{
				dialogController.SetFreezeText(prefab);
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/BombExplode", delegate(GameObject prefab) 
			{
				bombExplodeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/BombFreeze", delegate(GameObject prefab) 
			{
				bombFreezeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/BombSwipeFreeze", delegate(GameObject prefab) 
			{
				bombSwipeFreezeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/PandaFreeze", delegate(GameObject prefab) 
			{
				pandaFreezeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/MissileLaunch", delegate(GameObject prefab) 
			{
				missileLaunchEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/SaucerFinalExplode", delegate(GameObject prefab) 
			{
				saucerFinalExplodeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/SaucerSmallExplode", delegate(GameObject prefab) 
			{
				saucerSmallExplodeEffect = prefab;
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/CreditDoober", delegate(GameObject prefab) 
			{
				dialogController.SetCreditDoober(prefab);
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/WavesMeter", delegate(GameObject prefab) 
			{
				dialogController.SetWavesMeter(prefab);
			});
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Bonus/TotalText", delegate(GameObject prefab) 
			{				
				// Parented to this view and parked at y 1200 until Exit slides it into place.
				prefab = Object.Instantiate (prefab);
				
				prefab.transform.parent = this.transform;
				prefab.transform.localPosition = new Vector3(0f,1200f,-200f);				
				
				totalText = prefab.GetComponent<RollUpDownTextField>();
				
				totalText.FormattingOptions = NumberFormatter.FORMATTING.SHORT;
			});
		}

		/// <summary>
		/// Controllers are fetched first because BuildGameView's callbacks use dialogController.
		/// Assets and base preparation follow, and only then is the game started with the stored
		/// waves and consolation.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			gameController  = gameObject.GetComponent<PandaMissileBonusGameController>();
			pandasController  = gameObject.GetComponent<PandeMissileBonusPandasController>();
			dialogController  = gameObject.GetComponent<PandeMissileBonusDialogController>();

			SetBonusState();
			yield return StartCoroutine(BuildGameView());
			yield return StartCoroutine(base.Base_ViewController_PrepareView());
			
			
			// GameOver is ignored until this point.
			isReadyToExit = true;
			
			shroud.SetActive(false);
			
			gameController.SetWavesAndConsolation(missileBonusState.Waves, missileBonusState.ConsolationRemaining);
			gameController.StartGame();
		}
		
		
		/// <summary>
		/// Locks the view and suppresses popups while the bonus plays; nothing in this class turns
		/// these back off.
		/// </summary>
		public override void OnViewWillAppear()
		{
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}

		
		public override IEnumerator PlayOpeningAnimation()
		{					
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}
		
		/// <summary>
		/// Each frame while active: press starts a trail, hold moves it, release removes it. A
		/// release within moveThreshold of the press point also counts as a tap.
		/// </summary>
		public override void Update()
		{
			if(IsActive())
			{
				if (Input.GetMouseButtonDown (0)) 
				{
					OnTouchDown(Input.mousePosition + touchOffsetVector);
				}
				
				// Also true on the press frame, so OnTouchMove runs right after OnTouchDown in
				// that same frame.
				if (Input.GetMouseButton (0)) 
				{
					OnTouchMove(Input.mousePosition + touchOffsetVector);
				}
				
				if (Input.GetMouseButtonUp (0)) 
				{
					OnTouchUp();
					
					// Example: press at world (0,0,5) and release at (30,40,5) gives distance 50,
					// below the default 80, so OnTouchTap runs.
					Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition + touchOffsetVector);
					pos.z = gameplayZDepth;
					
					if(Vector3.Distance(touchCurrPosition, pos) < moveThreshold)
					{
						OnTouchTap();
					}
				}
			}
		}
		
		/// <summary>
		/// Parented to this view with pos as its local position, and tracked so Exit can destroy
		/// it.
		/// </summary>
		public void AddEffectToPosition(GameObject prefab, Vector3 pos)
		{
			GameObject newEffect = Object.Instantiate (prefab);
				
			newEffect.transform.parent = this.transform;
			newEffect.transform.localPosition = pos;
			
			currentEffects.Add(newEffect);
		}
		
		/// <summary>
		/// Parented to target, so the effect follows that object; still tracked for Exit's cleanup.
		/// </summary>
		public void AddEffectToTargetPosition(GameObject prefab, GameObject target, Vector3 pos)
		{
			GameObject newEffect = Object.Instantiate (prefab);
				
			newEffect.transform.parent = target.transform;
			newEffect.transform.localPosition = pos;
			
			currentEffects.Add(newEffect);
		}
		
		/// <summary>
		/// Does nothing unless swiping is available. Any earlier trail is stopped and destroyed
		/// first, so at most one trail exists and the pandas fire only at the current one.
		/// </summary>
		protected void OnTouchDown(Vector3 pos)
		{
			if(!gameController.IsSwipeAvailable())
				return;
			
			touchCurrPosition = Camera.main.ScreenToWorldPoint(pos);
			touchCurrPosition.z = gameplayZDepth;
			
			if(swipeTrail != null)
			{
				pandasController.StopFireAtTarget();
				Destroy(swipeTrail);
				swipeTrail = null;
			}
			
			swipeTrail = Object.Instantiate (swipeTrailPrefab);
			              
			swipeTrail.transform.parent = this.transform;
			swipeTrail.transform.position = touchCurrPosition;
			touchMovePosition = touchCurrPosition;
			
			// World position is set first, then local z is forced, keeping the trail on the
			// gameplay plane relative to this view.
			Vector3 p = swipeTrail.transform.localPosition;
			p.z = gameplayZDepth;
			swipeTrail.transform.localPosition = p;
			
			
			touchSwipeActive = true;
			
			pandasController.FireAtTarget(swipeTrail);
		}
		
		protected void OnTouchMove(Vector3 pos)
		{
			// If swiping becomes unavailable mid-drag, the trail is removed and touchSwipeActive
			// cleared, so the drag cannot resume until a new press.
			if(!gameController.IsSwipeAvailable() || !touchSwipeActive)
			{
				touchSwipeActive = false;
				if(swipeTrail != null)
				{
					pandasController.StopFireAtTarget();
					Destroy(swipeTrail);
					swipeTrail = null;
				}
			}
			else
			{
				touchNextPosition = Camera.main.ScreenToWorldPoint(pos);
				touchNextPosition.z = gameplayZDepth;
				
				swipeTrail.transform.position = touchNextPosition;
				
				Vector3 p = swipeTrail.transform.localPosition;
				p.z = gameplayZDepth;
				swipeTrail.transform.localPosition = p;
				
				// Example: with the default 80, a move from x 0 to x 100 in one frame (distance
				// 100) plays the pulse; a 50-unit move does not.
				if((touchMovePosition - touchNextPosition).magnitude > moveThresholdLaser)
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_laser_pulse, 0.5f);
				}
				
				touchMovePosition = touchNextPosition;
			}
		}
		
		protected void OnTouchUp()
		{
			touchSwipeActive = false;
			if(swipeTrail != null)
			{
				pandasController.StopFireAtTarget();
				Destroy(swipeTrail);
				swipeTrail = null;
			}
		}
		
		protected void OnTouchTap()
		{
			
		}
		
		/// <summary>
		/// Acts only while isReadyToExit is set: clears it, sends the claim, then starts Exit.
		/// </summary>
		public void GameOver()
		{
			if (isReadyToExit)
			{
				isReadyToExit = false;
				
				claimAndClearBonus();
			
				StartCoroutine(Exit());
			}
		}
		
		protected IEnumerator ShowTextWithDelay(string txt, float delay, int textSize = 1500)
		{
			yield return new WaitForSeconds(delay);
			
			SlotsEffectsManager.GetInstance().DisplayHintText(txt, false, textSize);
		}
		
		/// <summary>
		/// Shows the total meter with a message for 3 seconds and slides it away. After the
		/// celebration and 7 more seconds, it clears effects, records winnings, transitions to the
		/// Panda game, logs the finish, then awaits the claim reply.
		/// </summary>
		protected virtual IEnumerator Exit()
		{
			shroud.SetActive(true);
			
			totalText.transform.localPositionTo(0.5f, new Vector3(0f,-40f,-35f)); 
			totalText.SetRollUpTarget(gameController.GetWinnings(), false);
			
			tk2dTextMesh displayText = null;
			if ( totalText.transform.FindChild("txt"))
			{
				displayText = totalText.transform.FindChild("txt").gameObject.GetComponent<tk2dTextMesh>();
			}
			
			if (displayText != null)
			{
				// "NICE TRY!" when every building is frozen, otherwise the zapper message.
				if(gameController.GetAllBuildingsFrozen())
				{
					displayText.SetText("NICE TRY!");
				}
				else
				{
					displayText.SetText("MASTER\nMISSILE ZAPPER!");
				}
			}
			
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_transitions, 0.5f);
			
			yield return new WaitForSeconds(3f);
			
			totalText.transform.localPositionTo(0.5f, new Vector3(0f,1300f,-35f)); 
			
			yield return StartCoroutine (SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(gameController.GetWinnings(),0f));
			
			isReadyToExit = true;
			
			yield return new WaitForSeconds(7f);
			
			for(int i=0; i<currentEffects.Count(); i++)
			{
				Destroy(currentEffects[i]);
			}
			
			currentEffects.Clear();
		
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		
			GameManager.GetInstance().SetLastBonusGameWinnings(gameController.GetWinnings());
		
			EventManager.OnTransitionToGame("Panda", null, ViewTransition.Type.BONUSGAME_OUT);
			
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters
			(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.BONUSGAME_FINISHED),
				new Dictionary<string, string>() { { "st2", GameName() }, { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.MissileBonus) }, { "v", gameController.GetWinnings().ToString() } }
			);
			
			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BONUSGAME_FINISHED_BY_WINNINGS, new Dictionary<string, object> { { "game", GameName() }, { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.MissileBonus) }, { "chips", gameController.GetWinnings() } });
		
			// Polls in one-second steps, so Exit ends up to about a second after either claim
			// callback sets the flag.
			while (!clamAndClearResponseReceived) //Wait for the claim response to come back
			{
				yield return new WaitForSeconds(1f);
			}
			
			isReadyToExit = false;
		}
		
		/// <summary>
		/// Only the header bar, chips, loyalty and level items are shown during this view; every
		/// other HUD item is hidden.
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
}
