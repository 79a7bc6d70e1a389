using UnityEngine;
using System.Collections.Generic;
//Holds all the hidden objects in a scene in a list. Chooses a random number to activate from list on startup
//USE: on the empty gameobject in the hidden object puzzle scene.
//PRECONDITIONS: there has to be gameobjects as childs with colliders under this emptygameobject and there has to be a level descriptor with a right amount of 
//the hidden items the scene should display at once. 

namespace EvvaRel.Games.Atw{
	/// <summary>
	/// Each entry pairs a scene child with its flags. An entry whose gameObject is null marks an
	/// emptied slot in the active list.
	/// </summary>
	public class HiddenObjects : MonoBehaviour {
		public struct HiddenObject
		{
			public GameObject gameObject;
			public bool isEmpty;
			
			public bool hintFlag;
		}
		public delegate void ObjectTapDelegate(GameObject foundItem);
		public event ObjectTapDelegate OTD;
		
		
		private List<HiddenObject> AllHiddenObjects;
		public List<HiddenObject> ActiveHiddenObjects;
		
		public void Setup(int hiddenObjectsLeft,int amountOfActiveHiddenObjects,ObjectTapDelegate otd){
			// The handler is stored once here and is called by every button handler that
			// AddRandomHiddenObjectAt and AddRandomHiddenObjectAtEnd attach later.
			OTD = otd;
			AllHiddenObjects = new List<HiddenObject>();
			ActiveHiddenObjects = new List<HiddenObject>();
			//fill the all hidden objects arraylist with gameobjects founded in the scene
			foreach (Transform child in gameObject.transform)
			{
				HiddenObject ho;
				ho = new HiddenObject();
				ho.gameObject = child.gameObject;
				ho.hintFlag = false;
				AllHiddenObjects.Add(ho);
			}
			SetUpActiveHiddenObjects(amountOfActiveHiddenObjects);
		}
		public List<HiddenObject> GetActiveHiddenObjects(){
			return ActiveHiddenObjects;
		}
		//Activate the amount of hidden objects the level requires (for example 3)
		public void SetUpActiveHiddenObjects(int amountOfActiveHiddenObjects){
			//all haveing a right to be in the active objects list
			hiddenObjectsGrabBag = AllHiddenObjects;
			//now add the required amount of random items to the activehiddenobjectlist
			for(int i = 0;i<amountOfActiveHiddenObjects;i++){
				// Each call removes one item from the grab bag, so the same child is never active
				// twice.
				AddRandomHiddenObjectAtEnd();
			}
		}
		public void AddRandomHiddenObjectAtEnd(){
			HiddenObject tmpHiddenObject = GrabRandomObject(hiddenObjectsGrabBag);
			ActiveHiddenObjects.Add(tmpHiddenObject);
			// The handler captures this entry's own copy, so each button reports its own
			// gameObject.
			tmpHiddenObject.gameObject.GetComponent<BaseButton>().ButtonPressedEvent += delegate(BaseButton b) {
				OTD(tmpHiddenObject.gameObject);
			};
		}
		
		public void AddRandomHiddenObjectAt(int i){
			HiddenObject tmpHiddenObject = GrabRandomObject(hiddenObjectsGrabBag);
			// The new item goes into slot i, so the other active items keep their indices.
			ActiveHiddenObjects.Insert(i,tmpHiddenObject);
			tmpHiddenObject.gameObject.GetComponent<BaseButton>().ButtonPressedEvent += delegate(BaseButton b) {
				OTD(tmpHiddenObject.gameObject);
			};
		}
		/**Removes from the given hiddenobject the gameobject it has and replaces 
		 * it with an empty struct of a hiddenobject
		 */
		public virtual void RemoveActiveHiddenObject(GameObject theButton){
			HiddenObject empty;
			empty = new HiddenObject();
			empty.gameObject = null;
			
			for(int i = 0;i<ActiveHiddenObjects.Count;i++){
				if(ActiveHiddenObjects[i].gameObject!=null){
					if(ActiveHiddenObjects[i].gameObject.name == theButton.name){
						ActiveHiddenObjects.RemoveAt(i);
						// An empty entry replaces the found item rather than shrinking the list,
						// so the other items keep their positions. Only the first item with a
						// matching name is blanked.
						ActiveHiddenObjects.Insert(i,empty);
						break;
					}
				}
			}
		}
		
		public void ReplaceHiddenObject(GameObject theButton){
			for(int i = 0;i<ActiveHiddenObjects.Count;i++){
				// Skips slots already blanked by RemoveActiveHiddenObject.
				if(ActiveHiddenObjects[i].gameObject==null){
					continue;
				}
				if(ActiveHiddenObjects[i].gameObject.name == theButton.name){
					Debug.Log(ActiveHiddenObjects[i].gameObject.name);
					ActiveHiddenObjects.RemoveAt(i);
					AddRandomHiddenObjectAt(i);
					break;
				}
			}
		}
		
		private List<HiddenObject> hiddenObjectsGrabBag ;
		private HiddenObject GrabRandomObject(List<HiddenObject> hiddenObjectsGrabBag){
			// The integer overload excludes the upper bound, so the index runs from 0 to Count-1.
			int chosenNumber = Random.Range (0,hiddenObjectsGrabBag.Count);
			HiddenObject tempObject = hiddenObjectsGrabBag[chosenNumber];
			// The bag is the same list as AllHiddenObjects, so every pick also removes the item
			// from AllHiddenObjects.
			hiddenObjectsGrabBag[chosenNumber].gameObject.AddComponent<TapableButton>();
			hiddenObjectsGrabBag.Remove(hiddenObjectsGrabBag[chosenNumber]);
			return tempObject;
		}
		
		public int GetRemainingActiveHiddenObjectsCount(){
			// Blanked slots are still entries, so they are included in this count.
			return ActiveHiddenObjects.Count;
		}
	}
}
