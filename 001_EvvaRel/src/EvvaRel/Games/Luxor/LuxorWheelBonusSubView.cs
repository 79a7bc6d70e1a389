/*
 * Runs the Luxor bonus wheel screen. It reads the wheel state from game metadata, builds the wheel
 * through LuxorWheelBonusCore, and lets the player spin or collect. A spin starts the wheel
 * animation at once and asks the server for the outcome; the first spin uses a separate call. When
 * the server replies, the wheel stops at the returned index, the roll-up win figure updates, and
 * the buttons either come back or the bonus ends. Collecting, or a forced game-over, ends in
 * transitionOut, which plays the win celebration, records the winnings, returns to the game and
 * logs analytics. bonusWin carries the amount shown and paid out across these steps, and
 * lastActionTime drives an idle UFO effect from Update.
 */
using UnityEngine;
using DorveRo.Analytics;
using System.Collections.Generic;
using System.Collections;
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using EvvaRel.Games.Luxor;
using EvvaRel.Audio;


namespace EvvaRel.Games.Luxor {
	public class LuxorWheelBonusSubView : SubViewController {

		/// <summary>
		/// Wheel bonus state taken from the game metadata in PrepareView and read by the build,
		/// spin and exit code.
		/// </summary>
		private WheelBonusState state;
		/// <summary>
		/// Latest server result from a repeat spin. It stays null until one arrives, and Collect
		/// uses that null to fall back to the state's chip total.
		/// </summary>
		private WheelBonusSpinResult currentSpinResult;
		
		public LuxorWheelBonusCore Core;
		public RollUpTextField Number;
		public GameObject HintRoot;
		public ScalingButton SpinButton;
		public ScalingButton CollectButton;
		public GameObject BetterLuck;
		public GameObject ButtonHint1;
		public GameObject ButtonHint2;
		/// <summary>
		/// The last moment the player could act. Update measures idle time from it, and subtracting
		/// 20 pushes the gap past the idle window so the UFO is not spawned again.
		/// </summary>
		private float lastActionTime;
		private bool hasTakenAction = false;
		/// <summary>
		/// True once a first spin has been made, or the saved state shows one was. It chooses
		/// between the first-spin and repeat-spin server calls.
		/// </summary>
		private bool hasShownWheel = false;
		/// <summary>
		/// Chip amount shown by the roll-up and paid out by transitionOut.
		/// </summary>
		private long bonusWin;

		
		public override List<string> GetBundleDependencies()
		{
			// Adds the shared "main" bundle and the Luxor game bundle to the base view's list, so
			// both are loaded before the view is shown.
			List<string> parentList = base.GetBundleDependencies();
			parentList.AddRange(new List<string>{"main", ConfigManager.Config.GetBundleForGame("Luxor")});
			return parentList;
		}
		
		public override IEnumerator PrepareView()
		{
			MetaData metaData = GameManager.GetInstance().GetMetaData() as MetaData;
			
			state = metaData.WheelBonusState;
			
			Number.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
			
			// buildView is awaited so the wedges and their text exist before viewInit writes
			// values into them.
			yield return StartCoroutine(buildView());
			
			// viewInit runs alongside, so its one-second hint delay does not hold back
			// InitializationHasCompleted.
			StartCoroutine( viewInit() );

			InitializationHasCompleted();
			yield return null;
		}

	/// <summary>
	/// Loads the ambient prefab from the Luxor bundle and places it under the wheel's parent, 250
	/// units below that parent's origin.
	/// </summary>
	private IEnumerator createAmbientEffect() {
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			ConfigManager.Config.GetBundleForGame("Luxor"),
			"prefabs/SubViews/LuxBonusAmbient",
			delegate(GameObject prefab) {
			GameObject ambient = Instantiate(prefab);
				ambient.transform.parent = Core.transform.parent;
				ambient.transform.localPosition = new Vector3(0, -250, 0);
			}
		);
	}


	/// <summary>
	/// Spawns the UFO prefab under the lower-centre anchor, moves it to layer 0 after 1.5 seconds
	/// and destroys it 12 seconds later.
	/// </summary>
	private IEnumerator createUFO() {
		GameObject particleObj = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			ConfigManager.Config.GetBundleForGame("Luxor"),
			"prefabs/SubViews/LuxorUFO",
			delegate(GameObject prefab) {
				particleObj = Instantiate(prefab);
				particleObj.transform.parent = viewAnchors.lowerCenter.transform;
				particleObj.transform.localPosition = new Vector3(-41f, 1524f, 34f);
			}
		);
		yield return new WaitForSeconds(1.5f);
		CameraUtils.SetLayerRecursively(particleObj, 0);

