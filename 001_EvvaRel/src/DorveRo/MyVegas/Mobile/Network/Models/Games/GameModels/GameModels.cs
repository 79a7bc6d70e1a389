/*
 * Base types that turn server JSON into game models. State and MetaData each accept an
 * already-parsed JSON object, cast it to a string-keyed dictionary in FromJson, and pass it to a
 * protected virtual FromDictionary that is empty here, so subclasses do the reading. MetaData adds
 * abstract payline getters, a GameToLaunch name and a named-state lookup that by default ignores
 * SetState and returns null. PaylineDisplayConfig is a fixed set of four grid and paging numbers,
 * exposed through the read-only IPaylineDisplayConfig.
 */
using DorveRo.Network.Models;
using DorveRo.Network;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels
{
    public interface IGameModelsState
    {
        void FromJson(object parsedJson);
    }
    
    public class State : IJsonParser, IGameModelsState
    {
        public State()
        {
        }

        public void FromJson(object parsedJson)
        {
            // The cast throws InvalidCastException for anything other than a
            // Dictionary<string,object>, even another IDictionary. A null passes through as null.
            FromDictionary((Dictionary <string,object> )parsedJson);
        }
        
        /// <summary>
        /// Empty hook that subclasses override to read their own fields.
        /// </summary>
        protected virtual void FromDictionary(IDictionary<string, object> dictionary)
        {
        }
    }


    public abstract class MetaData : IJsonParser, IGameModelsMetaData
    {
        public abstract IPaylineDisplayConfig GetPaylineDisplayConfig();
        public abstract List<List<int>> GetSlotPaylines();

		public MetaData()
        {}


        public MetaData(string gameToLaunch)
        {
            GameToLaunch = gameToLaunch;         
        }

		/// <summary>
		/// FromDictionary is virtual and called from here, so a subclass override runs before that
		/// subclass's constructor body. It can rely on field initializers but not on anything that
		/// body sets.
		/// </summary>
		public MetaData(IDictionary<string, object> dictionary)
        {
            FromDictionary(dictionary);
		}
        
        [JsonProperty]
        public string GameToLaunch { get; set; }

        /// <summary>
        /// Only subclasses can assign Common, so it stays null until one does.
        /// </summary>
        public Common Common { get; protected set; }

        /// <summary>
        /// The default ignores the new state, and GetState returns null for any name, so games
        /// without named states need not override either.
        /// </summary>
        public virtual void SetState(IGameModelsState newState)
        {}

        public virtual IGameModelsState GetState(string stateName)
        {
            return null;
        }

		/// <summary>
		/// Same cast and hand-off as State.FromJson.
		/// </summary>
		public void FromJson(object parsedJson)
		{
			FromDictionary((Dictionary<string,object>) parsedJson);
		}

        protected virtual void FromDictionary(IDictionary<string, object> dictionary)
        {
        }
	}

    public class PaylineDisplayConfig : IPaylineDisplayConfig
    {
        /// <summary>
        /// Stores the four values as given, with no range checks. For example, (3, 5, 10, 25)
        /// yields rows 3, columns 5, paylinesPerPage 10 and totalPaylines 25.
        /// </summary>
        public PaylineDisplayConfig(int r, int c, int payPerPage, int tPaylines) {
            rows = r;
            columns = c;
            paylinesPerPage = payPerPage;
            totalPaylines = tPaylines;
        }

        /// <summary>
        /// Private setters keep the values fixed for outside callers, while JsonProperty still
        /// marks them for Json.NET.
        /// </summary>
        [JsonProperty]
        public int rows { get; private set; }
        [JsonProperty]
        public int columns { get; private set; }
        [JsonProperty]
        public int paylinesPerPage { get; private set; }
        [JsonProperty]
        public int totalPaylines { get; private set; }
    }
}

/// <summary>
/// What the game managers and game controllers hold of a game's metadata; it and the payline
/// layout it hands out stand outside the namespace because they reach them from the global
/// namespace and from every game's.
/// </summary>
public interface IGameModelsMetaData
{
    string GameToLaunch { get; set; }
    DorveRo.Network.Models.Common Common { get; }
    IPaylineDisplayConfig GetPaylineDisplayConfig();
    List<List<int>> GetSlotPaylines();
    void SetState(IGameModelsState newState);
    IGameModelsState GetState(string stateName);
	void FromJson(object parsedJson);
}

/// <summary>
/// Read-only view of the grid and paging numbers that GetPaylineDisplayConfig hands out.
/// </summary>
public interface IPaylineDisplayConfig
{
    int rows { get; }
    int columns { get; }
    int paylinesPerPage { get; }
    int totalPaylines { get; }
}
