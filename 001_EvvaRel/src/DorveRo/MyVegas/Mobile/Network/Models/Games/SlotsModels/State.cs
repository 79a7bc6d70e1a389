/*
 * Holds a slot game's client state: the symbol table, the reel layout, the allowed payline wagers,
 * the free-spin, respin and spin-til-win data, the win celebration thresholds and a list of model
 * components. It is filled either from a StateBuilder or through FromDictionary from a parsed
 * key/value map, and in both cases each component then reads that same map. After each spin,
 * ApplySpinResult stores the result, lets state-aware components update, and then uses up one free
 * spin if free spins were active when the result arrived. CheckBonusGame and getComponent search
 * the components by type, in list order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	public class State : GameModels.State
	{
		/// <summary>
		/// Starts with an empty component list, so the component loops run over nothing instead of
		/// hitting a null list.
		/// </summary>
		public State ()
		{
			ModelComponents = new List<ISlotsModelComponent> ();
		}

		/// <summary>
		/// The given component list is kept as the same object, not copied. Components are filled
		/// last so that they read the builder's dictionary after all typed fields are set.
		/// </summary>
		public State (StateBuilder stateBuilder, List<ISlotsModelComponent> modelComponents)
		{
			ModelComponents = modelComponents;

			SymbolsAtIndexPosition = stateBuilder.SymbolsAtIndexPosition;
			ValidPaylineWagers = stateBuilder.ValidPaylineWagers;
			ReelsBySymbolIndex = stateBuilder.ReelsBySymbolIndex;
			FreeSpinState = stateBuilder.FreeSpinState;
			celebrationThreshHolds = stateBuilder.CelebrationThreshHolds;
			SpinResultPaddingBefore = stateBuilder.SpinResultPaddingBefore;
			SpinResultPaddingAfter = stateBuilder.SpinResultPaddingAfter;
			ValidPaylineWagers = stateBuilder.ValidPaylineWagers;
			this.RespinModeState = stateBuilder.RespinModeState;
			SpinTilWinState = stateBuilder.SpinTilWinState;

			foreach (var component in ModelComponents) {
				component.FromDictionary (stateBuilder.Dictionary);
			}
		}

        public State(IDictionary<string, object> dictionary)
        {
            ModelComponents = new List<ISlotsModelComponent>();
        }

		/// <summary>
		/// The methods here only read or change element 0 of this array.
		/// </summary>
		[JsonProperty]
		public FreeSpinState[] FreeSpinState { get; protected set; }

		[JsonProperty]
		public ISpinResult LastSpinResult { get; protected set; }

		[JsonProperty]
		public IList<ISlotsModelComponent> ModelComponents { get; protected set; }

		[JsonProperty]
		public int[][] ReelsBySymbolIndex { get; protected set; }

		[JsonProperty]
		public IList<string> SymbolsAtIndexPosition { get; set; }

		[JsonProperty]
		public long[] ValidPaylineWagers { get; protected set; }

        [JsonProperty]
        public CelebrationThreshHolds[] celebrationThreshHolds { get; protected set; }

        [JsonProperty]
        public int[][] SpinResultPaddingBefore { get; protected set; }

        [JsonProperty]
        public int[][] SpinResultPaddingAfter { get; protected set; }

		[JsonProperty]
		public RespinModeState[] RespinModeState { get; protected set; }

		[JsonProperty]
		public SpinTilWinPackage[] SpinTilWinState { get; protected set; }

		/// <summary>
		/// With no free-spin entry yet, creates a one-element array from the package. Otherwise the
		/// package is merged into the first entry, so later entries are never touched here.
		/// </summary>
		public void ApplyFreeSpinPackageToState (FreeSpinPackage fsp)
        {
            if (FreeSpinState == null || FreeSpinState.Length == 0)
            {
                FreeSpinState = new FreeSpinState[] { new FreeSpinState(fsp) };
            }
            else
            {
                FreeSpinState[0].applyFreeSpinPackage(fsp);
            }
        }

        /// <summary>
        /// Follows the same rule as the overload above, for the second package type.
        /// </summary>
        public void ApplyFreeSpinPackageToState(FreeSpinPackage2 fsp)
        {
            if (FreeSpinState == null || FreeSpinState.Length == 0)
            {
                FreeSpinState = new FreeSpinState[] { new FreeSpinState(fsp) };
            }
            else
            {
                FreeSpinState[0].applyFreeSpinPackage(fsp);
            }
        }

        public virtual void ApplySpinResult (ISpinResult result)
		{
            LastSpinResult = result;
            // Captured before the components run. If a component adds free spins during this
            // result, that spin is not charged against them. For example, 0 remaining at the start
            // and 10 added here leaves the count untouched at 10.
            bool wasInFreeSpinModeOnStartOfThisResult = FreeSpinState != null && FreeSpinState.Length > 0 && FreeSpinState[0].NumRemainingFreeSpins > 0;

			foreach (var component in ModelComponents) {
				// Only components that also implement ISlotsStateComponent receive the result; the
				// others are left as they are.
				if (component as ISlotsStateComponent != null) {
					(component as ISlotsStateComponent).ApplyState (result, this);
				}
			}

			// Applies a delta of -1 to the first entry. If its remaining count then reads 0, the
			// whole array is set to null, which HasFreeSpinActive reports as inactive.
			if (wasInFreeSpinModeOnStartOfThisResult) {
				FreeSpinState [0].applyFreeSpinDelta (-1);

                if (FreeSpinState[0].NumRemainingFreeSpins == 0)
                {
                    FreeSpinState = null;
                }
            }
        }

        /// <summary>
        /// Passes only the first triggered bonus component, in list order, to the callback and then
        /// returns, so at most one bonus starts per call. If none has triggered, the callback is
        /// not called.
        /// </summary>
        public void CheckBonusGame(Action<string, IDictionary<string, object>> activateAndInitBonus) 
        {
			foreach (ISlotsModelComponent component in ModelComponents) {
				if (component as SlotsBonusComponent != null && ((SlotsBonusComponent)component).HasTriggered ()) {
					activateAndInitBonus (component.GetName (), (IDictionary<string, object>)component.GetData ());
					return;
				}
			}
		}

        /// <summary>
        /// Returns the first component assignable to T, in list order. When none matches it returns
        /// default(T), which is null for class and interface types.
        /// </summary>
        public T getComponent<T>() where T : ISlotsModelComponent
        {
            foreach (var component in ModelComponents)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return default(T);
        }

		/// <summary>
		/// SymbolsAtIndexPosition, ReelsBySymbolIndex, WinCelebrationThresholds and
		/// ValidPaylineWagers are read every time. The padding keys are read only when present, and
		/// the free-spin, respin and spin-til-win keys only when GetEnumerable returns non-null. A
		/// missing optional key keeps the current value.
		/// </summary>
		protected override void FromDictionary (IDictionary<string, object> dictionary)
        {
            SymbolsAtIndexPosition = dictionary.GetEnumerable("SymbolsAtIndexPosition").Select(x => x.AsString()).ToList();
            ReelsBySymbolIndex = dictionary.GetEnumerable("ReelsBySymbolIndex").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            if(dictionary.ContainsKey("SpinResultPaddingBefore"))
            {
                SpinResultPaddingBefore = dictionary.GetEnumerable("SpinResultPaddingBefore").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            }
            if(dictionary.ContainsKey("SpinResultPaddingAfter"))
            {
                SpinResultPaddingAfter = dictionary.GetEnumerable("SpinResultPaddingAfter").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            }
            if (dictionary.GetEnumerable("FreeSpinState") != null)
                FreeSpinState = dictionary.GetEnumerable("FreeSpinState").Select(x => new FreeSpinState(x.AsObjectDictionary())).ToArray();
			if (dictionary.GetEnumerable ("RespinModeState") != null)
			{
				// Round-trips through JSON text so that Json.NET maps the generic parsed data onto
				// typed RespinModeState objects.
				string respinStateStr = JsonConvert.SerializeObject(dictionary.GetEnumerable("RespinModeState"));
				RespinModeState = JsonConvert.DeserializeObject<RespinModeState[]>(respinStateStr);
			}
			if (dictionary.GetEnumerable ("SpinTilWinState") != null) {
				SpinTilWinState = dictionary.GetEnumerable ("SpinTilWinState").Select (x => new SpinTilWinPackage (x.AsObjectDictionary ())).ToArray ();
			}
			// The threshold list sits one level down, under Entries inside the
			// WinCelebrationThresholds object.
			this.celebrationThreshHolds = dictionary.GetObjectDictionary("WinCelebrationThresholds").GetEnumerable("Entries").Select(x => new CelebrationThreshHolds(x.AsObjectDictionary())).ToArray();
            this.ValidPaylineWagers = dictionary.GetEnumerable("ValidPaylineWagers").Select(x => x.AsLong()).ToArray();

            foreach (var component in ModelComponents)
				component.FromDictionary (dictionary);
		}

        /// <summary>
        /// Uses the same test that ApplySpinResult uses to decide whether to take a free spin.
        /// </summary>
        public bool HasFreeSpinActive()
        {
            return FreeSpinState != null && FreeSpinState.Length > 0 && FreeSpinState[0].NumRemainingFreeSpins > 0;
        }

        public bool HasRespinActive()
        {
            // Respin counts as active only when the first entry exists and its LeftMost is
            // non-null.
            return RespinModeState != null && RespinModeState.Length > 0 && RespinModeState[0].LeftMost != null;
        }

        public bool HasSpinTilWinActive()
        {
            // Any entry at all counts as active; its contents are not checked.
            return SpinTilWinState != null && SpinTilWinState.Length > 0;
        }

		/// <summary>
		/// Writes one trace line per respin entry, using its ToString.
		/// </summary>
		public void PrintRespinState()
		{
			foreach (var state in this.RespinModeState)
			{
				Trace.TraceInformation (state.ToString ());
			}
		}
	}
}
