using UnityEngine;

/// <summary>
/// Class that controls the bonus loyalty banner component of a store card.
/// </summary>
public class StoreBonusLoyalty : MonoBehaviour
{
    private tk2dTextMesh m_bonusLoyaltyAmountText;

    private void Awake()
    {
        GameObject loyaltyValueTextGameObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "LoyaltyValueText");
        m_bonusLoyaltyAmountText = loyaltyValueTextGameObject.GetComponent<tk2dTextMesh>(); 
    }

    /// <summary>
    /// Always prefixes a plus sign, so 500 shows "+500" and a negative amount shows "+-500".
    /// </summary>
    public void SetBonusLoyaltyAmount(int bonusAmount)
    {
        tk2dTextMeshUtils.SetText(m_bonusLoyaltyAmountText, "+" + bonusAmount);
    }
}
