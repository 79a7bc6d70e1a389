/*
 * Carries spin-til-win state, built either from a SpinTilWinStateDTO or from a parsed dictionary.
 * On both paths, any value not supplied keeps its default of 0, null or false. The JsonProperty
 * attributes let Json.NET write the properties and set them through their private setters.
 */
namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	using System.Diagnostics;
	using Newtonsoft.Json;
	using DorveRo.Network;
	using System.Collections.Generic;
	using System.Linq;
	using DorveRo.Network.Models.Games.Galba;

	/// <summary>
	/// Defines the <see cref="SpinTilWinPackage" />
	/// </summary>
	public class SpinTilWinPackage
    {
	    public SpinTilWinPackage(SpinTilWinStateDTO spinTilWinStateDto)
	    {
			// A null DTO only logs a trace warning and returns, so every property keeps its
			// default instead of an exception being thrown.
			if (spinTilWinStateDto == null)
			{
				Trace.TraceWarning(
					$"DataContract {typeof(SpinTilWinStateDTO)} should not be null when constructing {GetType()}");
				return;
			}
			
	    	TriggeringReelIndex = spinTilWinStateDto.TriggeringReelIndex;
	    	SampleCompliantFreeSpinWagers = spinTilWinStateDto.SampleCompliantFreeSpinWagers;
	    	NumSpinsSoFar = spinTilWinStateDto.NumSpinsSoFar;
			FromFreeSpins = spinTilWinStateDto.FromFreeSpins;
	    }
	    
	    public SpinTilWinPackage(IDictionary<string, object> dictionary)
	    {
		    // Each key is optional and read on its own, so a partial dictionary gives a partly
		    // filled package.
		    var key = "TriggeringReelIndex";
		    if (dictionary.ContainsKey(key))
		    {
			    TriggeringReelIndex = dictionary.GetInt(key);
		    }
		    
		    key = "SampleCompliantFreeSpinWagers";
		    if (dictionary.ContainsKey(key))
		    {
			    SampleCompliantFreeSpinWagers = dictionary.GetEnumerable(key).Select(x => x.AsLong()).ToArray();
		    }
		    
		    key = "FromFreeSpins";
		    if (dictionary.ContainsKey(key))
		    {
			    FromFreeSpins = dictionary.GetBool(key);
		    }
		    
		    key = "NumSpinsSoFar";
		    if (dictionary.ContainsKey(key))
		    {
			    NumSpinsSoFar = dictionary.GetInt(key);
		    }
	    }

		[JsonProperty]
		public int TriggeringReelIndex { get; private set; }
		
		[JsonProperty]
		public long[] SampleCompliantFreeSpinWagers { get; private set; }

		[JsonProperty]
		public int NumSpinsSoFar { get; private set; }
		
		[JsonProperty]
		public bool FromFreeSpins { get; private set; }
	}
}
