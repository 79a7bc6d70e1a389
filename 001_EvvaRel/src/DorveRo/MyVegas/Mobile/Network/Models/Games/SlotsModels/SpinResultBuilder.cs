/*
 * Gathers the values that SpinResult's constructor copies, so a result can be built from typed
 * data instead of a parsed dictionary. The constructor sets the core arrays, and the Set methods
 * add the optional values. All of them must run before the builder is passed to SpinResult, which
 * reads the properties once at construction. Optional values left null become defaults there, such
 * as SpinsToWinEnd true and an empty progressive list.
 */
namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using DorveRo.Network;
    using DorveRo.Network.Models;
			
    public class SpinResultBuilder
    {
        private IDictionary<string, object> _dictionary = new Dictionary<string, object>();

        public SpinResultBuilder(Common common, int[] reelIndices, int[][] reelsBySymbolIndex, long[] plw, object dataContract)
        {
            Common = common;
            ReelIndices = reelIndices;
            ReelsBySymbolIndex = reelsBySymbolIndex;
            PLW = plw;

            // Round-trips dataContract through Json.NET serialization and JSONWrapper
            // deserialization to get a generic dictionary. If the result isn't an IDictionary, the
            // as cast sets Dictionary to null and replaces the empty default.
            _dictionary = JSONWrapper.Deserialize(JsonConvert.SerializeObject(dataContract), JSONWrapper.JSONLibrary.JsonNet) as IDictionary<string, object>;
        }

        public void SetSpinResultPaddingBefore(int[][] spinResultPaddingBefore)
        {
            SpinResultPaddingBefore = spinResultPaddingBefore;
        }

        public void SetSpinResultPaddingAfter(int[][] spinResultPaddingAfter)
        {
            SpinResultPaddingAfter = spinResultPaddingAfter;
        }

        public void SetSpinsToWinEnd(bool? spinsToWinEnd)
        {
            SpinsToWinEnd = spinsToWinEnd;
        }

        public void SetReelSpinEvents(List<IDictionary<string, object>> reelSpinEvents)
        {
            ReelSpinEvents = reelSpinEvents;
        }

        public void SetProgressives(List<IDictionary<string, object>> progressives)
        {
            Progressive = progressives;
        }

        public void SetTransformTargetSymbolIndex(int? transformTargetSymbolIndex)
        {
            TransformTargetSymbolIndex = transformTargetSymbolIndex;
        }

        #region Getters & Setters

        public Common Common { get; private set; }
		public int[] ReelIndices { get; private set; }
        public int[][] SpinResultPaddingBefore { get; private set; }
        public int[][] SpinResultPaddingAfter { get; private set; }
        public int[][] ReelsBySymbolIndex { get; private set; }
        public long[] PLW { get; private set; }
        public bool? SpinsToWinEnd { get; private set; }
        public List<IDictionary<string, object>> ReelSpinEvents { get; private set; }
        public List<IDictionary<string, object>> Progressive { get; private set; }
        public int? TransformTargetSymbolIndex { get; private set; }
        public IDictionary<string, object> Dictionary
        {
            get { return _dictionary; }
        }

        #endregion
    }
}
