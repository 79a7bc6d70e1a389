using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Controllers;
using DorveRo.Network.DtoExtensions;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games;

namespace GameEngine2
{
	/// <summary>
	/// Network metadata for this slot game; deserializing it also registers the result as the
	/// app-wide metadata.
	/// </summary>
	public class NetworkModel : MetaData {

		// The Slots State
		public State SlotsState { get; private set; }

		/// <summary>
		/// Shared by all instances, so every game using this model gets the same payline display
		/// settings.
		/// </summary>
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(4, 5, 30, 40);
		public NetworkModel() { }
		public NetworkModel(IDictionary<string, object> dictionary) : base(dictionary) { }


		protected override void FromDictionary(IDictionary<string, object> dictionary)
		{
			// Requires GameModel.GameConfiguration to be loaded already, otherwise this throws
			// during deserialization.
			string endpointKey = GameEngine2.GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;;

			GameToLaunch = ConfigManager.Config.GetGameName(endpointKey, CommonConfig.CommonGameTypes.Slots);

			Common = new DorveRo.Network.Models.Common().UpdateFromDictionary(dictionary.GetObjectDictionary("Common"));
			SlotsState = new State(dictionary);

			// Runs on every deserialization, replacing whatever metadata was registered before.
			GameManager.GetInstance().SetMetaData(this);
		}

		/// <summary>
		/// GameModelsState setter that sets the respective game model state
		/// for example (this.SlotsState = state)
		/// </summary>
		/// <param name="newState">New state.</param>
		public override void SetState(IGameModelsState newState)
		{
			// Any other state type is ignored without an error, and SlotsState keeps its old
			// value.
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (State)newState;
			}
		}
		
		/// <summary>
		/// Getter to retreive state metadata using a hard coded state name string
		/// Use this method if you're not initializing resources to avoid circular dependencies
		/// </summary>
		/// <returns>The state.</returns>
		/// <param name="stateName">State name.</param>
		public override IGameModelsState GetState(string stateName)
		{
			// Only "SlotsState" resolves; any other name, including differently cased ones,
			// returns null.
			switch (stateName)
			{
			case "SlotsState":
				return SlotsState;
			default:
				return null;
			}
		}

		public DorveRo.Network.Models.Common GetCommonObject()
		{
			return Common;
		}

		public override IPaylineDisplayConfig GetPaylineDisplayConfig()
		{
			return paylinesConfig;
		}

		public override List<List<int>> GetSlotPaylines()
		{
			return null;
		}

		/// <summary>
		/// Slots state model.
		/// </summary>
		public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
		{
			public State() : base()	{	Init();	}
			public State(IDictionary<string, object> dictionary) : base(dictionary) { Init(); FromDictionary(dictionary); }
			
			public void Init()	{	}
			public void AddToSymbolsAtIndexPosition(String symbolName)
			{
				// Keeps names unique, so a symbol's index never changes once added; the padding
				// code depends on IndexOf being stable.
				if (!SymbolsAtIndexPosition.Contains(symbolName))
				{
					SymbolsAtIndexPosition.Add(symbolName);
				}
			}

		}
	}
}
