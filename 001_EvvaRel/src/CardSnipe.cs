/*
 * Wraps a card banner built from a "Fill" sprite child and a "Text" mesh child; both are looked up
 * once in Awake, so the setters work only after Awake has run.
 */
using UnityEngine;

public class CardSnipe : MonoBehaviour {

    private tk2dSprite fill;
    private tk2dTextMesh textMesh;

	// Use this for initialization
	void Awake () 
    {
        // Both children must exist under this object, or there is no transform to call
        // GetComponent on.
        Transform fillTransform = transform.Find("Fill");
        fill            = fillTransform.GetComponent<tk2dSprite>();
        
        Transform textTransform = transform.Find("Text");
        textMesh        = textTransform.GetComponent<tk2dTextMesh>();

	}
	
    public void SetFillColor(Color color)
    {
        fill.color      = color;
    }

    public void SetText(string text)
    {
        tk2dTextMeshUtils.SetText(textMesh, text);
    } 

}
