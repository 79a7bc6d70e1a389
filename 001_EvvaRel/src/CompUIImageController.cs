/*
 * A component that ensures a SpriteRenderer when created, then applies offset, scale and sprite
 * from Data in that order.
 */
using UnityEngine;

[System.Serializable]
public class CompUIImageData
{
    public CompUIPosition Offset;
    public CompUIScale Scale;
    public CompUISprite Sprite;
}

class CompUIImageController : CompUIBaseController
{
    public CompUIImageData Data;

    public override void Create()
    {
        if (gameObject.GetComponent<SpriteRenderer>() == null)
        {
            gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public override void Apply()
    {
        Data.Offset.Apply(gameObject);
        Data.Scale.Apply(gameObject);
        Data.Sprite.Apply(gameObject);
    }
}
