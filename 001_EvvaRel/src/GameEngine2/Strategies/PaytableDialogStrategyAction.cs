/*
 * Declares a callback type that takes a name and whether something opened.
 */
namespace GameEngine2.Strategies
{
	public delegate void PaytableDialogStrategyAction(string name, bool opened);
}
