/*
 * Lists four assembly-internal win text styles: chips or more picks, each plain or dark.
 */
namespace EvvaRel.Games.Mirage
{
	internal enum CardWinTextType
	{
		Chips,
		MorePicks,
		ChipsDark,
		MorePicksDark
	}
}
