/*
 * Builds the Melribex network requests for game state, base spins, free spins and the wheel and
 * pick bonus actions. Each request is wrapped in a typed Transaction posted to a path from
 * GetPath. Each Extract method casts the finished transaction back to the generic type its request
 * method used and wraps the Response, so a request method and its extractor must keep the same
 * Transaction type. BonusModelUpdater then feeds bonus data into the MetaData held by GameManager
 * and picks which game to launch next.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;
using DorveRo.Slots;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_003;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_003;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Melribex
{
  public class MelribexController : GameController
  {
    public MelribexController(string path) : base(path)
    { }

    /// <summary>
    /// Fixed at 30, the same value as MetaData.NUM_PAYLINES.
    /// </summary>
    public override int NumPayLines { get { return 30; } }

    public override Transaction GetMetaData()
    {
      RequestBuilder builder = RequestBuilder.Get(GetPath("state"));
      // ExtractMetaData casts to exactly this generic type, so the two must change together.
      return new Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>>(
        builder, DorveRo.Slots.Bootstrap.Instance.StartUp);
    }
     
    public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
    {
      // The as-cast yields null for any other Transaction type, so a transaction not built by
      // GetMetaData throws when Response is read.
      return new MetaData((transaction as Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>>).Response);
    }

    public override Transaction SpinReel(int payLines, long wagerPerLine)
    {
      // CLP holds the total wager, the line count and the per-line wager, in that order. For
      // example, 30 lines at 100 per line sends {3000, 30, 100}. The product is computed as long
      // because wagerPerLine is long.
      SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT
      {
        SO = new int[0],
        CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
        FSRT = new int[0]
      };
      RequestBuilder builder = RequestBuilder.Post(GetPath("spin"), request);
      return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>(
        builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }    

    public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
    {
      // Works only on transactions built by SpinReel or FreeSpin; any other type makes the cast
      // null and this line throws.
      return new SpinResult((transaction as Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>).Response);
    }

    public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
    {
      // FSRT puts the remaining count first and then the totals: 5 remaining with totals {10, 3}
      // sends {5, 10, 3}. Unlike a base spin, SO is {2} and CLP holds only the single wager.
      var newFSRT = new List<int> { freeSpinsRemaining };
      newFSRT.AddRange(freeSpinTotals);

      SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT
      {
        SO = new int[] { 2 },
        CLP = new long[] { wager },
        FSRT = newFSRT.ToArray()
      };
      RequestBuilder builder = RequestBuilder.Post(GetPath("spin"), request);
      return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>(
        builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
    {
      // Free spins return the same ReelSpinDTO type, so the base spin extractor applies unchanged.
      return ExtractSpinResult(transaction);
    }

    public Transaction<BonusGameResultDTO> WheelBonusSpin(int numAdvance, bool clear, decimal claim)
    {
      // Sends the advance count, the clear flag and the claim amount to the wheeladvance path.
      WheelGameRequestDTO request = new WheelGameRequestDTO
      {
        NumAdvance = numAdvance,
        Clear = clear,
        Claim = claim
      };
      RequestBuilder builder = RequestBuilder.Post(GetPath("wheeladvance"), request);
      return new Transaction<BonusGameResultDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public Transaction<BonusGameResultDTO> WheelBonusClear(decimal claim)
    {
      // Uses the same path as WheelBonusSpin, but NumAdvance keeps its default and Clear is forced
      // to true.
      WheelGameRequestDTO request = new WheelGameRequestDTO
      {
        Claim = claim,
        Clear = true
      };
      RequestBuilder builder = RequestBuilder.Post(GetPath("wheeladvance"), request);
      return new Transaction<BonusGameResultDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public Transaction<BonusGameResultDTO> PickBonusPick(int[] pickIDs, bool clear, decimal claim)
    {
      // Sends the chosen pick IDs with the clear flag and the claim amount to the pick path.
      PickGameRequestDTO request = new PickGameRequestDTO
      {
        Picks = pickIDs,
        Clear = clear,
        Claim = claim
      };
      RequestBuilder builder = RequestBuilder.Post(GetPath("pick"), request);
      return new Transaction<BonusGameResultDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }
  }



  /// <summary>
  /// MetaData's constructor passes ActivateAndInitBonus to SlotsState.CheckBonusGame. This method
  /// reads the metadata back from GameManager, so it depends on SetMetaData having run first.
  /// </summary>
  internal static class BonusModelUpdater
  {
    #region interface

    public static void ActivateAndInitBonus( string bonusGameType, IDictionary<string, object> bonusGameData)
    {
      // If GameManager holds metadata of another type, the as-cast gives null and every known case
      // throws.
      MetaData metaData = GameManager.GetInstance().GetMetaData() as MetaData;
      // Matching ignores case. A null bonusGameType throws here.
      switch (bonusGameType.ToLowerInvariant())
      {
        case "melribex_wheelbonus":
          metaData.WheelBonusState.Update(bonusGameData);          
          // If any wheel entry is still unshown, the wheel bonus is launched again. Otherwise no
          // game is launched and MoneyLeft is kept as a remainder bonus, which
          // RedeemRemainingBonus pays out once.
          if (metaData.WheelBonusState.SpinEntries.Any(x => !x.HasBeenShown))
          {
            metaData.GameToLaunch = metaData.WheelBonusState.Type;
          }
          else
          {
            metaData.SetRemainderBonusGame(metaData.WheelBonusState.MoneyLeft.AsInt());
          }
          break;
        case "melribex_pickbonus":
          metaData.PickBonusState.Update(bonusGameData);
          metaData.GameToLaunch = metaData.PickBonusState.Type;
          break;
        default:
          // An unknown type is only logged, and the metadata is left unchanged.
          System.Diagnostics.Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
          break;
      }
    }
    #endregion
  }
}
