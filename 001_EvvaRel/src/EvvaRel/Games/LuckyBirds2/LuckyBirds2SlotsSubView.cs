using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;
using EvvaRel.Audio;


namespace EvvaRel.Games.LuckyBirds2
{
	public class LuckyBirds2SlotsSubView : SlotsSubViewBase
	{
		private const int NUMBER_OF_REELS = 5;
        private const float SYMBOL_HEIGHT = 315f;
        private const float REELSXOFFSET = -645f;
        private const float REELSYOFFSET = -687f;
        private const float REELSPACING = 323f;
		private const float fsMsgVisibleOffset = 550f;
		public gameSTATE curState;
    
        private GameObject mpf;
        private GameObject explodingBirdPrefab;
        private GameObject msgPrefab;
        private GameObject multiplierToReset;
        private Animator freeSpinsFXs;
		private int bonusCount = 0;
		static private Action<Dialog> fbx;
		List<GameObject> birdsToCleanUp = new List<GameObject>();

		public float birdDuration = 0.5f;
		public float randomBirdArcOffset = 75f;
		public float minRandomBirdArcoffset = 35f;
		public float multiplayerExplosionDelay = 0.3f;
		public float multiplierScaleSpeed = 0.2f;
		public float birdSpawnDelay = 0.5f;
		public float birdExplosionDelay = 0.75f;
		public float wildTransformDelay = 1.2f;

		private Dictionary<string, string[]> awardSFXS = new Dictionary<string, string[]>(){
			{"SMALL", new string[]{
				"Audio/LuckyBirds_awardSm01",
				"Audio/LuckyBirds_awardSm02",
				"Audio/LuckyBirds_awardSm03",
				"Audio/LuckyBirds_awardSm04",
				"Audio/LuckyBirds_awardSm05",
				"Audio/LuckyBirds_awardSm06"
			}},
			{"MEDIUM", new string[]{
				"Audio/LuckyBirds_awardMed01",
				"Audio/LuckyBirds_awardMed02"
			}},
			{"HUGE", new string[]{
				"Audio/LuckyBirds_awardLarge",
			}},
			{"EPIC", new string[]{
				"Audio/LuckyBirds_awardLarge",
			}}
		
		};


		// bundle for addtional prefabs used.
		public override List<string> GetBundleDependencies( ) 
		{
		    List<string> bundles = base.GetBundleDependencies();
		    bundles.AddRange(new List<string>( ){ "main", ConfigManager.Config.GetBundleForGame(GameName()) });
		    return bundles;
		}
		
		// The game Name.
		public override string GameName()
		{
			return "LuckyBirds2";
		}
		
		// The game has 5 reels.
		protected override int NumReels()
		{
			return NUMBER_OF_REELS;
		}
		
		// Height of each symbol 
	    public override float SymbolHeight()
	    {
	        return SYMBOL_HEIGHT;
	    }

		// initialize the symbols that are allowed on each reel, and initialize the singular symbols.   
		protected override void SetupAvailableSymbolsPerReel( )
		{
			AvailableSymbolsPerReel = new string[][] 
			{
				new string[] {"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD"},
				new string[] {"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD", "WILD"},
				new string[] {"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD", "FREESPINS", "WILD", "NEST"},
				new string[] {"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD", "WILD"},
				new string[] {"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD", "WILD"}
			};

		    SingularSymbols = new string[]{"YELLOWBIRD", "JACK", "TEN", "REDBIRD", "WHITEBIRD", "QUEEN", "KING", "ACE", "BLUEBIRD", "FREESPINS", "WILD", "NEST"};
		}
		
		// the is being left, so do any book keeping
		public override void OnViewWillDisappear( )
		{
			((LuckyBirds2SlotsSpinController)CurrentSpinController).StopAllCoroutines( );
			StopAllCoroutines( );
		
			// Cleanup bird prefabs on view close.
			foreach(GameObject bird in birdsToCleanUp)
			{
				Destroy(bird);
			}
			
			birdsToCleanUp.Clear();	
			base.OnViewWillDisappear( );
		}

		// kill the view. 
		public override void DestroyView ()
		{
			base.DestroyView ();
		}

