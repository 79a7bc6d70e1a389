/*
 * Declares what a game's API controller provides: each server action returns a Transaction, and a
 * matching Extract method turns a completed Transaction into metadata or a spin result, so callers
 * send the request first and extract afterwards.
 */
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace EvvaRel.Framework
{
    public abstract class GameController : ApiController, ICheatController, IGameController
    {
        protected GameController(string path) : base(path) { }

        public abstract int NumPayLines { get; }
        public abstract Transaction GetMetaData();
        public abstract IGameModelsMetaData ExtractMetaData(Transaction transaction);
        public abstract Transaction SpinReel(int payLines, long wagerPerLine);
        public abstract SpinResult ExtractSpinResult(Transaction transaction);
        public abstract Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotal);
        public abstract ISpinResult ExtractFreeSpinResult(Transaction transaction);
    }
}
