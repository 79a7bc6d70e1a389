using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that hands back a result: yield its coroutine, then read Value, the last value of
/// type T the routine yielded (T's default while there was none). The T values are kept, not
/// passed to the engine; everything else the routine yields is.
/// </summary>
public class Coroutine<T>
{
	public UnityEngine.Coroutine coroutine { get; private set; }

	public T Value { get; private set; }

	public Coroutine(MonoBehaviour owner, IEnumerator routine)
	{
		coroutine = owner.StartCoroutine(Run(routine));
	}

	private IEnumerator Run(IEnumerator routine)
	{
		while (routine.MoveNext())
		{
			object yielded = routine.Current;
			if (yielded is T)
			{
				Value = (T)yielded;
			}
			else
			{
				yield return yielded;
			}
		}
	}
}
