using System.Diagnostics;
using UnityEngine;

namespace DorveRo.Purchasing
{
	public class Singleton<T> : MonoBehaviour where T : class 
	{
		/// <summary>
		/// Each closed generic type has its own lock and instance.
		/// </summary>
		private static volatile object lockSync = new object();
		private static T instance = null;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					lock(lockSync)
					{
						//double lock
						if (instance == null)
						{
							Trace.TraceInformation("Creating Singleton {0}", typeof(T).Name);
							// A T that another namespace's Singleton already made is taken over, so each type has one instance.
							instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as T;
						}
					}
				}
				return instance;
			}
		}

		public static void CreateInstance()
		{
				if (instance == null)
				{
						//Trigger the one getting.
						instance = Instance;
				}
		}
	}

    public class Singleton<I, T> : MonoBehaviour where T : I where I : class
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
                        //double lock
                        if (instance == null)
                        {
                            Trace.TraceInformation("Creating Singleton {0}", typeof(T).Name);
                            // A T that another namespace's Singleton already made is taken over, so each type has one instance.
                            instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as I;
                        }
                    }
                }
                return instance;
            }
        }

        public static void CreateInstance()
        {
            if (instance == null)
            {
                //Trigger the one getting.
                instance = Instance;
            }
        }
    }
}
