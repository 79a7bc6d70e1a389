/*
 * Abstract component that fetches a named view's data and passes the result to a callback.
 */
using UnityEngine;

public abstract class ViewDataGrabber : MonoBehaviour
{
    public enum Type
    {
        DEFAULT, 
        GAME, 
        STRIP
    }
    
    public abstract void GetViewData(string viewName, System.Action<string, object> validatedCallback);
}
