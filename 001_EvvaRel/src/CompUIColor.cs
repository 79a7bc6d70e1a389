/*
 * Colours a GameObject through the first matching component it finds. A GradientController takes
 * priority and gets a top-to-bottom gradient. Otherwise, a tk2d text mesh gets a two-colour
 * gradient, a tk2d sprite gets only the first colour, a progress bar gets a gradient, and any
 * other object gets its renderer's material colour. The single-colour constructor sets both
 * colours to the same value.
 */
using UnityEngine;

[System.Serializable]
public class CompUIColor : CompUIBase
{
    public Color ObjectColor = Color.white;
    public Color ObjectColor2 = Color.white;

    public CompUIColor (Color color1, Color color2)
    {
        ObjectColor = color1;
        ObjectColor2 = color2;
    }

    public CompUIColor (Color color)
    {
        ObjectColor = color;
        ObjectColor2 = color;
    }

    public CompUIColor ()
    {
    }

    public override void Apply (GameObject go)
    {
        GradientController gradientController = go.GetComponent<GradientController> ();
        if (gradientController == null) {
            if (go.GetComponent<tk2dTextMesh> () != null) {
                tk2dTextMesh textMesh = go.GetComponent<tk2dTextMesh> ();
                textMesh.useGradient = true;
                textMesh.color = ObjectColor;
                textMesh.color2 = ObjectColor2;
                // Commit pushes the new colours into the text mesh.
                textMesh.Commit ();
            } else if (go.GetComponent<tk2dBaseSprite> () != null) {
                tk2dBaseSprite baseSprite = go.GetComponent<tk2dBaseSprite> ();
                baseSprite.color = ObjectColor;
            } else if (go.GetComponent<ProgressBarController> () != null) {
                ProgressBarController progressBar = go.GetComponent<ProgressBarController> ();
                progressBar.SetMeterColorGradient (ObjectColor, ObjectColor2);
            } else {
                Renderer renderer = go.GetComponent<Renderer> ();
                renderer.material.color = ObjectColor;
            }
        } else {
            gradientController.SetGradient (GradientController.Direction.TopToBottom, ObjectColor, ObjectColor2);
        }
    }
}
