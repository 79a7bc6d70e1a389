/*
 * Request bodies for a reel spin in three shapes: typed payline wagers, a plain CLP wager array,
 * or CLP with SO and FSRT integer arrays. Only the first two carry WantBonusSpin.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace DorveRo.Network.Models.Games
{
	public class SpinReelRequest
	{
		public SpinReelRequest()
		{
		}
		public PaylineWager[] Wagers { get; set; }
		public bool WantBonusSpin { get; set; }
	}

    public class SpinReelRequestCLP
    {
        public SpinReelRequestCLP()
        {
        }
        public long[] CLP { get; set; }
        public bool WantBonusSpin { get; set; }
    }

	public class SpinReelRequestCLPFSRT
	{
		public SpinReelRequestCLPFSRT()
		{
		}
		public int[] SO {get;set;}
		public long[] CLP {get;set;}
		public int[] FSRT { get; set; }
	}
}
