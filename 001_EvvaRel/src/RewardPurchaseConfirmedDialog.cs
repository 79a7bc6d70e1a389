using UnityEngine;
using DorveRo.Rewards;

/// <summary>
/// Dialog displayed after a player successfully purchases a reward.
/// </summary>
public class RewardPurchaseConfirmedDialog : Dialog
{
	tk2dTextMesh redemptionCodeText;
	tk2dTextMesh expirationDateText;
	ScalingButton m_gotoWalletButton;

	protected override void Awake()
	{
		base.Awake();
		
		m_gotoWalletButton	= GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-walletButton").GetComponent<ScalingButton>();
		
		m_gotoWalletButton.ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(OnWalletButtonPressed);
		
		redemptionCodeText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextArea/TextCollection/CodeText").GetComponent<tk2dTextMesh>();
		expirationDateText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextArea/TextCollection/ExpirationText").GetComponent<tk2dTextMesh>();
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
		// The day count is cut to whole days and is measured from midnight today, so an expiry
		// later today shows 0.
		int dayDifference = (int)(date - System.DateTime.Today).TotalDays;
		
		string formatted = date.ToString("MMMM dd, yyyy") + "\n(" +dayDifference+ " days from now)";
		
		tk2dTextMeshUtils.SetText(expirationDateText, formatted);
	}
	
	private void OnWalletButtonPressed(BaseButton button)
	{
		button.SetButtonEnabled(false);
		// The subscription is made before the request, so a reply cannot be missed. ShowWalletView
		// removes it so it runs only once.
		RewardsManager.Instance.PurchasedRewardsDataReady += ShowWalletView;
		RewardsManager.Instance.RequestRewardsWalletFromServer();
	}

	/// <summary>
	/// Shows the rewards wallet menu.
	/// </summary>
	private void ShowWalletView()
	{
		RewardsManager.Instance.PurchasedRewardsDataReady -= ShowWalletView;
		EventManager.OnTransitionToMenu("RewardsWallet", false);
	}
}
