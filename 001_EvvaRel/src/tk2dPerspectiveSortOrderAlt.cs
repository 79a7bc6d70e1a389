/*
 * Each frame, sets the sorting order of every tk2d sprite or text mesh found at Start under this
 * transform, itself included, to its negated z position times ten, so nearer objects draw on top.
 */
using System.Collections.Generic;
using UnityEngine;




public class tk2dPerspectiveSortOrderAlt : MonoBehaviour
{
	private List<Transform> tk2dchildren;

	void Start()
	{
		tk2dchildren = Fetchtk2dTransformChildren(this.transform);
		Sort();
	}

	public void Sort()
	{
		foreach(Transform child in tk2dchildren)
		{
			// The int cast truncates, so a z of 2.35 gives -23.
			child.GetComponent<Renderer>().sortingOrder = (int)-(child.position.z * 10);
		}
	}

	void Update()
	{
		Sort();
	}

	private List<Transform> Fetchtk2dTransformChildren(Transform tran)
	{
		List<Transform> childrenList = new List<Transform>();
		if(tran.GetComponent<tk2dBaseSprite>() != null || tran.GetComponent<tk2dTextMesh>() != null)
		{
			childrenList.Add(tran);
		}
		foreach(Transform child in tran)
		{
			childrenList.AddRange(Fetchtk2dTransformChildren(child));
		}
		return childrenList;
	}
}
