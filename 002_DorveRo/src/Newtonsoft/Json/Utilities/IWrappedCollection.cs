/*
 * Internal non-generic collection wrapper that exposes the object it wraps.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
  internal interface IWrappedCollection : ICollection, IList, IEnumerable
  {
    object UnderlyingCollection { get; }
  }
}
