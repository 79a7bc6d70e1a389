/*
 * Internal non-generic list wrapper that also exposes the underlying list object it wraps.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedList : ICollection, IList, IEnumerable
  {
		#region PROPERTIES /////////////////////////////////////////////////////
		object UnderlyingList { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
  }
}
