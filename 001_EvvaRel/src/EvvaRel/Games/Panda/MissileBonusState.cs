/*
 * Holds the Panda missile bonus state. The constructor always sets Type to the configured missile
 * bonus name. With no DTO it leaves every other field at its default. Otherwise it round-trips the
 * DTO through Json.NET and the JSON_FX wrapper into a dictionary and hands that to Update. Update
 * rebuilds the wave grid and copies the counters, and hasBeenHandled drops the waves once used.
 */
namespace EvvaRel.Games.Panda
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Newtonsoft.Json;
  using DorveRo.Network;
  using DorveRo.Network.Models.Games.Panda;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

  public sealed class MissileBonusState : BonusState
  {
    #region regular-values

    public int MoneyRemaining;

    public int ConsolationOriginal;

    public int ConsolationRemaining;

    #endregion

    #region complex-values

    public MissileBomb[][] Waves;

    #endregion

    public MissileBonusState(MissileBonusDTO missileBonusDto)
    {
      Type = ConfigManager.Config.GetGameName("Panda", CommonConfig.CommonGameTypes.MissileBonus);
      if (missileBonusDto == null)
      {
        return;
      }
      Update(JSONWrapper.Deserialize(JsonConvert.SerializeObject(missileBonusDto), JSONWrapper.JSONLibrary.JSON_FX) as IDictionary<string, object>);
    }

    /// <summary>
    /// Update this object with the data coming from the server for missile bonus
    /// </summary>
    /// <param name="dictionary"> The dictionary of values converted from Json.</param>
    public void Update(IDictionary<string, object> dictionary)
    {
      // Only keys present in the dictionary are applied, so a missing key keeps its earlier value.
      // Waves, however, is replaced whole whenever FutureWaves arrives.
      if (dictionary.ContainsKey("FutureWaves"))
      {
        var index = 0;
        var waveDisplays = dictionary.GetEnumerable("FutureWaves").ToArray();
        Waves = new MissileBomb[(waveDisplays).Count()][];
        //Loop through the waves
        foreach (IDictionary<string, object> wave in waveDisplays)
        {
          var drops = wave.GetEnumerable("Drops").ToArray();
          Waves[index] = new MissileBomb[drops.Count()];
          var inner = 0;
          // Each drop is a list whose first element is a [type, credits] pair. For example, [[2,
          // 500]] becomes MissileBomb(2, 500). An empty drop becomes type 3 with credits -1.
          foreach (List<object> drop in drops)
          {
            int type;
            int credits;
            if (drop.Count > 0)
            {
              var pair = drop[0] as List<object>;
              type = pair[0].AsInt();
              credits = pair[1].AsInt();
            }
            else
            {

              type = 3;
              credits = -1;
            }
            Waves[index][inner] = new MissileBomb(type, credits);
            inner++;
          }
          index++;
        }
      }
      // The PriorWaves key is checked but its data is not read.
      if (dictionary.ContainsKey("PriorWaves"))
      {
      }
      if (dictionary.ContainsKey("ConsolationOriginal"))
      {
        ConsolationOriginal = Convert.ToInt32(dictionary["ConsolationOriginal"]);
      }
      if (dictionary.ContainsKey("ConsolationRemaining"))
      {
        ConsolationRemaining = Convert.ToInt32(dictionary["ConsolationRemaining"]);
      }
      if (dictionary.ContainsKey("MoneyRemaining"))
      {
        MoneyRemaining = Convert.ToInt32(dictionary["MoneyRemaining"]);
      }
    }

    public void hasBeenHandled()
    {
      // Clears only the waves; the money and consolation counters keep their values.
      Waves = null;
    }
    
    public class MissileBomb
    {
      public int Type;
      public int Credits;

      public MissileBomb()
      {
      }

      public MissileBomb(int type, int credits)
      {
        Type = type;
        Credits = credits;
      }
    }
  }
}
