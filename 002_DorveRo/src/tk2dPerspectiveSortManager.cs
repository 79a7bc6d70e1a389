/*
 * Lazily creates one tk2dPerspectiveSortManager on a new child GameObject once a parent is
 * supplied. Until then GetInstance returns null.
 */
using UnityEngine;

public class tk2dPerspectiveSortManager : MonoBehaviour 
{
	private static tk2dPerspectiveSortManager instance;
	
	public static tk2dPerspectiveSortManager GetInstance(GameObject parent = null)
	{
		if(null == instance 
		&& null != parent)
		{
			GameObject managerGO = new GameObject("tk2dPerspectiveSortManager");
			instance = managerGO.AddComponent<tk2dPerspectiveSortManager>();
			managerGO.transform.parent = parent.transform;
		}
		
		return instance;
	}
}
