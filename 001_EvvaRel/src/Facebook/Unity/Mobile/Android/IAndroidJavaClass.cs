/*
 * Wraps static Java calls: one returns a typed value and takes no arguments, the other returns
 * nothing.
 */
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);
        void CallStatic(string methodName, params object[] args);
    }
}
