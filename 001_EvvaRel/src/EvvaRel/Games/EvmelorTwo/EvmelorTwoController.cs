/*
 * Builds the Evmelor2 server requests and turns their responses into models. Each request method
 * returns a Transaction typed to its response DTO, and the matching Extract method casts back to
 * that type, so each transaction must reach the extractor that fits the request that made it.
 * Normal and free spins post different bodies to the same "spin" path, and both dice actions post
 * to "DiceAdvance".
 */
namespace EvvaRel.Games.EvmelorTwo
{
  using System.Collections.Generic;
  using System.Linq;

  using EvvaRel.Framework;

  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Network;
  using DorveRo.Network.Models.Games;
  using DorveRo.Network.Models.Games.Evmelor2;

  public class EvmelorTwoController : GameController
  {
    public EvmelorTwoController(string path): base(path)
    {}

    public override int NumPayLines
    {
      // Matches MetaData.NUM_PAYLINES.
      get { return 40; }
    }

    public override Transaction GetMetaData()
    {
      var request = RequestBuilder.Get(GetPath("state"));
      return new Transaction<GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp);
    }

    public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
    {
      return new MetaData(((Transaction<GameStateDTO>) transaction).Response);
    }

    public override Transaction SpinReel(int payLines, long wagerPerLine)
    {
      // CLP carries the total, the line count and the per-line wager; for example, 40 lines at 25
      // gives {1000, 40, 25}. SO is empty here, while the free-spin body sends {2}.
      var bodyParameters = new SpinReelRequestCLPFSRT
      {
        SO = new int[0],
        CLP = new[] {payLines * wagerPerLine, payLines, wagerPerLine},
        FSRT = new int[0]
      };
      var request = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("spin"), bodyParameters);
      return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
    {
      return new SpinResult(((Transaction<ReelSpinDTO>) transaction).Response);
    }

    public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
    {
      // Remaining spins come first, followed by the totals; for example, 3 remaining with totals
      // {10, 5} gives FSRT {3, 10, 5}.
      var FSRT = new List<int> { freeSpinsRemaining };
      FSRT.AddRange(freeSpinTotals);

      var bodyParameters = new SpinReelRequestCLPFSRT
      {
        SO = new[] {2},
        CLP = new[] {wager},
        FSRT = FSRT.ToArray()
      };
      var request = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("spin"), bodyParameters);
      return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
    {
      // Free spins return the same ReelSpinDTO, so the normal spin extractor serves both.
      return this.ExtractSpinResult(transaction);
    }

    public Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> DiceThrow(int throws, bool clear, ulong claim)
    {
      var bodyParameters = new DiceGameRequestDTO
      {
        NumThrows = throws,
        Claim = claim,
        Clear = clear
      };
      var request = RequestBuilder.Post(GetPath("DiceAdvance"), bodyParameters);
      // Unlike the spin requests, the dice requests pass no recovery callback.
      return new Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>(request);
    }

    public Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO> DiceClear(ulong claim)
    {
      // NumThrows is left at its default, so this differs from DiceThrow(…, true, claim) only in
      // that value.
      var bodyParameters = new DiceGameRequestDTO
      {
        Claim = claim,
        Clear = true
      };
      var request = RequestBuilder.Post(GetPath("DiceAdvance"), bodyParameters);
      return new Transaction<DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO>(request);
    }
  }
}
