/*
 * Fills in a win celebration window once at Start: the number object's material is tinted cyan,
 * the number text shows TotalWin and Unit separated by a space (the defaults give "1000000000 "),
 * and the title and "NP-titleText" texts are set when present.
 */
using UnityEngine;

public class FastWinCelebrationWindowController : MonoBehaviour {
	public tk2dTextMesh NPTitleText;
	public tk2dTextMesh TitleText;
	public tk2dTextMesh NumberText;
	public tk2dTextMesh ShadowNumberText;
	public GameObject NumberTextObj;
	
	private float startTime;
	private Vector3 originalScale;
	
	public string NPTitle;
	public string Title;
	public long TotalWin = 1000000000L;
	public string Unit = "";
	
	// Use this for initialization
	void Start () {
		if(NumberTextObj!=null)
		{
			NumberTextObj.GetComponent<Renderer>().material.color = Color.cyan;
		}
		
		// An exception at any step skips the remaining text updates and is only logged.
		try
		{
			tk2dTextMeshUtils.SetText(NumberText, TotalWin + " " + Unit);
			
			if(TitleText!=null)
			{
				tk2dTextMeshUtils.SetText(TitleText, Title);
			}
			
			GameObject npTitleTextObject = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "NP-titleText");
			// The lookup replaces whatever NPTitleText was assigned in the inspector, leaving it
			// null when no such child exists.
			NPTitleText = npTitleTextObject == null ? null : npTitleTextObject.GetComponent<tk2dTextMesh>();
			if(NPTitleText!=null)
			{
				tk2dTextMeshUtils.SetText(NPTitleText, NPTitle);
			}
		}
		catch
		{
			Debug.Log("Error in line 52 of FastWinCelebrationWindowController");
		}
	}
}
