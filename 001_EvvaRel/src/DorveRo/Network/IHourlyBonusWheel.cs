/*
 * An hourly bonus response carrying the wheel, its result, a previous-result flag and common data.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
	public interface IHourlyBonusWheel : IModelWithCommon
	{
		Wheel bonusWheel { get; }
		IBonusWheelResult bonusWheelResult { get; }
		bool IsPreviousResult { get; }
		void applyCommon();
	}
}
