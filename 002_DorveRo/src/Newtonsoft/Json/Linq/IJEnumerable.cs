/*
 * A sequence of JTokens whose indexer maps a key to another JToken sequence, so lookups can be
 * chained.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
	public interface IJEnumerable<T> : IEnumerable, IEnumerable<T>where T: JToken
	{
		#region Public Indexers

		IJEnumerable<JToken> this[object key] { get; }

		#endregion Public Indexers
	}
}
