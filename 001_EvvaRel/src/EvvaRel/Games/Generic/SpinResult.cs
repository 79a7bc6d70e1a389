/*
 * Turns three game-specific reel-spin DTO types into the shared slot spin-result model. Each
 * constructor passes its DTO to the matching GetSpinResultBuilder overload and also passes a fresh
 * list of bonus components from GetBonusComponents. Each builder overload takes the common data,
 * reel index, symbol-indexed reels and PLW from the DTO, then converts reel-spin events and
 * progressives into string-keyed dictionaries with a JSON round trip. GetBonusComponents reads the
 * game ID from the game manager's metadata, so that metadata must be set before any spin result is
 * built.
 */
using System.Linq;

namespace EvvaRel.Games.Generic
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        /// <summary>
        /// The DTO's static type picks which builder overload runs, so each DTO type needs its own
        /// constructor and overload.
        /// </summary>
        public SpinResult(DorveRo.Network.Models.Games.Luxor.ReelSpinDTO reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        }

        public SpinResult(DorveRo.Network.Models.Games.MonsterManiacs.ReelSpinDTO reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        }

        public SpinResult(DorveRo.Network.Models.Games.PiratesCove.ReelSpinDTO reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        }

        /// <summary>
        /// Each call returns a new list of four components. The three trigger components get the
        /// current game ID and the same ActivateAndInitBonus callback.
        /// </summary>
        private static System.Collections.Generic.List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent> GetBonusComponents()
        {
            // The direct cast throws InvalidCastException if the stored metadata is not a MetaData
            // instance.
            var gameId = ((MetaData)GameManager.GetInstance().GetMetaData()).gameID;
            return new System.Collections.Generic.List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent>
            {
                new EvvaRel.Framework.AccumulatedFreeSpinsSpinResult(),
                new EvvaRel.Framework.PickBonusTriggeredComponent(gameId, BonusModelUpdater.ActivateAndInitBonus),
                new EvvaRel.Framework.WheelBonusTriggeredComponent(gameId, BonusModelUpdater.ActivateAndInitBonus),
                new RingBonusTriggeredComponent (gameId, BonusModelUpdater.ActivateAndInitBonus)
            };
        }


        private static DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder GetSpinResultBuilder(
            DorveRo.Network.Models.Games.Luxor.ReelSpinDTO reelSpinDto)
        {
            // The DTO itself is passed as the last argument, in addition to the fields taken from
            // it.
            var spinResultBuilder = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder(reelSpinDto.Common,
                reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            // When the event list is null, SetReelSpinEvents is never called, so the builder keeps
            // whatever it holds by default.
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each entry is serialized with Newtonsoft and read back through the wrapper. The
                // as cast gives null when the result is not an IDictionary<string, object>, and
                // null entries stay null. The output therefore has the same length and order as
                // the input: entries [a, null, b] become [dictA, null, dictB].
                spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            // Progressives go through the same null check and per-entry JSON round trip as the
            // events.
            if (reelSpinDto.Progressive != null)
            {
                spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            // The builder is returned unbuilt and goes straight to the base constructor.
            return spinResultBuilder;
        }

        private static DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder GetSpinResultBuilder(
            DorveRo.Network.Models.Games.MonsterManiacs.ReelSpinDTO reelSpinDto)
        {
            // Builds the builder in the same way as the first overload, using this DTO type's
            // fields of the same names.
            var spinResultBuilder = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder(reelSpinDto.Common,
            reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // The events conversion keeps each null entry in its place and uses the same
                // as-cast rule as the first overload.
                spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            if (reelSpinDto.Progressive != null)
            {
                spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            return spinResultBuilder;
        }

        private static DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder GetSpinResultBuilder(
            DorveRo.Network.Models.Games.PiratesCove.ReelSpinDTO reelSpinDto)
        {
            // Same construction as the other two overloads; any change to the conversion steps has
            // to be repeated in all three.
            var spinResultBuilder = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder(reelSpinDto.Common,
            reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            if (reelSpinDto.ReelSpinEvents != null)
            {
                spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            if (reelSpinDto.Progressive != null)
            {
                // A null Progressive list leaves progressives unset; a null entry inside the list
                // stays a null entry.
                spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            DorveRo.Network.JSONWrapper.JSONLibrary.NewtonSoft) as
                            System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            return spinResultBuilder;
        }
    }
}
