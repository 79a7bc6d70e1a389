/*
 * Slides groups of GameObjects off toward the top, left, right or bottom edge and back again.
 * Objects join a bar at Init, through the ADD_TO_SIDEBAR_COLLECTION event, or by tag through
 * AddTag. RefreshList then turns the four bars into HideList, which holds a direction per object,
 * and ShowList, which holds each object's remembered local position. Hide moves objects by
 * direction times Magnitude and Show tweens them back; both skip objects whose tag is in
 * LockedObjects. Objects with a SidebarCollectionOverrideComponent show and hide themselves. Init
 * must run first, because it creates the bars and LockedObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    public class SidebarCollectionStrategy : ASidebarCollectionStrategy
    {
        private List<GameObject> topBar;
        private List<GameObject> leftBar;
        private List<GameObject> rightBar;
        private List<GameObject> bottomBar;

		/// <summary>
		/// Length in seconds of each tween, and of the wait at the end of Show, Hide and
		/// HideInstant.
		/// </summary>
		private float timing = 0.25f;
		/// <summary>
		/// Distance in local units that a unit direction from HideList moves an object when it is
		/// hidden.
		/// </summary>
		private float magnitude = 650;


		public SidebarCollectionStrategy()
        {
           
        }

		/// <summary>
		/// Adds each key to the bar given by its value, then rebuilds the lists once. Any other
		/// payload type only logs an error.
		/// </summary>
		protected void Handle_ADD_TO_SIDEBAR_COLLECTION(object eventData)
		{
			if (eventData is Dictionary<GameObject, eBarTypes>)
			{
				Dictionary<GameObject, eBarTypes> dict = eventData as Dictionary<GameObject,eBarTypes>;

				foreach(KeyValuePair<GameObject,eBarTypes> keyValue in dict)
				{
					AddObjectToList(keyValue.Key, keyValue.Value);
					
				}

				RefreshList();

			}
			else
			{
				Trace.TraceError("Event ADD_TO_SIDEBAR_COLLECTION Requires eventData in the form of a Dictionary<GameObject, eBarTypes>");
			}
		}

		protected void Handle_LEAVE_GAME(object eventData)
		{
			StartCoroutine(Hide());
		}

		/// <summary>
		/// Duplicates within one bar are ignored, but the same object may be in several bars. Types
		/// outside the four cases add nothing.
		/// </summary>
		protected void AddObjectToList(GameObject go, eBarTypes type)
		{
			switch(type)
			{
				case eBarTypes.eTopBar:
				{
					if (!TopBar.Contains(go))
    				{
    					TopBar.Add(go);
    				}
				}
				break;
				case eBarTypes.eLeftBar:
				{
					if (!LeftBar.Contains(go))
    				{
    					LeftBar.Add(go);
    				}
				}
				break;
				case eBarTypes.eRightBar:
				{
					if (!RightBar.Contains(go))
    				{
    					RightBar.Add(go);
    				}
				}
				break;
				case eBarTypes.eBottomBar:
				{
					if (!BottomBar.Contains(go))
    				{
    					BottomBar.Add(go);
    				}
				}
				break;
			}
		}

		protected void RefreshList()
		{
		   	

			// HideList is rebuilt from scratch each time, so its directions always match the
			// current bars.
			HideList.Clear();

    		for (int i = 0; i < TopBar.Count; i++)
    		{
    			HideList.Add(TopBar[i],new Vector3(0,1,0));	
    		}
    	
    		for (int i = 0; i < LeftBar.Count; i++)
    		{
    			GameObject go = LeftBar[i];

    			if (!HideList.ContainsKey(go))
    			{
    				HideList.Add(go,new Vector3(-1,0,0));
    			}
    			else
    			{
    				// An object in several bars gets the sum of their directions. An object in
    				// both the top and left bars gets (0,1,0)+(-1,0,0) = (-1,1,0), which hides it
    				// diagonally by (-650,650,0) at Magnitude 650. An object in both the top and
    				// bottom bars sums to zero and does not move.
    				HideList[go] += new Vector3(-1,0,0);
    			}
    		}

			for (int i = 0; i < RightBar.Count; i++)
    		{
    			GameObject go = RightBar[i];
    			if (!HideList.ContainsKey(go))
				{
					HideList.Add(go,new Vector3(1,0,0));
				}
				else
				{
					HideList[go] += new Vector3(1,0,0);
				}
    		}

			for (int i = 0; i < BottomBar.Count; i++)
    		{
    			GameObject go = BottomBar[i];
    			if (!HideList.ContainsKey(go))
    			{
    				HideList.Add(go,new Vector3(0,-1,0));
    			}
    			else
    			{
    				HideList[go] += new Vector3(0,-1,0);
    			}
    		}

        	//create show list from hide list, if it doesn't already exist
    		foreach(KeyValuePair<GameObject, Vector3> keyValue in HideList)
    		{
    			// ShowList entries are never replaced or removed. An object's shown position is
    			// the local position it had when first listed, so an object first listed while
    			// hidden is shown back at that hidden place.
    			if (!ShowList.ContainsKey(keyValue.Key))
    			{
    				ShowList.Add(keyValue.Key, keyValue.Key.transform.localPosition);
    			}
    		}
		}




        public override List<GameObject> TopBar
        {
            get { return topBar; }
            set { topBar = value; }
        }

        public override List<GameObject> LeftBar
        {
            get { return leftBar; }
            set { leftBar = value; }
        }

        public override List<GameObject> RightBar
        {
            get { return rightBar; }
            set { rightBar = value; }
        }

        public override List<GameObject> BottomBar
        {
            get { return bottomBar; }
            set { bottomBar = value; }
        }

		public override float Timing
		{
		    get { return timing; }
		    set { timing = value; }
		}

		public override float Magnitude
		{
		    get { return magnitude; }
		    set { magnitude = value; }
		}
		

		/// <summary>
		/// Bars assigned before Init are kept, and only null bars are created empty. Replacing
		/// LockedObjects clears all locks.
		/// </summary>
		public override IEnumerator Init()
		{
			LockedObjects = new List<string>();

			
			if (TopBar == null)
			{
				TopBar = new List<GameObject>();
			}

			if (LeftBar == null)
			{
				LeftBar = new List<GameObject>();
			}

			if (RightBar == null)
			{
				RightBar = new List<GameObject>();
			}

			if (BottomBar == null)
			{
				BottomBar = new List<GameObject>();
			}

			RefreshList();

			// Both handlers use the bars and lists, which exist by this point.
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.ADD_TO_SIDEBAR_COLLECTION, Handle_ADD_TO_SIDEBAR_COLLECTION);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.LEAVE_GAME, Handle_LEAVE_GAME);

			yield return null;
		}

		public void OnDestroy()
		{
			// During application quit this skips unregistering; otherwise every handler of this
			// object is removed from the manager.
			if (!GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}

		/// <summary>
		/// Starts all tweens back to the stored positions at once, then waits timing seconds. The
		/// caller therefore resumes after one tween length.
		/// </summary>
		public override IEnumerator Show()
		{
			foreach(KeyValuePair<GameObject,Vector3> keyValue in ShowList)
			{
				TagComponent tag = keyValue.Key.GetComponent<TagComponent>();
				if (tag != null && LockedObjects.Contains(tag.Tag))
				{
					continue;
				}

				SidebarCollectionOverrideComponent comp = keyValue.Key.GetComponent<SidebarCollectionOverrideComponent>();

				if (comp != null)
				{
					comp.Show();
				}
    			else
    			{
    				keyValue.Key.transform.localPositionTo(timing, keyValue.Value);
					
    				
    			}
    		}

			yield return new WaitForSeconds(timing);
		}


		/// <summary>
		/// Shows only objects whose tag is in the array, and it ignores LockedObjects. Null or
		/// empty input does nothing, and unlike Show it returns without waiting.
		/// </summary>
		public override void ForceShowByTag(string[] stringParams)
		{
			if (stringParams == null || stringParams.Length == 0)
			{
				return;
			}
			
			foreach(KeyValuePair<GameObject,Vector3> keyValue in ShowList)
			{
				TagComponent tag = keyValue.Key.GetComponent<TagComponent>();
				if (tag != null)
				{
					foreach(string stringParam in stringParams)
					{
						if (stringParam == tag.Tag)
						{
							SidebarCollectionOverrideComponent comp = keyValue.Key.GetComponent<SidebarCollectionOverrideComponent>();

							if (comp != null)
							{
								comp.Show();
							}
			    			else
			    			{
			    				keyValue.Key.transform.localPositionTo(timing, keyValue.Value);
			    			}
						}
					}
					
				}
				
			}
			
		}

		/// <summary>
		/// Jumps each unlocked object straight to its hidden offset with no tween, yet still waits
		/// timing seconds before finishing.
		/// </summary>
		public override IEnumerator HideInstant()
		{
			float timeToProcess = timing;
    	

    		foreach(KeyValuePair<GameObject,Vector3> keyValue in HideList)
    		{
				TagComponent tag = keyValue.Key.GetComponent<TagComponent>();
				if (tag != null && LockedObjects.Contains(tag.Tag))
				{
					continue;
				}

				SidebarCollectionOverrideComponent comp = keyValue.Key.GetComponent<SidebarCollectionOverrideComponent>();

				if (comp != null)
				{
					comp.Hide();
				}
				else
				{
    				// The move is relative, so hiding an object twice moves it twice as far.
    				keyValue.Key.transform.localPosition += keyValue.Value  * Magnitude;
				}
    		}
			yield return new WaitForSeconds(timeToProcess);
		}

		/// <summary>
		/// Hides objects one at a time, 0.05 s apart, then waits timing seconds more. With four
		/// objects and a timing of 0.25 this takes 4 × 0.05 + 0.25 = 0.45 s.
		/// </summary>
		public override IEnumerator Hide()
		{
			float timeToProcess = timing;
    	

    		foreach(KeyValuePair<GameObject,Vector3> keyValue in HideList)
    		{
				TagComponent tag = keyValue.Key.GetComponent<TagComponent>();
				if (tag != null && LockedObjects.Contains(tag.Tag))
				{
					continue;
				}

				SidebarCollectionOverrideComponent comp = keyValue.Key.GetComponent<SidebarCollectionOverrideComponent>();
    	
				if (comp != null)
				{
					comp.Hide();
				}
				else if (timeToProcess > 0.01f)
    			{
		    		// The offset is the direction times Magnitude, for example (0,-1,0) × 650 =
		    		// (0,-650,0) for an object in the bottom bar.
		    		keyValue.Key.transform.localPositionTo(timeToProcess, keyValue.Value * Magnitude, true);
					
				}
    			else
    			{
    					keyValue.Key.transform.localPosition += keyValue.Value * Magnitude;
					
    			}
				//hopefully this makes the bars visually look like they aren't fecking dancing to the beat
				yield return new WaitForSeconds(0.05f);
    		}
		
			yield return new WaitForSeconds(timeToProcess);
		}

		/// <summary>
		/// Locks by tag and allows duplicates. Locks affect Show, Hide and HideInstant, but not
		/// ForceShowByTag.
		/// </summary>
		public override void LockItems(string[] stringParams)
		{
			foreach(string s in stringParams)
			{
				LockedObjects.Add(s);
			}
		}
		

		public override void UnlockAllItems()
		{
			LockedObjects.Clear();
		}

		/// <summary>
		/// Expects [tag, location]. The location is matched case-insensitively by substring, so
		/// "TopLeft" adds the object to both the top and left bars. A missing part or an unknown
		/// tag adds nothing, but the lists are rebuilt either way.
		/// </summary>
		public override IEnumerator AddTag(string[] stringParam)
		{
			string tag = string.Empty;
			if (stringParam.Length > 0)
			{
				tag = stringParam[0];
			}
			string location = string.Empty;
			if (stringParam.Length > 1)
			{
				location = stringParam[1];
			}
	
			if(tag != string.Empty && location != string.Empty)
			{
				GameObject go = TagComponent.GetObjectByTag(tag);

				if (go != null)
				{
					if (location.ToLower().Contains("top")) 
					{
						AddObjectToList(go, eBarTypes.eTopBar);
					}
					if (location.ToLower().Contains("bottom"))
					{
						AddObjectToList(go, eBarTypes.eBottomBar);
					}
					if (location.ToLower().Contains("left"))
					{
						AddObjectToList(go, eBarTypes.eLeftBar);
					}
					if (location.ToLower().Contains("right"))
					{
						AddObjectToList(go, eBarTypes.eRightBar);
					}
				}
				
			}

			RefreshList();

			yield return null;
		}
	}
}
