/*
 * Shows or hides the alert banner and shows the alert count in its "AlertCountText" child, which
 * is found once in Awake.
 */
using UnityEngine;

public class MainMenuAlertBanner : MonoBehaviour
{
    private tk2dTextMesh m_alertCountText;
    #region Unity Events
    private void Awake()
    {
        m_alertCountText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AlertCountText").GetComponent<tk2dTextMesh>();
    }
    #endregion

    public void SetVisible(bool isVisible)
    {
        // activeInHierarchy is also false under an inactive parent, so this may call
        // SetActive(true) and the banner can still stay hidden.
        if (gameObject.activeInHierarchy != isVisible)
            gameObject.SetActive(isVisible);
    }

    public void SetAlertCount(int alertCount)
    {
        tk2dTextMeshUtils.SetText(m_alertCountText, alertCount.ToString());
    }

    public bool IsVisible()
    {
        return gameObject.activeInHierarchy;
    }
}
