/*
 * Keeps one shared tk2dPerspectiveSortManager; GetInstance creates it on a new GameObject under
 * the given parent and returns null until a call passes a non-null parent.
 */
using UnityEngine;

public class tk2dPerspectiveSortManager : MonoBehaviour
{
	static tk2dPerspectiveSortManager instance = null;
	

	public static tk2dPerspectiveSortManager GetInstance( GameObject parent = null )
	{	
		if( null == instance )
		{
			if( null!= parent )
			{
				GameObject tk2dPerspectiveSortManagerObject = new GameObject("tk2dPerspectiveSortManager");
				instance = tk2dPerspectiveSortManagerObject.AddComponent<tk2dPerspectiveSortManager>();
				tk2dPerspectiveSortManagerObject.transform.parent = parent.transform;
			}
		}
		
		return instance;
	}
	
	
}
