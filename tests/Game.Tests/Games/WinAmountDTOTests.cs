using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// Win amounts in the games' state payloads, read as Transaction.GetResponse reads them: chip sums past the int
	/// range load as they came.
	/// </summary>
	public class WinAmountDTOTests
	{
		[Theory]
		[InlineData(typeof(global::DorveRo.Network.Models.Games.VALRALIN.ClientFreeSpinState), "AmountWonInBatchSoFar")]
		[InlineData(typeof(global::DorveRo.Network.Models.Games.VALRALIN.GameOverDTO), "GameOverMoney")]
		[InlineData(typeof(global::DorveRo.Network.Models.Games.ValraVex.ClientFreeSpinState), "AmountWonInBatchSoFar")]
		[InlineData(typeof(global::DorveRo.Network.Models.Games.MirageWildlife.ClientFreeSpinStateDTO), "AmountWonInBatchSoFar")]
		public void AWinPastTheIntRangeLoads(Type dto, string field)
		{
			object loaded = JObject.Parse("{\"" + field + "\":3000000000}").ToObject(dto);

			Assert.Equal(3000000000L, Convert.ToInt64(dto.GetProperty(field).GetValue(loaded)));
		}
	}
}
