/*
 * Abstract base for a slot spin's bonus components: subclasses report whether their bonus
 * triggered, give a name and data, and parse themselves from a dictionary.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents
{
    public abstract class SlotsBonusComponent : ISlotsModelComponent
    {
        /// <summary>
        /// Set only by the two-argument constructor and null after the parameterless one.
        /// </summary>
        protected System.Action<string, IDictionary<string, object>> ActivateAndInitBonus;
        /// <summary>
        /// Stays empty unless the two-argument constructor sets it.
        /// </summary>
        protected string GameName = string.Empty;

        public SlotsBonusComponent()
        {
        }

        public SlotsBonusComponent(string gameName, System.Action<string, IDictionary<string, object>> activateAndInitBonus)
        {
            GameName = gameName;
            ActivateAndInitBonus = activateAndInitBonus;
        }

        public abstract bool HasTriggered();

        public abstract string GetName();

        public abstract object GetData();
  
        public abstract void FromDictionary(IDictionary<string, object> dictionary);
    }
}
