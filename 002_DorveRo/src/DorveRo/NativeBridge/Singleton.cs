/*
 * Finds the NativeBridgeManager component on the scene object "Managers/NativeBridge" and caches
 * it in one static field. Instance swaps any manager already on that object for a subclass picked
 * by Application.platform, while GetInstance only looks the existing component up. Both share the
 * cache, so whichever runs first while it is null decides what later calls return.
 */
using System.Diagnostics;
using UnityEngine;

namespace DorveRo.NativeBridge
{
    public class Singleton : MonoBehaviour
    {
        /// <summary>
        /// Shared by both accessors; stays null while the scene object is missing, so each call
        /// repeats the lookup until it is found.
        /// </summary>
        private static NativeBridgeManager instance = null;

        public static NativeBridgeManager GetInstance(ref NativeBridgeManager reference)
        {
            if (instance == null)
            {
                // A slash makes Find walk the hierarchy, so this is the child NativeBridge under
                // Managers; a miss leaves the cache null.
                GameObject go = GameObject.Find("Managers/NativeBridge");

                if (null != go)
                {
                    // Lookup only: nothing is added, so this stays null when no manager component
                    // exists.
                    instance = go.GetComponent<NativeBridgeManager>();
                }
            }

            return instance;
        }

        public static NativeBridgeManager Instance
        {
            get
            {
                if (Singleton.instance == null)
                {
                    GameObject go = GameObject.Find("Managers/NativeBridge");

                    if (null != go)
                    {
                        instance = go.GetComponent<NativeBridgeManager>();

                        if (null != instance)
                        {
                            // The existing manager is destroyed so the platform subclass added
                            // below takes its place, and the switch overwrites the cache.
                            GameObject.Destroy(instance);
                        }

                        System.Type instanceType = null;

                        // For example, an Android device gets AndroidNativeBridge; unlisted
                        // platforms fall back to the base NativeBridgeManager.
                        switch (Application.platform)
                        {
                            case RuntimePlatform.OSXEditor:
                            case RuntimePlatform.WindowsEditor:

                                instanceType = typeof(EditorNativeBridge);
                                instance = go.AddComponent<EditorNativeBridge>();
                                break;

                            case RuntimePlatform.IPhonePlayer:

                                instanceType = typeof(IOSNativeBridge);
                                instance = go.AddComponent<IOSNativeBridge>();
                                break;

                            case RuntimePlatform.Android:

                                instanceType = typeof(AndroidNativeBridge);
                                instance = go.AddComponent<AndroidNativeBridge>();
                                break;
                            case RuntimePlatform.WebGLPlayer:

                                instanceType = typeof(WebGLNativeBridge);
                                instance = go.AddComponent<WebGLNativeBridge>();
                                break;

                            case RuntimePlatform.WindowsWebPlayer:
                            case RuntimePlatform.OSXWebPlayer:

                                instanceType = typeof(WebPlayerNativeBridge);
                                instance = go.AddComponent<WebPlayerNativeBridge>();
                                break;

                            default:

                                instanceType = typeof(NativeBridgeManager);
                                instance = go.AddComponent<NativeBridgeManager>();
                                break;
                        }

                        // Every branch sets instanceType, so the log names the type just added.
                        Trace.TraceInformation(string.Format("Native Bridge {0}", instanceType.Name));
                    }
                }

                return instance;
            }
        }



        /// <summary>
        /// Reuses an existing T and adds one only when GetComponent finds none, so repeated calls
        /// never stack duplicates.
        /// </summary>
        private static T AddCompIfMissing<T>(GameObject go) where T : MonoBehaviour
        {
            T comp = go.GetComponent<T>();
            if (null == comp)
            {
                comp = go.AddComponent<T>();
            }

            return comp;
        }
    }
}
