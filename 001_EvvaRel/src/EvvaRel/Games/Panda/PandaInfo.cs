/*
 * Adds nothing to FSChoiceInfo; it only gives the Panda game its own type.
 */
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda
{
	public class PandaInfo : FSChoiceInfo
	{
	}
}
