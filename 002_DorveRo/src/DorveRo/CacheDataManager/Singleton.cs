using System.Diagnostics;
using UnityEngine;

namespace DorveRo.CacheDataManager
{
    /// <summary>
    /// First access adds T as a component on the shared container GameObject, which survives scene
    /// loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour
        where T : class
    {
        private static volatile object lockSync = new object();
        private static T instance = null;

        public static T Instance
        {
            get
            {
                // The check is repeated inside the lock so two callers racing here create only one
                // component.
                if (instance == null)
                {
                    lock (lockSync)
                    {
                        if (instance == null)
                        {
                            Trace.TraceInformation(
                                string.Format("Creating Singleton {0}", typeof(T).Name)
                            );

                            // The container name comes from T's namespace, but only the first
                            // singleton created anywhere decides it.
                            // A T that another namespace's Singleton already made is taken over, so each type has one instance.
                            instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as T;
                        }
                    }
                }

                return instance;
            }
        }

        // Call this to manually create singleton. Otherwise a singleton is created on first access
        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = Instance;
            }
        }
    }

    /// <summary>
    /// Same as Singleton&lt;T&gt;, but Instance is typed as I, so callers see only that interface.
    /// </summary>
    public class Singleton<I, T> : MonoBehaviour
        where I : class
        where T : I
    {
        private static volatile object lockSync = new object();
        private static I instance = null;

        public static I Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockSync)
                    {
                        if (instance == null)
                        {
                            Trace.TraceInformation(
                                string.Format("Creating Singleton {0}", typeof(T).Name)
                            );

                            // A T that another namespace's Singleton already made is taken over, so each type has one instance.
                            instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as I;
                        }
                    }
                }

                return instance;
            }
        }

        // Call this to manually create singleton. Otherwise a singleton is created on first access
        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = Instance;
            }
        }
    }
}
