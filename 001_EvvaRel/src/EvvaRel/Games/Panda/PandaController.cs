/*
 * Builds REST transactions for the Panda endpoints: state, spin, freespin, selectfreespins and
 * missileadvance. Each Extract method casts the transaction back with `as` to the exact generic
 * type its request method created. Passing a transaction from a different call therefore yields
 * null and a NullReferenceException on Response. The state request recovers through Bootstrap
 * StartUp, and every post recovers through RecoverForSlotGameAction.
 */
namespace EvvaRel.Games.Panda
{
  using System.Collections.Generic;

  using Framework;
  using DorveRo.Network.Models.Games;
  using DorveRo.Network.Models.Games.Panda;
  using DorveRo.Network.Models.Games.Tiberius;
  using DorveRo.Network.Models.Games.TypicalDTO;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

  using DorveRo.Network;
  using DorveRo.Slots;


  // ReSharper disable once InconsistentNaming
  public class PandaController : GameController
  {
    public PandaController(string path)
      : base(path)
    {
    }

    /// <summary>
    /// Matches the 30 paylines defined in Panda's MetaData.
    /// </summary>
    public override int NumPayLines { get { return 30; } }

    /// <summary>
    /// Hit the resource endpoint for game meta data
    /// </summary>
    /// <returns>a RestService Transaction that returns MetaData in on StateChanged</returns>
    public override Transaction GetMetaData()
    {
      var rb = RequestBuilder.Get(GetPath("state"));
      return new Transaction<GameStateDTO>(rb, Bootstrap.Instance.StartUp);
    }

    public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
    {
      return new MetaData((transaction as Transaction<GameStateDTO>).Response);
    }

    public override Transaction SpinReel(int payLines, long wagerPerLine)
    {
      // Because wagerPerLine is long, CLP is a long array of total wager, line count and per-line
      // wager. For example, 30 lines at 100 gives {3000, 30, 100}. SO and FSRT are sent empty for
      // a paid spin.
      var config = new SpinReelRequestCLPFSRT()
                     {
                       SO = new int[0],
                       CLP = new[] { payLines * wagerPerLine, payLines, wagerPerLine },
                       FSRT = new int[0]
                     };
      var rb = RequestBuilder.Post(GetPath("spin"), config);
      return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
    {
      return new SpinResult((transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>).Response);
    }

    public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
    {
      // FSRT lists the remaining count first, then the totals. For example, 5 remaining with
      // totals {10, 3} sends {5, 10, 3}. SO is {2} and CLP carries only the wager.
      var freeSpinOptions = new List<int> { freeSpinsRemaining };
      freeSpinOptions.AddRange(freeSpinTotals);
      var postParams = new SpinReelRequestCLPFSRT()
                        {
                          SO = new[] { 2 },
                          CLP = new[] { wager },
                          FSRT = freeSpinOptions.ToArray()
                        };
      var rb = RequestBuilder.Post(GetPath("freespin"), postParams);
      return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
    {
      return new SpinResult((transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>).Response);
    }

    /// <summary>
    /// Used to send a request to a selectChoice
    /// </summary>
    /// <param name="choice">
    /// A string needed to process the request choice with the server
    /// </param>
    /// <returns>
    /// A HTTP resource request
    /// </returns>
    public Transaction<FreeSpinPackageDTO> selectChoice(string choice)
    {
      // Passes the choice string through unchanged as Selection.
      var postParams = new FreeSpinsChoiceRequest() { Selection = choice };
      var rb = RequestBuilder.Post(GetPath("selectfreespins"), postParams);
      return new Transaction<FreeSpinPackageDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }

    public Transaction<BonusGameResultDTO> MissileBonusAdvance(int[][] elementMarks, int wavesToAdvance, int? clearWithMissileCount, decimal moneyToClaim)
    {
      // A null missile count is sent as an empty array and a value as a one-element array, so 4
      // becomes {4}.
      var dto = new MissileGameRequestDTO
                  {
                    ElementMarks = elementMarks,
                    WavesToAdvance = wavesToAdvance,
                    ClearWithMissileCount =
                      clearWithMissileCount.HasValue ? new[] { clearWithMissileCount.Value } : new int[] { },
                    MoneyToClaim = moneyToClaim
                  };
      var rb = RequestBuilder.Post(GetPath("missileadvance"), dto);
      return new Transaction<BonusGameResultDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
    }
  }
}
