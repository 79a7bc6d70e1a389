/*
 * Shows a CustomUISprite's image through this object's SpriteRenderer, adding one when the object
 * has no renderer at all. An object drawn by a MeshRenderer is left untouched. Without an image
 * the SpriteRenderer is removed, even one that already existed, and no rotation is added.
 */
using UnityEngine;

public class CustomUISpriteController : CustomUIBaseController 
{
    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        CustomUISprite spriteObj = obj as CustomUISprite;
        SpriteRenderer customSprite = gameObject.GetComponent<SpriteRenderer>();
        if(customSprite == null)
        {
            MeshRenderer meshSprite = gameObject.GetComponent<MeshRenderer>();

            if (meshSprite == null)
            {
                customSprite = gameObject.AddComponent<SpriteRenderer>();
            }
            else
            {
                //No Sprite in the mesh so we're done!
                return;
            }
        }
        
        if (spriteObj.Image != null)
        {
            customSprite.sprite = spriteObj.Image;
        }
        else
        {
            if (spriteObj.Image == null)
            {
                // DestroyImmediate is used outside play mode, where Destroy cannot run. The early
                // return keeps a Rotate component from being added.
                if(!Application.isPlaying)
                    DestroyImmediate(customSprite);
                else
                    Destroy(customSprite);
                return;
            }
        }
        // Each call with Rotate set adds another Rotate component, set to keep spinning while the
        // game is paused.
        if (spriteObj.Rotate)
        {
            Rotate rotator = gameObject.AddComponent<Rotate>();
            rotator.AlwaysRotateEvenWhenPaused = true;
            rotator.rotationSpeedPerSecond = spriteObj.RotateSpeed;
        }
    }
}
