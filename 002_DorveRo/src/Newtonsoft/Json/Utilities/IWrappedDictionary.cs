/*
 * Internal non-generic dictionary wrapper that also gives access to the underlying dictionary
 * object it wraps.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedDictionary : ICollection, IDictionary, IEnumerable
  {
		#region PROPERTIES /////////////////////////////////////////////////////
		object UnderlyingDictionary { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
  }
}
