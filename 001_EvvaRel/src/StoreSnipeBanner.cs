using UnityEngine;

/// <summary>
/// Class that controls the corner snipe banner component of a store card.
/// </summary>
public class StoreSnipeBanner : MonoBehaviour
{
    private tk2dTextMesh m_bannerText;

    /// <summary>
    /// Expects a child named "Text" with a tk2dTextMesh on the banner prefab.
    /// </summary>
    private void Awake()
    {
        GameObject textGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "Text");
        m_bannerText = textGameObject.GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Sets the banner text as given, with no formatting or localization.
    /// </summary>
    public void SetBannerText(string text)
    {
        tk2dTextMeshUtils.SetText(m_bannerText, text);
    }
}
