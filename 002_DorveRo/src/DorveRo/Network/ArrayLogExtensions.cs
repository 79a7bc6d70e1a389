using System.Linq;

namespace DorveRo.Network
{
    /// <summary>
    /// Array formatting for log lines.
    /// </summary>
    public static class ArrayLogExtensions
    {
        /// <summary>
        /// The values in brackets, e.g. "[3,0,7]"; "null" for a null array.
        /// </summary>
        public static string ToMyString(this int[] values)
        {
            return values == null ? "null" : "[" + string.Join(",", values.Select(v => v.ToString()).ToArray()) + "]";
        }
    }
}
