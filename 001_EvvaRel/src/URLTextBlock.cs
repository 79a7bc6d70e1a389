/*
 * TextBlock that also finds a HyperLinkText under its object and sets the link's label and target;
 * with no link found, SetURL does nothing.
 */
using UnityEngine;

public class URLTextBlock : TextBlock
{
	public HyperLinkText hyperLinkObj;

	public URLTextBlock(GameObject go) : base(go)
	{
		hyperLinkObj = go.GetComponentInChildren<HyperLinkText>();
	}

	public void SetURL(string label, string url)
	{
		if(hyperLinkObj == null)
			return;

		tk2dTextMesh linkTextMesh = GameObjectUtils.GetChildGameObjectByName(hyperLinkObj.gameObject, "text").GetComponent<tk2dTextMesh>();
		tk2dTextMeshUtils.SetText(linkTextMesh, label);
		hyperLinkObj.SetLink(url);
	}
}
