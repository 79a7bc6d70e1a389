using UnityEngine;

/// <summary>
/// Script attach to a purchase confirmed message thread after a trader has purchased a rewards.
/// </summary>
public class RewardPurchaseConfirmedContent : MonoBehaviour {
	
	tk2dTextMesh redemptionCodeText;
	tk2dTextMesh expirationDateText;

	protected virtual void Awake()
	{
		redemptionCodeText = GameObjectUtils.GetChildGameObjectByName(gameObject, "CodeText").GetComponent<tk2dTextMesh>();
		expirationDateText = GameObjectUtils.GetChildGameObjectByName(gameObject, "ExpirationText").GetComponent<tk2dTextMesh>();
	}
	
	/// <summary>
	/// Set the code the trader should use to get the redemption
	/// </summary>
	/// <param name="text">Redemption code</param>
	public void SetRedemptionCode(string text)
	{
		// Trim removes stray whitespace from the code; a null code throws here.
		tk2dTextMeshUtils.SetText(redemptionCodeText, text.Trim());
	}
	
	/// <summary>
	/// Set the expiration date
	/// </summary>
	/// <param name="date">Expiration date</param>
	public void SetExpiration(System.DateTime date)
	{
		// Counts whole days from today's midnight, cutting off any fraction. An expiry of tomorrow
		// at 18:00 shows 1, and a past date gives a negative number.
		int dayDifference = (int)(date - System.DateTime.Today).TotalDays;
		
		string formatted = date.ToString("MMMM dd, yyyy") + "\n(" +dayDifference+ " days from now)";
		
		tk2dTextMeshUtils.SetText(expirationDateText, formatted);
	}
}
