/*
 * Groups player services behind one facade: a preferences adapter and a progress manager that
 * exposes the current promo list.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;

namespace DorveRo.DI.Utils
{
	public interface IPlayerUtilityFacade
	{
		IPlayerPrefsAdapter PlayerPrefs { get; }
		IPlayerProgressManager PlayerProgress { get; }
	}

	public interface IPlayerProgressManager
    {
		List<DorveRo.Network.Models.Promo> promos { get; }
	}
}
