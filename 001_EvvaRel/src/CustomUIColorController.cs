/*
 * Applies a CustomUIColor to this object. SetupController stores the setting and chooses between a
 * solid colour and a gradient. The two setters pick the first matching component, and they call
 * each other only on opposite conditions: SetObjectColor hands off only when a GradientController
 * exists, and SetObjectGradientColor hands back only when none exists, so the calls never loop.
 */
using UnityEngine;

public class CustomUIColorController : CustomUIBaseController
{
    CustomUIColor uiColor;

    public override void SetupController (CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<GameObject> completionCallback = null)
    {
        // uiColor must be set here before SetObjectColor runs, because that method reads its
        // gradient flag.
        uiColor = obj as CustomUIColor;
        if (uiColor.Use2ColorGradient)
        {
            SetObjectGradientColor(uiColor.ObjectColor, uiColor.ObjectColor2);
        }
        else
        {
            SetObjectColor(uiColor.ObjectColor);
        }
    }

    public virtual void SetObjectColor (Color newColor)
    {
        GradientController gradientController = gameObject.GetComponent<GradientController> ();
        // A GradientController in solid mode gets the same colour at both ends, so it shows one
        // flat colour.
        if (gradientController == null || uiColor.Use2ColorGradient) {
            if (gameObject.GetComponent<tk2dTextMesh> () != null) {

                tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh> ();
                // Only the first colour is set here; the text mesh's useGradient is left as it
                // was.
                textMesh.color = newColor;
                textMesh.Commit();

            } else if (gameObject.GetComponent<tk2dBaseSprite> () != null) {

                tk2dBaseSprite baseSprite = gameObject.GetComponent<tk2dBaseSprite> ();
                baseSprite.color = newColor;

            } else if (gameObject.GetComponent<ProgressBarController> () != null) {

                ProgressBarController progressBar = gameObject.GetComponent<ProgressBarController> ();
                progressBar.SetMeterColor (newColor);

            } else if (gameObject.GetComponent<SpriteRenderer>() != null) {
                gameObject.GetComponent<SpriteRenderer>().color = newColor;
            }
            else {
                gameObject.GetComponent<Renderer> ().material.color = newColor;
            }
        } else {
            SetObjectGradientColor(newColor, newColor);
        }
    }

    public virtual void SetObjectGradientColor (Color newColor1, Color newColor2)
    {
        GradientController gradientController = gameObject.GetComponent<GradientController> ();
        if (gradientController == null) {
            if (gameObject.GetComponent<tk2dTextMesh> () != null) {

                tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh> ();
                textMesh.useGradient = true;
                textMesh.color = newColor1;
                textMesh.color2 = newColor2;
                textMesh.Commit();

            } else if (gameObject.GetComponent<tk2dBaseSprite> () != null) {

                tk2dBaseSprite baseSprite = gameObject.GetComponent<tk2dBaseSprite> ();
                baseSprite.color = newColor1;
            }
            else if (gameObject.GetComponent<ProgressBarController>() != null)
            {
                ProgressBarController progressBar = gameObject.GetComponent<ProgressBarController>();
                progressBar.SetMeterColorGradient(newColor1, newColor2); 
               

            } else if (gameObject.GetComponent<SpriteRenderer>() != null) {

                // For a SpriteRenderer, the first colour goes to the material's "_Tint" property
                // rather than to the renderer colour.
                gameObject.GetComponent<Renderer>().material.SetColor("_Tint", newColor1);

            } else {
                SetObjectColor(newColor1);
            }

        } else {
            // The gradient always runs top to bottom.
            gradientController.SetGradient (GradientController.Direction.TopToBottom, newColor1, newColor2);
        }
    }
}