		yield return new WaitForSeconds(12.0f);
		Destroy(particleObj);
	}
		
		public override void OnViewWillAppear()
		{
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}
		
		/// <summary>
		/// Only the header bar, chips, loyalty and level HUD items stay visible during this bonus;
		/// every other type returns false.
		/// </summary>
		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type) {
			bool shouldBeVisible = false;
			switch (type) 
			{
			    case MainViewHUDItem.Type.HEADERBAR:
			    case MainViewHUDItem.Type.CHIPS: 
			    case MainViewHUDItem.Type.LOYALTY:
			    case MainViewHUDItem.Type.LEVEL:
					shouldBeVisible = true;
					break;
			}
			return shouldBeVisible;
		}
		
		public override void Update(){
			// The UFO fires when the player has been idle between 4 and 10 seconds. Pulling
			// lastActionTime back 20 seconds puts the gap above 10, so it fires once and not every
			// frame. Example: an action at t=100 spawns the UFO at about t=104; lastActionTime
			// becomes 80 and the gap jumps to 24.
			if(Time.time - lastActionTime > 4.0f && Time.time - lastActionTime < 10.0f) {
				StartCoroutine(createUFO());
				lastActionTime -= 20;
			}
		}
		
		private IEnumerator buildView() {
		    // A wheel already shown, or a chip total that differs from the spun chips, means a
		    // spin happened earlier. Setting Core.hasSpun makes empty slices render as Collect
		    // wedges.
		    if(state.WheelShown || state.ChipTotal != state.SpunChips) {
			    Core.hasSpun = true;
		    }
		    
			yield return StartCoroutine(buildWheel());
			yield return StartCoroutine(createAmbientEffect());
		}

	private IEnumerator viewInit() {
		updateWheel(state.Wheel);
		if (state.WheelShown || state.ChipTotal != state.SpunChips) {
			hasShownWheel = true;
		}

		// Resuming an earlier bonus: show the hints, roll up the saved total and start the chip
		// count loop.
		if(hasShownWheel) {
			StartCoroutine(ShowButtonHint());
			bonusWin = (int)state.ChipTotal;
			Number.gameObject.SetActive(true);
			Number.SetRollUpTarget(bonusWin, false);
			SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0.1f, true);
		} else {
			// Fresh bonus: nothing is won yet and Collect is disabled. After one second the spin
			// hint appears, unless the player has already pressed a button.
			bonusWin = 0;
			disableButton(CollectButton);
			yield return new WaitForSeconds(1.0f);
			if(!hasTakenAction) {
			    SlotsEffectsManager.GetInstance().DisplayHintText("SPIN TO PLAY ", false, 1500);
			}
		}
		lastActionTime = Time.time;

	}
		
		public string GameName()
		{
			return "Luxor";
		}
		
		/// <summary>
		/// Pops both hint objects to full size over 0.3 seconds; the tweens run on their own, so
		/// the coroutine ends after one frame.
		/// </summary>
		private IEnumerator ShowButtonHint() {
			GoTween tween1 = ButtonHint1.transform.scaleTo(0.3f, Vector3.one);
			tween1.easeType = GoEaseType.BackOut;
			GoTween tween2 = ButtonHint2.transform.scaleTo(0.3f, Vector3.one);
			tween2.easeType = GoEaseType.BackOut;

			yield return null;
		}
		
		private IEnumerator HideButtonHint() {
			GoTween tween1 = ButtonHint1.transform.scaleTo(0.3f, Vector3.zero);
			tween1.easeType = GoEaseType.BackIn;
			GoTween tween2 = ButtonHint2.transform.scaleTo(0.3f, Vector3.zero);
			tween2.easeType = GoEaseType.BackIn;
			yield return null;
		}
		
		/// <summary>
		/// Disables the button, greys its Fill sprite and moves its particle object to layer 1.
		/// enableButton reverses this with a green fill and layer 0. Both expect a child named
		/// "Fill" and a ParticleSystem beneath the button.
		/// </summary>
		private void disableButton(ScalingButton button) {
			button.SetButtonEnabled (false);
			button.transform.FindChild("Fill").GetComponent<tk2dSprite>().color = new Color(0.78f, 0.78f, 0.78f);
			CameraUtils.SetLayerRecursively (button.transform.GetComponentInChildren<ParticleSystem>().gameObject, 1);
		}
		
		private void enableButton(ScalingButton button) {
			button.SetButtonEnabled (true);
			button.transform.FindChild("Fill").GetComponent<tk2dSprite>().color = new Color(0.5f, 1.0f, 0);
			CameraUtils.SetLayerRecursively (button.transform.GetComponentInChildren<ParticleSystem>().gameObject, 0);
		}
		
		private IEnumerator buildWheel() {

			yield return StartCoroutine(Core.BuildWheel());
		}
		
		/// <summary>
		/// Turns the first chip value of each of the ten slices into text, and a slice with no
		/// values into an empty string. Example: {{400},{},{600},…} becomes "400", "", "600".
		/// </summary>
		private void updateWheel( int[][] chipSlices )
		{
			string[] chipsSlicesString = new string[ 10 ];

			for( int i = 0; i < 10; i++ ) {
				if( chipSlices[ i ].Length > 0 ) {
					chipsSlicesString[i] = chipSlices[ i ][ 0 ].ToString();
				} else {
					chipsSlicesString[i] = string.Empty;
				}
			}
			updateWheel( chipsSlicesString );
		}
		
		private void updateWheel( string[] chipSlices )
		{
			StartCoroutine(Core.updateDisplayValues(chipSlices));
		}

		/// <summary>
		/// With no repeat-spin result, the payout is the state's chip total; otherwise the bonusWin
		/// from the last spin stands. The claim is sent and the exit starts without waiting for the
		/// reply, whose callback only fires the common events.
		/// </summary>
		public void Collect() {
			hasTakenAction = true;
			SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_bonuswheel_spin_buttonclick, 0.5f );

			if (currentSpinResult == null) {
				bonusWin = (int)state.ChipTotal;
			}
			DotNetMobileServer.GetInstance().Luxor_WheelBonus_Spin(1, true, bonusWin, "WheelClaimCurrent",
			        delegate ( WheelBonusSpinResult spinResult ) {
			            TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
			        },
			        delegate {});

			StartCoroutine(transitionOut());
			disableButton(SpinButton);
			disableButton(CollectButton);
			StartCoroutine(HideButtonHint());
			StartCoroutine(SlotsEffectsManager.GetInstance ().coClearAllEffects ());
		}

		public void Spin()
		{
			// Pulls lastActionTime back so the idle UFO cannot trigger while the wheel spins.
			lastActionTime -= 20;
			hasTakenAction = true;

			SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_bonuswheel_spin_buttonclick, 0.5f );

			// Later spins use the call that returns a result. The first spin's callback ignores
			// its argument, and coHandleFirstSpin reads the outcome from state.
			if(hasShownWheel) {
                DotNetMobileServer.GetInstance().Luxor_WheelBonus_Spin(1, true, 0, "WheelRetryEager",
				        delegate ( WheelBonusSpinResult spinResult ) {
                             TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					         handleSpinResult(spinResult);
				        },
				        delegate {});

			} else {
				DotNetMobileServer.GetInstance().Luxor_WheelBonus_SpinFirst(0, false, 0, "WheelShown",
				       delegate {
					       handleFirstSpin();
				       },
				       delegate {});
			}
			// The wheel starts spinning now, before the server answers; the response handlers
			// later stop it at the returned index.
			Core.Spin();

			disableButton(SpinButton);
			disableButton(CollectButton);
			StartCoroutine(HideButtonHint());
			StartCoroutine(SlotsEffectsManager.GetInstance ().coClearAllEffects ());
			hasShownWheel = true;
		}

		private void handleFirstSpin() {
			StartCoroutine(coHandleFirstSpin());
		}


		private void handleSpinResult(WheelBonusSpinResult spinResult) {
			StartCoroutine(coHandleSpinResult(spinResult));
		}

		/// <summary>
		/// Waits for the core to land on the wedge, pauses half a second, marks the wheel stopped
		/// and plays the wedge highlight. A forced collect plays only the fly-out sound; other
		/// results also start the chip count loop.
		/// </summary>
		protected IEnumerator StopWheelAtIndex(int wheelIndex)
		{
			yield return StartCoroutine(Core.StopSpinAtWedgeIndex(wheelIndex));
			yield return new WaitForSeconds(0.5f);
			Core.SetStatusStopped();
			StartCoroutine(createWedgeEffect(Core.GetWedge (wheelIndex)));	
			if (currentSpinResult != null && currentSpinResult.RepresentsForceCollect) {
				SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_melribex_bonuswhee_slice_flyout,0.5f );
				yield return new WaitForSeconds(0.2f);
			}else {
				SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_melribex_bonuswhee_slice_flyout,0.5f );
				yield return new WaitForSeconds(0.2f);
				SoundManager.GetInstance().PlaySoundEffect( "main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0.1f, true);
			}


			// The roll-up shows bonusWin when the state says the wheel was not yet shown, or when
			// the spin result lists possible chips.
			if(!state.WheelShown || currentSpinResult.PossibleSpunChips != null && currentSpinResult.PossibleSpunChips.Length > 0) {
			    Number.gameObject.SetActive(true);
			    Number.SetRollUpTarget(bonusWin, false);
			}

		}

		/// <summary>
		/// The first spin's outcome comes from state: SpunChips becomes bonusWin and SpunIndex is
		/// where the wheel stops. Afterwards the buttons return and empty slices turn into Collect
		/// wedges.
		/// </summary>
		private IEnumerator coHandleFirstSpin() {
			hasShownWheel = true;
			bonusWin = (int)state.SpunChips; 

			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(StopWheelAtIndex((int)state.SpunIndex));
			yield return StartCoroutine(ShowButtonHint());
			enableButton(SpinButton);
			enableButton(CollectButton);
			lastActionTime = Time.time;
			StartCoroutine(insertCollectWedges());
		}

		/// <summary>
		/// bonusWin first takes the first possible chip amount. A forced collect switches it to the
		/// first force-game-over amount and shows a "better luck" banner for two seconds before the
		/// exit. A non-empty force-game-over list also ends the bonus with that amount; otherwise
		/// the player may spin or collect again.
		/// </summary>
		private IEnumerator coHandleSpinResult(WheelBonusSpinResult spinResult) {
			currentSpinResult = spinResult;
			if (currentSpinResult.PossibleSpunChips.Length > 0) {
				bonusWin = currentSpinResult.PossibleSpunChips[0];
			} 
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(StopWheelAtIndex(spinResult.SpunIndex));
			if (spinResult.RepresentsForceCollect) {
				bonusWin = currentSpinResult.ChipPayoutIfForceGameOver[0];
				yield return new WaitForSeconds(0.5f);
				BetterLuck.transform.scaleTo(0.5f, Vector3.one);
				yield return new WaitForSeconds(2.0f);
				BetterLuck.transform.scaleTo(0.5f, Vector3.zero);
				yield return new WaitForSeconds(0.5f);

				StartCoroutine(transitionOut());
			}
			else if(spinResult.ChipPayoutIfForceGameOver.Length > 0) {
				bonusWin = currentSpinResult.ChipPayoutIfForceGameOver[0];
				StartCoroutine(transitionOut());
			} else {
				yield return StartCoroutine(ShowButtonHint());
				enableButton(SpinButton);
				enableButton(CollectButton);
				lastActionTime = Time.time;
			}
		}


		/// <summary>
		/// Loads two effect prefabs from the main bundle and places each at the landed wedge's
		/// position and rotation, parented to this view.
		/// </summary>
		private IEnumerator createWedgeEffect(GameObject wedge) {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/wheelbonus/effects/WedgeEffects/Winning_Wedge_01",
				delegate(GameObject prefab) {
					GameObject efx = Instantiate(prefab);
					efx.transform.position = wedge.transform.position;
					efx.transform.rotation = wedge.transform.rotation;
					efx.transform.parent = this.transform;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/wheelbonus/effects/WedgeEffects/WedgeEffect",
				delegate(GameObject prefab) {
					GameObject efx = Instantiate(prefab);
					efx.transform.position = wedge.transform.position;
					efx.transform.rotation = wedge.transform.rotation;
					efx.transform.parent = this.transform;
				}
			);
		}

		/// <summary>
		/// After a quarter second, converts empty slices to Collect wedges. Core.hasSpun makes this
		/// happen at most once, including when buildView already set it.
		/// </summary>
		public IEnumerator insertCollectWedges()
		{
			yield return new WaitForSeconds(.25f);

			if (!Core.hasSpun) {
				Core.hasSpun = true;
				StartCoroutine(Core.showCollectWedges(state.Wheel));
			}
			yield return null;
		}

				
		/// <summary>
		/// Slides the hint area down 500 units, then shows the bonus-win celebration for bonusWin
		/// and waits eight seconds. Next it clears effects, stores the winnings and returns to the
		/// Luxor game, then logs a completion event and a bonus-played event with the money left.
		/// </summary>
		protected IEnumerator transitionOut() {
			HintRoot.transform.positionTo(1.0f, Vector3.down * 500.0f, true);
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)bonusWin, 0, "BONUS WIN"));
			yield return new WaitForSeconds(8.0f);

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			GameManager.GetInstance().SetLastBonusGameWinnings((int)bonusWin);
			EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ClickComplete),
				new Dictionary<string, string>()
				{
				{ "st2", GameName() },
				{ "st3", ConfigManager.Config.GetGameName( GameName(), CommonConfig.CommonGameTypes.WheelBonus ) },
				{ "v", state.MoneyLeft.ToString() }
			});
			DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.BONUS_PLAYED_EVENT_ID, new Dictionary<string, object>()
					{
						{ "game", GameName() },
						{ "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
						{ "chips", state.MoneyLeft }
					});
	    }
	}
}
