/*
 * Marks a free-spin choice button for this game, adding no members to FSChoiceInfo.
 */
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
	public class MirageWildlifeInfo : FSChoiceInfo
	{
	}
}
