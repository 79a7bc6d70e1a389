namespace EvvaRel.Games.ForbiddenSeven
{
	/// <summary>
	/// Game model of this machine: Evmelor's four-row, forty-line model, built from the server's
	/// game state (DorveRo.Network.Models.Games.Claudius.GameStateDTO, the same fields as Evmelor's).
	/// </summary>
	public class MetaData : Evmelor.MetaData
	{
		public MetaData(DorveRo.Network.Models.Games.Claudius.GameStateDTO gameStateDto)
			: base(gameStateDto == null ? null : new DorveRo.Network.Models.Games.Evmelor.GameStateDTO
			{
				Common = gameStateDto.Common,
				SymbolsAtIndexPosition = gameStateDto.SymbolsAtIndexPosition,
				ValidPaylineWagers = gameStateDto.ValidPaylineWagers,
				ReelsBySymbolIndex = gameStateDto.ReelsBySymbolIndex,
				FreeSpinState = gameStateDto.FreeSpinState,
				WinCelebrationThresholds = gameStateDto.WinCelebrationThresholds
			}, "ForbiddenSeven")
		{
		}
	}
}
