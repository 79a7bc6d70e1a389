/*
 * Creates one GameObject on first request that holds every singleton component and survives scene
 * loads. Every later call returns that same object, whatever name is passed.
 */
using System;
using UnityEngine;

namespace DorveRo.CacheDataManager
{
    class SingletonManager
    {
        private static GameObject gameObjectInstance = null;

        public static GameObject GetSingletonContainer(string gameObjectName)
        {
            if(gameObjectInstance == null)
            {
                // An object that already has this name before any container exists is treated as a
                // leftover, and the call throws.
                if(GameObject.Find(gameObjectName) != null)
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
