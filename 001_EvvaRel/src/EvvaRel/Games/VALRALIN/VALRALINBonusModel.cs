/*
 * Models the VALRALIN song bonus for the slots network layer. SongBonusState holds the song id
 * that the bonus transition reads. The two components parse a spin response dictionary. The
 * in-progress one looks for a SongGameInPlay entry and the triggered one for SongGameTriggered.
 * Each keeps the first element as a string-keyed dictionary, which makes HasTriggered true. Only
 * the triggered component also calls its activation callback with the configured bonus name and
 * that dictionary.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.VALRALIN;
using System.Linq;

namespace EvvaRel.Games.VALRALIN
{
    public sealed class SongBonusState : BonusState
    {
        public int SongID { get; private set; }

        public SongBonusState(SongGameInPlayDTO songGameInPlayDto)
        {
            // Type is set from config even when the DTO is null, in which case SongID stays 0.
            Type = ConfigManager.Config.GetGameName("Valralin", CommonConfig.CommonGameTypes.SongBonus);
            if (songGameInPlayDto == null)
            {
                return;
            }
            SongID = songGameInPlayDto.SongID;
        }

        public void Update(IDictionary<string, object> dictionary)
        {
            // Overwrites SongID from the dictionary's "SongID" entry.
            SongID = dictionary.GetInt("SongID");
        }
    }

    public class SongBonusInProgressComponent : SlotsBonusComponent
    {
        public SongBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) 
            : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.SongBonus);
        }

        public override object GetData()
        {
            return bonusState;
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        /// <summary>
        /// If the key is missing, or its array is empty, the method returns without clearing state
        /// from an earlier call.
        /// </summary>
        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            object[] songBonus;
            if (dictionary.ContainsKey("SongGameInPlay"))
            {
                songBonus = dictionary.GetEnumerable("SongGameInPlay").ToArray();
            }
            else if (dictionary.ContainsKey("SongGameInPlay"))
            {
                songBonus = dictionary.GetEnumerable("SongGameInPlay").ToArray();
            }
            else
            {
                return;
            }

            // Only the first element of the array is used.
            if (songBonus.Length > 0)
            {
                bonusState = songBonus[0].AsObjectDictionary();
            }
        }

        /// <summary>
        /// Stays null until a non-empty SongGameInPlay array is parsed; its presence is what
        /// HasTriggered reports and GetData returns.
        /// </summary>
        IDictionary<string, object> bonusState;
    }

    /// <summary>
    /// Parses SongGameTriggered the same way as the in-progress component does its key, and also
    /// starts the bonus.
    /// </summary>
    public class SongBonusTriggeredComponent : SlotsBonusComponent
    {
        public SongBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) 
            : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.SongBonus);
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        public override object GetData()
        {
            return bonusState;
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            object[] songBonus;
            if (dictionary.ContainsKey("SongGameTriggered"))
            {
                songBonus = dictionary.GetEnumerable("SongGameTriggered").ToArray();
            }
            else if (dictionary.ContainsKey("SongGameTriggered"))
            {
                songBonus = dictionary.GetEnumerable("SongGameTriggered").ToArray();
            }
            else
            {
                return;
            }

            if (songBonus.Length > 0)
            {
                bonusState = songBonus[0].AsObjectDictionary();
                // The callback fires on every parse that finds a non-empty array; when SpinResult
                // builds this component, that is BonusModelUpdater.ActivateAndInitBonus, given the
                // configured song-bonus name for "Valralin".
                ActivateAndInitBonus(GetName(), bonusState);
            }
        }

        IDictionary<string, object> bonusState;
    }
}
