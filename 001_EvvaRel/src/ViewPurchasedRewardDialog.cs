/*
 * Shows a purchased reward in a dialog with a scrollable text area, and offers sharing to Facebook
 * and, when allowed, cancelling the reward. Awake looks up fixed child objects by path. Populate
 * must then be called with a reward: it stores the reward, chooses which detail blocks to fill or
 * hide from the reward's status, and sizes the slider from the total height of the added blocks.
 * The share handler reads the stored reward, so it depends on Populate having run. The slider's
 * "ui" object stays hidden until the animate-in finishes, and is hidden again when the dialog
 * deactivates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DorveRo.Analytics;
using DorveRo.Network.Models.Purchases;
using DorveRo.Rewards;
using DorveRo.Social;

public class ViewPurchasedRewardDialog : Dialog
{
	private Slider m_slider;
	/// <summary>
	/// The "Slider/anchor/ui" object, the same object Populate searches for the text blocks.
	/// </summary>
	private GameObject m_sliderUiObj;
	private GameObject fbShareObj; 
	private tk2dTextMesh nameText;
	private tk2dTextMesh locationText;

	private GameObject rewardImagePlane;

	private GameObject redemptionCodeBlock;
	private GameObject expirationBlock;
	private GameObject contactNumberBlock;
	private GameObject hoursOfOperationBlock;
	private GameObject redeemInstructionsBlock;
	private GameObject termsBlock;
	private GameObject refundPolicyBlock;
	private GameObject descriptionBlock;
	private GameObject urlInfoBlock;

	private GameObject cancelRewardBlock;

	private GameObject m_refundedBlock;
	private GameObject m_canceledBlock;
	private GameObject m_redeemedBlock;
	private GameObject m_expiredBlock;

	/// <summary>
	/// Set by Populate and read by ONFBShare and its completion callback.
	/// </summary>
	private PurchasedReward myReward;

	/// <summary>
	/// Child paths are fixed; a renamed child in the prefab makes the lookups here fail.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		nameText = GameObjectUtils.GetChildGameObjectByName (BodyObject, "SharedShell/RewardNameText").GetComponent<tk2dTextMesh>();
		locationText = GameObjectUtils.GetChildGameObjectByName (BodyObject, "SharedShell/RewardLocationText").GetComponent<tk2dTextMesh>();
		rewardImagePlane = GameObjectUtils.GetChildGameObjectByName(BodyObject, "SharedShell/RewardImage/RewardImagePlane").gameObject;

		fbShareObj = GameObjectUtils.GetChildGameObjectByName (	BodyObject, "FB-ShareButton").gameObject;

		GameObject innerTextScrollArea = GameObjectUtils.GetChildGameObjectByName (BodyObject, "InnerTextScrollArea");
		m_slider = GameObjectUtils.GetChildGameObjectByName (innerTextScrollArea, "Slider").GetComponent<Slider>();
		m_sliderUiObj = GameObjectUtils.GetChildGameObjectByName (GameObjectUtils.GetChildGameObjectByName (m_slider.gameObject, "anchor"), "ui");
	}

	protected override void Start()
	{
		// Kept hidden during the opening animation; OnAnimateInComplete shows it again.
		m_sliderUiObj.SetActive(false);

		// Wire up Share Buttons
		fbShareObj.GetComponent<ScalingButton>().ButtonPressedEvent += ONFBShare;

		base.Start();
	}

	/// <summary>
	/// The mask must exist before the base animate-in starts, hence the awaited coroutine first.
	/// </summary>
	protected override IEnumerator coAnimateIn()
	{
		// create mask around slider UI
		yield return StartCoroutine(coCreateDialogMasks());
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}

	protected IEnumerator coCreateDialogMasks()
	{
		// The body is hidden but set to full scale while the mask is created. It is then returned
		// to zero scale and reactivated for the animate-in that follows.
		bodyTransform.gameObject.SetActive(false);
		bodyTransform.localScale = Vector3.one;

		GameObject innerTextBackgroundGO = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/InnerFill");
		DialogMask mask = innerTextBackgroundGO.AddComponent<DialogMask>();
		yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.DIALOG, 0 ,0 ,0 ,5F));
		bodyTransform.localScale = Vector3.zero;
		bodyTransform.gameObject.SetActive(true);
	}

	public override void OnAnimateInComplete()
	{
		m_sliderUiObj.SetActive(true);
		base.OnAnimateInComplete();
	}

	public override void OnDeactivated( bool animateOut )
	{
		m_sliderUiObj.SetActive(false);
		base.OnDeactivated( animateOut );
	}

	/// <summary>
	/// Logs a "Clicked" analytics event tagged with the reward name and starts the share. The
	/// completion callback logs "Shared" with the same parameters and closes this dialog.
	/// </summary>
	protected void ONFBShare(BaseButton btn)
	{
		string shareSubject = string.Format("I Just Earned: {0}", myReward.NameShort);
		string shareActionName = string.Format("SEE MORE {0} REWARDS", ConfigManager.Config.PRODUCT_NAME_SHORT.ToUpper());
		string description = myReward.Description;
		
		string url = myReward.ImageThumbUrl;

		Dictionary<string, string> jsonDict = new Dictionary<string, string>();
		jsonDict.Add("reward_name", myReward.NameShort);

		UniversalAnalyticsManager.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.VIP_REWARDS_FACEBOOK), 
			new Dictionary<string, string>() {
				{"st2", "Clicked"}
			}, jsonDict);

		FacebookManager.Instance.ShareReward(myReward.NameShort, shareSubject, shareActionName, description, url, true, delegate() 
		{
			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.VIP_REWARDS_FACEBOOK), 
				new Dictionary<string, string>() {
					{"st2", "Shared"}
			}, jsonDict);

			OnClose(false);

		});
	}

	/// <summary>
	/// Equals |size.y|: a center of 10 and size of 40 give top 30, bottom -10, and height 40.
	/// </summary>
	private float GetColliderHeight(BoxCollider box)
	{
		return Mathf.Abs(GetTop(box) - GetBottom(box));
	}
	private float GetTop(BoxCollider box)
	{
		return box.center.y + (box.size.y / 2);
	}
	private float GetBottom(BoxCollider box)
	{
		return box.center.y - (box.size.y / 2);
	}

	/// <summary>
	/// Checks run in a fixed priority: refunded, canceled, expired, redeemed, and otherwise active.
	/// A reward that is both refunded and expired therefore shows only the refunded block. Each
	/// block filled with text is added to scrollableText, whose total height later decides whether
	/// the slider scrolls.
	/// </summary>
	public void Populate(PurchasedReward reward)
	{
		myReward = reward;
	
		GameObject sliderUI =  GameObjectUtils.GetChildGameObjectByName (GameObjectUtils.GetChildGameObjectByName (m_slider.gameObject, "anchor"), "ui");
		redemptionCodeBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "RedemptionCodeBlock");
		expirationBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "ExpirationBlock");
		contactNumberBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "ContactNumberBlock");
		hoursOfOperationBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "HoursOfOperationBlock");
		redeemInstructionsBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "RedeemInstructionsBlock");
		termsBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "TermsBlock");
		refundPolicyBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "RefundPolicyBlock");
		descriptionBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "DescriptionBlock");
		urlInfoBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "URLInfoBlock");

		cancelRewardBlock = GameObjectUtils.GetChildGameObjectByName(sliderUI, "CancelRewardBlock");

		m_refundedBlock  = GameObjectUtils.GetChildGameObjectByName(sliderUI, "RefundedBlock");
		m_canceledBlock  = GameObjectUtils.GetChildGameObjectByName(sliderUI, "CanceledBlock");
		m_redeemedBlock  = GameObjectUtils.GetChildGameObjectByName(sliderUI, "RedeemedBlock");
		m_expiredBlock   = GameObjectUtils.GetChildGameObjectByName(sliderUI, "ExpiredBlock");


		// Only logs; whether the cancel link appears is decided in the active branch.
		if (reward.UserCanCancel)
		{
			Debug.LogWarning("User can cancel this reward:" + reward.Name);
		}

		ScrollableTextfield scrollableText = new ScrollableTextfield();
		// This padding is added again to the measured text height when sizing the slider.
		scrollableText.padding = 50;
		
		setRewardName( reward.NameShort );
		setLocation( reward );
		LoadRewardImage(reward.ImageThumbUrl);
		
		// The redemption code is filled and counted in every status.
		TextBlock textBlock = new TextBlock(redemptionCodeBlock);
		textBlock.Set("Body", reward.RedemptionCode);
		scrollableText.AddBlock(textBlock);

		if(cancelRewardBlock != null)
		{
			cancelRewardBlock.SetActive(false);
		}

		//
		// set the reward status
		//
		if (reward.IsRefunded)
		{
			if (null != urlInfoBlock) urlInfoBlock.SetActive(false);
			textBlock = new TextBlock(m_refundedBlock);
			scrollableText.AddBlock(textBlock);

			// Final states hide every detail block, the other status blocks and the share button,
			// so only the code and the status block remain.
			expirationBlock.SetActive(false);
			contactNumberBlock.SetActive(false);
			hoursOfOperationBlock.SetActive(false);
			redeemInstructionsBlock.SetActive(false);
			termsBlock.SetActive(false);
			refundPolicyBlock.SetActive(false);
			descriptionBlock.SetActive(false);
			m_canceledBlock.SetActive(false);
			m_redeemedBlock.SetActive(false);
			m_expiredBlock.SetActive(false);
			fbShareObj.SetActive(false);
		}
		else if (reward.IsCanceled)
		{
			if (null != urlInfoBlock) urlInfoBlock.SetActive(false);
			textBlock = new TextBlock(m_canceledBlock);
			scrollableText.AddBlock(textBlock);

			expirationBlock.SetActive(false);
			contactNumberBlock.SetActive(false);
			hoursOfOperationBlock.SetActive(false);
			redeemInstructionsBlock.SetActive(false);
			termsBlock.SetActive(false);
			refundPolicyBlock.SetActive(false);
			descriptionBlock.SetActive(false);
			m_refundedBlock.SetActive(false);
			m_redeemedBlock.SetActive(false);
			m_expiredBlock.SetActive(false);
			fbShareObj.SetActive(false);
		}
		else if (reward.IsExpired)
		{
			if (null != urlInfoBlock) urlInfoBlock.SetActive(false);
			textBlock = new TextBlock(m_expiredBlock);
			scrollableText.AddBlock(textBlock);

			expirationBlock.SetActive(false);
			contactNumberBlock.SetActive(false);
			hoursOfOperationBlock.SetActive(false);
			redeemInstructionsBlock.SetActive(false);
			termsBlock.SetActive(false);
			refundPolicyBlock.SetActive(false);
			descriptionBlock.SetActive(false);
			m_refundedBlock.SetActive(false);
			m_redeemedBlock.SetActive(false);
			m_canceledBlock.SetActive(false);
			fbShareObj.SetActive(false);
		}
		else if (reward.IsRedeemed)
		{
			// A redeemed reward keeps all redemption details and the share button visible, and
			// hides only the expiration and other status blocks.
			if (null != urlInfoBlock) urlInfoBlock.SetActive(false);
			textBlock = new TextBlock(m_redeemedBlock);
			scrollableText.AddBlock(textBlock);

			// user has already redeemed so display all the redemption details

			textBlock = new TextBlock(contactNumberBlock);
			textBlock.Set("Body", reward.RedemptionPhone);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(hoursOfOperationBlock);
			textBlock.Set("Body", reward.RedemptionHours);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(redeemInstructionsBlock);
			textBlock.Set("Body", reward.RedemptionInstructionsExtended);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(termsBlock);
			textBlock.Set("Body", reward.TermsAndConditionsExtended);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(refundPolicyBlock);
			textBlock.Set("Body", reward.RefundPolicy);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(descriptionBlock);
			textBlock.Set("Body", reward.Description);
			scrollableText.AddBlock(textBlock);

			expirationBlock.SetActive(false);
			m_refundedBlock.SetActive(false);
			m_canceledBlock.SetActive(false);
			m_expiredBlock.SetActive(false);
		}
		else
		{
			textBlock = new TextBlock(expirationBlock);
			DateTime expiresDate = reward.Expires;
			// Subtracts local midnight today and truncates toward zero: an expiry 1.5 days away
			// gives 1, and daysLeftText turns that into "(1 day from now)".
			int daysLeft = (int)(expiresDate - DateTime.Today).TotalDays;
			string text = expiresDate.ToString("MMMM dd, yyyy") + "\n" + daysLeftText(daysLeft);
			textBlock.Set("Body", text);
			scrollableText.AddBlock(textBlock);

			if(null != cancelRewardBlock)
			{
				// The cancel block is added to the scroll text, but it is only visible when the
				// reward allows the user to cancel.
				URLTextBlock cancelRewardBlockScript = new URLTextBlock(cancelRewardBlock);
				scrollableText.AddBlock(cancelRewardBlockScript);
				cancelRewardBlock.SetActive(reward.UserCanCancel);

				HyperLinkText hyperLinkText = cancelRewardBlock.GetComponentInChildren<HyperLinkText>();

				if(null != hyperLinkText)
				{
					// The link opens CancelRewardDialog from the "main" bundle, passes it this
					// same reward once it loads, and closes this dialog right away.
					hyperLinkText.SetLinkCallback(delegate()
					{
						DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/CancelRewardDialog", delegate(Dialog dialog) {

							CancelRewardDialog cancelRewardDialog = dialog.GetComponent<CancelRewardDialog>();
							if (cancelRewardDialog != null) {
								cancelRewardDialog.SetReward(reward);
							}

						}, DialogManager.DialogTagEnum.None, null, false);

						OnClose(false);
					});
				}
			}

			textBlock = new TextBlock(contactNumberBlock);
			textBlock.Set("Body", reward.RedemptionPhone);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(hoursOfOperationBlock);
			textBlock.Set("Body", reward.RedemptionHours);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(redeemInstructionsBlock);
			textBlock.Set("Body", reward.RedemptionInstructionsExtended);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(termsBlock);
			textBlock.Set("Body", reward.TermsAndConditionsExtended);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(refundPolicyBlock);
			textBlock.Set("Body", reward.RefundPolicy);
			scrollableText.AddBlock(textBlock);

			textBlock = new TextBlock(descriptionBlock);
			textBlock.Set("Body", reward.Description);
			scrollableText.AddBlock(textBlock);
			
			
			// The link block is filled only when all three link fields are non-empty. Otherwise it
			// is hidden so no empty link shows.
			if (!string.IsNullOrEmpty(reward.LinkUrl) && 
				!string.IsNullOrEmpty(reward.LinkLabel) &&
				!string.IsNullOrEmpty(reward.LinkDescription) &&
				null != urlInfoBlock)
			{
				URLTextBlock urlTextBlock = new URLTextBlock(urlInfoBlock);
				urlTextBlock.SetURL(reward.LinkLabel, reward.LinkUrl);
				urlTextBlock.Set("URL Description", reward.LinkDescription);
				scrollableText.AddBlock(urlTextBlock);
			}
			else if (null != urlInfoBlock)
			{
				urlInfoBlock.SetActive(false);
			}
			
			
			m_refundedBlock.SetActive(false);
			m_canceledBlock.SetActive(false);
			m_redeemedBlock.SetActive(false);
			m_expiredBlock.SetActive(false);
		}

		// With a slider height of 400, text of 350 plus 50 padding gives 400, so scrolling is
		// turned off. Text of 600 gives 650, which sets a scroll range of 250.
		float sliderHeight = GetColliderHeight(m_slider.SliderCollider);
		float textHeight = scrollableText.Height() + scrollableText.padding;

		if( textHeight <= sliderHeight )
		{
			m_slider.SetSlideable(false);
		}
		else
		{
			m_slider.SetUIAnchorPosition( new Vector3(0,0,0) );
			m_slider.SetUIBounds(0,0,0,textHeight - sliderHeight );
			m_slider.SetSlideable(true);
		}
	}

	private void setRewardName( string text )
	{
		tk2dTextMeshUtils.SetText(nameText, text);
	}
	
	private void setLocation(PurchasedReward reward) 
	{
		// Builds the location line from outlet, property and location names plus the category
		// converted from TypeId.
		string displayLocation = RewardsUtils.GetDisplayLocation(reward.OutletName, reward.PropertyName, reward.LocationName, RewardCategoryData.CategoryIntToEnum(reward.TypeId));
		setLocation(displayLocation);
	}

	private void setLocation( string text )
	{
		tk2dTextMeshUtils.SetText(locationText, text);
	}

	private void LoadRewardImage(string imgUrl)
	{
		WWWImageGet.GetDataForImageURL(imgUrl, rewardImagePlane, OnImageLoadSuccess, OnImageLoadFailed, false);
	}
	
	private string daysLeftText( int daysLeft )
	{
		// Singular only for exactly 1; 0 and 3 both read "days".
		string days = daysLeft==1 ? "day" : "days";
		return "(" + daysLeft + " " + days + " from now)";
	}

	private void OnImageLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
	{
		// Errors while applying the texture are logged instead of thrown, so a bad image does not
		// break the dialog.
		try
		{
			rewardImagePlane.GetComponent<Renderer>().material.mainTexture = texture;
			connection.LoadImageIntoTexture(texture);
		}
		catch (Exception e)
		{
			PSLog.LogError(this, "Error loading purchased reward image[" + imageUrl + "]: " + e, true);
		}
	}
	
	private void OnImageLoadFailed(string imageUrl, string error)
	{
		PSLog.LogError(this, "Error loading purchased reward image[" + imageUrl + "]: " + error, true);
	}
}
