/*
 * Runs the view for a five-reel slot game. It loads its asset bundles and backdrop, builds the
 * reels and spin controllers, and plays reel sounds, suspense effects, win celebrations and bonus
 * highlights. PrepareView runs the build in a fixed order and creates the backdrop first, because
 * the game view is parented to it. PlayOpeningAnimation then decides whether an act transition
 * plays now or waits until free spins end. StopSpin stops the reels one at a time, counting reels
 * that show the pick-bonus or free-spin symbol to choose sounds and effects. The act number in the
 * slots state picks which of three sprites the pick-bonus symbol shows, through
 * ChangeBonusSymbols.
 */
namespace EvvaRel.Games.Glee
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using System.Diagnostics;
	using EvvaRel.Framework;
	using EvvaRel.Audio;

	public class GleeSlotsSubView : SlotsSubView
	{

		/// <summary>
		/// Pause in seconds between scaling the backdrop and running the base opening animation in
		/// PlayOpeningAnimation.
		/// </summary>
		private const float OPENING_ANIMATION_DELAY = .25f;
		/// <summary>
		/// Reel count reported by NumReels; it matches the five strips in
		/// SetupAvailableSymbolsPerReel and the reel index 4 that OnIndexedReelStopped treats as
		/// the last reel.
		/// </summary>
		private const int NUMBER_OF_REELS = 5;
		private const int SYMBOLS_PER_REEL = 13;
		/// <summary>
		/// Symbol height in scene units, returned by SymbolHeight; stacked wilds and suspense
		/// effects are placed at multiples of it (2.5 and 2 symbols up).
		/// </summary>
		private const float SYMBOL_HEIGHT = 330f;
		
		/// <summary>
		/// Strip name for the free-spin symbol; isBonusSymbolInReel maps it to 0 and the free-spin
		/// highlight path picks it out.
		/// </summary>
		private const string FREESPIN_BONUS_SYMBOL = "FreeSpinBonus";
		/// <summary>
		/// Strip name for the pick bonus; ChangeBonusSymbols also uses it as the child object name
		/// whose sprite is swapped per act.
		/// </summary>
		private const string SWIPE_BONUS_SYMBOL = "PickBonus";

		public GameObject freeSpinMsg;
		public GameObject backGround;

		/// <summary>
		/// Backdrop root created by BuildMPF; BuildGameView, PlayOpeningAnimation and
		/// TurnFreeSpinEffects all use it, so it must be built first.
		/// </summary>
		public GameObject mpf;
		public bool freeSpinBGCreated = false;

		/// <summary>
		/// One-shot flag: when set, the next SpinResultHelper call skips base result handling and
		/// clears it.
		/// </summary>
		public bool wasInFreeSpinMode;

		/// <summary>
		/// Act index whose transition waits until free spins end; it stays -1 unless
		/// PlayOpeningAnimation defers a transition.
		/// </summary>
		public int levelChangeAfterFreeSpin = -1;

		/// <summary>
		/// Reset when reel 0 stops, then counts up to at most 2 as later stopped reels show the
		/// free-spin symbol.
		/// </summary>
		private int freeSpinSymbolsDisplayed = 0;

		public int freeSpinsCount;

		public GleeSlotsSubView( )
		{
	
		}

		/// <summary>
		/// Adds the shared main bundle and this game's own bundle to the base list, so both load
		/// before the view is used.
		/// </summary>
		public override List<string> GetBundleDependencies()
		{
			List<string> dependencies = base.GetBundleDependencies();
			dependencies.AddRange( new List<string>(){"main",ConfigManager.Config.GetBundleForGame(Framework.S.Names.Games.Glee)} );
			return dependencies;
		}

		protected override void SetupAvailableSymbolsPerReel()
		{
			// Five identical 27-name strips, one per reel: 20 card symbols, three character
			// symbols, then free spin, wild, logo and pick bonus.
			AvailableSymbolsPerReel = new string[][]{
				new string[]{
					S.Names.Symbols.TenClub,
					S.Names.Symbols.TenDiamond,
					S.Names.Symbols.TenHeart,
					S.Names.Symbols.TenSpade,
					S.Names.Symbols.JackClub,
					S.Names.Symbols.JackDiamond,
					S.Names.Symbols.JackHeart,
					S.Names.Symbols.JackSpade,
					S.Names.Symbols.QueenClub,
					S.Names.Symbols.QueenDiamond,
					S.Names.Symbols.QueenHeart,
					S.Names.Symbols.QueenSpade,
					S.Names.Symbols.KingClub,
					S.Names.Symbols.KingDiamond,
					S.Names.Symbols.KingHeart,
					S.Names.Symbols.KingSpade,
					S.Names.Symbols.AceClub,
					S.Names.Symbols.AceDiamond,
					S.Names.Symbols.AceHeart,
					S.Names.Symbols.AceSpade,
					S.Names.Symbols.Aramis,
					S.Names.Symbols.Athos,
					S.Names.Symbols.Porthos,
					FREESPIN_BONUS_SYMBOL,
					S.Names.Symbols.Wild,
					S.Names.Symbols.Logo,
					SWIPE_BONUS_SYMBOL
				},
				new string[]{
					S.Names.Symbols.TenClub,
					S.Names.Symbols.TenDiamond,
					S.Names.Symbols.TenHeart,
					S.Names.Symbols.TenSpade,
					S.Names.Symbols.JackClub,
					S.Names.Symbols.JackDiamond,
					S.Names.Symbols.JackHeart,
					S.Names.Symbols.JackSpade,
					S.Names.Symbols.QueenClub,
					S.Names.Symbols.QueenDiamond,
					S.Names.Symbols.QueenHeart,
					S.Names.Symbols.QueenSpade,
					S.Names.Symbols.KingClub,
					S.Names.Symbols.KingDiamond,
					S.Names.Symbols.KingHeart,
					S.Names.Symbols.KingSpade,
					S.Names.Symbols.AceClub,
					S.Names.Symbols.AceDiamond,
					S.Names.Symbols.AceHeart,
					S.Names.Symbols.AceSpade,
					S.Names.Symbols.Aramis,
					S.Names.Symbols.Athos,
					S.Names.Symbols.Porthos,
					FREESPIN_BONUS_SYMBOL,
					S.Names.Symbols.Wild,
					S.Names.Symbols.Logo,
					SWIPE_BONUS_SYMBOL
				},
				new string[]{
					S.Names.Symbols.TenClub,
					S.Names.Symbols.TenDiamond,
					S.Names.Symbols.TenHeart,
					S.Names.Symbols.TenSpade,
					S.Names.Symbols.JackClub,
					S.Names.Symbols.JackDiamond,
					S.Names.Symbols.JackHeart,
					S.Names.Symbols.JackSpade,
					S.Names.Symbols.QueenClub,
					S.Names.Symbols.QueenDiamond,
					S.Names.Symbols.QueenHeart,
					S.Names.Symbols.QueenSpade,
					S.Names.Symbols.KingClub,
					S.Names.Symbols.KingDiamond,
					S.Names.Symbols.KingHeart,
					S.Names.Symbols.KingSpade,
					S.Names.Symbols.AceClub,
					S.Names.Symbols.AceDiamond,
					S.Names.Symbols.AceHeart,
					S.Names.Symbols.AceSpade,
					S.Names.Symbols.Aramis,
					S.Names.Symbols.Athos,
					S.Names.Symbols.Porthos,
					FREESPIN_BONUS_SYMBOL,
					S.Names.Symbols.Wild,
					S.Names.Symbols.Logo,
					SWIPE_BONUS_SYMBOL
				},
				new string[]{
					S.Names.Symbols.TenClub,
					S.Names.Symbols.TenDiamond,
					S.Names.Symbols.TenHeart,
					S.Names.Symbols.TenSpade,
					S.Names.Symbols.JackClub,
					S.Names.Symbols.JackDiamond,
					S.Names.Symbols.JackHeart,
					S.Names.Symbols.JackSpade,
					S.Names.Symbols.QueenClub,
					S.Names.Symbols.QueenDiamond,
					S.Names.Symbols.QueenHeart,
					S.Names.Symbols.QueenSpade,
					S.Names.Symbols.KingClub,
					S.Names.Symbols.KingDiamond,
					S.Names.Symbols.KingHeart,
					S.Names.Symbols.KingSpade,
					S.Names.Symbols.AceClub,
					S.Names.Symbols.AceDiamond,
					S.Names.Symbols.AceHeart,
					S.Names.Symbols.AceSpade,
					S.Names.Symbols.Aramis,
					S.Names.Symbols.Athos,
					S.Names.Symbols.Porthos,
					FREESPIN_BONUS_SYMBOL,
					S.Names.Symbols.Wild,
					S.Names.Symbols.Logo,
					SWIPE_BONUS_SYMBOL
				},
				new string[]{
					S.Names.Symbols.TenClub,
					S.Names.Symbols.TenDiamond,
					S.Names.Symbols.TenHeart,
					S.Names.Symbols.TenSpade,
					S.Names.Symbols.JackClub,
					S.Names.Symbols.JackDiamond,
					S.Names.Symbols.JackHeart,
					S.Names.Symbols.JackSpade,
					S.Names.Symbols.QueenClub,
					S.Names.Symbols.QueenDiamond,
					S.Names.Symbols.QueenHeart,
					S.Names.Symbols.QueenSpade,
					S.Names.Symbols.KingClub,
					S.Names.Symbols.KingDiamond,
					S.Names.Symbols.KingHeart,
					S.Names.Symbols.KingSpade,
					S.Names.Symbols.AceClub,
					S.Names.Symbols.AceDiamond,
					S.Names.Symbols.AceHeart,
					S.Names.Symbols.AceSpade,
					S.Names.Symbols.Aramis,
					S.Names.Symbols.Athos,
					S.Names.Symbols.Porthos,
					FREESPIN_BONUS_SYMBOL,
					S.Names.Symbols.Wild,
					S.Names.Symbols.Logo,
					SWIPE_BONUS_SYMBOL

				}
			};
		}

		public override string GameName()
		{
			return S.Names.Games.Glee;
		}

		protected override int NumReels()
		{
			return NUMBER_OF_REELS;
		}

		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}
		
		/// <summary>
		/// Both branches start the same looping reel-spin sound at half volume;
		/// OnIndexedReelStopped stops it when the last reel stops.
		/// </summary>
		public override void OnSpinStart()
		{
			if( CurrentSpinController.IsFreeSpinMode() )
			{
				SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_Reelspin, .5f, 0f, true );
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_Reelspin, .5f, 0f, true );
			}
		}

		protected override void preloadSoundFiles()
		{
			// Caches eight reel-stop clips, ReelIndex1 to ReelIndex8, matching the random range 0
			// to 7 that OnIndexedReelStopped adds to the first reel-stop sound.
			for( int i = 1; i < 9; i++ )
			{
				SoundManager.GetInstance().CacheSoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), "Audio/SFX_glee_ReelIndex" + i );
			}
		}

		public override void OnIndexedReelStopped ( int index, List<string> symbols )
		{
			// Reel 0 stops first in StopSpin, so resetting here starts a fresh count for each
			// spin.
			if( index == 0 )
			{
				freeSpinSymbolsDisplayed = 0;
			}

			// With five reels, index 4 is the final stop, which ends the looping spin sound
			// started in OnSpinStart.
			if ( index == 4 )
			{
				SoundManager.GetInstance().StopLoopingSoundEffect( SoundList.SFX_glee_Reelspin );
			}

			if( symbols.Contains( FREESPIN_BONUS_SYMBOL ) )
			{
				if( freeSpinSymbolsDisplayed == 0 )
				{
					freeSpinSymbolsDisplayed++;
				}
				else if( freeSpinSymbolsDisplayed == 1 )
				{
					freeSpinSymbolsDisplayed++;
				}
			}

			// Integer Random.Range excludes the upper bound, so rand is 0 to 7.
			int rand = UnityEngine.Random.Range(0, 8);

			SoundManager.GetInstance().PlaySoundEffect
				( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), 
				SoundList.SFX_glee_ReelIndex1 + rand, .5f );

			if( CurrentSpinController.IsFreeSpinMode() )
			{
				
				// Starts true so the loop below can clear it; a reel whose list holds only wilds
				// keeps it true, and so does an empty list.
				bool allWilds = true;
				
				for (var i = 0; i < symbols.Count; i++)
				{
					allWilds = symbols [i] == Framework.S.Names.Symbols.Wild;
					
					if (!allWilds)
					break;
				}
				if (allWilds)
				{
					// A fully wild reel in free spins gets a stacked-wild effect, loaded from this
					// game's bundle and attached to that reel.
					AssetBundleManager.GetAssetFromBundle<GameObject>( 
					                                                          ConfigManager.Config.GetBundleForGame(Framework.S.Names.Games.Glee), 
					                                                          "FX/StackedWilds",
					                                                          (UnityEngine.GameObject prefab) => {
						GameObject wildParent = Instantiate( prefab );
						wildParent.transform.parent = this.slotReels[ index ].transform;
						// Local height is 330 × 2.5 = 825, which places the effect relative to the
						// reel's own origin because the parent was set on the line above.
						wildParent.transform.localPosition = new Vector3( 0f, this.SymbolHeight() * 2.5f, 0f );
					});
				}
			}
		}

		public override void OnSpinComplete()
		{
		}

		protected override List<string> GetAdditionalGenericMessages ()
		{
			return new List<string>(){
				"3 or more Bonus Symbols gets Encore Bonus",
				"3 or more Free Spin Symbols gets Bonus"
			};
		}

		public override void handleFreeSpinInstantSound()
		{
		}

		public override void handleFreeSpinAccumulatedSound()
		{
		}

		/// <summary>
		/// Reads the visible symbols from spinResult to count bonus reels, but stops each reel on
		/// the matching row of reelsBySymbolIndex. Each reel's counters are capped at 1, so
		/// bonusSymbols and freeSymbols count reels, not symbols. Each pass waits
		/// VariableReelStopTime, plus 2 seconds when a suspense effect plays.
		/// </summary>
		public override IEnumerator StopSpin( int[][] reelsBySymbolIndex, ISpinResult spinResult )
		{
			int freeSymbols = 0;
			int bonusSymbols = 0;

			var bonusSymbolsInReel = 0;
			var freeSymbolsInReel = 0;

			for (var i = 0; i < slotReels.Length; i++)
			{
				var sr = slotReels[i];
				// Any number of matching symbols in one reel still sets the per-reel counter to 1
				// and no higher.
				for (var j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					//Calculate bonus symbols in the reel
					switch (isBonusSymbolInReel(spinResult.ReelsBySymbolIndex[i][j]))
					{
						case 0:
							freeSymbolsInReel = 1;
							break;
						case 1:
							bonusSymbolsInReel = 1;
							break;
					}
				}
				
				//If there are two bonus symbols already revealed, do an effect on 3rd or 5th reel to reveal whether there are 3 of the same kind. 
				if (
					( bonusSymbols == 2
					&& freeSymbols != 3
					&& i == 2 )
					||
					( freeSymbols == 2
					&& bonusSymbols != 3
					&& i == 4 ) 
					)
				{
					// Suspense fires on the third reel (index 2) when two earlier reels showed the
					// pick bonus, or on the fifth reel when two earlier reels showed free spin.
					// Example: pick bonus on reels 0 and 1 gives bonusSymbols = 2 at i = 2, so
					// reel 2 shows a hit if it holds a pick bonus and a miss if not.
					var pos = sr.transform.position + Vector3.up * (SymbolHeight() * 2);

                    // Hit if this reel adds a symbol to a kind already seen on two or more reels;
                    // otherwise the effect shows a miss.
                    if ((bonusSymbolsInReel > 0 && bonusSymbols > 1) || (freeSymbolsInReel > 0 && freeSymbols > 1))
                    {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
                    }
                    else
                    {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
					}
					// Holds this reel's stop for two seconds so the effect plays before the reel
					// lands.
					yield return new WaitForSeconds(2.0f);
				}

				if ( freeSymbolsInReel > 0 )
				{
					// Picks the first, second or third free-spin sound by running count: after two
					// earlier reels, 2 + 1 = 3 gives offset 2, and a fourth or fifth reel also
					// clamps to 3.
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_reelsymbol_freespinone + Mathf.Clamp(freeSymbols + freeSymbolsInReel, 1, 3) - 1, 1f );
				}

				if ( bonusSymbolsInReel > 0 )
				{
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_reelsymbol_bonusone + Mathf.Clamp(bonusSymbols + bonusSymbolsInReel, 1, 3) - 1, 1f );
				}

				// Totals are updated only after the suspense check and sounds, so both see the
				// count from earlier reels alone.
				bonusSymbols += bonusSymbolsInReel;
				freeSymbols += freeSymbolsInReel;

				bonusSymbolsInReel = 0;
				freeSymbolsInReel = 0;
				
				// Each reel's stop runs as its own coroutine, so the loop goes on to the next reel
				// after the fixed delay rather than waiting for this reel to settle.
				StartCoroutine(sr.StopSpin( reelsBySymbolIndex[ i ] ));
				SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
			}

		}
		// PLAYLINE STUFF  --------------------------------------------------

		public override void generatePayline( IPayLine target, int payline )
		{
			// Passes fixed layout numbers to the base payline builder together with the material
			// that BuildGameView loads.
			target.BuildPayLine( -53f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, -20.0f, -30.0f, false );
		}
		
		// END PLAYLINE STUFF  --------------------------------------------------
		
		// MESSAGING STUFF --------------------------------------------------

		protected override IEnumerator AllPaylineLevelCelebration ( string level, long totalWinnings )
		{
			// Plays a voice line for the win tier before the base celebration. SMALL picks one of
			// six consecutive sounds (offset 0 to 5) and MEDIUM one of two. HUGE and EPIC share a
			// sound, and any other level plays none but still runs the base celebration.
			switch( level )
			{
				case "SMALL": //Big Win
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_Ambrose_1 + Random.Range( 0, 6 ), .5f );
					break;
				case "MEDIUM": //Major Win
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_Sadie_1 + Random.Range( 0, 2 ), .5f );
					break;
				case "HUGE": //Huge win
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_awardLarge, .5f );
					break;
				case "EPIC": // Grand win
					SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_awardLarge, .5f );
					break;
			}
			
			yield return StartCoroutine( base.Base_SlotsSubView_AllPaylineLevelCelebration( level, totalWinnings ) );
		}
		
		// END MESSAGING STUFF --------------------------------------------------

		// OPENING ANIMATION BEGIN --------------------------------------------------
		
		public override IEnumerator PrepareView()
		{
			// State and spin controllers are set up before the base preparation runs, and BuildMPF
			// must come before BuildGameView because the game view is parented to mpf.transform.
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			SetInitialState( metaData.SlotsState );
			InitializeSpinControllers( metaData.SlotsState );

			yield return StartCoroutine( Base_SlotsSubView_PrepareView() );

			yield return StartCoroutine( BuildMPF() );
			yield return StartCoroutine( BuildGameView( mpf.transform, reelsXOffset, reelsYOffset, reelSpacing ) );
			yield return StartCoroutine( CreateSpinButton( "main", "Prefabs/Widgets/SpinButton" ) );

			ActivateSpinControllers();

			InitializationHasCompleted();
		}
		
		public override void InitializeSpinControllers( DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState )
		{
			// Replaces any earlier controller list, so calling this again starts over with just
			// the normal and free-spin controllers.
			SpinControllers = new List<Framework.ISpinController>();
			
			GleeSlotsSpinController normalController = AddSpinController<GleeSlotsSpinController>( slotsState );
			GleeFreeSpinController freeSpinController = AddSpinController<GleeFreeSpinController>( slotsState );

			CurrentSpinController = normalController;

			// Starts in the free-spin controller only when the first free-spin entry still has
			// spins left; an empty or null array keeps the normal controller.
			if( slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length != 0 )
			{
				if ( slotsState.FreeSpinState[ 0 ].NumRemainingFreeSpins > 0 )
				{
					CurrentSpinController = freeSpinController;
				}
			}

			// Each call adds another handler component to the game object, and the newest one
			// becomes SpinCompleteHandler.
			GleeSpinCompleteHandler gleeSpinCompleteHandler = gameObject.AddComponent<GleeSpinCompleteHandler>();
			gleeSpinCompleteHandler.Initialize( this );
			SpinCompleteHandler = gleeSpinCompleteHandler;
		}
		
		public override IEnumerator PlayOpeningAnimation()
		{
			State gleeSlotsState = (State)metaData.GetState( "SlotsState" );

			SoundManager.GetInstance().SwitchMusic( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_introTheme, .5f );

			yield return StartCoroutine( AnimateMPFToProperScale( mpf ) );

			yield return new WaitForSeconds( OPENING_ANIMATION_DELAY );

			yield return StartCoroutine( Base_SlotsSubView_PlayOpeningAnimation() );

			// After a won act the spin button stays off during the transition. For act 2 or later,
			// LevelTransition runs at once and is not awaited. In act 1 with free spins left, the
			// act index is stored in levelChangeAfterFreeSpin instead, and this method does not
			// turn the button back on.
			if( gleeSlotsState.PriorActPlayerWon )
			{
				spinButton.SetButtonEnabled( false );

				if( gleeSlotsState.ActNumber > 1 )
				{
					// ActNumber is one-based while transitions and ChangeBonusSymbols take
					// zero-based act indexes, so act 2 gives index 1.
					StartCoroutine ( LevelTransition ( gleeSlotsState.ActNumber - 1 ) );
				}
				else if (gleeSlotsState.FreeSpinState != null && gleeSlotsState.FreeSpinState.Length > 0 && gleeSlotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
				{
					levelChangeAfterFreeSpin = gleeSlotsState.ActNumber - 1;
				}
				else
				{
					StartCoroutine ( LevelTransition ( gleeSlotsState.ActNumber - 1 ) );
				}
			}
		}
		
		// OPENING ANIMATION END ----------------------------------------------------
		
		public override IEnumerator ShowAllPaylineWin( ISpinResult spinResult )
		{
			yield return StartCoroutine( base.Base_SlotsSubView_ShowAllPaylineWin( spinResult ) );
		}
		

		public override void ShowPaytable()
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), "Prefabs/Paytable/PaytableDialogGlee", ( Dialog d ) => {
				PaytableDialog paytableDialog = d.GetComponent<PaytableDialog>();
				paytableDialog.SetSpriteCollection( S.Names.Games.Glee, this );
				paytableDialog.gameName = S.Names.Games.Glee;
			});
		}

		/// <summary>
		/// Places the effect 5 units left of and 50 units below the symbol, shifted into main-view
		/// space. Wild symbols get the wild particle effect with a gradient material. Others get a
		/// box effect whose size is corrected in its callback.
		/// </summary>
		protected override IEnumerator coCreateHighlightEffectForPayline( GameObject symbolObj, bool isWildCard = false, float width = SLOT_SYMBOL_WIDTH, float height = SLOT_SYMBOL_HEIGHT  )
		{
			Vector3 offset = SlotsSubView.subviewToMainOffset + Vector3.left * 5 + Vector3.down * 50;

			if (isWildCard)
			{
				ParticleSystem parSystem = null;

				// parSystem is set only inside this callback, so the material callback below
				// depends on the effect having been created first.
				yield return StartCoroutine( SlotsEffectsManager.GetInstance().coCreateWildParticleEffect( symbolObj.transform.position + offset, delegate(GameObject wildParticleEffectGO){

					parSystem = wildParticleEffectGO.transform.Find("Boxes").GetComponent<ParticleSystem>();
				}));

				yield return AssetBundleManager.GetAssetFromBundle<Material>(
					S.Names.Bundles.Main, 
					"Materials/Effects/Rectangle_Gradient",
					delegate(UnityEngine.Material material) {
						parSystem.GetComponent<Renderer>().material = material;
					}
				);

			}
			else
			{
				yield return StartCoroutine( SlotsEffectsManager.GetInstance().coCreateBoxParticleEffect( symbolObj.transform.position + offset, SLOT_SYMBOL_WIDTH, SLOT_SYMBOL_HEIGHT, delegate( BoxParticles boxParticles ){
					// Default sizes are swapped for this game's box of 350 × 330 (SymbolHeight);
					// any other size passed in is used as given.
					if(width ==SLOT_SYMBOL_WIDTH && height==SLOT_SYMBOL_HEIGHT)
					{
						boxParticles.boxHeight = SymbolHeight();
						boxParticles.boxWidth = 350;
					}
					else
					{
						boxParticles.boxWidth = width;
						boxParticles.boxHeight = height;
					}
				}));
			}
			
		}

		/// <summary>
		/// Waits one frame first. If the swipe bonus fired, every visible pick-bonus symbol is
		/// highlighted; otherwise every free-spin symbol is. Symbols are handled one after another,
		/// each with a particle box, gradient material, highlight and bounce.
		/// </summary>
		public override IEnumerator coHandleBonusHighlights( ISpinResult spinResult )
		{
			yield return null;

			bool swipeBonusTriggered = isSwipeBonusTriggered( spinResult );

			CalculateOffset();


			for (int i = 0; i < slotReels.Length; i++)
			{
				for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					if ( isBonusTriggered ( swipeBonusTriggered, spinResult.ReelsBySymbolIndex[ i ][ j ] ) )
					{
						GameObject symbolObj = SlotReels[ i ].getSymbolByLocation( j );
						Vector3 offset = SlotsSubView.subviewToMainOffset + Vector3.left * 5 + Vector3.down * 50;
						
						ParticleSystem parSystem = null;
						
						yield return StartCoroutine( SlotsEffectsManager.GetInstance().coCreateWildParticleEffect( symbolObj.transform.position + offset, delegate( GameObject wildParticleEffectGO ){
							
							parSystem = wildParticleEffectGO.transform.Find("Boxes").GetComponent<ParticleSystem>();
						}));

						yield return AssetBundleManager.GetAssetFromBundle<Material>(
							S.Names.Bundles.Main, 
							"Materials/Effects/Rectangle_Gradient",
							delegate(UnityEngine.Material material) {
								parSystem.GetComponent<Renderer>().material = material;
							}
						);

						yield return StartCoroutine( SlotsEffectsManager.GetInstance().coHighLightSymbol( symbolObj, i, j, Color.white, GameID, string.Empty ) );
						SlotsEffectsManager.GetInstance().BounceTargetObject( symbolObj, Vector3.zero, 1.5f, 9, 5.0f );
					}
				}
			}

			// The free-spin trigger sound plays only on the free-spin path, not when the swipe
			// bonus fired.
			if( !isSwipeBonusTriggered( spinResult ) )
			{
				SoundManager.GetInstance().PlaySoundEffect( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), SoundList.SFX_glee_freespinTriggered, .5f );
			}
		}


		private bool isSwipeBonusTriggered( ISpinResult spinResult )
		{
			// Returns true on the first swipe component that reports it triggered; an empty
			// component list gives false.
			foreach( ISlotsModelComponent component in spinResult.BonusComponents ){
				if ( component is SwipeBonusTriggeredComponent && ( (SwipeBonusTriggeredComponent) component ).HasTriggered() ){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a symbol index to its strip name: 1 for the pick bonus, 0 for free spin and -1 for
		/// anything else, and the StopSpin switch uses these values.
		/// </summary>
		private int isBonusSymbolInReel( int index )
		{
			switch ( symbolsAtIndexPosition[ index ] )
			{
			case SWIPE_BONUS_SYMBOL:
				return 1;
			case FREESPIN_BONUS_SYMBOL:
				return 0;
			}
			return -1;
		}

		private bool isBonusTriggered( bool isSwipeBonus, int index )
		{
			string symbol = symbolsAtIndexPosition [ index ];
	
			// Only one kind is highlighted per result: the pick bonus when the swipe fired,
			// otherwise the free-spin symbol.
			if ( isSwipeBonus )
				return symbol == SWIPE_BONUS_SYMBOL;
			return symbol == FREESPIN_BONUS_SYMBOL;
		}

		protected override IEnumerator BuildSlotReels( int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null )
		{
			// While free spins remain, the fixed default symbol prefab is used instead of the
			// slotSymbolPrefab argument.
			if( slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[ 0 ].NumRemainingFreeSpins > 0 )
			{
				yield return StartCoroutine( Base_SlotsSubView_BuildSlotReels( numberOfReels, xOffset, yOffset, slotsState, "prefabs/Slots/Reels/SlotSymbol" ,recoveredReelsBySymbolIndex ) );
			}
			else
			{
				yield return StartCoroutine( Base_SlotsSubView_BuildSlotReels( numberOfReels, xOffset, yOffset, slotsState, slotSymbolPrefab, recoveredReelsBySymbolIndex ) );
			}

			State gleeSlotsState = (State)metaData.GetState( "SlotsState" );

			Trace.TraceInformation ( "[Glee Slots State] ActNumber = " + gleeSlotsState.ActNumber
			                        + " PriorActNumber = " + gleeSlotsState.PriorActNumber
			                        + " PriorActPlayerWon = " + gleeSlotsState.PriorActPlayerWon );

			// After a won act the reels still show the previous act's bonus sprite;
			// LevelTransition later swaps it for the new act. Example: PriorActNumber 1 gives
			// index 0, which shows Bonus1.
			if ( gleeSlotsState.PriorActPlayerWon )
			{
				ChangeBonusSymbols(gleeSlotsState.PriorActNumber - 1);
			}
			else
			{
				ChangeBonusSymbols(gleeSlotsState.ActNumber - 1);
			}

		}

		protected IEnumerator BuildMPF()
		{
			// Loads the backdrop, anchors it middle-centre at (-7, 64, -50) and adds it to
			// viewObjects. It caches the FreeSpinMsg and Background children, and Transform.Find
			// returns null when a child is missing, which would throw here.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame(S.Names.Games.Glee), 
			                                                               "prefabs/Slots/MPF/GleeMPFBG" , 
			                                                               (GameObject prefab) => {
				mpf = this.InstantiateAndAnchorPrefab( prefab, NinePointAnchor.Location.MiddleCenter, new Vector3( -7f, 64f, -50f ) );
				
				SetInitialMPFScale( mpf );
				viewObjects.Add( mpf );

				freeSpinMsg = mpf.transform.Find("FreeSpinMsg").gameObject;
				backGround = mpf.transform.Find("Background").gameObject;
			});	
		}

		/// <summary>
		/// Takes a zero-based act index. It waits 0.4 seconds, shows that act's transition prefab,
		/// waits 5 seconds, then updates the bonus sprites and turns the spin button back on.
		/// Example: level 1 loads Prefabs/Slots/MPF/MPFTransition_1.
		/// </summary>
		public IEnumerator LevelTransition ( int level )
		{
			yield return new WaitForSeconds(0.4f);

			string directory = "Prefabs/Slots/MPF/MPFTransition_" + level;

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame( S.Names.Games.Glee ), 
				directory, 
				( GameObject prefab ) =>
				{
				this.viewAnchors.InstantiateAndAnchorPrefab( prefab, NinePointAnchor.Location.MiddleCenter, new Vector3( 0, STRIP_BUTTON_HIDING_X, 0 ) );
				});

			yield return new WaitForSeconds(5f);

			ChangeBonusSymbols( level );

			spinButton.SetButtonEnabled(true);
		}

		protected override IEnumerator BuildGameView ( Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing )
		{
			yield return StartCoroutine( Base_SlotsSubView_BuildGameView( subViewRenderPlaneParent, xOffset, yOffset, reelSpacing ) );

			State slotsState = (State)metaData.GetState( "SlotsState" );

			// Hides the popsicle object while a restored free-spin run still has spins left.
			if( slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[ 0 ].NumRemainingFreeSpins > 0 )
			{
				popsicle.gameObject.SetActive( false );
			}

			yield return StartCoroutine(
				AccumulatorFactory.CreateLoyaltyAccumulator(this.sidebarController,
					delegate(GameObject accumulator)
					{
						this.loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
						this.loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
					}, true));

			// Loads the payline material that generatePayline passes to each payline it builds.
			yield return AssetBundleManager.GetAssetFromBundle<Material>( 
		    	ConfigManager.Config.GetBundleForGame(Framework.S.Names.Games.Glee), 
			    "Materials/GleePayLineMaterial",
				( Material plMaterial ) => {
					this.paylineMaterial = plMaterial;
				});
		}
		
		protected override IEnumerator SpinResultHelper( ISpinResult spinResult )
		{
			if( wasInFreeSpinMode )
			{
				wasInFreeSpinMode = false;
	
				yield return null;
			}
			else
			{
				yield return StartCoroutine( Base_SlotsSubView_SpinResultHelper( spinResult ) );
			}
		}
		
		/// <summary>
		/// True shows the free-spin effects, plays their intro and stops emission on every particle
		/// system under the regular effects. False only hides the free-spin group and leaves
		/// regular emission as it is.
		/// </summary>
		public void TurnFreeSpinEffects(bool active)
		{
			mpf.transform.Find("GleeFreespinEffects").gameObject.SetActive(active);

			if (active)
			{
				mpf.transform.Find("GleeFreespinEffects").gameObject.GetComponent<Animator>().Play("GleeFSIntro");

				GameObject regEffects = mpf.transform.Find("GleeRegularEffects").gameObject;

				ParticleSystem[] psArray = regEffects.transform.GetComponentsInChildren<ParticleSystem>();

				for (int i = 0; i < psArray.Length; i++)
				{
					ParticleSystem.EmissionModule em = psArray[i].emission;
					em.enabled = false;
				}
			}
		}
		
		/// <summary>
		/// Only waits two seconds; callers can yield on it as a fixed pause.
		/// </summary>
		public IEnumerator CreateBurstingFreeSpinMessage()
		{
			yield return new WaitForSeconds(2f);
		}

		public List<GameObject> GetViewObjects()
		{
			// Returns the view's own list rather than a copy, so changes made by callers change
			// viewObjects.
			return viewObjects;
		}

		//Swap out the three top bonus symbols on each reel with the correct bonus symbols based on which level (row) this player is on.
		private void ChangeBonusSymbols(int CurrentAct)
		{
			// Index 0, 1 and 2 select Bonus1, Bonus2 and Bonus3 on every symbol controller of
			// every reel; any other index leaves the sprites unchanged.
			foreach(var sr in SlotReels)
			{
				foreach(var s in sr.symbolControllers)
				{
					//Lvl 1
					if (CurrentAct == 0)
					{
						s.transform.Find(SWIPE_BONUS_SYMBOL).GetComponent<tk2dSprite>().SetSprite( S.Names.Symbols.Bonus1);
					}
					//Lvl 2
					else if (CurrentAct == 1)
					{
						s.transform.Find(SWIPE_BONUS_SYMBOL).GetComponent<tk2dSprite>().SetSprite( S.Names.Symbols.Bonus2);
					}
					//Lvl 3
					else if (CurrentAct == 2)
					{
						s.transform.Find(SWIPE_BONUS_SYMBOL).GetComponent<tk2dSprite>().SetSprite( S.Names.Symbols.Bonus3);
					}
				}
			}
		}
	}
}
