/*
 * Drives the Panda slot game's view. It declares the five reels and the symbols each reel can
 * show, builds the view in a fixed coroutine order, and plays sounds in response to spin events.
 * PrepareView reads the game metadata and creates the normal and free-spin spin controllers. It
 * then builds the background, optional reel dividers, reels, payline material, sidebar
 * accumulators and spin button, and only then activates the controllers. During play, OnSpinStart
 * starts the looping reel-spin sound, and OnIndexedReelStopped tracks bonus symbols across reels
 * through two flags that persist between calls. OnSpinComplete, or the stop of reel index 4, ends
 * the looping sounds.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.Panda
{
  public class PandaSlotsSubView : SlotsSubView
  {
    /// <summary>
    /// Five reels, matching the five rows built in SetupAvailableSymbolsPerReel; NumReels returns
    /// this value.
    /// </summary>
    private const int NUMBER_OF_REELS = 5;
    private const int SYMBOLS_PER_REEL = 13;
    private const float SYMBOL_HEIGHT = 330.0f;

    /// <summary>
    /// Number of reel-stop sound variants, picked by adding an index to a fixed SoundList base
    /// value; preloadSoundFiles, OnIndexedReelStopped and PrepareView all use it.
    /// </summary>
    protected const int reelIndexCount = 8;

    /// <summary>
    /// bonus1 is set when reel 1 shows Bonus or FreeSpinBonus, and bonus2 when reel 2 does after
    /// it; both are cleared when reel 0 stops, so they reflect only the current spin as long as
    /// reel 0 is reported first.
    /// </summary>
    private bool bonus1SymbolDisplayed;
    private bool bonus2SymbolDisplayed;

    private GameObject mpf;
    private GameObject freeSpinMask;

    public override List <string> GetBundleDependencies ()
    {
      // Extends the base list instead of replacing it; the two names are appended without checking
      // whether they are already present.
      var list = base.GetBundleDependencies ();

      list.AddRange( new List<string>{ "main", ConfigManager.Config.GetBundleForGame( "Panda" ) } );

      return list;
    }

    protected override void SetupAvailableSymbolsPerReel()
    {
      // Indexed by reel: reels 0 and 4 hold only the ten regular symbols, reels 1 and 2 add Bonus,
      // and only reel 3 can show MissileBonus and FreeSpinBonus, which is why OnIndexedReelStopped
      // looks for the first bonus pair on reels 1 and 2.
      AvailableSymbolsPerReel = new string[][]
      {
        new string[] { "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "Wild" },
        new string[] { "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "Wild", "Bonus" },
        new string[] { "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "Wild", "Bonus" },
        new string[] { "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "Wild", "MissileBonus", "FreeSpinBonus" },
        new string[] { "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "Wild" }
      };
    }

    public override string GameName()
    {
      return "Panda";
    }

    protected override int NumReels()
    {
      return NUMBER_OF_REELS;
    }

    public override float SymbolHeight()
    {
      return SYMBOL_HEIGHT;
    }

    protected override void preloadSoundFiles()
    {
      // Issues PlaySoundEffect for enum base plus 1 through base plus 8, then for both any-bonus
      // cues, with zero for both float arguments.
      for (int i = 1; i <= reelIndexCount; i++)
      {
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), (SoundList)439 + i, 0.0f, 0.0f, false, true, null, null);
      }

      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_anyBonus1, 0.0f, 0.0f, false, true, null, null);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_anyBonus2, 0.0f, 0.0f, false, true, null, null);
    }

    public override void OnIndexedReelStopped(int index, List<string> symbols)
    {
      // UnityEngine.Random.Range with int arguments excludes the upper bound, so reelStopNoise is
      // 1 to 7 and one of seven reel-stop variants plays.
      int reelStopNoise = UnityEngine.Random.Range(1, reelIndexCount);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), (SoundList)439 + reelStopNoise, 0.5f, 0, false, true, null, null);

      // Reel 0 begins each spin's stop sequence, so the flags left by the previous spin are
      // cleared here before any check.
      if (index == 0)
      {
        bonus1SymbolDisplayed = false;
        bonus2SymbolDisplayed = false;
      }

      // Once reels 1 and 2 have both shown a bonus, later reels play the transition cue instead of
      // setting flags; e.g. Bonus on reel 1, Bonus on reel 2 and MissileBonus on reel 3 play
      // anyBonus1, then anyBonus2, then transitionToFreespin.
      if (bonus1SymbolDisplayed == true && bonus2SymbolDisplayed == true)
      {
        if (symbols.Contains("MissileBonus"))
        {
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_transitionToFreespin, 0.5f, 0, false, true, null, null);
        }
        else
        {
          if (symbols.Contains("FreeSpin"))
          {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_transitionToFreespin, 0.5f, 0, false, true, null, null);
          }
        }
      }
      else
      {
        if (symbols.Contains("Bonus") || symbols.Contains("FreeSpinBonus"))
        {
          // Only reel 1 can start the pair, and reel 2 counts only if reel 1 already did, so a
          // bonus on reel 2 alone plays nothing.
          if (index == 1)
          {
            bonus1SymbolDisplayed = true;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_anyBonus1, 0.5f, 0, false, true, null, null);
          }
          else
          {
            if (index == 2 && bonus1SymbolDisplayed == true)
            {
              bonus2SymbolDisplayed = true;
              SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_anyBonus2, 0.5f, 0, false, true, null, null);
            }
          }
        }
      }

      // Turn of the Reel Spin Noise
      if (index == 4)
      {
        SoundManager.GetInstance().StopAllLoopingSoundEffects();
      }
    }

    public override System.Collections.IEnumerator coHandleBonusHighlights (ISpinResult spinResult)
    {
      // Runs the base highlight coroutine to completion first, so the large-award cue plays only
      // after the highlights finish.
      yield return StartCoroutine(Base_SlotsSubView_coHandleBonusHighlights ( spinResult ));

      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_awardLarge, 0.5f, 0, false, true, null, null);
    }

    protected override System.Collections.IEnumerator AllPaylineLevelCelebration ( string level, long totalWinnings )
    {
      // SMALL picks one of six enum values above a fixed base, since Range(0, 6) gives 0 to 5;
      // EPIC and any unmatched level play nothing here, but the base celebration below still runs
      // for every level.
      switch (level)
      {
        case "SMALL":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), (SoundList)430 + UnityEngine.Random.Range(0, 6), 0.5f, 0f, false, true, null, null); // roll of small wins
          break;
        case "MEDIUM":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_awardMed01, 0.5f, 0f, false, true, null, null);
          break;
        case "HUGE":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_awardLarge, 0.5f, 0f, false, true, null, null);
          break;
        case "EPIC":
          break;
      }

      yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration ( level, totalWinnings ));
    }

    public override void generatePayline(IPayLine target, int payline)
    {
      // Passes fixed offsets and the current visible-symbol count; paylineMaterial must already be
      // loaded by BuildGameView.
      target.BuildPayLine(-53.0f,
                          payline,
                          getVisibleSymbolsPerReel(),
                          gameViewXOffset,
                          paylineMaterial,
                          -40.0f,
                          -30.0f,
                          false);
    }

    public override void OnSpinComplete()
    {
      // Stops only the reel-spin loop started in OnSpinStart, leaving any other looping effects
      // running.
      SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.pandarama_Reelspin);
    }

    protected override List<string> GetAdditionalGenericMessages()
    {
      // Requires the free-spin controller registered in InitializeSpinControllers; its message is
      // the only extra entry.
      return new List<string> { GetSpinController<ChoiceBasedAccumFreeSpinController>().GetFreeSpinMessage() };
    }

    public override void OnViewDidDisappear ()
    {
      base.OnViewDidDisappear();
    }

    Camera getSubviewCamera ()
    {
      // Scans every enabled camera and returns the first whose GameObject is named SubViewCamera,
      // or null when none matches.
      Camera[] cameras = Camera.allCameras;

      foreach (Camera camera in cameras)
      {
        if (camera.gameObject.name == "SubViewCamera")
        {
          return camera;
        }
      }
      return null;
    }

    void fakeBonusGames (MetaData metaData)
    {
      // Run the game through fake bonus games
      if (metaData.MissileBonusState.Waves != null)
      {
        DotNetMobileServer.GetInstance().Panda_MissileBonus_MissileAdvance(
                                                                         new int[0][],
                                                                         metaData.MissileBonusState.Waves.Length,
                                                                         null,
                                                                         metaData.MissileBonusState.MoneyRemaining,
                                                                         (BonusGameResultDTO advResult) => {
                                                                           TriggerCommonDtoEvents.TriggerAllEvents( advResult.Common );
                                                                         },
                                                                         () => {
                                                                         }
                                                                         );
        // Called right after the request is issued, not from its callback, so the state is marked
        // handled whether or not a response arrives.
        metaData.MissileBonusState.hasBeenHandled();
      }
    }

    public override System.Collections.IEnumerator PrepareView()
    {
      // SetInitialState and InitializeSpinControllers run before base.PrepareView, so the
      // controllers exist when BuildGameView later asks for the free-spin controller.
      var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
      SetInitialState ( metaData.SlotsState );
      InitializeSpinControllers ( metaData.SlotsState );

      yield return StartCoroutine(base.PrepareView());
      // Must finish before PlayOpeningAnimation, which scales the mpf object created here.
      yield return StartCoroutine(BuildMPF());

      if (GameDataManager.ShouldCreateDivider (GameID))
      {
        yield return StartCoroutine ( CreateReelDividers ( reelSpacing, ConfigManager.Config.GetBundleForGame(GameID), "Prefabs/Slots/Reels/Divider", -40 ) );
      }

      yield return StartCoroutine ( BuildGameView ( viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing ) );

      yield return StartCoroutine(CreateSpinButton( "main", "Prefabs/Widgets/SpinButton" ));

      // Issues reel-stop variants base plus 1 through base plus 7, with zeros for both float
      // arguments.
      for (int i = 1; i < reelIndexCount; i++)
      {
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), (SoundList)439 + i, 0f, 0, false, true, null, null);
      }

      // Controllers are activated only after every view element, including the spin button,
      // exists; InitializationHasCompleted is the final step.
      ActivateSpinControllers();
      InitializationHasCompleted ();
    }
    
    public override void InitializeSpinControllers ( DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState )
    {
      // Replaces any previous list; both controllers are always registered, so GetSpinController
      // can find either one later.
      SpinControllers = new List<ISpinController>();

      var normalController = AddSpinController<PandaSlotsSpinController> ( slotsState );
      var freeSpinController = AddSpinController<ChoiceBasedAccumFreeSpinController> ( slotsState );

      CurrentSpinController = normalController;

      // Switches to the free-spin controller only when FreeSpinState holds at least one entry; a
      // null or empty state keeps the normal controller.
      if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
      {
        CurrentSpinController = freeSpinController;
      }

      // Each call adds a new DefaultSpinCompleteHandler component to this GameObject and makes it
      // the active handler.
      DefaultSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
      spinCompleteHandler.Initialize ( this );
      SpinCompleteHandler = spinCompleteHandler;
    }

    protected IEnumerator BuildMPF ()
    {
      // Loads the background prefab named from GameID, e.g. prefabs/Slots/PandaSlotsBG when GameID
      // is Panda, and registers it in viewObjects; any exception in the callback is swallowed, so
      // mpf can remain null.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "prefabs/Slots/" + GameID + "SlotsBG", prefab =>
        {
        try{ 
          mpf = InstantiateAndAnchorPrefab ( prefab, NinePointAnchor.Location.MiddleCenter, new Vector3 (-5, 5, -50) );
          SetInitialMPFScale ( mpf );
          viewObjects.Add ( mpf );
        }
        catch
        {
        }
      }, 
      false, 
      false,
      false,
      true);

      // As above, a failure in the callback leaves freeSpinMask null without stopping the
      // coroutine.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Panda"), "Prefabs/Slots/MPF/HeaderBarMask", prefab =>
        {
        try{ 
            freeSpinMask = InstantiateAndAnchorPrefab ( prefab, NinePointAnchor.Location.UpperCenter, new Vector3 ( 0, 20, -156 ) );
            viewObjects.Add ( freeSpinMask );
        }
        catch
        {
        }
      }, 
      false, 
      false,
      false,
      true);
  } 

    public override System.Collections.IEnumerator PlayOpeningAnimation ()
    {
            // Music starts first, then the background scales up, a 0.25 second pause follows, and
            // the base animation runs before the free-spin dialog state is processed.
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_introTheme, 0.5f, 0f, 0f, false);

        yield return StartCoroutine ( AnimateMPFToProperScale ( mpf ) );

        yield return new WaitForSeconds ( 0.25f );

        yield return StartCoroutine(base.PlayOpeningAnimation ());

        var fsc = GetSpinController<ChoiceBasedAccumFreeSpinController> ();
        fsc.processFSDialogReturn ();
    }

    public override void ShowPaytable ()
    {
      // The dialog path is built from GameID, e.g. prefabs/Paytable/PaytableDialogPanda, and the
      // callback copies GameID into the dialog's gameName.
      DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Panda"), "prefabs/Paytable/PaytableDialog" + GameID , ( Dialog d ) =>
        {
          PaytableDialog pay = d.GetComponent<PaytableDialog> ();
          pay.gameName = GameID;
        }, DialogManager.DialogTagEnum.None, null, false );
    }

    public override void handleFreeSpinInstantSound()
    {
      // Plays the transition and bonus-symbol cues at once, then coCreateFreespinBurst adds the
      // medium award cue 2.4 seconds later without blocking the caller.
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_transitionToFreespin, 0.5f, 0, false, true, null, null);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(this.GameID), SoundList.pandarama_bonusSymbol1, 0.5f, 0.4f, false, true, null, null);
      StartCoroutine ( coCreateFreespinBurst ( 2.4f ) );
    }

    public IEnumerator coCreateFreespinBurst ( float wait )
    {
      yield return new WaitForSeconds ( wait );

      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_awardMed02, 0.5f, 0, false, true, null, null);
    }

    public override void handleFreeSpinAccumulatedSound()
    {
      // Reads the slots state from metaData and gets its last spin's free-spin component; only the
      // bonus-symbol cue is played here.
      var state = (State)metaData.GetState ( "SlotsState" );
      var freeSpinResult = state.LastSpinResult.getComponent<ChoiceBasedAccumFreeSpinResult> ();

      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_bonusSymbol1, 0.5f, 0, false, true, null, null);

      if(freeSpinResult != null)
      {

      }
    }

    public override void OnSpinStart()
    {
      // All loops are stopped before the new reel-spin sound starts, so loops from the previous
      // spin don't stack; Reelspin is the only call here with the fifth argument true, and
      // OnSpinComplete stops it by name.
      SoundManager.GetInstance().StopAllLoopingSoundEffects();
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_uiClick, 0.5f, 0, false, true, null, null);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_Reelspin, 0.5f, 0, true, true, null, null);
    }


    protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent,
                                               float xOffset,
                                               float yOffset,
                                               float reelSpacing)
    {
      // The base reels are built first; then the payline material is loaded and colored, and the
      // two sidebar accumulators are created in order.
      yield return StartCoroutine(base.BuildGameView(subViewRenderPlaneParent,
                                    xOffset,
                                    yOffset,
                                    reelSpacing));

      yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Panda"), "Materials/PandaPayLineMaterial", plMaterial =>
        {
          paylineMaterial = plMaterial;
        }, 
        false, 
        false,
        false,
        true);
        
      // Runs after the load yield so the callback has already assigned paylineMaterial;
      // paylineColor keeps the same accumulator color.
      paylineMaterial.color = GameDataManager.FSAccumulatorColor ( GameID );
      paylineColor = paylineMaterial.color;

      // Fetched before the accumulator callback so the callback can seed the display with the
      // symbols accumulated so far.
      var afsc = GetSpinController<ChoiceBasedAccumFreeSpinController> ();

      yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator(
        "Panda",
        sidebarController,
        (GameObject accumulator) =>{
          var slotAccumulator = accumulator.GetComponent<TextIconAccumulator>();
          slotAccumulator.SetColor (GameDataManager.FSAccumulatorColor (GameID));
          slotAccumulator.SetAccumulation(afsc.freeSpinSymbolsAccumulated);
        }));

      yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(
        sidebarController,
        (GameObject accumulator) =>{
          loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
          loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
      }, true));
    }


    public bool IsCardWheelBonus ( int index )
    {
      // Indexes symbolsAtIndexPosition directly, so index must be a valid position in it; the
      // three IsCard methods differ only in the symbol name they compare.
      string _Symbol = symbolsAtIndexPosition[index];

      if (_Symbol == "WheelBonus")
      {
        return true;
      }
      return false;
    }

    public bool IsCardMissileBonus ( int index )
    {
      string _Symbol = symbolsAtIndexPosition[index];

      if (_Symbol == "MissileBonus")
      {
        return true;
      }
      return false;
    }

    public bool IsCardFreeSpinBonus ( int index )
    {
      string _Symbol = symbolsAtIndexPosition[index];

      if (_Symbol == "FreeSpinBonus")
      {
        return true;
      }
      return false;
    }
  } // Class
} // Namespace
