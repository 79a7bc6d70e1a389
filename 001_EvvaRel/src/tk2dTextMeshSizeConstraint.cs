/*
 * Shrinks a text mesh uniformly whenever its updated text would be wider than targetSize.x. It
 * subscribes to the mesh's update event in Awake and unsubscribes on destroy.
 */
using UnityEngine;

public class tk2dTextMeshSizeConstraint : MonoBehaviour
{
    public Vector2 targetSize;
    public tk2dTextMesh target;
    
    private Vector3 initialScale;
    private bool wasInitialized = true;

    private void Awake()
    {
        if (target == null)
        {
            wasInitialized = false;
            return;
        }
        initialScale = target.scale;
        target.textUpdated += TextUpdated;
    }

    private void OnDestroy()
    {
        if (wasInitialized)
        {
            target.textUpdated -= TextUpdated;
        }
    }

    private void TextUpdated(tk2dTextMesh targetmesh, string text)
    {
        // The scale is reset first so that text which fits again returns to full size. Example:
        // width 250, target 200 and initial x scale 1 give 0.8 on x and y, with z set to 1.
        target.scale = initialScale;

        var bounds = targetmesh.GetEstimatedMeshBoundsForString(text);
        if (bounds.size.x > targetSize.x)
        {
            var newScale = (targetSize.x/bounds.size.x)*initialScale.x;
            target.scale = new Vector3(newScale, newScale, 1);
        }
    }
}
