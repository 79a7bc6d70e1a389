/*
 * Routes a server bonus-game type to Panda's metadata. A case-insensitive "panda_missilebonus"
 * updates MissileBonusState and sets GameToLaunch to its Type; any other type only logs an error.
 */
namespace EvvaRel.Games.Panda
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

  internal static class BonusModelUpdater
  {
    public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
    {
      var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
      switch (bonusGameType.ToLowerInvariant())
      {
        case "panda_missilebonus":
          metaData.MissileBonusState.Update(bonusGameData);
          metaData.GameToLaunch = metaData.MissileBonusState.Type;
          return;
        default:
          Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
          return;
      }
    }
  }
}
