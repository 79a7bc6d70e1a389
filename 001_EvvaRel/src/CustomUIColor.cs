/*
 * Colour setting with a flag that chooses between one colour and a two-colour gradient. The
 * single-colour and default constructors store the same colour twice and clear the flag, while the
 * two-colour constructor sets it. ColorsApproximatelyEqual compares both colours channel by
 * channel.
 */
using UnityEngine;

[System.Serializable]
public class CustomUIColor : CustomUIBase
{
    public bool Use2ColorGradient;
    public Color ObjectColor = Color.white;
    public Color ObjectColor2 = Color.white;

    public CustomUIColor (Color color1, Color color2)
    {
        Use2ColorGradient = true;
        ObjectColor = color1;
        ObjectColor2 = color2;
    }

    public CustomUIColor (Color color)
    {
        Use2ColorGradient = false;
        ObjectColor = color;
        ObjectColor2 = color;
    }

    public CustomUIColor ()
    {
        ObjectColor = Color.white;
        Use2ColorGradient = false;
        ObjectColor2 = Color.white;
    }

    public CustomUIColor (CustomUIColor color)
    {
        Use2ColorGradient = color.Use2ColorGradient;
        ObjectColor = color.ObjectColor;
        ObjectColor2 = color.ObjectColor2;
    }

    /// <summary>
    /// Alpha is ignored. Each red, green and blue difference must be strictly under 0.02 for both
    /// colours; for example, 0.50 against 0.515 passes, while a gap of exactly 0.02 fails.
    /// </summary>
    public bool ColorsApproximatelyEqual (CustomUIColor otherColor)
    {
        float tolerance = .02f;
        Color diffColor1 = ObjectColor - otherColor.ObjectColor;
        diffColor1.r = Mathf.Abs(diffColor1.r);
        diffColor1.g = Mathf.Abs(diffColor1.g);
        diffColor1.b = Mathf.Abs(diffColor1.b);

        Color diffColor2 = ObjectColor2 - otherColor.ObjectColor2;
        diffColor2.r = Mathf.Abs(diffColor2.r);
        diffColor2.g = Mathf.Abs(diffColor2.g);
        diffColor2.b = Mathf.Abs(diffColor2.b);

        return (diffColor1.r < tolerance && diffColor1.g < tolerance && diffColor1.b < tolerance &&
            diffColor2.r < tolerance && diffColor2.g < tolerance && diffColor2.b < tolerance);
    }

    /// <summary>
    /// Same test as above, against two plain colours instead of another setting.
    /// </summary>
    public bool ColorsApproximatelyEqual(Color otherColor1, Color otherColor2)
    {
        float tolerance = .02f;
        Color diffColor1 = ObjectColor - otherColor1;
        diffColor1.r = Mathf.Abs(diffColor1.r);
        diffColor1.g = Mathf.Abs(diffColor1.g);
        diffColor1.b = Mathf.Abs(diffColor1.b);

        Color diffColor2 = ObjectColor2 - otherColor2;
        diffColor2.r = Mathf.Abs(diffColor2.r);
        diffColor2.g = Mathf.Abs(diffColor2.g);
        diffColor2.b = Mathf.Abs(diffColor2.b);

        return (diffColor1.r < tolerance && diffColor1.g < tolerance && diffColor1.b < tolerance &&
            diffColor2.r < tolerance && diffColor2.g < tolerance && diffColor2.b < tolerance);
    }
}
