/*
 * Writes Image into the target's SpriteRenderer, which the target must already have; when Image is
 * unassigned the current sprite stays.
 */
using UnityEngine;

[System.Serializable]
public class CompUISprite : CompUIBase
{

    public Sprite Image;

    [HideInInspector]
    public string DefaultResourcePath;

    public override void Apply (GameObject go)
    {
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (Image != null)
        {
            sr.sprite = Image;
        }
    }



}
