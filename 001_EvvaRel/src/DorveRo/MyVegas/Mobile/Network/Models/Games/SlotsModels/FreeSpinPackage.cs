/*
 * Builds free spin package models from several game-specific DTOs, from a parsed Json dictionary,
 * or from a client free spin state, copying spin counts, required wager and sample wagers into
 * properties with private setters. Every typed constructor logs a trace warning and returns early
 * on a null source, leaving all properties at their defaults. Assigning
 * SampleCompliantFreeSpinWagers also stores the array's sum in parsedWagers, so the two stay
 * paired unless later code overwrites parsedWagers. FreeSpinSelectResult wraps one
 * FreeSpinPackage, built either from a DTO or, through FromJson, from a dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	/// <summary>
	/// Free spin package.
	/// </summary>
	public class FreeSpinPackage
	{
		/// <summary>
		/// Backing store for SampleCompliantFreeSpinWagers; in this class it is written only
		/// through that property's setter, so parsedWagers is recomputed on each assignment.
		/// </summary>
		private long[] _SampleCompliantFreeSpinWagers;
		
		public FreeSpinPackage(FreeSpinPackageDTO freeSpinPackageDto)
		{
			// A null DTO leaves NumFreeSpins and RequiredWager at 0 and the arrays null, but the
			// object is still created.
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeSpinPackageDTO), GetType()));
				return;
			}
			
			this.NumFreeSpins = freeSpinPackageDto.NumFreeSpins;
			// Goes through the setter, which sums the array, so the DTO must supply a non-null
			// array; LINQ Sum throws ArgumentNullException on null.
			this.SampleCompliantFreeSpinWagers = freeSpinPackageDto.SampleCompliantFreeSpinWagers;
			this.RequiredWager = freeSpinPackageDto.RequiredWager;
		}
		
		public FreeSpinPackage(DorveRo.Network.Models.Games.MirageWildlife.FreeSpinPackageDTO freeSpinPackageDto)
		{
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeSpinPackageDTO), GetType()));
				return;
			}
			
			this.NumFreeSpins = freeSpinPackageDto.NumFreeSpins;
			this.SampleCompliantFreeSpinWagers = freeSpinPackageDto.SampleCompliantFreeSpinWagers;
			this.RequiredWager = freeSpinPackageDto.RequiredWager;
			// Only the MirageWildlife DTO fills SymbolConsideredWild; the other constructors leave
			// it null.
			this.SymbolConsideredWild = freeSpinPackageDto.SymbolConsideredWild;
		}
		
		public FreeSpinPackage(DorveRo.Network.Models.Games.Nero.FreeSpinPackageDTO freeSpinPackageDto)
		{
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeSpinPackageDTO), GetType()));
				return;
			}
			
			this.NumFreeSpins = freeSpinPackageDto.NumFreeSpins;
			this.SampleCompliantFreeSpinWagers = freeSpinPackageDto.SampleCompliantFreeSpinWagers;
			this.RequiredWager = freeSpinPackageDto.RequiredWager;
		}
		
		/// <summary>
		/// Keys are read one by one, so a missing optional key leaves its property at the default;
		/// RequiredWager is the only value read without a presence check.
		/// </summary>
		public FreeSpinPackage(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("NumFreeSpins"))
			{
				this.NumFreeSpins = dictionary.GetInt("NumFreeSpins");
			}
			
			if (dictionary.ContainsKey("PaylineIndexToNumFreeSpins"))
			{
				// Converts the list of lists into an int[][], one inner array per entry.
				this.PayLineIndexToNumFreeSpins = dictionary.GetEnumerable("PaylineIndexToNumFreeSpins").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
				foreach (int[] payLineIndexToNumFreeSpin in this.PayLineIndexToNumFreeSpins)
				{
					// Adds the element at index 1 of each inner array, so every inner array needs
					// at least two entries. Example: NumFreeSpins 3 and [[0,5],[4,2]] give 3 + 5 +
					// 2 = 10.
					this.NumFreeSpins += payLineIndexToNumFreeSpin[1];
				}
			}
			
			// Presence is tested here by a non-null enumerable rather than by ContainsKey as
			// above.
			if (dictionary.GetEnumerable("SampleCompliantFreeSpinWagers") != null)
			{
				this.SampleCompliantFreeSpinWagers = dictionary.GetEnumerable("SampleCompliantFreeSpinWagers").Select(x => x.AsLong()).ToArray();
				
				// The setter has already stored the full sum; this resets it and keeps only the
				// entries at odd indices. Example: [10,1,20,2] first sums to 33, then ends as 1 +
				// 2 = 3.
				this.parsedWagers = 0;
				
				for (int i = 1; i < this.SampleCompliantFreeSpinWagers.Length; i += 2)
				{
					this.parsedWagers += this.SampleCompliantFreeSpinWagers[i];
				}
			}
			
			if (dictionary.GetEnumerable("IndicatorReels") != null)
			{
				this.IndicatorReels = dictionary.GetEnumerable("IndicatorReels").Select(x => x.AsInt()).ToArray();
			}
			
			// Read as an int and widened to the long property.
			this.RequiredWager = dictionary.GetInt("RequiredWager");
			
			if (dictionary.GetEnumerable("PossiblePay") != null)
			{
				this.PossiblePay = dictionary.GetEnumerable("PossiblePay").Select(x => x.AsLong()).ToArray();
			}
		}

		[Newtonsoft.Json.JsonProperty]
		public int NumFreeSpins
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public int[][] PayLineIndexToNumFreeSpins
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public long RequiredWager
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public long[] SampleCompliantFreeSpinWagers
		{ 
			get
			{ 
				return  this._SampleCompliantFreeSpinWagers;
			}
			
			private set
			{ 
				this._SampleCompliantFreeSpinWagers = value;
				// Recomputed on every assignment, so parsedWagers holds the total of the array
				// just assigned; for example, [25,50,100] gives 175.
				this.parsedWagers = this._SampleCompliantFreeSpinWagers.Sum();
			}
		}

		/// <summary>
		/// Serialized alongside the wagers; only the setter above and the dictionary constructor
		/// write it.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public long parsedWagers { get; private set; }

		/// <summary>
		/// The reel position on which the free spin teaser was displayed.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int[] IndicatorReels
		{ 
			get;
			set;
		}

		[Newtonsoft.Json.JsonProperty]
		public string SymbolConsideredWild
		{
			get;
			set;
		}

		[Newtonsoft.Json.JsonProperty]
		public long[] PossiblePay
		{
			get;
			private set;
		}
	}
	
	/// <summary>
	/// Free spin package2.
	/// </summary>
	public class FreeSpinPackage2
	{
		private long[] _SampleCompliantFreeSpinWagers;
		
		public FreeSpinPackage2(FreeSpinPackageDTO freeSpinPackageDto)
		{
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeSpinPackageDTO), GetType()));
				return;
			}
			
			this.NumFreeSpins = freeSpinPackageDto.NumFreeSpins;
			this.SampleCompliantFreeSpinWagers = freeSpinPackageDto.SampleCompliantFreeSpinWagers;
			this.RequiredWager = freeSpinPackageDto.RequiredWager;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FreeSpinPackage2"/> class.
		/// </summary>
		/// <param name="clientFreeSpinState">Client free spin state.</param>
		public FreeSpinPackage2(DorveRo.Network.Models.Games.ValraVex.ClientFreeSpinState clientFreeSpinState)
		{
			if (clientFreeSpinState == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DorveRo.Network.Models.Games.ValraVex.ClientFreeSpinState), GetType()));
				return;
			}
			
			// This source fills NumRemainingFreeSpins rather than NumFreeSpins, which stays 0 for
			// objects built this way.
			this.NumRemainingFreeSpins = clientFreeSpinState.NumRemainingFreeSpins;
			this.RequiredWager = clientFreeSpinState.RequiredWager;
			this.SampleCompliantFreeSpinWagers = clientFreeSpinState.SampleCompliantFreeSpinWagers;
		}

		[Newtonsoft.Json.JsonProperty]
		public int NumRemainingFreeSpins
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public int NumFreeSpins
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public int[][] PayLineIndexToNumFreeSpins
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public long RequiredWager
		{ 
			get;
			private set;
		}

		[Newtonsoft.Json.JsonProperty]
		public long[] SampleCompliantFreeSpinWagers
		{ 
			get
			{ 
				return this._SampleCompliantFreeSpinWagers;
			}
			
			private set
			{ 
				this._SampleCompliantFreeSpinWagers = value;
				this.parsedWagers = this._SampleCompliantFreeSpinWagers.Sum();
			}
		}

		[Newtonsoft.Json.JsonProperty]
		public long parsedWagers { get; private set; }
	}
	
	/// <summary>
	/// Free spin select result.
	/// </summary>
	public class FreeSpinSelectResult : IJsonParser
	{
		public FreeSpinSelectResult()
		{
		}

		public FreeSpinSelectResult(DorveRo.Network.Models.Games.MirageWildlife.FreeSpinPackageDTO freeSpinPackageDto)
		{
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DorveRo.Network.Models.Games.MirageWildlife.FreeSpinPackageDTO), GetType()));
				return;
			}
			
			// A null DTO leaves package null, so readers must check it before use.
			this.package = new FreeSpinPackage(freeSpinPackageDto);
		}
		
		/// <param name="freeSpinPackageDto">
		/// FreeSpinPackageDTO.
		/// </param>
		public FreeSpinSelectResult(FreeSpinPackageDTO freeSpinPackageDto)
		{
			if (freeSpinPackageDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeSpinPackageDTO), GetType()));
				return;
			}
			
			this.package = new FreeSpinPackage(freeSpinPackageDto);
		}

		[Newtonsoft.Json.JsonProperty]
		public FreeSpinPackage package { get; private set; }

		#region Internal Json helper

		public void FromJson(object parsedJson)
		{
			// The cast needs the parsed Json to be a Dictionary<string, object>; any other type
			// throws InvalidCastException. Each call replaces package with a fresh instance.
			IDictionary<string, object> dictionary = (Dictionary<string, object>) parsedJson;
			this.package = new FreeSpinPackage(dictionary);
		}

		#endregion
	}
}
