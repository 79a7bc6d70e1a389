/*
 * Holds the wheel bonus's in-play spin data under the wheel-bonus game name from config; a null
 * DTO at construction leaves SpinData null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network.Models.Games.ValraVex;

namespace EvvaRel.Games.ValraVex
{
    public sealed class BonusState : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.BonusState
    {
        public WheelGameInPlayDTO SpinData { get; private set; }
        public BonusState(WheelGameInPlayDTO wheelGameInPlayDto)
        {
            this.Type = ConfigManager.Config.GetGameName("Valravex", CommonConfig.CommonGameTypes.WheelBonus);
            if (wheelGameInPlayDto == null)
            {
                return;
            }
            SpinData = wheelGameInPlayDto;
        }

        public void Update(IDictionary<string, object> dictionary)
        {
            // Round-trips the dictionary through JSON, so its keys must match WheelGameInPlayDTO's
            // JSON names; the old SpinData is replaced, not merged.
            string json = JsonConvert.SerializeObject(dictionary);
            SpinData = JsonConvert.DeserializeObject<WheelGameInPlayDTO>(json);
        }
    }
}
