/*
 * Declares a slot spin result: common data, total payout, a jagged array of reel symbol indices, a
 * common-event flag and bonus components. getComponent gives typed lookup of a component.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network.Models;


namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	public interface ISpinResult
	{
		Common Common { get; }
		long TotalPayout { get; }
		int[][] ReelsBySymbolIndex { get; }
		long[] PLW { get; }
		bool ShouldTriggerCommonEvents { get; }
		IList<ISlotsModelComponent> BonusComponents { get; }

		T getComponent<T>() where T : ISlotsModelComponent;
	}
}
