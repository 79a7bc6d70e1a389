/*
 * Sets Text through tk2dTextMeshUtils when the target has a tk2dTextMesh; otherwise nothing
 * changes.
 */
using UnityEngine;

[System.Serializable]
public class CompUIText : CompUIBase
{
    public string Text = string.Empty;

    public override void Apply (GameObject go)
    {
        tk2dTextMesh textMesh = go.GetComponent<tk2dTextMesh>();
        if (textMesh) {
            tk2dTextMeshUtils.SetText(textMesh, Text);
        }
    }
}
