/*
 * Wraps a free-spin reel result from the server as an ISpinResult. The constructor copies the
 * DTO's fields. InitComponents later fills the bonus components from the first reel-spin event of
 * the raw dictionary. Callers then read the payout, the extra free spins and the components.
 * Components exist from construction, so getComponent works before InitComponents and even when
 * the DTO was null.
 */
using DorveRo.Network.Models.Games.MirageWildlife;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network.Models;

namespace EvvaRel.Games.MirageWildlife
{
	public class FreeSpinResult : ISpinResult
	{
		public FreeSpinResult(ReelSpinDTO_Free reelSpinDtoFree)
		{
			// Built before the null check so BonusComponents is set even when the DTO is missing.
			BonusComponents = new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsSpinResult()
			};

			// On a null DTO only a warning is logged; Common, PLW and the other data properties
			// stay null.
			if (reelSpinDtoFree == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO_Free), GetType()));
				return;
			}
			
			Common = reelSpinDtoFree.Common;
			SpinResultPaddingBefore = reelSpinDtoFree.SpinResultPaddingBefore;
			SpinResultPaddingAfter = reelSpinDtoFree.SpinResultPaddingAfter;
			PLW = reelSpinDtoFree.PLW;
			SymbolConsideredWild = reelSpinDtoFree.SymbolConsideredWild;
			ReelsBySymbolIndex = reelSpinDtoFree.ReelsBySymbolIndex;
			ReelSpinEvents = reelSpinDtoFree.ReelSpinEvents;
		}

		public Common Common { get; protected set; }

		public int[][] SpinResultPaddingBefore { get; protected set; }

		public int[][] SpinResultPaddingAfter { get; protected set; }

		public long[] PLW { get; protected set; }

		public string SymbolConsideredWild { get; protected set; }

		public long TotalPayout
		{
			get
			{
				// A non-empty PLW marks a paying spin; the payout is then the credit change booked
				// for the reel spin in Common.Balances, otherwise 0.
				if (PLW.Length > 0)
					return (long)Common.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.ReelSpin);

				return 0;
			}
		}

		public int[][] ReelsBySymbolIndex { get; protected set; }

		public void InitComponents(IDictionary<string, object> dictionary)
		{
			// Only the first entry of ReelSpinEvents feeds the components; a missing key or an
			// empty list leaves them as constructed.
			if (dictionary.ContainsKey("ReelSpinEvents"))
			{
				var reelSpinData = dictionary.GetEnumerable("ReelSpinEvents").ToArray();
				if (reelSpinData.Length > 0)
				{
					var firstSpinData = reelSpinData[0].AsObjectDictionary();
					foreach (var component in BonusComponents)
					{
						component.FromDictionary(firstSpinData);
					}
				}
			}
		}

		public IList<ISlotsModelComponent> BonusComponents { get; protected set; }

		public T getComponent<T>() where T : ISlotsModelComponent
		{
			// Returns the first component assignable to T, or default(T) when none is.
			foreach (var component in BonusComponents)
			{
				if (component is T)
					return (T)component;
			}

			return default(T);
		}

		public virtual bool ShouldTriggerCommonEvents
		{
			get { return true; }
		}

		public ReelSpinEventDTO_Free[] ReelSpinEvents { get; protected set; }

		public int CheckExtraFreeSpins()
		{
			int numExtra = 0;
			// Sums NumFreeSpins over every instant trigger of every event, e.g. events with
			// triggers [5] and [3, 2] give 10; null or empty arrays add 0.
			if (ReelSpinEvents != null && ReelSpinEvents.Length > 0)
			{
				foreach (var spinEvent in ReelSpinEvents)
				{
					if (spinEvent.FreeSpinsTriggerInstant != null && spinEvent.FreeSpinsTriggerInstant.Length > 0)
					{
						foreach (var trigger in spinEvent.FreeSpinsTriggerInstant)
						{
							numExtra += trigger.NumFreeSpins;
						}
					}
				}

			}
			return numExtra;
		}
	}
}
