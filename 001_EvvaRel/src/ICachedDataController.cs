/*
 * Contract for fetching cached data as an enumerator, with an optional failure callback.
 */
using System.Collections;

public interface ICachedDataController
{
	IEnumerator FetchData(System.Action failureCallback = null);
}
