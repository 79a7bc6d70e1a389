/*
 * Lists the double-XP states: disabled, waiting for purchase, running, and ended.
 */
using DorveRo.Network;

namespace DorveRo.Meta.DoubleXP
{
	public enum ActiveStates
	{
		Disabled,
		WaitingForPurchase,
		Running,
		Ended2XPActive
	}
}
