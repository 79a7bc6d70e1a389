/*
 * Creates a GameObject that DontDestroyOnLoad keeps across scene loads, to hold singleton
 * components; it throws if any object with that name already exists, including one it made
 * earlier.
 */
using System;
using UnityEngine;

namespace DorveRo.Network
{
	internal class SingletonManager
	{	
		public static GameObject GetSingletonContainer(string gameObjectName)
		{
            if (GameObject.Find(gameObjectName) != null)
            {
                throw new InvalidOperationException("There's an old SingletonManager in the scene. Delete and save scene!");
            }

            var singletonObj = new GameObject(gameObjectName);
            GameObject.DontDestroyOnLoad(singletonObj);
            return singletonObj;
        }

    }
}
