/*
 * Turns the three kinds of reel-spin response (paid spin, free spin and spin-til-win spin) into
 * the framework's slots SpinResult. Each constructor calls the matching static builder overload.
 * That overload copies the shared fields into a SpinResultBuilder, adds the extras its response
 * type carries, and is paired with a fresh list of bonus components. FreeSpinResult and
 * STWSpinResult are thin subclasses that only fix which constructor is used.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Galba;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.Velnonex
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Paid reelSpinDtoPaid) : base(GetSpinResultBuilder(reelSpinDtoPaid), GetBonusComponents())
        {}

        public SpinResult(DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Free reelSpinDtoFree) : base(GetSpinResultBuilder(reelSpinDtoFree), GetBonusComponents())
        {}

        public SpinResult(DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO spinTilWinSpinResultDto) : base(GetSpinResultBuilder(spinTilWinSpinResultDto), GetBonusComponents())
        {}

        /// <summary>
        /// Builds a new list on every call, so each result owns its own component instances. The
        /// order, instant free spins then spin-til-win, is the order in which the spin-complete
        /// handler visits them.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new InstantFreeSpinsSpinResult(), 
                new SpinTilWinSpinResult()
            };
        }

        /// <summary>
        /// Paid spins carry both reel spin events and progressives. Each setter is called only when
        /// its DTO array is non-null.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Paid reelSpinDtoPaid)
        {
            SpinResultBuilder spirResultBuilder = new SpinResultBuilder(
                                                      reelSpinDtoPaid.Common,
                                                      reelSpinDtoPaid.ReelIndex,
                                                      reelSpinDtoPaid.ReelsBySymbolIndex,
                                                      reelSpinDtoPaid.PLW, reelSpinDtoPaid
                                                  );
            if (reelSpinDtoPaid.ReelSpinEvents != null)
            {
                // Each event is serialized with Newtonsoft and parsed back with the SIMPLEJSON
                // library into a dictionary. Null entries stay null, so the list keeps the DTO
                // array's length and positions. A parse result that is not a dictionary becomes
                // null through the 'as' cast.
                spirResultBuilder.SetReelSpinEvents(reelSpinDtoPaid.ReelSpinEvents.Select((entry) => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.SIMPLEJSON) as IDictionary<string, object>).ToList());
            }
            if (reelSpinDtoPaid.Progressive != null)
            {
                spirResultBuilder.SetProgressives(reelSpinDtoPaid.Progressive.Select((entry) => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.SIMPLEJSON) as IDictionary<string, object>).ToList());
            }
            return spirResultBuilder;
        }

        /// <summary>
        /// Free spins convert reel spin events the same way but never set progressives.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Free reelSpinDtoFree)
        {
            SpinResultBuilder spirResultBuilder = new SpinResultBuilder(
                reelSpinDtoFree.Common,
                reelSpinDtoFree.ReelIndex,
                reelSpinDtoFree.ReelsBySymbolIndex,
                reelSpinDtoFree.PLW, reelSpinDtoFree);
            if (reelSpinDtoFree.ReelSpinEvents != null)
            {
                spirResultBuilder.SetReelSpinEvents(reelSpinDtoFree.ReelSpinEvents.Select((entry) => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.SIMPLEJSON) as IDictionary<string, object>).ToList());
            }

            return spirResultBuilder;

        }

        /// <summary>
        /// Spin-til-win results set no events or progressives. Instead they pass the DTO's SpinsEnd
        /// value to the builder.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO spinTilWinSpinResultDto)
        {
            SpinResultBuilder spinResultBuilder =
                new SpinResultBuilder(spinTilWinSpinResultDto.Common,
                                        spinTilWinSpinResultDto.ReelIndex,
                                        spinTilWinSpinResultDto.ReelsBySymbolIndex,
                                        spinTilWinSpinResultDto.PLW,
                                        spinTilWinSpinResultDto);
            spinResultBuilder.SetSpinsToWinEnd(spinTilWinSpinResultDto.SpinsEnd);
            return spinResultBuilder;
        }

    }

    /// <summary>
    /// Separate type for free-spin results, built only from a ReelSpinDTO_Free.
    /// </summary>
    public class FreeSpinResult : SpinResult
    {
        public FreeSpinResult(DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Free reelSpinDtoFree) : base(reelSpinDtoFree)
        {
        }
    }

    /// <summary>
    /// Separate type for spin-til-win results, built only from a SpinTilWinSpinResultDTO.
    /// </summary>
    public class STWSpinResult : SpinResult
    {
        public STWSpinResult(DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO spinTilWinSpinResultDto) : base(spinTilWinSpinResultDto)
        {
        }
    }
}
