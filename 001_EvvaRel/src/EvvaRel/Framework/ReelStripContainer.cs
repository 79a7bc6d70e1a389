/*
 * Loads reel data by turning a dictionary into JSON and back into a ReelDataStruct. Each reel set
 * that is present becomes a list of ReelStrip objects, keyed by ReelStripType. A symbol name
 * becomes an integer index by its position in SymbolOrder, after any substitution from
 * ReplaceSymbols. Only one list is current at a time: the main reels after construction, or
 * whatever LoadReelStripType picks later, and GetStripByName and Print read only that list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
namespace EvvaRel.Framework
{
    public class ReelStripContainer: IReelStripContainer
    {
        public ReelDataStruct ReelData;
        protected Dictionary<string, int> SymbolsIndex;
        protected Dictionary<ReelStripType, List<ReelStrip>> _ReelStripTable;
        protected List<ReelStrip> ReelStripList { get; set; }
        public ReelStripContainer(IDictionary<string, object> dict, IList<string> SymbolOrder)
        {
            _ReelStripTable = new Dictionary<ReelStripType, List<ReelStrip>>();
            // Adds an empty list for each enum value from MPF_REELS while its number is below 5,
            // so a type whose section is missing from the data still loads as an empty list.
            for (var x = ReelStripType.MPF_REELS; (int)x < 5; x++)
            {
                _ReelStripTable[x] = new List<ReelStrip>();
            }
            SymbolsIndex = new Dictionary<string, int>();
            FromDictionary(dict, SymbolOrder);
            ReelStripList = _ReelStripTable[ReelStripType.MPF_REELS];
        }
        protected virtual void FromDictionary(IDictionary<string, object> dict, IList<string> SymbolOrder)
        {
            FromJson(JsonConvert.SerializeObject(dict), SymbolOrder);
        }
        protected virtual void FromJson(string parsedJson, IList<string> SymbolOrder)
        {
            ReelData =JsonConvert.DeserializeObject< ReelDataStruct>(parsedJson);
            // Position in SymbolOrder is the index: for [WILD, A, B], WILD is 0 and B is 2; a
            // repeated name keeps its last position.
            for (int i = 0; i < SymbolOrder.Count; i++)
            {
                SymbolsIndex[SymbolOrder[i]] = i;
            }
            // The main reels are read without a null check, so MPFReels.Reels must be present; the
            // other sets are optional.
            _ReelStripTable[ReelStripType.MPF_REELS] = SetupReels(ref ReelData.MPFReels.Reels);
            if (ReelData.FSReels.Reels!=null)
            {
                _ReelStripTable[ReelStripType.FREESPIN_REELS] = SetupReels(ref ReelData.FSReels.Reels);
            }
            if (ReelData.RespinReels.Reels != null)
            {
                _ReelStripTable[ReelStripType.RESPIN_REELS] = SetupReels( ref ReelData.RespinReels.Reels ); 
            }
            if (ReelData.MPFRespinReels.Reels != null)
            {
                _ReelStripTable[ReelStripType.MPFRESPIN_REELS] = SetupReels( ref ReelData.MPFRespinReels.Reels ); 
            }
            if (ReelData.FSRespinReels.Reels != null)
            {
                _ReelStripTable[ReelStripType.FSRESPIN_REELS] = SetupReels( ref ReelData.FSRespinReels.Reels );
            }
        }
        protected List<ReelStrip> SetupReels(ref string[][] reelStrings)
        {
            List<ReelStrip> ReelStripList = new List<ReelStrip>();
            for (int reelIndex = 0; reelIndex < reelStrings.Length; reelIndex++)
            {
                List<int> temp = new List<int>();
                for (int symIndex = 0; symIndex < reelStrings[reelIndex].Length; symIndex++)
                {
                    string sym = reelStrings[reelIndex][symIndex];
                    // Only one level of substitution: the replacement name goes straight to
                    // SymbolsIndex.
                    if (ReelData.ReplaceSymbols.ContainsKey(sym))
                    {
                        sym = ReelData.ReplaceSymbols[sym];
                    }
                    // A name missing from SymbolsIndex throws KeyNotFoundException; the error is
                    // logged and the symbol dropped, so that strip is shorter than its data.
                    try
                    {
                        temp.Add(SymbolsIndex[sym]);
                    }
                    catch
                    {
                        Trace.TraceError(sym + " is not accepted....");
                    }
                }

                // Strips are named Reel0, Reel1 and so on by position, the names GetStripByName is
                // looked up with.
                ReelStrip newReel = new ReelStrip(temp, "Reel" + reelIndex);
                ReelStripList.Add(newReel);
            }
            return ReelStripList;
        }
        public virtual void LoadReelStripType(ReelStripType type)
        {
            // Throws KeyNotFoundException for a type the constructor neither pre-filled nor
            // loaded.
            ReelStripList = _ReelStripTable[type];
        }
        public virtual ReelStrip GetStripByName(string stripname)
        {
            // Searches only the current list; First throws when no strip matches.
            return ReelStripList.Where(x => x.name == stripname).First();
        }
        public virtual void Print()
        {
            foreach (var x in ReelStripList)
            {
                Trace.TraceInformation("Strip:" + x.ToString());
            }
        }
    }
}
