/*
 * Gives singleton access to a slots-specific PersistentPlayerPrefsManager subclass and defines one
 * string constant.
 */
using UnityEngine;
using DorveRo.Network;

public class SlotsPersistentPlayerPrefsManager : PersistentPlayerPrefsManager
{
	public const string CADDYSHAQ_INSTANTWIN = "CaddyShaq_InstantWin";

  /// <summary>
  /// Accesses the singleton SlotsPersistentPlayerPrefsManager instance.
  /// </summary>
  /// <returns>The SlotsPersistentPlayerPrefsManager instance.</returns>
  public new static SlotsPersistentPlayerPrefsManager GetInstance()
	{
    // Passes the inherited instance field, so this accessor and the base class's accessor read the
    // same singleton slot.
    return Manager.GetInstance<SlotsPersistentPlayerPrefsManager, PersistentPlayerPrefsManager>( ref instance );
	}
}
