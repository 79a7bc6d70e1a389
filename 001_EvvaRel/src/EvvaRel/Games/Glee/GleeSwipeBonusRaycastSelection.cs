using UnityEngine;
using System.Collections;
using System;

namespace EvvaRel.Games.Glee {
    /// <summary>
    /// Finds the nearest swipeable projectile under a screen point.
    /// </summary>
    public class GleeSwipeBonusRaycastSelection : ScriptableObject 
	{
		protected const float RaycastDistance = 10000;
		
		// The comparer to use when sorting a list of ray cast hits from nearest to farthest
		public class RaycastHitComparer: System.Collections.Generic.IComparer<RaycastHit>
		{
			protected bool _ascending;
			
			public RaycastHitComparer(bool ascending)
			{
				_ascending=ascending;
			}
			
			/// <summary>
			/// Ascending orders nearest first; descending reverses the arguments.
			/// </summary>
			public int Compare (RaycastHit lhs, RaycastHit rhs)
			{
				if (_ascending)
				{
					return lhs.distance.CompareTo(rhs.distance);
				}else{
					return rhs.distance.CompareTo( lhs.distance);
				}
			}
		}
		
		private Camera cam;
		
		public GleeSwipeBonusRaycastSelection(Camera c)
		{
			cam = c;
		}
		
		// sort for raycast hits from nearest to farthest
		private void SortRaycastHitsByDistance(RaycastHit[] raycastHits, bool ascending=true)
		{
			RaycastHitComparer comparer=new RaycastHitComparer(ascending);
			Array.Sort(raycastHits,comparer);
		}
		
		// Checks for collision between Ray cast, generated from clicking on the screen, and game objects contained.
		// Returns game object if collided, null otherwise
		public GameObject CheckRayCollision(Vector3 position)
		{
			// All hits along the ray are collected, not just the first, so a non-projectile
			// collider in front does not hide a projectile behind it.
			Ray ray = cam.ScreenPointToRay(position);
			// Collect all raycast hits based on current positioning
            RaycastHit[] raycastHits = Physics.RaycastAll(ray, RaycastDistance);
			
			//	Draw Debug ray for editor
			Debug.DrawRay(ray.origin,ray.direction * RaycastDistance,Color.red, 10);
			
			GameObject returnObject = null;
			if (raycastHits.Length > 0)
			{
				// Sort the raycast hits from nearest to farthest and grab the nearest hit
				SortRaycastHitsByDistance(raycastHits, true);
				
				Collider hitButton = null;
				
				foreach (RaycastHit hit in raycastHits) 
				{
					hitButton = hit.collider;
					if (hitButton != null)
					{
						// Each collider along the ray up to the chosen projectile is enabled while
						// scanning.
						hitButton.enabled = true;
					}
					
					GameObject tempObj = hit.collider.gameObject;
					if(tempObj.name == "cabbage" || tempObj.name == "watermelon" || tempObj.name == "tomato")
					{
						GleeProjectile bonusProj = tempObj.GetComponent<GleeProjectile>();
						if(bonusProj != null)
						{
							// Marking the projectile as swiped here makes the same one unswipeable
							// on the next check.
							if (bonusProj.IsSwipeable())
							{
								returnObject = tempObj;
								bonusProj.SetSwiped();
								
							}
						}
					}
					if(returnObject != null)
					{
						break;
					}
				}
			}
			return returnObject;
		}
	}
}
