/*
 * Models the Evmelor2 dice bonus and keeps it in step with server data. DiceBonusState is built
 * from a DiceGameInPlayDTO, and Update can refresh it from a spin's dictionary; Load derives the
 * running win and multiplier from the past throws. The two slots components each keep the first
 * record under "DiceGameInPlay" or "DiceGameTriggered", and only the triggered one calls its
 * activate callback. BonusModelUpdater is that callback: it reads the registered MetaData from
 * GameManager, updates its DiceBonusState and points GameToLaunch at the bonus, so MetaData must
 * be registered before any bonus is activated.
 */
namespace EvvaRel.Games.EvmelorTwo
{
  using System.Collections.Generic;
  using System.Linq;

  using Newtonsoft.Json;

  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Network;
  using DorveRo.Network.Models.Games.Evmelor2;

  /// <summary>
  /// Every property is set only by Load, and a null DTO leaves all of them as they were.
  /// </summary>
  public sealed class DiceBonusState : BonusState
  {
    public IList<Dictionary<string, object>> futureThrows { get; private set; }

    public int lastMultiplier { get; private set; }

    public decimal moneyLeft { get; private set; }

    public IList<Dictionary<string, object>> pastThrows { get; private set; }

    public int possibleCompletionBonus { get; private set; }

    public long totalWin { get; private set; }

    public long wagerBasis { get; private set; }

    /// <summary>
    /// Type is set before Load, so it exists even for a null DTO; in that case the other properties
    /// keep their defaults, and lastMultiplier is then 0 rather than 1.
    /// </summary>
    public DiceBonusState(DiceGameInPlayDTO diceGameInPlayDto)
    {
      this.Type = ConfigManager.Config.GetGameName("Evmelor2", CommonConfig.CommonGameTypes.DiceBonus);
      this.Load(diceGameInPlayDto);
    }

    /// <summary>
    /// Takes the bonus record as a spin's dictionary holds it: the fields of DiceGameInPlayDTO.
    /// </summary>
    public void Update(IDictionary<string, object> dictionary)
    {
      // Round-tripping through JSON maps the dictionary's keys onto the DTO's members; a null
      // dictionary becomes "null", deserializes to null, and Load then changes nothing.
      this.Load(JsonConvert.DeserializeObject<DiceGameInPlayDTO>(JsonConvert.SerializeObject(dictionary)));
    }

    private void Load(DiceGameInPlayDTO diceGameInPlayDto)
    {
      if (diceGameInPlayDto == null)
      {
        return;
      }
      this.wagerBasis = diceGameInPlayDto.WagerBasis;
      // Each throw is serialized with Newtonsoft and parsed back with JsonFx into a plain
      // dictionary; a result that is not a Dictionary<string, object> becomes a null entry through
      // "as".
      this.futureThrows = diceGameInPlayDto.FutureThrows == null ? null : diceGameInPlayDto.FutureThrows.Select(entry => JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as Dictionary<string, object>).ToList();
      this.pastThrows = diceGameInPlayDto.PastThrows == null ? null : diceGameInPlayDto.PastThrows.Select(entry => JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as Dictionary<string, object>).ToList();
      // Both totals are reset on each Load so they are recomputed from pastThrows rather than
      // added onto the previous update.
      this.totalWin = 0;
      this.lastMultiplier = 1;
      if (this.pastThrows != null)
      {
        // Each past throw needs "PayHere" and "AddMultiplier" keys; for example, throws of (100,
        // true) and (250, false) give totalWin 350 and lastMultiplier 2.
        foreach (var prevThrow in this.pastThrows)
        {
          this.totalWin += long.Parse(prevThrow["PayHere"].ToString());
          this.lastMultiplier += bool.Parse(prevThrow["AddMultiplier"].ToString()) ? 1 : 0;
        }
      }
      // Only the first element is used; a null or empty array gives 0.
      this.possibleCompletionBonus = diceGameInPlayDto.PossibleCompletionBonus == null || diceGameInPlayDto.PossibleCompletionBonus.Length == 0 ? 0 : (int)diceGameInPlayDto.PossibleCompletionBonus[0];
      this.moneyLeft = diceGameInPlayDto.MoneyLeft;
    }
  }

  /// <summary>
  /// Picks up a bonus already in play from the dictionary but, unlike the triggered component, does
  /// not call the activate callback.
  /// </summary>
  public class DiceBonusInProgressComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
  {
    IDictionary<string, object> bonusState;

    public DiceBonusInProgressComponent(string gameName, System.Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
    {
    }

    public override string GetName()
    {
      return ConfigManager.Config.GetGameName(this.GameName, CommonConfig.CommonGameTypes.DiceBonus);
    }

    public override object GetData()
    {
      return this.bonusState;
    }

    public override bool HasTriggered()
    {
      return this.bonusState != null;
    }

    public override void FromDictionary(IDictionary<string, object> dictionary)
    {
      object[] bonusStates;
      // When the key is absent the method returns without clearing a bonusState loaded earlier.
      if (dictionary.ContainsKey("DiceGameInPlay"))
      {
        bonusStates = dictionary.GetEnumerable("DiceGameInPlay").ToArray();
      }
      else
      {
        return;
      }
      // Only the first record is kept, and an empty array leaves bonusState unchanged.
      if (bonusStates.Length > 0)
      {
        this.bonusState = bonusStates[0].AsObjectDictionary();
      }
    }
  }

  public class DiceBonusTriggeredComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
  {
    IDictionary<string, object> bonusState;

    public DiceBonusTriggeredComponent(string gameName, System.Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
    {
    }

    public override string GetName()
    {
      return ConfigManager.Config.GetGameName(this.GameName, CommonConfig.CommonGameTypes.DiceBonus);
    }

    public override bool HasTriggered()
    {
      return this.bonusState != null;
    }

    public override object GetData()
    {
      return this.bonusState;
    }

    public override void FromDictionary(IDictionary<string, object> dictionary)
    {
      // Unlike the in-progress component, this one does not check the key before reading it.
      var bonusStates = dictionary.GetEnumerable("DiceGameTriggered").ToArray();
      if (bonusStates.Length > 0)
      {
        this.bonusState = bonusStates[0].AsObjectDictionary();
        // The name comes from config, and BonusModelUpdater only acts when it lowercases to
        // "evmelor2_dicebonus"; any other name is logged as an error.
        this.ActivateAndInitBonus(this.GetName(), this.bonusState);
      }
    }
  }

  internal static class BonusModelUpdater
  {
    public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
    {
      // The cast requires that the registered metadata be this game's MetaData.
      var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
      switch (bonusGameType.ToLowerInvariant())
      {
        case "evmelor2_dicebonus":
          metaData.DiceBonusState.Update(bonusGameData);
          metaData.GameToLaunch = metaData.DiceBonusState.Type;
          break;
        default:
          System.Diagnostics.Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
          break;
      }
    }
  }
}
