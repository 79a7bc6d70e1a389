/*
 * Registers GameObjects in one static tag-to-object map, either on Awake or through an explicit
 * Init, and can deactivate them as it does so. The map lets other code find an object by its tag
 * and lasts across scenes until it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2{
	public class TagComponent : MonoBehaviour {
 
		public string Tag;
		public bool DisableAfterInit;
		public bool ShouldInitializeOnAwake = true;
		
		private static Dictionary<string, GameObject> TagDictionary = new Dictionary<string, GameObject>();

  		public void Awake()
  		{
            if (ShouldInitializeOnAwake)
            {
                Init();
            }
        }
		
		
		public void Init()
		{
			if (Tag != null)
			{
				// A later object with the same tag replaces the earlier entry.
				TagDictionary[Tag] = gameObject;
				gameObject.SetActive(!DisableAfterInit);
			}
		}
		
		public static GameObject GetObjectByTag(string tag)
		{
			if (TagDictionary.ContainsKey(tag))
				return TagDictionary[tag];
			else
				return null;
		}
		
		public static void ClearAllTaggedObjects()
		{
			TagDictionary.Clear();
		}
		
		public void OnDestroy()
		{
			// The entry is removed only if it still points to this object, so destroying an object
			// that was replaced leaves the newer one registered.
			if (Tag != null && TagDictionary.ContainsKey(Tag) && TagDictionary[Tag] == gameObject)
  				TagDictionary.Remove(Tag);
  		}
	}
}
