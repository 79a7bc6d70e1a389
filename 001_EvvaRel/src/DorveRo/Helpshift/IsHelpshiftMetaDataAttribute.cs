using System;

namespace DorveRo.Helpshift
{
    /// <summary>
    /// Attribute to mark props to be exported as helpshift metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class IsHelpshiftMetaDataAttribute : System.Attribute
    {
        /// <summary>
        /// Only its presence on a property matters; ExtractHelpshiftMetaData reads no state from
        /// it.
        /// </summary>
        public IsHelpshiftMetaDataAttribute() { }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>string describeing the attribute ToString</returns>
        public override string ToString()
        {
            return "Is Helpshfit Metadata";
        }
    }
}
