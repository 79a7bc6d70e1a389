/*
 * Runs one five-reel slot game with three levels as a SlotsSubView. PrepareView reads the game
 * metadata, seeds the bonus count and current level, picks the spin controller, and builds the
 * background, the reels, the sidebar accumulators and the spin button. PlayOpeningAnimation then
 * shows the background for the current level and, if game-over entries are pending, shows the
 * game-over dialog. During play, OnIndexedReelStopped adds up weighted bonus symbols and sets a
 * flag that Accumulate later uses. ChangeLevel keeps CurrentSongNumber, the bonus sprites, the
 * accumulator and the background effects in step. GameOverCelebration plays the win, returns to
 * level 0 and sends the game-over acknowledgement to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.VALRALIN
{
	public class ValralinSlotsSubView : SlotsSubView
	{
		/// <summary>
		/// Set from GameManager in PrepareView. DDAccumulator.Setup, the game-over dialog and
		/// GameOverCelebration all read it later, so PrepareView must run first.
		/// </summary>
		public MetaData			VALRALINMetaData;
		/// <summary>
		/// Assigned in the CreateDDAccumulator callback inside BuildGameView and null until then,
		/// so Accumulate, ChangeLevel and LevelTransition need BuildGameView to have finished.
		/// </summary>
		protected VALRALINAccumulator DDAccumulator = null;
		const float	OPENING_ANIMATION_DELAY = 0.25f;
		const float	SYMBOL_HEIGHT = 355f;
		/// <summary>
		/// Running weighted count that starts at the metadata BonusSymbolCount. On each reel stop,
		/// Bonus adds 1, SuperBonus adds 2 and MegaBonus adds 3.
		/// </summary>
		public int DDBonusSymbols;
		/// <summary>
		/// Doobers that CreateDoober sent flying; OnSpinStart reactivates them and empties the
		/// list.
		/// </summary>
		private List<GameObject> doobersToReset = new List<GameObject>();

		public ValralinSlotsSubView() : base()
		{
		}
		public override List<string> GetBundleDependencies()
		{
			// Adds the shared "main" bundle and this game's bundle to the base list.
			var dependencies = base.GetBundleDependencies();
			dependencies.AddRange(new List<string>()
			{
				"main",
				ConfigManager.Config.GetBundleForGame("Valralin")
			});
			return dependencies;
		}
		protected override void SetupAvailableSymbolsPerReel()
		{
			// One identical 12-name list for each of the five reels; BuildSlotReels passes entry
			// reelIndex to CreateReel.
			AvailableSymbolsPerReel = new string[][]{
					new string[]{"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","Bonus","MegaBonus","SuperBonus"},
					new string[]{"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","Bonus","MegaBonus","SuperBonus"},
					new string[]{"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","Bonus","MegaBonus","SuperBonus"},
					new string[]{"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","Bonus","MegaBonus","SuperBonus"},
					new string[]{"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","Bonus","MegaBonus","SuperBonus"},
				};
		}
		public override string				GameName()
		{
			return "Valralin";
		}
		protected override int				NumReels()
		{
			return NUMBER_OF_REELS;
		}

		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}
		public override void generatePayline(IPayLine target, int payline)
		{
			// Passes a fixed -53 together with the visible symbol count, the x offset and the
			// material that BuildGameView loads.
			target.BuildPayLine(-53f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial);
		}
		public override void OnSpinStart()
		{
			// Turns the previous spin's doobers back on before the list is cleared.
			doobersToReset.ForEach(doober =>
			{
				doober.SetActive(true);
			});
			doobersToReset.Clear();
			// The final true makes the spin sound loop; OnIndexedReelStopped stops it when reel
			// index 4 stops.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_Reelspin, 1f, 0f, true);
		}
		/// <summary>
		/// Set by any reel stop that shows a bonus symbol; Accumulate reads it and clears it.
		/// </summary>
		bool AccumulateDDBonus = false;
		protected override void preloadSoundFiles()
		{
		}
		/// <summary>
		/// Called once per stopping reel, where symbols holds that reel's visible names. Each
		/// Contains is an exact match tested once per reel, so two Bonus symbols on one reel still
		/// add only 1. A reel showing Bonus and MegaBonus adds 1 + 3 = 4 and plays two sounds.
		/// </summary>
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// Upper bound of Random.Range(int,int) is exclusive, so rand is 0..6 and picks one of
			// seven reel-stop sounds laid out consecutively in SoundList from valralin_ReelStop1.
			int rand=UnityEngine.Random.Range(0,7);
			// Casts the offset back to the enum, so with rand 3 the sound is the fourth one after
			// valralin_ReelStop1.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),(SoundList)((int)SoundList.valralin_ReelStop1 + rand));

			if (symbols.Contains("Bonus"))
			{
				DDBonusSymbols ++;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_anyBonus1);
				AccumulateDDBonus = true;
			}
			if (symbols.Contains("SuperBonus"))
			{
				DDBonusSymbols += 2;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_anyBonus2);
				AccumulateDDBonus = true;
			}
			if (symbols.Contains("MegaBonus"))
			{
				DDBonusSymbols += 3;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_instantBonus);
				AccumulateDDBonus = true;
			}
			if (symbols.Contains("ExtraFreeSpin"))
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_extraFreeSpinsSymbol);
			}
			// Index 4 is the fifth and last of the five reels, and its stop ends the looping spin
			// sound.
			if (index == 4)
			{
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.valralin_Reelspin);
			}

		}
		public override bool IsCardBonus(int index)
		{
			// The index must be valid in symbolsAtIndexPosition.
			string s = symbolsAtIndexPosition[index];
			// A substring test, so Bonus, MegaBonus and SuperBonus all match here.
			if (s.Contains("Bonus"))
			{
				return true;
			}

			// Any name containing FreeSpin matches, ExtraFreeSpin included.
			if (s.Contains("FreeSpin"))
			{
				return true;
			}

			return false;
		}
		public override void handleFreeSpinInstantSound()
		{
		}
		public override void handleFreeSpinAccumulatedSound()
		{
		}
		public override System.Collections.IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// Runs the base class's payline display unchanged and waits for it to finish.
			yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
		}
		public override void OnSpinComplete()
		{
		}
		/// <summary>
		/// Sends the total in DDBonusSymbols, not the amount added this spin. Clearing the flag
		/// means a second call after the same spin starts no second animation.
		/// </summary>
		public void Accumulate()
		{
			if (AccumulateDDBonus)
			{
				StartCoroutine(DDAccumulator.coAccumulateTo(DDBonusSymbols));
				AccumulateDDBonus = false;
			}
		}
		protected override List<string> GetAdditionalGenericMessages()
		{
			// Needs a VALRALINFreeSpinController, which InitializeSpinControllers always
			// registers.
			return new List<string>()
			{
				GetSpinController<VALRALINFreeSpinController>().GetFreeSpinMessage()
			};
		}
		public override void OnViewWillAppear()
		{
			base.OnViewWillAppear();
			// Stays locked until PlayOpeningAnimation unlocks it after the intro.
			popsicle.Lock();
			// Keeps spin disabled while free spins are being recovered or a game-over dialog is
			// pending; m_willDisplayDialogue comes from PrepareView.
			spinButton.SetButtonEnabled(!recoveringFreeSpinMode && !m_willDisplayDialogue);

			ViewManager.GetInstance().GetMainView().SetBackButtonOverride((obj) =>{EventManager.OnTransitionToMenu("Games", true);}, null, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
		}
		public override void OnViewDidDisappear()
		{
			base.OnViewDidDisappear();
		}

		private Camera getSubviewCamera()
		{
			// Searches by GameObject name and returns the first camera named SubViewCamera, or
			// null if none exists.
			Camera[] allCam = Camera.allCameras;
			foreach(Camera cam in allCam)
			{
				if(cam.gameObject.name=="SubViewCamera")
				{
					return cam;
				}
			}

			return null;
		}
		/// <summary>
		/// Level index from 0 to 2. It selects the background effect, the bonus sprites, the doober
		/// effect prefab and the accumulator level. Any other value leaves SwapLevelMpf and
		/// ChangeBonusSymbols doing nothing.
		/// </summary>
		public int						CurrentSongNumber;
		private GameObject symbolPrefab;
		/// <summary>
		/// True when PrepareView finds game-over entries and no free-spin state; it blocks spin and
		/// triggers the dialog.
		/// </summary>
		private bool m_willDisplayDialogue = false;
		/// <summary>
		/// Metadata must be read before the base prepare and the builders run, since BuildSlotReels
		/// and BuildGameView use CurrentSongNumber and VALRALINMetaData.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			// The explicit cast throws InvalidCastException if the stored metadata is some other
			// type.
			VALRALINMetaData = (MetaData) GameManager.GetInstance().GetMetaData();

			// Set before the base prepare so the base sees 40 paylines.
			NUMBER_OF_PAYLINES = 40;
			DDBonusSymbols = VALRALINMetaData.BonusSymbolCount;
			CurrentSongNumber = VALRALINMetaData.CurrentSong;
			SetInitialState(VALRALINMetaData.SlotsState);
			InitializeSpinControllers(VALRALINMetaData.SlotsState);

			// BuildMPF must come before BuildGameView, because mpf.transform is passed as the
			// parent and would be null otherwise.
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(BuildGameView(mpf.transform,reelsXOffset,reelsYOffset,reelSpacing));
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			// With GameOver.Count 1 and FreeSpinState null the flag is set. With a FreeSpinState
			// of length 2 it is not, since free spins go on first.
			if(VALRALINMetaData.GameOver.Count > 0 && (VALRALINMetaData.SlotsState.FreeSpinState == null || VALRALINMetaData.SlotsState.FreeSpinState.Length == 0))
			{
				m_willDisplayDialogue = true;
			}

			// Controllers are turned on only after every view piece exists, and then completion is
			// signalled.
			ActivateSpinControllers();
			InitializationHasCompleted();
		}
		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// Replaces any earlier list, so calling this again drops the old controllers.
			SpinControllers = new List<EvvaRel.Framework.ISpinController>();

			var slotsSpinController = AddSpinController<VALRALINSlotsSpinController>(slotsState);
			var freeSpinController = AddSpinController<VALRALINFreeSpinController>(slotsState);

			CurrentSpinController = slotsSpinController;

			// A non-empty FreeSpinState means a free-spin round is being restored, so that
			// controller takes over from the normal one.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				CurrentSpinController = freeSpinController;
			}
			// Adds a new handler component on every call and points it back at this view.
			var spinCompleteHandler = gameObject.AddComponent<VALRALINSpinCompleteHandler>();
			spinCompleteHandler.Initialize(this);
			SpinCompleteHandler = spinCompleteHandler;
		}
		public override void ShowPaytable()
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Valralin"),
				"prefabs/Paytable/PaytableDialogValralin",
				(dialog) =>
			{
				PaytableDialog paytable = dialog.GetComponent<PaytableDialog>();
				// Tells the paytable which game's content to show.
				paytable.gameName = "Valralin";
			}
				);
		}


		public override IEnumerator PlayOpeningAnimation()
		{
			// Needs BuildMPF to have run, since the level objects are null before that.
			SwapLevelMpf(CurrentSongNumber);

			if (m_willDisplayDialogue)
			{
				// Not yielded, so the dialog runs alongside the intro music and scaling.
				StartCoroutine(ShowGameOverDialog());
			}

			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_introTheme);
			yield return StartCoroutine(AnimateMPFToProperScale(mpf));
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
			// Balances the Lock in OnViewWillAppear, then unlocks the view through EventManager.
			popsicle.Unlock();
			EventManager.OnUnlockView();
		}
		/// <summary>
		/// Background root and its three level effect children, all filled in by BuildMPF.
		/// </summary>
		GameObject mpf = null;
		GameObject Level1MPF=null;
		GameObject Level2MPF=null;
		GameObject Level3MPF=null;
		protected IEnumerator BuildMPF()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), "prefabs/Slots/MPF/VALRALIN_MPFBG", prefab =>
			{
				// Anchored at the middle centre with an offset of -20 on x and 50 on z, and kept
				// in viewObjects with the other view pieces.
				mpf=InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-20f,0f,50f));
				viewObjects.Add(mpf);
				// These paths must exist under the VALRALIN_MPFBG prefab; Find returns null otherwise
				// and reading gameObject would throw.
				Level1MPF=mpf.transform.Find("Effects/LevelOne").gameObject;
				Level2MPF=mpf.transform.Find("Effects/LevelTwo").gameObject;
				Level3MPF=mpf.transform.Find("Effects/LevelThree").gameObject;
			},false,false,false,true);
			// Waits one more frame before returning.
			yield return null;
		}
		const int NUMBER_OF_REELS				= 5;
		const int SYMBOLS_PER_REEL			= 13;
		const float	MIRAGE_REEL_SPACING				= 340f;
		const float	MIRAGE_REELS_Y_OFFSET			= 635f;
		/// <summary>
		/// Runs the base build first, then loads the payline material, then adds the DD accumulator
		/// and the loyalty accumulator to the sidebar.
		/// </summary>
		protected override IEnumerator	BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

			yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Valralin"), "Materials/VALRALINPayLineMaterial", prefab =>
			{
				paylineMaterial = prefab;
			},false,false,false,true);
			yield return StartCoroutine(CreateDDAccumulator(sidebarController,(accumulator)=>
			{
				DDAccumulator = accumulator.GetComponent<VALRALINAccumulator>();
				// Needs VALRALINMetaData, which is why PrepareView reads the metadata before
				// building.
				DDAccumulator.Setup(VALRALINMetaData);
			}));
			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController,(accumulator)=>
			{
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
			}, true));
			// The callback above runs inside CreateDDAccumulator, so DDAccumulator is set by the
			// time this runs.
			DDAccumulator.SwitchActiveLevel(CurrentSongNumber);
		}

		/// <summary>
		/// Ends at once; the flight runs in its own coroutine, so a caller that yields on this does
		/// not wait for the doober to land.
		/// </summary>
		public IEnumerator CreateDoober(GameObject doober, GameObject roundelBurst, Transform parent, Vector3 target)
		{
			var VALRALINDooberFlyScript = doober.GetComponent<VALRALINDooberFlyScript>();
			if(VALRALINDooberFlyScript != null)
			{
				// Recorded so OnSpinStart can reactivate it; only doobers carrying an
				// VALRALINDooberFlyScript are tracked and flown.
				doobersToReset.Add(doober);
				StartCoroutine(StartDoober(VALRALINDooberFlyScript, doober, roundelBurst, target));
			}
			yield break;
		}
		/// <summary>
		/// Loads the effect for the current level (level 1 gives DooberEffect_1) and attaches it 7
		/// units along -z from the doober. After the sound and scaleTo it waits 0.9 s, then passes
		/// the start position, the target moved 10 units along -z, a leftward vector of 120, the
		/// burst object and popsicle to the fly script.
		/// </summary>
		private IEnumerator StartDoober(VALRALINDooberFlyScript flyScript, GameObject doober, GameObject roundelBurst, Vector3 target)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), "Prefabs/Slots/MPF/DooberEffect_"+CurrentSongNumber, prefab =>
			{
				GameObject newEffect = GameObject.Instantiate(prefab);
				newEffect.transform.parent = doober.transform;
				newEffect.transform.localPosition = Vector3.back * 7;
			},false,false,false,true);

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_bonusDoober_single, 0.5f);

			doober.transform.scaleTo(0.2f, 1.4f);
			yield return new WaitForSeconds(0.9f);
			flyScript.InitParams(doober.transform.position, target + Vector3.back * 10, Vector3.left * 120, roundelBurst, popsicle);
		}
		/// <summary>
		/// Returns the reel symbol objects that show Bonus, MegaBonus or SuperBonus in the spin
		/// result, reel by reel and row by row.
		/// </summary>
		public List<GameObject> getBonusSymbol(ISpinResult result)
		{
			List<GameObject> bonus = new List<GameObject>();
			try
			{
			// Computed once and cached. If no dialog anchor exists the offset stays zero, and the
			// next call tries again.
			if(subviewToMainOffset == Vector3.zero)
			{
				//Get the main gameview object dialog anchor and calculate the distance between it and the
				//this will fund us off to move reel symbols into the right spot
				GameObject spin = SlotReels[2].getSymbolByLocation(1); //Grab this symbol to do the calculations
				GameObject dialogAnchor = ViewManager.GetInstance().GetDialogAnchor();
				if(dialogAnchor != null)
				{
					subviewToMainOffset = dialogAnchor.transform.position - spin.transform.position;
				}
			}
			for (int i = 0; i < NUMBER_OF_REELS; i++)
			{
				for(int j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					// ReelsBySymbolIndex holds indexes into symbolsAtIndexPosition, so an entry of
					// 9 reads symbolsAtIndexPosition[9].
					string s = symbolsAtIndexPosition[result.ReelsBySymbolIndex[i][j]];
					if (s == "Bonus")
					{
						bonus.Add(SlotReels[i].getSymbolByLocation(j));
					}
					if (s == "MegaBonus")
					{
						bonus.Add(SlotReels[i].getSymbolByLocation(j));
					}
					if (s == "SuperBonus")
					{
						bonus.Add(SlotReels[i].getSymbolByLocation(j));
					}
				}
			}
			}
			catch{}
			return bonus;
		}
		public IEnumerator ShowGameOverDialog()
		{
			// Plays the sound, then opens the dialog; the callback fills in its text.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_messageOnMegaStarPrize);
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Valralin"),"Prefabs/Slots/MPF/GameOverScreen",
				(dialog) =>
			{
				int TotalStars = 0;
				if(VALRALINGameData.Instance.VALRALINStars == null)
				{
					// Makes sure the star list exists before it is read.
					VALRALINGameData.Instance.ResetStars();
				}
				// Row i is the child named Level i. For n stars in that row, children "1" to "n"
				// are switched on and the multiplier reads "X" followed by n.
				for(int i = 0 ; i < VALRALINGameData.Instance.VALRALINStars.Count; i++)
				{
					Transform Level = dialog.transform.Find("Body/InnerTextBackground/LevelComplete/Level" + i );
					TotalStars += VALRALINGameData.Instance.VALRALINStars[i];

					for(int j = 1; j <= VALRALINGameData.Instance.VALRALINStars[i]; j++)
					{
						Level.transform.Find(j.ToString()).gameObject.SetActive(true);
					}

					Level.transform.Find("text/multiplier").GetComponent<tk2dTextMesh>().text = "X" + VALRALINGameData.Instance.VALRALINStars[i];
					Level.transform.Find("text/multiplier").GetComponent<tk2dTextMesh>().Commit();
				}
				Transform Bottom = dialog.transform.Find("Body/InnerTextBackground/Bottom");
				// The winnings come from the first GameOver entry of the slots state.
				Bottom.transform.Find("totalWinnings").GetComponent<tk2dTextMesh>().text =  NumberFormatter.FormatNumber(VALRALINMetaData.SlotsState.GameOver[0].GameOverMoney, NumberFormatter.FORMATTING.SHORT, 2);
				Bottom.transform.Find("totalWinnings").GetComponent<tk2dTextMesh>().Commit();

				Bottom.transform.Find("totalMultiplier").GetComponent<tk2dTextMesh>().text = TotalStars.ToString();
				Bottom.transform.Find("totalMultiplier").GetComponent<tk2dTextMesh>().Commit();

				// Checking for zero avoids dividing by it. Money of 3,000,000 with stars 2, 1 and
				// 3 gives a total of 6 and an average of 500,000.
				if(TotalStars != 0)
				{
					Bottom.transform.Find("averageBet").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(VALRALINMetaData.SlotsState.GameOver[0].GameOverMoney/TotalStars, NumberFormatter.FORMATTING.SHORT, 2);
				}
				else
				{
					Bottom.transform.Find("averageBet").GetComponent<tk2dTextMesh>().text = "0";
				}
				Bottom.transform.Find("averageBet").GetComponent<tk2dTextMesh>().Commit();
				// Points the cancel button back at this view's GameObject.
				dialog.cancelButton.GetComponent<ScalingButton>().targetObject = this.gameObject;
			}
								  );
			// Does not wait for the dialog to close.
			yield return new WaitForSeconds(0);
		}
		public void GameOver()
		{
			StartCoroutine(GameOverCelebration());
		}
		/// <summary>
		/// Sets CurrentSongNumber first so later doober effects use the new level. The transition
		/// coroutine runs until its first yield; the sprite, accumulator, colour and background
		/// updates then happen at once.
		/// </summary>
		public void ChangeLevel(int level)
		{
			CurrentSongNumber = level;
			StartCoroutine(LevelTransition(level));
			ChangeBonusSymbols(level);
			DDAccumulator.UpdateTo(level);
			ChangePaylineColor(level);
			SwapLevelMpf(level);
		}
		/// <summary>
		/// For 0 to 2 it leaves exactly one level effect active; any other value changes nothing.
		/// </summary>
		public void SwapLevelMpf(int level)
		{
			switch(level)
			{
			case 0:
				Level1MPF.SetActive(true);
				Level2MPF.SetActive(false);
				Level3MPF.SetActive(false);
				break;
			case 1:
				Level1MPF.SetActive(false);
				Level2MPF.SetActive(true);
				Level3MPF.SetActive(false);
				break;
			case 2:
				Level1MPF.SetActive(false);
				Level2MPF.SetActive(false);
				Level3MPF.SetActive(true);
				break;
			default:
				break;
			}
		}
		/// <summary>
		/// Level 2 loads MPFTransition_2 and VALRALINRoundelEffect_2. The transition is anchored at
		/// the middle centre with STRIP_BUTTON_HIDING_X as its y offset, and the roundel is placed
		/// 7 units along -z on the accumulator.
		/// </summary>
		public IEnumerator LevelTransition(int level)
		{
			string directory= "Prefabs/Slots/MPF/MPFTransition_" + level;
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"),SoundList.valralin_freespin_level_flash);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), directory, prefab =>
			{
				viewAnchors.InstantiateAndAnchorPrefab( prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, STRIP_BUTTON_HIDING_X, 0f));
			},false,false,false,true);

			directory = "Prefabs/Slots/MPF/VALRALINRoundelEffect_" + level;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), directory, prefab =>
			{
				GameObject newEffect = GameObject.Instantiate(prefab);
				newEffect.transform.parent = DDAccumulator.transform;
				newEffect.transform.localPosition = Vector3.back * 7;

			},false,false,false,true);
			// Applies the background swap again once the loads are done.
			SwapLevelMpf(level);
		}
		public void ChangePaylineColor(int level)
		{
			// Every level gets the same black.
			paylineColor = Color.black;

		}

		/// <summary>
		/// Plays the celebration for the game-over money, waits 8 s, resets the accumulator, then
		/// waits 0.46 s more. It then returns to level 0, clears the effects and sends the
		/// acknowledgement.
		/// </summary>
		public IEnumerator GameOverCelebration()
		{
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(VALRALINMetaData.SlotsState.GameOver[0].GameOverMoney, 0,
				"BONUS WIN", false, ViewManager.GetInstance().GetMainView().AddChipClaim(VALRALINMetaData.SlotsState.GameOver[0].GameOverMoney)));

			yield return new WaitForSeconds(8);
			DDAccumulator.ResetAccumulation();
			yield return new WaitForSeconds(0.46f);
			ChangeLevel(0);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			// The success callback runs when the response arrives. It re-enables spin, unlocks and
			// resets popsicle, and clears the GameOver list so the state is not handled again. The
			// failure callback does nothing.
			DotNetMobileServer.GetInstance().VALRALIN_AckGameOver( response =>
			{
				TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
				if(!CurrentSpinController.IsAutoSpinMode())
				{
					SetNormalSpinButton();
				}
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				popsicle.Reset();
				EventManager.OnUnlockView();
				VALRALINMetaData.SlotsState.GameOver.Clear();
			}
				, () => { });


			// Runs straight after the request is sent, without waiting for the response.
			if(CurrentSpinController is VALRALINFreeSpinController)
			{
				GetSpinController<VALRALINFreeSpinController>().GameOverTapped();
			}


		}
		protected override IEnumerator	BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			// Cleared so a prefab from an earlier build is not reused.
			symbolPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), slotSymbolPrefab,
				go =>
			{
				symbolPrefab = go;
			},false,false,false,true);

			for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
			{
				var swGo = new GameObject("SlotReel-" + reelIndex);
				swGo.transform.parent		= viewAnchors.middleCenter.transform;
				// Reels sit side by side using the reelSpacing field; with xOffset 100 and spacing
				// 340, reel 2 is at x 780.
				swGo.transform.localPosition= new Vector3(xOffset + reelIndex * reelSpacing, yOffset, 0f);
				var sr = swGo.AddComponent<SlotReel>();
				slotReels[reelIndex] = sr;

				// Each reel gets its own copy of the symbol name list.
				var symbols = new List<string>(symbolsAtIndexPosition);

				if (recoveredReelsBySymbolIndex != null)
				{
					//Create SlotReel with stop positions forced (only during recovery)
					sr.CreateReel(this, symbolPrefab,
						symbols, getVisibleSymbolsPerReel(), reelIndex,
						SymbolHeight(), AvailableSymbolsPerReel[reelIndex],
						recoveredReelsBySymbolIndex[reelIndex], null);
				}
				else
				{
					//Create SlotReel normally (and let symbol indices be randomly generated)
					sr.CreateReel(this, symbolPrefab,
						symbols, getVisibleSymbolsPerReel(), reelIndex,
						SymbolHeight(), AvailableSymbolsPerReel[reelIndex]);
				}

				viewObjects.Add(swGo);
			}
			// Makes the new symbols show the current level's bonus art, so CurrentSongNumber must
			// already be set.
			ChangeBonusSymbols(CurrentSongNumber);
		}
		/// <summary>
		/// On every symbol of every reel, level n (0 to 2) sets the three bonus children to
		/// Bonus(n+1) and their Doobers children to (n+1)_doober. Level 1 gives Bonus2 and
		/// 2_doober; any other level changes nothing. The named child paths must exist.
		/// </summary>
		private void ChangeBonusSymbols(int CurrentSong)
		{
			foreach(SlotReel reel in SlotReels)
			{
				foreach(SlotSymbolController child in reel.symbolControllers)
				{
					if(CurrentSong == 0)
					{
						child.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus1");
						child.transform.Find("MegaBonus").GetComponent<tk2dSprite>().SetSprite("Bonus1");
						child.transform.Find("SuperBonus").GetComponent<tk2dSprite>().SetSprite("Bonus1");

						//Doobers
						foreach(Transform doober in child.transform.Find("SuperBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("1_doober");
						}
						foreach(Transform doober in child.transform.Find("MegaBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("1_doober");
						}
						foreach(Transform doober in child.transform.Find("Bonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("1_doober");
						}
					}
					else if(CurrentSong == 1)
					{
						child.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus2");
						child.transform.Find("MegaBonus").GetComponent<tk2dSprite>().SetSprite("Bonus2");
						child.transform.Find("SuperBonus").GetComponent<tk2dSprite>().SetSprite("Bonus2");

						//Doobers
						foreach(Transform doober in child.transform.Find("SuperBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("2_doober");
						}
						foreach(Transform doober in child.transform.Find("MegaBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("2_doober");
						}
						foreach(Transform doober in child.transform.Find("Bonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("2_doober");
						}
					}
					else if(CurrentSong == 2)
					{
						child.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus3");
						child.transform.Find("MegaBonus").GetComponent<tk2dSprite>().SetSprite("Bonus3");
						child.transform.Find("SuperBonus").GetComponent<tk2dSprite>().SetSprite("Bonus3");

						//Doobers
						foreach(Transform doober in child.transform.Find("SuperBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("3_doober");
						}
						foreach(Transform doober in child.transform.Find("MegaBonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("3_doober");
						}
						foreach(Transform doober in child.transform.Find("Bonus/Doobers"))
						{
							doober.GetComponent<tk2dSprite>().SetSprite("3_doober");
						}
					}

				}
			}

		}
		public IEnumerator UpdateUI(int level)
		{
			// Waits a frame and changes nothing.
			yield return new WaitForSeconds(0);
		}
		public IEnumerator CreateDDAccumulator(GameSidebarController sidebar, Action<GameObject> accumCallback)
		{
			GameObject accumulatorPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"), "Prefabs/Slots/Accumulator/DDAccumulator",
				prefab =>
			{
				accumulatorPrefab = prefab;
			},false,false,false,true);

			// Adds the loaded prefab to the sidebar with an empty label, then passes the new
			// object to the callback in the same step.
			var sideItem = sidebar.AddSideItem(accumulatorPrefab, string.Empty);
			accumCallback(sideItem);
		}
	}
}
