/*
 * Holds the journey card's logo texture and its placement, read by JourneyCard.OnCardReady.
 */
using UnityEngine;

public class JourneyCardData : MenuCardData
{
    public Texture2D logoTexture;
    public Texture2D AccumulatorLogo;
    public Vector3 logoPosition = Vector3.zero;
    public Vector3 logoScale = Vector3.one;

}
