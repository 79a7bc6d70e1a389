/*
 * Lazily creates one Unity component per singleton type and hands it out through a static Instance
 * property. On first access the getter reuses a T already in the scene or adds a new T component
 * to the container GameObject that SingletonManager creates once and keeps across scene loads.
 * Singleton<T> exposes the component as T and Singleton<I,T> as the interface I. Each closed
 * generic type has its own lock and cached instance.
 */
using System;
using System.Diagnostics;
using UnityEngine;
namespace DorveRo.Helpshift
{
    public class Singleton<T> : MonoBehaviour where T : class
    {
        private static volatile object lockSync = new object();
        private static T instance = null;

        public static T Instance
        {
            get
            {
                if (Singleton<T>.instance == null)
                {
                    // Double-checked locking: the outer null test skips the lock once an instance
                    // exists, and the inner test stops two callers that both saw null from each
                    // adding a component.
                    lock (Singleton<T>.lockSync)
                    {
                        if (Singleton<T>.instance == null)
                        {
                            Trace.TraceInformation(string.Format("Creating Singleton {0}", typeof(T).Name));
                            // Every singleton in one namespace lives as a component on one shared,
                            // persistent container object.
                            // A T that another namespace's Singleton already made is taken over, so each type has one instance.
                            Singleton<T>.instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as T;
                        }
                    }
                }
                return Singleton<T>.instance;
            }
        }

        /// <summary>
        /// Forces creation now rather than on first use of Instance; once an instance is cached
        /// this does nothing.
        /// </summary>
        public static void CreateInstance()
        {
            if (Singleton<T>.instance == null)
            {
                Singleton<T>.instance = Singleton<T>.Instance;
            }
        }
    }

    /// <summary>
    /// Works like Singleton&lt;T&gt;, but the cached reference is typed as I, so callers see only
    /// the interface that T must implement.
    /// </summary>
    public class Singleton<I,T> : MonoBehaviour where I : class where T : I
    {

        private static volatile object lockSync = new object();
        private static I instance = null;

        public static I Instance
        {
            get
            {
                if (Singleton<I,T>.instance == null)
                {
                    lock (Singleton<I,T>.lockSync)
                    {
                        if (Singleton<I,T>.instance == null)
                        {
                            Trace.TraceInformation(string.Format("Creating Singleton {0}", typeof(T).Name));
                            // A T that another namespace's Singleton already made is taken over, so each type has one instance.
                            Singleton<I,T>.instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as I;
                        }
                    }
                }
                return Singleton<I,T>.instance;
            }
        }

        public static void CreateInstance()
        {
            if (Singleton<I,T>.instance == null)
            {
                Singleton<I,T>.instance = Singleton<I,T>.Instance;
            }
        }
    }

    class SingletonManager
    {
        /// <summary>
        /// One container for the whole process: it is named after the namespace of the first type
        /// that asks, and later calls get this same object whatever name they pass.
        /// </summary>
        private static GameObject gameObjectInstance = null;

        public static GameObject GetSingletonContainer(string gameObjectName)
        {
            if (gameObjectInstance == null)
            {
                // Checked only before the container exists: a GameObject that already has that
                // name in the scene makes creation throw instead of adding a second container.
                if (GameObject.Find(gameObjectName) != null)
                {
                    throw new InvalidOperationException("There's an old SingletonManager in the scene. Delete and save scene!");
                }
                gameObjectInstance = new GameObject(gameObjectName);
                // Keeps the container, and every singleton component on it, alive when scenes
                // change.
                UnityEngine.Object.DontDestroyOnLoad(gameObjectInstance);
            }
            return gameObjectInstance;
        }

    }
}
