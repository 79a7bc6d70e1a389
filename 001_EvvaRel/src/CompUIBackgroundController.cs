/*
 * A component that adds a SpriteRenderer when created and, on Apply, writes the show flag, offset,
 * scale and sprite from Data. Show is applied first, and Sprite relies on the renderer that Create
 * added.
 */
using UnityEngine;

[System.Serializable]
public class CompUIBackgroundData
{
    public CompUIShow BackgroundShow;
    public CompUIPosition BackgroundOffset;
    public CompUIScale BackgroundScale;
    public CompUISprite BackgroundSprite;
}

class CompUIBackgroundController : CompUIBaseController
{
    public CompUIBackgroundData Data;

    public override void Create()
    {
        if (gameObject.GetComponent<SpriteRenderer>() == null)
        {
            gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public override void Apply()
    {
        Data.BackgroundShow.Apply(gameObject);
        Data.BackgroundOffset.Apply(gameObject);
        Data.BackgroundScale.Apply(gameObject);
        Data.BackgroundSprite.Apply(gameObject);
    }
}
