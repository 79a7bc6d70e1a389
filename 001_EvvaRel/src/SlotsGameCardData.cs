/*
 * Holds the art one slot game card is built from: a sprite with local position and scale for the
 * foreground, background and logo, plus a transition sprite, a logo offset and two colours.
 */
using UnityEngine;


public class SlotsGameCardData : ScriptableObject
{
    public Sprite foregroundTexture = null;
    public Vector3 foregroundPosition = Vector3.zero;
    public Vector3 foregroundScale = Vector3.one;

    public Sprite backgroundTexture = null;
    public Vector3 backgroundPosition = Vector3.zero;
    public Vector3 backgroundScale = Vector3.one;

    public Sprite LogoTexture = null;
    public Vector3 LogoPosition = Vector3.zero;
    public Vector3 LogoScale = Vector3.one;

    public Sprite TransitionTexture = null;
    public Vector3 TransitionPosition = Vector3.zero;
    public Vector3 TransitionScale = Vector3.one;
    public Vector3 LogoOffSet = Vector3.zero;
    
    public Color colorTop;
    public Color colorBottom;
}
