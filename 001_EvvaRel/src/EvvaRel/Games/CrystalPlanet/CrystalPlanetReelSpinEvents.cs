/*
 * Copies a Crystal Planet spin result from the network DTOs into plain lists, with one constructor
 * for paid spins and one for free spins. The paid constructor fills AccumulatedSymbols and
 * DigBonusPlanetChoiceTriggered, and the free constructor fills SectorBonusTriggered. Every field
 * the chosen DTO does not supply stays null, and a null DTO only logs a trace warning.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network.Models.Games.CrystalPlanet;

using System.Linq;
namespace EvvaRel.Games.CrystalPlanet
{
	public class CrystalPlanetReelSpinEvents
	{
		public CrystalPlanetReelSpinEvents(ReelSpinEventDTO_Paid reelSpinEventDtoPaid)
		{
			if(reelSpinEventDtoPaid == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinEventDTO_Paid), GetType()));
				return;
			}
			
			AccumulatedSymbols                   = reelSpinEventDtoPaid.AccumulatedSymbols == null ? null : reelSpinEventDtoPaid.AccumulatedSymbols.ToList();
			// Each inner sequence is copied into its own list, and null entries stay null inside
			// the outer list.
			DigBonusPlanetChoiceTriggered        = reelSpinEventDtoPaid.DigBonusPlanetChoiceTriggered == null ? null : reelSpinEventDtoPaid.DigBonusPlanetChoiceTriggered.Select(entry => entry == null ? null : entry.ToList()).ToList();
		}
		
		public CrystalPlanetReelSpinEvents(ReelSpinEventDTO_Free reelSpinEventDtoFree)
		{
			if(reelSpinEventDtoFree == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinEventDTO_Free), GetType()));
				return;
			}
			
			SectorBonusTriggered                 = reelSpinEventDtoFree.SectorBonusTriggered == null ? null : reelSpinEventDtoFree.SectorBonusTriggered.ToList();
		}
		
		/// <summary>
		/// These fields are null whenever the source value or the whole DTO was missing, so readers
		/// must check for null before use.
		/// </summary>
		public List<int>                        AccumulatedSymbols;
		public List<List<int>>                  DigBonusPlanetChoiceTriggered;
		public List<SectorBonusDTO>             SectorBonusTriggered;
	}
}
