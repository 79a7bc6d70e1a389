using System.Collections;
using UnityEngine;

public static class CoroutineExtensions
{
	/// <summary>
	/// Starts routine on the behaviour as a Coroutine&lt;T&gt;, whose Value is the routine's result.
	/// </summary>
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator routine)
	{
		return new Coroutine<T>(owner, routine);
	}
}
