/*
 * Names bar positions top, left, right and bottom, with eNone set to zero.
 */
namespace GameEngine2.Strategies
{
	public enum eBarTypes
	{
		eNone=0,
		eTopBar,
		eLeftBar,
		eRightBar,
		eBottomBar
	}
}
