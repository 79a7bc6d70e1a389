namespace EvvaRel.Games.Panda
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
  using DorveRo.Network;

  public class MissileBonusInProgressComponent : SlotsBonusComponent
  {
    private IDictionary<string, object> bonusState;

    public MissileBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
      : base(gameName, activateAndInitBonus)
    { }

    public override string GetName()
    {
      return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.MissileBonus);
    }

    public override object GetData()
    {
      return bonusState;
    }

    public override bool HasTriggered()
    {
      // Triggered only when the server sent a non-empty MissileBonusInProgress list.
      return bonusState != null;
    }

    public override void FromDictionary(IDictionary<string, object> dictionary)
    {
      object[] missileBonusInProgress;
      if (dictionary.ContainsKey("MissileBonusInProgress"))
      {
        missileBonusInProgress = dictionary.GetEnumerable("MissileBonusInProgress").ToArray();
      }
      else
      {
        // This is required while Basic game for this game module EyeCat-5 doesn't exist.
        // Server avoids sending us too much data when it is not required.
        // So, we should not assume we will always need to create a bonus object
        return;
      }
      // An empty list leaves any earlier state in place rather than clearing it.
      if (missileBonusInProgress.Length > 0)
      {
        bonusState = missileBonusInProgress[0].AsObjectDictionary();
      }
    }
  }
}
