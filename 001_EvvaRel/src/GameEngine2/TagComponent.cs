/*
 * Lets code find GameObjects by a string tag through a static registry that is filled as tagged
 * objects wake. A later object with the same tag replaces the earlier one.
 */
using UnityEngine;
using System.Collections.Generic;


namespace GameEngine2
{
    public class TagComponent : MonoBehaviour
    {
        public string Tag;

        public bool DisableAfterInit = false;

        /// <summary>
        /// Objects with DisableAfterInit are registered and then deactivated, so they can still be
        /// looked up while hidden.
        /// </summary>
        public void Awake()
        {
            if (Tag != null)
            {
                TagDictionary[Tag] = gameObject;
                gameObject.SetActive(!DisableAfterInit);
            }
        }

        private static Dictionary<string, GameObject> TagDictionary = new Dictionary<string, GameObject>();

        public static GameObject GetObjectByTag(string tag)
        {
            if (TagDictionary.ContainsKey(tag))
            {
                return TagDictionary[tag];
            }
            return null;
        }

        public static void ClearAllTaggedObjects()
        {

        }
    }
}
