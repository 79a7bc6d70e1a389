/*
 * Fills the two text lines of a store card's burst from named child text meshes. Awake caches both
 * meshes, so SetBurstText works only after Awake.
 */
using UnityEngine;

/// <summary>
/// Class that controls the card burst component of a store card.
/// </summary>
public class StoreCardBurst : MonoBehaviour
{
    private tk2dTextMesh m_topLineText;
    private tk2dTextMesh m_bottomLineText;

    private void Awake()
    {
        GameObject topLineGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "TopLineText");
        m_topLineText = topLineGameObject.GetComponent<tk2dTextMesh>();

        GameObject bottomLineGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "BottomLineText");
        m_bottomLineText = bottomLineGameObject.GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Both lines are set on every call; pass the current text for a line that should stay as it
    /// is.
    /// </summary>
    public void SetBurstText(string topLine, string bottomLine)
    {
        tk2dTextMeshUtils.SetText(m_topLineText, topLine);
        tk2dTextMeshUtils.SetText(m_bottomLineText, bottomLine);
    }
}
