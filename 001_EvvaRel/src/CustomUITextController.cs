/*
 * Writes a CustomUIText's string into this object's tk2dTextMesh. A text mesh is added only when
 * the object has no tk2dTextMesh, SpriteRenderer or MeshRenderer.
 */
using UnityEngine;

public class CustomUITextController : CustomUIBaseController 
{
    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        tk2dTextMesh textMeshGo = gameObject.GetComponent<tk2dTextMesh>();

        if (textMeshGo == null)
        {
            MeshRenderer meshSprite = gameObject.GetComponent<MeshRenderer>();
            SpriteRenderer spriteGo = gameObject.GetComponent<SpriteRenderer>();
            if (spriteGo == null && meshSprite == null)
            {
                textMeshGo = gameObject.AddComponent<tk2dTextMesh>();
            }
        }

        // An object that already has a SpriteRenderer or MeshRenderer but no tk2dTextMesh gets no
        // text. Here obj must be a CustomUIText, or the cast yields null and the access throws.
        if (textMeshGo != null)
        {
            tk2dTextMeshUtils.SetText(textMeshGo, (obj as CustomUIText).Text);
        }   
    }
}
