using UnityEngine;

/// <summary>
/// Class that controls the VIP banner component of a store card.
/// </summary>
public class StoreVIPBanner : MonoBehaviour
{
    private tk2dTextMesh m_vipBannerText;

    /// <summary>
    /// Expects a child named "Text" with a tk2dTextMesh on the VIP banner prefab.
    /// </summary>
    private void Awake()
    {
        GameObject textGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "Text");
        m_vipBannerText = textGameObject.GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Sets the banner text as given; StoreCard builds the bonus percent wording.
    /// </summary>
    public void SetVipBannerText(string text)
    {
        tk2dTextMeshUtils.SetText(m_vipBannerText, text);
    }
}