		// prepare the view ( this is the bread and butter class:
		// setup spin controller, reels, labels and presentation )
		public override IEnumerator PrepareView( )
		{

			// setup how many payLines we get
			NUMBER_OF_PAYLINES = 50;

			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
		    metaData.CurrentState = "SlotsState";
			
			SetInitialState( metaData.SlotsState );

			reelSpacing = REELSPACING;
			reelsXOffset = REELSXOFFSET;		
			// The reel strip config has to be loaded before base.PrepareView and the reel build,
			// since BuildSlotReels reads ReelStrips by name.
			yield return StartCoroutine(LoadReelStripJsonConfig());		
		    yield return StartCoroutine(base.PrepareView());
		    // The reels are built before the background. BuildMPF then loads the payline material,
		    // the message object, the free-spin animator and the bird prefab that later steps use.
		    yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, REELSXOFFSET, REELSYOFFSET, REELSPACING));
            yield return StartCoroutine(BuildMPF( ));                
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
			// The spin button starts disabled. PlayOpeningAnimation enables it only through
			// unlocking the view, or through the free-spins path.
			spinButton.SetButtonEnabledWithColor (false, SpinButtonBase.COLOR_INACTIVE);		
			InitializeSpinControllers(metaData.SlotsState);
			InitializationHasCompleted();
		}

		// called when the reels are being built, create the symbols on each reel.
		protected override IEnumerator BuildSlotReels( int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null )
		{
			symbolPrefab = null;
		    yield return AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame( GameName( ) ), slotSymbolPrefab, (loadedGO) => { symbolPrefab = loadedGO; } );
		    FindSymbolGroupIndices(slotsState);

		    int[][] reelSymbols;
		    if(recoveredReelsBySymbolIndex != null)
		    {
		    	// Recovered reel indices take priority, so a restored session shows the same
		    	// symbols it had before.
		    	reelSymbols = RepackReelSymbols(ref recoveredReelsBySymbolIndex, ref slotsState);
		    }
		    else
		    {
		    	reelSymbols = RepackReelSymbols(ref slotsState);
		    }

		    for ( int reelIndex = 0; reelIndex < numberOfReels; reelIndex++ )
			{
				// create a new game object for the reel.
				GameObject swGo = new GameObject( "SlotReel-" + reelIndex );
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				swGo.transform.localPosition = new Vector3( xOffset + ( reelIndex * reelSpacing ), yOffset, 0 );
				
				// add the slot reel component, and hand the controller the reel to keep track of
				SlotReel sr = swGo.AddComponent<SlotReel>( );
				// Each reel reads its strip starting at the server result offset, so the stopped
				// symbols line up with the spin result.
				sr.SetReelStripReadIndexStart(Offset_ReelResultIndex);			
				slotReels[reelIndex] = sr;

				// copy the symbols we get from the server ( 3 symbols )
				List<string> symbols = new List<string>( symbolsAtIndexPosition );
				// Strip names follow "Reel" plus the reel index, for example "Reel0" to "Reel4". A
				// missing name here would fail when SetSingles is called.
				ReelStrip reel_strip = ReelStrips.GetStripByName("Reel" + reelIndex );	
				reel_strip.SetSingles(SingularSymbolIndices);
				sr.CreateReel( this, symbolPrefab, symbols, getVisibleSymbolsPerReel( ), reelIndex, SymbolHeight( ), AvailableSymbolsPerReel[reelIndex], reelSymbols[reelIndex], reel_strip );

				viewObjects.Add( swGo );
			}
		}

		// the reels have to be animated into place.
		protected override IEnumerator coAnimateReelsIntoPlace( )
		{
			yield return null;
			foreach ( SlotReel sr in slotReels )
			{
				yield return null;
				// Each reel glides to the shared Y offset while keeping its own X, and the reels
				// start 0.1 s apart so they cascade in.
				sr.transform.localPositionTo(0.65f, new Vector3(sr.transform.localPosition.x, REELSYOFFSET, sr.transform.localPosition.z), false);
				yield return new WaitForSeconds(0.1f);
			}
		}

		// attach a spin controller to the game ( this is how we make the reels spin ).
		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{        
		    SpinControllers = new List<ISpinController>();
		    SlotsSpinController slotsSpinController = AddSpinController<LuckyBirds2SlotsSpinController>(slotsState);	
		    CurrentSpinController = slotsSpinController;

		    // attach the complete handler.
		    DefaultSpinCompleteHandler spinCompleteHandler = this.gameObject.AddComponent<DefaultSpinCompleteHandler>();
		    spinCompleteHandler.Initialize(this);
		    SpinCompleteHandler = spinCompleteHandler;
		    ActivateSpinControllers();
		    
			//check for FS
			if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 )
			{
				curState = gameSTATE.FS;
				// The free-spins music loops, so something has to stop it on purpose when free
				// spins end.
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_FS_MusicLoop", 0.5f, 0, true, true);
				((LuckyBirds2SlotsSpinController)CurrentSpinController).UpdateFSInfo(slotsState.FreeSpinState[0].NumRemainingFreeSpins, slotsState.FreeSpinState[0].RequiredWager);
			}
		}

    	// Called when the reel is first entered.
		public override IEnumerator PlayOpeningAnimation()
		{
			if(curState == gameSTATE.NORMAL)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_introTheme", 0.5f);
			}
				
			spinButton.SetButtonEnabledWithColor (false, SpinButtonBase.COLOR_INACTIVE);				
			yield return StartCoroutine(base.PlayOpeningAnimation());
			
			LuckyBirds2SlotsSpinController ctrl = (LuckyBirds2SlotsSpinController)CurrentSpinController; 
			if(ctrl.freeSpinMode)
			{
				 ctrl.UpdateSpinButton(ctrl.remainingFreeSpins);
			}
			
			yield return new WaitForSeconds(1.0f);
			// When resuming free spins, they are started with 0 new spins. The remaining count
			// already came from UpdateFSInfo.
			if(curState == gameSTATE.FS)
			{
				StartCoroutine(ctrl.BeginFreeSpins(0, ctrl.requiredFreeSpinWager));
			}
			else if(curState == gameSTATE.NORMAL)
			{
				EventManager.OnUnlockView();	
			}
		}

		// build the MPF, this would be the shell of the game that is behind the reels
		private IEnumerator BuildMPF()
		{
            Coroutine<GameObject> mpfCor = AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame( GameName( )),"Prefabs/Slots/MPF/LuckyBirds2SlotsBG");
			yield return mpfCor.coroutine;
			mpf =  InstantiateAndAnchorPrefab (mpfCor.Value, NinePointAnchor.Location.MiddleCenter);

			yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame(GameName( )),"Materials/LuckyBirds2PayLineMaterial",(plMaterial) => {paylineMaterial = plMaterial;} );
			viewObjects.Add(mpf);
			msgPrefab = mpf.transform.Find("Msgs").gameObject;
			freeSpinsFXs = mpf.transform.Find("BG/FreeSpinFX").GetComponent<Animator>();
			Coroutine<GameObject> birdCor = AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame( GameName( )), "Prefabs/Slots/MPF/ExplodingBird");
			yield return birdCor.coroutine;
			explodingBirdPrefab = birdCor.Value;
			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (accumulator) =>
			{
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance,
					PlayerProgressManager.GetInstance().loyaltyIsAvailable);
			}, true));
			
			// Layer 16 is applied to the whole accumulator hierarchy so that it draws on the same
			// layer as the game view.
			CameraUtils.SetLayerRecursively(loyaltyAccumulator.gameObject, 16);
		}

		// called when the paytable button is pressed, and we need 
		// to show the paytable for this game( assuming we have one )
		public override void ShowPaytable( )
		{
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame( GameName( )), "prefabs/Paytable/PaytableDialogLuckyBirds2", (Dialog d) => {	}, DialogManager.DialogTagEnum.None, null, false);		
		}

		// this creates the win lines that show up on the screen ( what the user sees
		// when they press spin )
		protected override void CreateHighlightEffectForPayline( GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
		{
		}

		// this is called when the spin completes, and we are ready to start
		// 'highligting the symbols that are winning payouts'
		public override IEnumerator coHandleBonusHighlights( ISpinResult spinResult )
		{
			// This waits for the base highlights to finish, then plays the all-symbols flash. Free
			// spins start 2 s later without blocking this coroutine.
			yield return StartCoroutine(Base_SlotsSubView_coHandleBonusHighlights(spinResult));
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_FS_AllSymbolsFlash", 0.5f);
			StartCoroutine(StartFreeSpinsWithDelay(spinResult));
		}

		private IEnumerator StartFreeSpinsWithDelay(ISpinResult spinResult)
		{
			yield return new WaitForSeconds(2.0f);
			// Only the first instant free-spins component is used. Without one, the function logs
			// an error and free spins never start.
			InstantFreeSpinsSpinResult fscmpt = spinResult.BonusComponents.FirstOrDefault(cmpt => cmpt is InstantFreeSpinsSpinResult) as InstantFreeSpinsSpinResult;
			if ( fscmpt == null)
			{
				Trace.TraceError("NO INSTANT FS TRIGGERED. VERIFY ME.");
				yield break;
			}
			StartCoroutine(((LuckyBirds2SlotsSpinController)CurrentSpinController).BeginFreeSpins(fscmpt.FreeSpinsTriggerInstant.NumFreeSpins, fscmpt.FreeSpinsTriggerInstant.RequiredWager));
		}

		//when we receive the middle symbol, and it is a match.
		public override bool IsCardBonus(int index)
		{
			string prefabName	= this.symbolsAtIndexPosition[index];
			// Any symbol name containing "FREESPINS" counts as a bonus, not only an exact match.
			if(prefabName.Contains("FREESPINS"))	
			{
				return true;
			}
				
			return false;
		}

		// When the spin starts, reset the bonusCount to 0, and reset the multiplier
		// if we have one.
		public override void OnSpinStart()
		{
			bonusCount = 0;
			// This puts back the message that StartWildsTransform overwrote with "ALL WINS nX".
			if(multiplierToReset != null)
			{
				multiplierToReset.SetActive(false);
				multiplierToReset = null;
				msgPrefab.GetComponent<tk2dTextMesh>().text = "EGGS HATCH MULTIPLIERS!!!";
				
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_Reelspin", 0.5f, 0, true, true);
				
		}
		
		// the reel stopped, play a sound based upon if we have a freespin, egg, or
		// are a normal symbol.
		public override void OnIndexedReelStopped( int index, List<string> symbols )
		{
			// The free-spins sound only steps up while the bonus symbols land on consecutive reels
			// starting at reel 1. For example, hits on reels 1, 2 and 3 play Symbol1, Symbol2 and
			// Symbol3, but a hit on reel 3 after none on reel 2 plays nothing.
			if(symbols.Contains("FREESPINS") && index - bonusCount == 1)
			{
				bonusCount++;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_FS_Symbol" + bonusCount, 0.5f);
			}
			if(symbols.Contains("NEST"))
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), curState == LuckyBirds2SlotsSubView.gameSTATE.NORMAL ? "Audio/LuckyBirds_WhiteEggSymbol" : "Audio/LuckyBirds_GoldEggSymbol", 0.5f);
				
			}	
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_ReelIndex", 0.5f);
			
		}

		// the spin is done, stop the reel spin sound.
		public override void OnSpinComplete()
		{
			// The name given here must match the looping reel-spin sound started in OnSpinStart,
			// without its "Audio/" folder.
			SoundManager.GetInstance().StopLoopingSoundEffect("LuckyBirds_Reelspin");
		}
		
		// send any additional generic messages for this game.
		protected override List<string> GetAdditionalGenericMessages()
		{
			return new List<string>(){
				"Eggs add more WILDS!",
				"3 BONUS wins 15 FREE SPINS!",
			};
		}
		
		// overridden, we need to know if we should lock the back button, and support
		// when its disabled because the user is in the freespins mode.
		protected override void OnLockView(bool shouldLockBackButton)
		{
			popsicle.Lock();
			// Outside normal play, the button keeps the free-spin colour while locked instead of
			// looking inactive.
			if(curState != gameSTATE.NORMAL)
				spinButton.SetButtonEnabledWithColor (false, SpinButtonBase.COLOR_FREESPIN);
			// The back button is always locked here, whatever shouldLockBackButton says.
			base.OnLockView(true);
		}
		
        
		// A function which unlocks the player to the current view
		protected override void OnUnlockView()
		{
			popsicle.Unlock();
            spinButton.SetSpinText("SPIN");
			spinButton.SetButtonEnabledWithColor (true, SpinButtonBase.COLOR_NORMAL);
			base.OnUnlockView();
		}
		
		// when we go to freespins, we have to make sure we make the egg symbols ( nest ) 
		// we have to do it this way, so that we can still keep our normal symbol pattern, and
		// still show another symbol ( yet still show an egg to animate and breakout if we get
		// the bonus ).
		public void ToggleFSFXs(bool state)
		{
			foreach( SlotReel reel in slotReels)
			{
				foreach( SlotSymbolController symbol in reel.symbolControllers)
				{
					// Every symbol carries both nest looks. Only one is active at a time, so the
					// reel pattern stays the same between modes.
					symbol.transform.Find("NEST/Normal").gameObject.SetActive(!state);
					symbol.transform.Find("NEST/FreeSpins").gameObject.SetActive(state);
				}	
			}
			
			if(state)
				freeSpinsFXs.Play("FreeSpinsStart");
			else
				freeSpinsFXs.Play("FreeSpinsEnd");
				
			// The popsicle is hidden for the whole of free spins and shown again when they end.
			popsicle.gameObject.SetActive(!state);
			StartCoroutine(AnimateFSMessage(state));
		}

		// do the message animation ( + 550, or -550 ) depending on if we are entering, or exiting
		// the freespins
		private IEnumerator AnimateFSMessage(bool visible, string newMsg = null)
		{
			if(newMsg != null)
			{
				msgPrefab.GetComponent<tk2dTextMesh>().text = newMsg;
			}
			// The move is relative. Entering raises the message 550 and leaving lowers it 550, so
			// calls must alternate or the message drifts.
			yield return msgPrefab.transform.localPositionTo(1.0f, new Vector3(0.0f, fsMsgVisibleOffset  * (visible ? 1 : -1), 0.0f), true).waitForCompletion();
		}
		
		// called when we are having a whole line win, and we need to show some animation / sound
		protected override IEnumerator AllPaylineLevelCelebration( string level, long totalWinnings)
		{
			if(totalWinnings > 0)
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), awardSFXS[level][UnityEngine.Random.Range(0, awardSFXS[level].Length)], 0.5f);	
			yield return StartCoroutine(base.AllPaylineLevelCelebration( level, totalWinnings));
		}

		// when we get wilds, multiplier comes off of the nest, then we have several
		// helper coroutines to start the bezier movement of the birds, turning them into
		// WILDS
		public IEnumerator StartWildsTransform(int[][] positionsToTurn, int possibelMultiplier)
		{
			// This clears the list without destroying anything, so birds still flying from a
			// previous transform would drop out of view-close cleanup.
			birdsToCleanUp.Clear();
			// The nest can only sit on reel 2, the middle reel, so the egg is looked for there.
			// yPosition above -1 keeps the search to visible rows, and the name must be exactly
			// "NEST".
			SlotSymbolController middleSym = slotReels[2].symbolControllers.FirstOrDefault(sym => sym.yPosition > -1 && sym.GetActiveSymbol().name == "NEST");
			if(middleSym == null)
			{
				Trace.TraceError("No NEST Symbol found in middle reel when a wild feature was triggered.");	
				yield break;
			}
		
			
			
			if(curState == gameSTATE.NORMAL)
			{
				spinButton.SetSpinText("SPIN");
				spinButton.SetButtonEnabledWithColor (false, SpinButtonBase.COLOR_INACTIVE);	
				
			}
			
			
			// The nest animator is chosen by mode, white for normal play and gold for free spins,
			// to match the nest look ToggleFSFXs made active.
			Animator anim = middleSym.transform.Find(curState == gameSTATE.NORMAL ? "NEST/Normal/NestNormalAnim" : "NEST/FreeSpins/NestFreeSpinsAnim").GetComponent<Animator>();
			anim.Play("Active");
			anim.SetBool("explode", true);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), curState == gameSTATE.NORMAL ? "Audio/LuckyBirds_WhiteEggBurst" : "Audio/LuckyBirds_GoldEggBurst", 0.5f);
			
			
			yield return new WaitForSeconds(birdSpawnDelay);
			for(int i = 0; i < positionsToTurn.Length; i++)
			{
				for(int j =0; j < positionsToTurn[i].Length; j++)
				{
					// positionsToTurn is indexed by reel first, so its outer length must not
					// exceed the number of reels, and each inner value is a row location on that
					// reel.
					SlotSymbolController symToTurn = slotReels[i].getSymbolByLocation(positionsToTurn[i][j]).GetComponent<SlotSymbolController>();
					
					Vector3 offset = Vector3.zero;
					if(curState == gameSTATE.FS)
					{
						// In free spins the birds start 95 units to the side of the nest, on
						// whichever side the target symbol lies, so they don't all leave from the
						// egg's centre.
						if(symToTurn.transform.position.x > middleSym.transform.position.x)
						{
							offset = new Vector3(95, 0, 0);
						}
						else
						{
							offset = new Vector3(-95, 0, 0);
						}
					}
					StartCoroutine(SpawnBird(symToTurn, middleSym.transform.position + offset));
				}
			}
			yield return new WaitForSeconds(2.5f);
			// A multiplier of 1 or less shows no multiplier. Otherwise the shown multiplier is
			// kept in multiplierToReset so OnSpinStart can hide it and restore the message.
			if(possibelMultiplier > 1)
			{
				anim.Play("Active2");
                anim.SetBool("explodemul", true);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( GameName( )), "Audio/LuckyBirds_GoldEggMultiplier", 0.5f);
				yield return new WaitForSeconds(multiplayerExplosionDelay);
				GameObject multiplier = middleSym.transform.Find("NEST/Multiplier").gameObject;
				multiplier.GetComponent<tk2dTextMesh>().text = possibelMultiplier + "x";
				// The multiplier starts at one-tenth scale and grows to full size over
				// multiplierScaleSpeed seconds.
				multiplier.transform.localScale = new Vector3(0.1f, 0.1f , 0.1f);
				multiplier.SetActive(true);
				multiplier.transform.scaleTo(multiplierScaleSpeed, Vector3.one, false);
				msgPrefab.GetComponent<tk2dTextMesh>().text = "ALL WINS " + possibelMultiplier + "X";
				yield return new WaitForSeconds(1.5f);
				// This is set only after the reveal finishes. If a spin starts during the 1.5 s
				// wait, the multiplier stays visible until the next spin after this one.
				multiplierToReset = multiplier;
			}

			yield return new WaitForSeconds(1f);
		}

		// animate the bird from our position.
		private IEnumerator SpawnBird(SlotSymbolController symToTurn, Vector3 start)
		{
			GameObject birdExplosion = Instantiate(explodingBirdPrefab);
			birdsToCleanUp.Add(birdExplosion);
			birdExplosion.transform.position = start;
            Vector3 middle = birdExplosion.transform.position + (symToTurn.transform.position - birdExplosion.transform.position) / 2;
            // The arc height is random between minRandomBirdArcoffset and the target's world y
            // plus randomBirdArcOffset. With the defaults and a target at y = 0, the midpoint
            // lifts by 35 to 75 units.
            middle += Vector3.up * UnityEngine.Random.Range(minRandomBirdArcoffset, symToTurn.transform.position.y + randomBirdArcOffset);
			// Both control points sit at the same midpoint, which gives a single smooth arc from
			// the start to the target symbol.
			yield return StartCoroutine(BezierCurve.BezierAnimation(birdExplosion, birdDuration, symToTurn.transform.position, middle, middle, GoEaseLinear.EaseNone));
			yield return new WaitForSeconds(birdExplosionDelay);
			birdExplosion.transform.Find("ExplodingBirdExplod").GetComponent<Animator>().SetBool("BirdSwitch", true);
			yield return new WaitForSeconds(wildTransformDelay);
			// The symbol becomes WILD only after the flight, the explosion delay and the transform
			// delay, which comes to 0.5 + 0.75 + 1.2 = 2.45 s with the defaults. That is just
			// under the 2.5 s the caller waits before the multiplier step.
			symToTurn.ChangeSymbolByName("WILD");
			yield return new WaitForSeconds(1f);
			// The bird is taken out of the cleanup list before it is destroyed, so
			// OnViewWillDisappear never destroys it a second time.
			birdsToCleanUp.Remove(birdExplosion);
			Destroy(birdExplosion);
		}


		public enum gameSTATE
		{
		    NORMAL,
		    FS
		};
	}
}
