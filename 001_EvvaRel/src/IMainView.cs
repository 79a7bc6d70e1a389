/*
 * View contract for displaying a store or adding a promo banner, each reporting results through
 * callbacks.
 */
using System;
using UnityEngine;

public interface IMainView
{
	void DisplayStore(string source, Action<Dialog> loadedCallback = null, bool showDefaultStore = false);
	void AddPromoBanner(Action<GameObject> completionCallback);
}
