using System;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using Newtonsoft.Json;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	/// <summary>
	/// Bonus state.
	/// </summary>
	public class BonusState : State
	{
		#region Members.
		/// <summary>
		/// Gets or sets the state matches dynamic type provided by Mathwork.
		/// </summary>
		[JsonProperty]
		public string Type { get; set; }
		#endregion Members.

		#region Constructors

		/// <summary>
		/// Parameterless constructor so deserializers can create the object and fill Type
		/// afterwards.
		/// </summary>
		public BonusState()
		{	
		}

		/// <summary>
		/// Type is set before FromDictionary, so that method can already see it.
		/// </summary>
		public BonusState(string type, IDictionary<string, object> dictionary)
		{
			this.Type = type;
			this.FromDictionary(dictionary);
		}

		#endregion Constructors
	}
}
