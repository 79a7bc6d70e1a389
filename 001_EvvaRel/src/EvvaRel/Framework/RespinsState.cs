/*
 * Model components for two bonus features, Respins and SpinTilWin, each with a state class and a
 * spin-result class. The state classes report a name and themselves as data, but they read nothing
 * and change no state. The spin-result classes parse the server's trigger entry into a single
 * package, and HasTriggered reports whether one was found. RespinsSpinResult also derives a step
 * count from the row indices of the trigger positions.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using Newtonsoft.Json;

namespace EvvaRel.Framework
{
    /*
    Used to handle model data in the Base Game only
    */
    public class RespinsState : ISlotsModelComponent, ISlotsStateComponent
    {
        /// <summary>
        /// Component key, the same as in RespinsSpinResult.
        /// </summary>
        public string GetName() { return "Respins"; }

        public object GetData() { return this; }
        
        /// <summary>
        /// Only logs, and the state is left unchanged.
        /// </summary>
        public void ApplyState( ISpinResult stateModifier, State slotsState )
        {
            Trace.TraceInformation("ApplyState in RespinsModel");
        }
        
        public void FromDictionary( IDictionary<string, object> dictionary ) { }
    }

    /*
    Used to handle trigger results from the server. This RespinsSpinResult class reads the Respins component of the spin result,
    which carries the trigger result. This class should be used to handle results from the server in either the base game or bonus game.
    */
    public class RespinsSpinResult : SlotsBonusComponent
    {
        [JsonPropertyAttribute]
        public RespinPackage RespinsTriggerInstant { get; private set; }

        public override string GetName() 
        {
            return "Respins"; 
        }

        public override object GetData() 
        {
            return this; 
        }

        /// <summary>
        /// Sums RowIndex + 1 over LeftMost and all Others. LeftMost at row 2 with Others at rows 0
        /// and 1 gives 3 + 1 + 2 = 6. Call only when HasTriggered is true, because
        /// RespinsTriggerInstant is dereferenced.
        /// </summary>
        public int GetSteps()
        {
            int result = 0;
            if (RespinsTriggerInstant.Others != null)
            {
                result = RespinsTriggerInstant.Others.Select(x => x.RowIndex + 1).Sum();
            }

            return RespinsTriggerInstant.LeftMost.RowIndex + 1 + result;
        }

        /// <summary>
        /// Returns the non-leftmost positions as stored, which may be null.
        /// </summary>
        public JackPositionType[] GetRemaining()
        {
            return RespinsTriggerInstant.Others;
        }

        public override bool HasTriggered()
        {
            return RespinsTriggerInstant != null;
        }

        public override void FromDictionary( IDictionary<string, object> dictionary )
        {
            // Round-trips the RespinTriggerInstant entry through JSON text so Json.NET can build
            // typed RespinPackage objects.
            string respinsArrayStr = JsonConvert.SerializeObject(dictionary.GetEnumerable("RespinTriggerInstant"));
            if(string.IsNullOrEmpty(respinsArrayStr))
            {
				return;
			}	
            RespinPackage[] respinsResults = JsonConvert.DeserializeObject<RespinPackage[]>( respinsArrayStr );
			// Any length other than one sets the property to null, so HasTriggered is false. A
			// null result from deserialization leaves the property unchanged.
			if (respinsResults != null)
			{
                //Respins will always return an array of 1. Grab it out of the array.
				RespinsTriggerInstant = respinsResults.Length == 1 ? respinsResults[0] : null;
			}
        }
    }

	/// <summary>
	/// State half of SpinTilWin: it reads no data, and ApplyState changes nothing.
	/// </summary>
	public class SpinTilWinState : ISlotsModelComponent, ISlotsStateComponent {
		public string GetName() { return "SpinTilWin"; }

		public object GetData() { return this; }
		
		public void ApplyState( ISpinResult stateModifier, State slotsState )
		{
			
		}
		
		public void FromDictionary( IDictionary<string, object> dictionary ) { }
	}


    public class SpinTilWinSpinResult : SlotsBonusComponent
    {
				[JsonPropertyAttribute]
        public SpinTilWinPackage SpinTilWinTriggerInstant { get; private set; }

        public override string GetName() 
        {
            return "SpinTilWin"; 
        }

        public override object GetData() 
        {
            return this; 
        }

        public override bool HasTriggered()
        {
			return SpinTilWinTriggerInstant != null;
        }

        /// <summary>
        /// Builds one package per entry under SpinTilWinTriggered. Only exactly one entry counts as
        /// a trigger, and otherwise the property becomes null.
        /// </summary>
        public override void FromDictionary( IDictionary<string, object> dictionary )
        {
			//Create an array of 1
			SpinTilWinPackage[] spinTilWinHolders = dictionary.GetEnumerable("SpinTilWinTriggered").Select(x => new SpinTilWinPackage((IDictionary<string, object>) x)).ToArray();
			SpinTilWinTriggerInstant = spinTilWinHolders.Length == 1 ? spinTilWinHolders[0] : null;
        }        
    }
}
