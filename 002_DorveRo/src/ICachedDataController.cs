/*
 * Contract for fetching data as an enumerator, with an optional failure callback.
 */
using System;
using System.Collections;

public interface ICachedDataController
{
	IEnumerator FetchData(Action failureCallback = null);
}
