using EvvaRel.Games.Garvetra.Common;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	/// <summary>
	/// Uses GarvetraPayLine behaviour unchanged.
	/// </summary>
	public class LionFestivalPayLine : GarvetraPayLine
	{
	}
}
