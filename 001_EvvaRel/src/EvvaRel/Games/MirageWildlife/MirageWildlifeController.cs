/*
 * Builds the server requests for this game (loading state, a paid spin, a free spin and the
 * free-spin choice) and turns finished transactions back into model objects. Each Extract method
 * casts its argument to the typed Transaction that the matching request method created, so it must
 * be given that same transaction. Any other transaction casts to null, and reading Response then
 * throws. GetPath forms the request paths from the suffixes "state", "spin", "freespin" and
 * "selectfreespins".
 */
namespace EvvaRel.Games.MirageWildlife
{
    using System.Collections.Generic;
    using EvvaRel.Framework;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using DorveRo.Network;
    using DorveRo.Network.Models.Games;
    using DorveRo.Network.Models.Games.MirageWildlife;
    using DorveRo.Slots;
    using System.Linq;
    using DorveRo.Network.Models;

    public class MirageWildlifeController : GameController
    {
        public MirageWildlifeController(string path) : base(path)
        {
        }

        #region Fields & Properties

        /// <summary>
        /// Matches MetaData.NUM_PAYLINES.
        /// </summary>
        public override int NumPayLines { get { return 60; } }

        #endregion

        #region Meta Data Requests

        public override Transaction GetMetaData()
        {
            RequestBuilder builder = RequestBuilder.Get(GetPath("state"));
            return new Transaction<GameStateDTO>(builder, Bootstrap.Instance.StartUp, true);
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            Transaction<GameStateDTO> metaTransaction = transaction as Transaction<GameStateDTO>;
            return new MetaData(metaTransaction.Response);
        }

        #endregion

        #region MPF Requests

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // CLP carries the total wager, the line count and the wager per line, so 60 lines at
            // 100 per line sends {6000, 60, 100}. SO and FSRT stay empty for a paid spin.
            SpinReelRequestCLPFSRT requestObject = new SpinReelRequestCLPFSRT
            {
                SO = new int[] { },
                CLP = new [] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[] { }
            };
			RequestBuilder builder = RequestBuilder.Post(GetPath("spin"), requestObject);
            return new Transaction<ReelSpinDTO_Paid>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            Transaction<ReelSpinDTO_Paid> mgTransaction = transaction as Transaction<ReelSpinDTO_Paid>;
            return new SpinResult(mgTransaction.Response);
        }
		#endregion

		#region FreeSpin Requests

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT puts the remaining free spins first and the given totals after them, so 5
            // remaining with totals {10, 3} sends {5, 10, 3}.
            List<int> fsrtList = new List<int> { freeSpinsRemaining };
            fsrtList.AddRange(freeSpinTotals);
            // Unlike the paid spin, SO carries a single 2 and CLP carries only the wager.
            SpinReelRequestCLPFSRT requestData = new SpinReelRequestCLPFSRT
            {
                SO = new int[] {
                    2
                },
                CLP = new [] { wager },
                FSRT = fsrtList.ToArray()
            };
            RequestBuilder builder = RequestBuilder.Post(GetPath("freespin"), requestData);
            return new Transaction<ReelSpinDTO_Free>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            Transaction<ReelSpinDTO_Free> freeSpinTransaction = transaction as Transaction<ReelSpinDTO_Free>;
            return new FreeSpinResult(freeSpinTransaction.Response);
        }
        #endregion

        #region Bonus Requests
        /// <summary>
        /// Posts the player's selection. No Extract method pairs with this request, so the caller
        /// reads the FreeSpinPackageDTO from the returned transaction's Response.
        /// </summary>
        public Transaction<FreeSpinPackageDTO> selectChoice(string choice)
        {
            FreeSpinsChoiceRequest requestData = new FreeSpinsChoiceRequest { Selection = choice};
            RequestBuilder builder = RequestBuilder.Post(GetPath("selectfreespins"), requestData);
            return new Transaction<FreeSpinPackageDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }
#endregion
    }
}
