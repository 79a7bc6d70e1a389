/*
 * Builds a game-specific spin result. Static helpers prepare the base class's builder and its
 * single instant-free-spins component before the constructor body runs. The body then converts any
 * balance-of-fortune entries into BalanceOfFortuneAvailable objects.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
  public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
  {
    public BalanceOfFortuneAvailable[] BOFA;

    // MyVegas specific model
    public SpinResult(ReelSpinDTO reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
    {
      if (reelSpinDto == null)
      {
        Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO), this.GetType()));
        return;
      }

      if (reelSpinDto.BalanceOfFortuneAvailable != null)
      {
        // Keeps the source order and length and maps null entries to null slots. When the DTO list
        // is null, BOFA stays null.
        this.BOFA = reelSpinDto.BalanceOfFortuneAvailable.Select(entry => (entry == null) ? null : new BalanceOfFortuneAvailable(entry)).ToArray();
      }
    }

    /// <summary>
    /// Static because it is called from the constructor initializer, and it returns a fresh list on
    /// each call.
    /// </summary>
    private static List<ISlotsModelComponent> GetBonusComponents()
    {
      return new List<ISlotsModelComponent> { new InstantFreeSpinsSpinResult() };
    }

    private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
    {
      SpinResultBuilder builder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);

      if (reelSpinDto.ReelSpinEvents != null)
      {
        // Each event goes through Newtonsoft serialization and then JSONWrapper deserialization to
        // become a dictionary. A null entry, or a result that is not a dictionary, becomes null in
        // the list.
        builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => (entry == null) ? null : JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NewtonsoftJSON) as IDictionary<string, object>).ToList());
      }

      if (reelSpinDto.Progressive != null)
      {
        builder.SetProgressives(reelSpinDto.Progressive.Select(entry => (entry == null) ? null : JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NewtonsoftJSON) as IDictionary<string, object>).ToList());
      }

      return builder;
    }

  }
}
