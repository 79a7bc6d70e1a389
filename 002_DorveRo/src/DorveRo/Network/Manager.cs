/*
 * Lazily finds or creates one manager component under a root GameObject named "Managers" and
 * caches it in a field the caller passes by ref. Lookup checks the container itself, then a child
 * named after the base type, and otherwise creates that child with the override type added. The
 * found or created manager is kept across scene loads and gets Initialize called whenever the ref
 * field was null on entry.
 */
using UnityEngine;


namespace DorveRo.Network
{
	public abstract class Manager : MonoBehaviour
	{
		private static string CONTAINER_NAME = "Managers";
		private static GameObject GetManagersContainer()
		{
			// The leading "/" limits Find to root-level objects, so a nested object with the same
			// name is not reused.
			var managersContainerGO = GameObject.Find("/" + CONTAINER_NAME);
			if (managersContainerGO == null)
			{
				managersContainerGO = new GameObject(CONTAINER_NAME);
			}
			return managersContainerGO;
		}
		
		// Responsible for initializing the particular registration -- where this is called is subclass dependent
		private static TOverrideManager GetInstance<TOverrideManager, TBaseManager>(GameObject managersContainerGO, ref TBaseManager instance) where TOverrideManager : TBaseManager where TBaseManager : Manager
		{
			if (instance == null)
			{
				string typeName = typeof(TBaseManager).Name;
				
				instance = managersContainerGO.GetComponent<TBaseManager>();
				
				GameObject managerGO = null;
				if (instance == null)
				{
					Transform managerTransform = managersContainerGO.transform.FindChild(typeName);
					if (managerTransform != null)
					{
						managerGO = managerTransform.gameObject;
					}
					
					if (managerGO != null)
					{
						instance = managerGO.GetComponent<TBaseManager>();
					}
				}
				
				if (instance == null)
				{
					managerGO = new GameObject(typeName);
					managerGO.transform.parent = managersContainerGO.transform;
					instance = managerGO.AddComponent<TOverrideManager>();
				}
				
				if (instance != null)
				{
					// A manager under the container marks the whole container persistent, which
					// carries its siblings along too.
					if (instance.transform.parent != null)
					{
						DontDestroyOnLoad(instance.transform.parent.gameObject);
					}
					else
					{
						DontDestroyOnLoad(instance.gameObject);
					}
					
					instance.Initialize();
				}
			}
			
			// A component found as TBaseManager must also be a TOverrideManager, or this cast
			// throws.
			return (TOverrideManager)instance;
		}
		
		// Can be overridden to do custom initialization as part of GetInstance
		protected virtual void Initialize()
		{
		}		

		public static TOverrideManager GetInstance<TOverrideManager, TBaseManager>(ref TBaseManager instance) where TOverrideManager : TBaseManager where TBaseManager : Manager
		{
			return GetInstance<TOverrideManager, TBaseManager>(GetManagersContainer(), ref instance);
		}
		
		/// <summary>
		/// The type that is searched for and the type that is created are the same here.
		/// </summary>
		public static TManager GetInstance<TManager>(ref TManager instance) where TManager : Manager
		{
			return GetInstance<TManager, TManager>(GetManagersContainer(), ref instance);
		}
	}
}
