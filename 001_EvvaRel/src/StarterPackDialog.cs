using UnityEngine;

public class StarterPackDialog : Dialog {

    protected override void Awake()
	{
	    base.Awake();

        //Unstretch the Dialog so that we get a consistent compression. This was the art desire.
        Transform bgTop = this.transform.Find("Body/BackgroundHilite");
        if (bgTop != null)
        {
            tk2dSprite bg = bgTop.GetComponent<tk2dSprite>();
            // Only the X scale is reset to 1 so the width is not stretched, while the height keeps
            // its stretch.
            bg.scale = new Vector3(1f, bg.scale.y, bg.scale.z);
        }

        //Reposition the NotSmartphone Close Button in a slightly different Place.
        Transform notSmartphone = this.transform.Find("Body/NP-closeButton");
	    if (notSmartphone != null)
	    {
            // Places the button 94 units in from the right edge, taking half the scaled width as
            // the edge.
            notSmartphone.localPosition = new Vector3((CameraUtils.GetScaledResolution().x/2)-94f, notSmartphone.localPosition.y, notSmartphone.localPosition.z);
	    }
	}
}
