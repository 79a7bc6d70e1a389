using System;
using UnityEngine;

namespace DorveRo.Purchasing
{
	internal class SingletonManager
	{
	    private static GameObject gameObjectInstance = null;
        		
		/// <summary>
		/// Unlike the Network version, the container is cached, so every Purchasing singleton
		/// shares one GameObject.
		/// </summary>
		public static GameObject GetSingletonContainer(string gameObjectName)
		{
		    if (gameObjectInstance == null)
		    {
                // Only the first call checks for a leftover object with this name, and it throws
                // if one is found.
                if (GameObject.Find(gameObjectName) != null)
                {
                    throw new InvalidOperationException("There's an old SingletonManager in the scene. Delete and save scene!");
                }

                gameObjectInstance = new GameObject(gameObjectName);
                GameObject.DontDestroyOnLoad(gameObjectInstance);
            }

            return gameObjectInstance;
        }
    }
}
