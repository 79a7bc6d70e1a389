/*
 * Read-only client-side wedge built by copying the two values from a deserialized Models.Wedge.
 */
using DorveRo.Network.Models;
using UnityEngine;

namespace DorveRo.Network
{
    public sealed class Wedge : IWedge
    {
        #region Constructor
        public Wedge(DorveRo.Network.Models.Wedge wedge)
        {
            // A null contract is logged as a warning, not thrown, leaving WedgeType null and Value
            // 0.
            if (wedge == null)
            {
                Debug.LogWarning($"DataContract {typeof(DorveRo.Network.Models.Wedge)} should not be null when constructing {this.GetType()}");
                return;
            }
            
            WedgeType = wedge.WedgeType;
            Value = wedge.Value;
        }
        #endregion

        public string WedgeType { get; private set; }
        public decimal Value { get; private set; }
    }
}
