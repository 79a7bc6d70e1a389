/*
 * Yields once per frame while WaitOnPredicate(WaitValue) holds. With the default identity
 * predicate it waits until WaitValue is set to false, and with no predicate it finishes at once.
 */
using System;
using System.Collections;
using UnityEngine;
public class WaitUntilBoolChanged
{
    public virtual IEnumerator WaitingForChange()
    {
        if (WaitOnPredicate == null)
        {
            yield break;
        }
        while (WaitOnPredicate(WaitValue))
        {
            yield return null;
        }
    }

    public bool WaitValue = true;


    public WaitUntilBoolChanged()
    {
      WaitValue = true;
      WaitOnPredicate = ABoolIsABool;
    }
    private bool ABoolIsABool(bool obj)
    {
          const bool True = true;
          return obj == True;
    }
    /// <summary>
    /// WaitValue keeps its initializer value, true, here.
    /// </summary>
    public WaitUntilBoolChanged(Predicate<bool> waitComparison)
    {
         WaitOnPredicate = waitComparison;
    }

    public Predicate<bool> WaitOnPredicate { protected get; set; }
}
