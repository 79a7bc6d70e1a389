/*
 * Drives a multi-step reward purchase dialog: one scrolling area swaps between an overview, full
 * description, terms, user data entry and purchase confirmation, each slid in or out by a tween.
 * SetSelectedRewardDetails fills every section from the chosen reward and enters the overview
 * state, and ChangeDialogState then routes all section changes through UpdateInnerConent. From the
 * overview, the player accepts terms and either goes to data entry or, when name and email are
 * already stored, buys directly. PurchaseReward sends the request under a waiting alert, and the
 * success or failure handler updates balances, stored info, alerts and analytics. Awake must run
 * before anything else, because every other method uses the child references it looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.DtoExtensions;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions;
using DorveRo.Rewards;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Social;

public class RewardPurchaseDialogShell : Dialog
{
	public RewardPurchaseDialogShell()
	{
	}
	
	/// <summary>
	/// Resolves every child widget by its path under BodyObject and keeps it in a field. A missing
	/// child or component fails here, not later.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		
		m_rewardNameText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "SharedShell/RewardNameText").GetComponent<tk2dTextMesh>();
		m_rewardLocationText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "SharedShell/RewardLocationText").GetComponent<tk2dTextMesh>();
		
		m_rewardImagePlane = GameObjectUtils.GetChildGameObjectByName(BodyObject, "SharedShell/RewardImage/RewardImagePlane");
		
		m_slider = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider").GetComponent<Slider>();
		
		m_acceptTermsObj = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/AcceptTerms");
		m_acceptTermsCheckbox = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/AcceptTerms/NP-acceptTermsCheckbox").GetComponent<GameObjectCheckbox>();
		m_levelLockInfoObj = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/LevelLockInfo");
		m_levelLockIcon = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/LevelLockInfo/VIPIcon").GetComponent<VIPIcon>();
		m_nextButtonLock = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/LevelLockInfo/NextButtonLockIcon").GetComponent<tk2dSprite>();
		m_buyButtonLock = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/LevelLockInfo/BuyButtonLockIcon").GetComponent<tk2dSprite>();
		m_nextButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/NP-nextButton").GetComponent<ScalingButton>();
		m_soldOutButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardDescAndTermsOverviewShell/SoldOutButton").GetComponent<ScalingButton>();
		m_rewardDescAndTermsOverviewContent = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider/anchor/ui/RewardDescAndTermsOverviewContent").GetComponent<RewardDescAndTermsOverviewContent>();
		
		m_purchaseButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardPurchaseShell/BuyButton").GetComponent<ScalingButton>();
		m_dataEntryContent = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider/anchor/ui/RewardUserDataEntryContent").GetComponent<RewardUserDataEntryContent>();

		m_gotoWalletButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "PurchaseConfirmedShell/NP-walletButton").GetComponent<ScalingButton>();
		m_fbShareButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "PurchaseConfirmedShell/FB-ShareButton").GetComponent<ScalingButton>();
		m_purchaseConfirmedContent = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider/anchor/ui/RewardPurchaseConfirmedContent").GetComponent<RewardPurchaseConfirmedContent>();

		m_backButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardFullDescAndTermsShell/NP-backButton").GetComponent<ScalingButton>();

		m_fullDescContent = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider/anchor/ui/RewardFullDescContent").GetComponent<RewardFullDescContent>();

		m_rewardTermsContent = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/Slider/anchor/ui/RewardTermsContent").GetComponent<RewardTermsContent>();
		
		// Every dismissal clears the caller's selected reward through
		// DismissedRewardPurchaseDialog.
		SetDismissedCallback(DismissedRewardPurchaseDialog);
		
		// Subscribed here and removed in OnDestroy. A login that finishes while the dialog is
		// alive resumes the Next flow without a second press.
		FacebookManager.Instance.OnLogin += OnFacebookGameServerLogin;
		
		// These four sections enter from and leave to offsets of the origin. The overview instead
		// keeps the local position it was laid out at, so it can slide back to exactly that spot.
		fullDescContent_OriginalPosition = Vector3.zero;
		dataEntryContent_OriginalPosition = Vector3.zero;
		rewardTermsContent_OriginalPosition = Vector3.zero;
		purchaseConfirmedContent_OriginalPosition = Vector3.zero;
		rewardDescAndTermsOverviewContent_OriginalPosition = m_rewardDescAndTermsOverviewContent.transform.localPosition;
	}
	
	/// <summary>
	/// Passes a null button. OnDescAndTermsNextButtonPressed never reads its button argument, so
	/// this is harmless.
	/// </summary>
	void OnFacebookGameServerLogin()
	{
		OnDescAndTermsNextButtonPressed(null);
	}
	
	/// <summary>
	/// Hooks up the button and callback events and shows only the overview section. Next starts
	/// disabled until the accept-terms checkbox is ticked.
	/// </summary>
	protected override void Start ()
	{
		m_nextButton.SetButtonEnabled(false);
		m_acceptTermsCheckbox.OnCheckboxModifiedEvent += OnTermsAcceptCheckboxModified;
		m_nextButton.ButtonPressedEvent += OnDescAndTermsNextButtonPressed;
		
		m_soldOutButton.SetButtonEnabled(false);
		
		m_rewardDescAndTermsOverviewContent.SetFullRewardsDescCallback(ChangeToFullRewardDescDialog);
		m_rewardDescAndTermsOverviewContent.SetRewardTermsAndConditionsCallback(ChangeToRewardTermsAndConditionsDialog);
		
		m_dataEntryContent.SetInputValidCallback(IsPurchaseEntryDataValidCallback);
		m_purchaseButton.ButtonPressedEvent += OnRewardPurchaseDialogPurchasePressed;
		
		m_gotoWalletButton.ButtonPressedEvent += OnWalletButtonPressed;
		m_fbShareButton.ButtonPressedEvent += ONFBShare;
		
		m_backButton.ButtonPressedEvent += OnBackToDescAndTermsOverviewButtonPressed;
		
		m_fullDescContent.gameObject.SetActive(false);
		m_dataEntryContent.gameObject.SetActive(false);
		m_rewardTermsContent.gameObject.SetActive(false);
		m_purchaseConfirmedContent.gameObject.SetActive(false);
		m_rewardDescAndTermsOverviewContent.gameObject.SetActive(true);
		
		base.Start();
	}
	
	/// <summary>
	/// The masks are built before the base animate-in runs, so they exist when the body becomes
	/// visible.
	/// </summary>
	protected override IEnumerator coAnimateIn ()
	{	
		yield return StartCoroutine(coCreateDialogMasks());
		
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}
	
	/// <summary>
	/// Hides the body and sets its scale to one while the mask is created, so the mask is measured
	/// at full size. It then restores scale zero and reactivates the body so the animate-in can
	/// grow it from nothing.
	/// </summary>
	protected IEnumerator coCreateDialogMasks ()
	{
		bodyTransform.gameObject.SetActive(false);
		bodyTransform.localScale = Vector3.one;
		
		GameObject innerTextBackgroundGO = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/InnerTextBackground");
		DialogMask mask = innerTextBackgroundGO.AddComponent<DialogMask>();
		yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.DIALOG, 0, 0, 0, 5, new Vector3()));

		bodyTransform.localScale = Vector3.zero;
		bodyTransform.gameObject.SetActive(true);
	}
	
	protected override void OnDestroy()
	{
		FacebookManager.Instance.OnLogin -= OnFacebookGameServerLogin;
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Must be called after Awake and before the overview is shown, because the overview reads
	/// m_selectedReward (sold-out state) and m_selectedRewardDetails (unlock level). It stores the
	/// reward, its details and a callback that clears the caller's selection, then pre-builds the
	/// text of every section.
	/// </summary>
	public void SetSelectedRewardDetails(AvailableReward availableReward, 
	                                     AvailableRewardDetails availableRewardDetails,
	                                     System.Action clearSelectedRewardCallback)
	{
		m_selectedReward = availableReward;
		m_selectedRewardDetails = availableRewardDetails;
		m_clearSelectedRewardCallback = clearSelectedRewardCallback;
		
		SetRewardNameText(availableRewardDetails.NameShort);
		SetRewardLocationText(availableRewardDetails);
		LoadRewardImage(m_selectedRewardDetails.ImageThumbUrl);
		
		m_rewardDescAndTermsOverviewContent.SetRewardShortDescText(availableRewardDetails.Description);
		
		
		string durationText = string.Empty;
		Dictionary<string, string> lokiParams = new Dictionary<string, string>();
		
		// A fixed end date wins over a day count. For example, with DurationDays 30 and no
		// deadline, "30" is passed as the {0} parameter of the REDEEM_DAYS text.
		if (m_selectedRewardDetails.ShouldUseRedemptionDeadline())
		{
			lokiParams.Clear();
			lokiParams.Add("{0}", m_selectedRewardDetails.RedemptionEndDate.ToShortDateString());
			durationText = Language.Get("DIALOG_REWARD_DETAILS_REDEEM_DEADLINE", lokiParams);
		}
		else 
		{
			lokiParams.Clear();
			lokiParams.Add("{0}", m_selectedRewardDetails.DurationDays.ToString());
			durationText = Language.Get("DIALOG_REWARD_DETAILS_REDEEM_DAYS", lokiParams);
		}

		m_rewardDescAndTermsOverviewContent.SetRedemptionTimeText(durationText);

		m_rewardDescAndTermsOverviewContent.CenterContent();
		
		m_fullDescContent.SetFullRewardDescriptionText(CreateFullRewardDescription());
		// The more-info link section of the full description only appears when the details ask for
		// it. CreateFullRewardDescription checks the same flag to add its trailing more-info text.
		if (m_selectedRewardDetails.IsShowingMoreInfoSectionOfPurchaseDialog())
		{
			m_fullDescContent.DisplayMoreInfoSection(m_selectedRewardDetails.LinkDescription,
            		                         		 m_selectedRewardDetails.LinkLabel,
            		                         		 m_selectedRewardDetails.LinkUrl);
		}
		else 
		{
			m_fullDescContent.HideMoreInfoSection();
		}
		
		
		m_rewardTermsContent.SetRewardTermsText(CreateFullRewardPurchaseTermsSection());
		
		// The buy button label carries the point cost formatted with separators, for example a
		// Value of 25000 becomes the {0} parameter in grouped form.
		Dictionary<string, string> nameToTextVars = new Dictionary<string, string>();
		nameToTextVars.Add("{0}", Language.FormatNumberWithSperators(m_selectedRewardDetails.Value));
		string formattedPointsCost = Language.Get("DIALOG_REWARD_PURCHASE_CONFIRM_COST", nameToTextVars);
		SetPurchaseButtonCostText(formattedPointsCost);
		
		fullDescContent_OriginalPosition = Vector3.zero;
		dataEntryContent_OriginalPosition = Vector3.zero;
		rewardTermsContent_OriginalPosition = Vector3.zero;
		purchaseConfirmedContent_OriginalPosition = Vector3.zero;
		
		// ChangeDialogState does nothing when the state is unchanged. If the dialog is already
		// showing the overview, this call does not rerun the visibility setup.
		ChangeDialogState(RewardPurchaseDialogStateEnum.DescAndTermsOverview);
	}
	
	/// <summary>
	/// Logs a warning for a null or empty URL. Otherwise it starts an asynchronous fetch aimed at
	/// the image plane, with success and failure callbacks.
	/// </summary>
	private void LoadRewardImage(string imgUrl)
	{
		if (imgUrl != null && imgUrl != string.Empty)
		{
			WWWImageGet.GetDataForImageURL(imgUrl, m_rewardImagePlane,
			                               (connection, imageUrl, texture) =>
			                               {
												OnImageLoadSuccess(connection, imageUrl, texture);
											}, 
			                               OnImageLoadFailed);
		}
		else 
		{
			PSLog.LogWarning(this, "Missing image!");
		}
	}
	
	/// <summary>
	/// The plane is checked against null because a destroyed Unity object compares equal to null.
	/// Any exception while applying the texture is logged with the URL instead of being raised.
	/// </summary>
	private void OnImageLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
	{
		try{
			if(null != m_rewardImagePlane)
			{
				m_rewardImagePlane.GetComponent<Renderer>().material.mainTexture = texture;
				connection.LoadImageIntoTexture(texture);
			}
		}
		catch(System.Exception ex){
			PSLog.LogError(this, "Error loading reward image["+imageUrl+"]: " + ex);
		}
	}
	private void OnImageLoadFailed(string imageUrl, string error)
	{
		PSLog.LogError(this, "Error loading reward image["+imageUrl+"]: " + error);
	}
	
	private void SetRewardNameText(string text)
	{
		tk2dTextMeshUtils.SetText(m_rewardNameText, text);
	}
	
	/// <summary>
	/// Builds one location string from the outlet, property and location names plus the category
	/// enum converted from TypeId.
	/// </summary>
	private void SetRewardLocationText(AvailableRewardDetails details)
	{
		string location = RewardsUtils.GetDisplayLocation(details.OutletName,
		                                               	  details.PropertyName,
		                                               	  details.LocationName,
		                                               	  RewardCategoryData.CategoryIntToEnum(details.TypeId));
		
		SetRewardLocationText(location);
	}
	
	private void SetRewardLocationText(string text)
	{
		tk2dTextMeshUtils.SetText(m_rewardLocationText, text);
	}
	
	/// <summary>
	/// When the reward is locked, it hides the accept-terms row, disables Next and shows the
	/// required level on the icon. The lock badge goes over the Buy button when purchase info is
	/// stored, otherwise over Next, matching which of the two buttons the overview shows.
	/// </summary>
	public void SetLevelLockInfo(bool isUnlockedForPlayer, int levelUnlocks)
	{
		if (isUnlockedForPlayer)
		{
			m_levelLockInfoObj.SetActive(false);
			m_acceptTermsObj.SetActive(true);
		}
		else 
		{
			m_acceptTermsObj.SetActive(false);
			m_nextButton.SetButtonEnabled(false);
			
			m_levelLockInfoObj.SetActive(true);
			m_levelLockIcon.SetLevel(levelUnlocks);
			
			if (RewardsManager.Instance.IsUserRewardPurchaseInfoStored())
			{
				m_nextButtonLock.gameObject.SetActive(false);
				m_buyButtonLock.gameObject.SetActive(true);
			}
			else 
			{
				m_buyButtonLock.gameObject.SetActive(false);
				m_nextButtonLock.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// The only way to switch sections. It compares against m_dialogState, which starts as
	/// Undefined, so the first request for any real state always triggers UpdateInnerConent.
	/// </summary>
	void ChangeDialogState(RewardPurchaseDialogStateEnum newState)
	{
		if (m_dialogState != newState)
		{
			m_dialogState = newState;
			UpdateInnerConent();
		}
	}
	
	/// <summary>
	/// In each case the section being shown is set visible last. Several sections toggle the same
	/// buttons: data entry and the overview both toggle the purchase button, and full description
	/// and terms both toggle the back button. Calling the visible section last makes its button
	/// settings win over the hiding calls before it.
	/// </summary>
	void UpdateInnerConent()
	{
		switch(m_dialogState)
		{
		case RewardPurchaseDialogStateEnum.DescAndTermsOverview:
			SetUserDataEntryContentVisible(false);
			SetPurchaseConfirmedContentVisible(false);
			SetFullDescContentVisible(false);
			SetRewardTermsContentVisible(false);
			
			SetDescAndTermsOverviewContentVisible(true);
			break;
			
		case RewardPurchaseDialogStateEnum.FullDesc:
			SetUserDataEntryContentVisible(false);
			SetPurchaseConfirmedContentVisible(false);
			SetDescAndTermsOverviewContentVisible(false);
			SetRewardTermsContentVisible(false);
			
			SetFullDescContentVisible(true);
			break;
			
		case RewardPurchaseDialogStateEnum.PurchaseConfirmed:
			SetUserDataEntryContentVisible(false);
			SetDescAndTermsOverviewContentVisible(false);
			SetFullDescContentVisible(false);
			SetRewardTermsContentVisible(false);
			
			SetPurchaseConfirmedContentVisible(true);
			break;
			
		case RewardPurchaseDialogStateEnum.RewardTerms:
			SetUserDataEntryContentVisible(false);
			SetPurchaseConfirmedContentVisible(false);
			SetFullDescContentVisible(false);
			SetDescAndTermsOverviewContentVisible(false);
			
			SetRewardTermsContentVisible(true);
			break;
		
		case RewardPurchaseDialogStateEnum.UserDataEntry:
			SetDescAndTermsOverviewContentVisible(false);
			SetPurchaseConfirmedContentVisible(false);
			SetFullDescContentVisible(false);
			SetRewardTermsContentVisible(false);
			
			SetUserDataEntryContentVisible(true);
			break;
		}
	}
	
	/// <summary>
	/// Starts the 0.5 second BackOut tween without waiting for it. It activates the section one
	/// frame later, so the tween has already begun from the preset start position when the section
	/// appears.
	/// </summary>
	IEnumerator AnimateSectionIn(GameObject sectionToAnimate, Vector3 location)
	{
		var tween = sectionToAnimate.transform.localPositionTo(0.5f, location, false);
	
		tween.easeType = GoEaseType.BackOut;
		
		StartCoroutine(EffectsManager.GetInstance().coForceTweenPlay(tween));
		
		yield return null;
		
		sectionToAnimate.SetActive(true);
	}
	
	/// <summary>
	/// Unlike AnimateSectionIn, this waits for the tween to finish before deactivating, so the
	/// section is visible for the whole slide out.
	/// </summary>
	IEnumerator AnimateSectionOut(GameObject sectionToAnimate, Vector3 location)
	{
		var tween = sectionToAnimate.transform.localPositionTo(0.5f, location, false);
		tween.easeType = GoEaseType.BackOut;
		yield return StartCoroutine(EffectsManager.GetInstance().coForceTweenPlay(tween));
		sectionToAnimate.SetActive(false);
	}
	
	void SetDescAndTermsOverviewContentVisible(bool isVisible)
	{
		if (isVisible)
		{
			StartCoroutine(AnimateSectionIn(m_rewardDescAndTermsOverviewContent.gameObject, rewardDescAndTermsOverviewContent_OriginalPosition));
			
			// A sold-out reward shows only the sold-out button, which Start leaves disabled. The
			// Next and Buy buttons, the accept-terms row and the lock row are all hidden.
			if (m_selectedReward.IsSoldOut())
			{
				m_soldOutButton.gameObject.SetActive(true);
				m_nextButton.gameObject.SetActive(false);
				m_purchaseButton.gameObject.SetActive(false);
				
				m_levelLockInfoObj.SetActive(false);
				m_acceptTermsObj.gameObject.SetActive(false);
			}
			else
			{
				m_acceptTermsObj.gameObject.SetActive(true);
				
				// With name and email already stored, the data-entry step is skipped: Buy replaces
				// Next here. Otherwise Next leads on to data entry.
				if (RewardsManager.Instance.IsUserRewardPurchaseInfoStored())
				{
					m_purchaseButton.gameObject.SetActive(isVisible);
					m_nextButton.gameObject.SetActive(!isVisible);
				}
				else 
				{
					m_nextButton.gameObject.SetActive(isVisible);
					m_purchaseButton.gameObject.SetActive(!isVisible);
				}
				
				// Re-applies the checkbox state on every return to the overview. This is needed
				// because hiding the data-entry section always disables the purchase button.
				if (m_acceptTermsCheckbox.IsChecked)
				{
					m_purchaseButton.SetButtonEnabled(true);
					m_nextButton.SetButtonEnabled(true);
				}
				else 
				{
					m_purchaseButton.SetButtonEnabled(false);
					m_nextButton.SetButtonEnabled(false);
				}
				
				m_soldOutButton.gameObject.SetActive(false);
				
				// A reward with no unlock level is treated as level 0. For example, UnlockLevel 12
				// with currentLevel 10 gives false, so the lock row shows 12.
				int levelUnlocks = m_selectedRewardDetails.UnlockLevel.HasValue ? m_selectedRewardDetails.UnlockLevel.Value : 0;
				SetLevelLockInfo(levelUnlocks <= PlayerProgressManager.GetInstance().currentLevel, levelUnlocks);
			}
			
			m_slider.ResetUIPosToStart();
			m_rewardDescAndTermsOverviewContent.UpdateSlideAreaLayout(true);
		}
		else
		{
			// Only slides out when the section is actually active, so a hidden overview is not
			// animated. It leaves 1200 units to the left, while the other sections leave to the
			// right.
			if (m_rewardDescAndTermsOverviewContent.gameObject.activeInHierarchy)
			{
				StartCoroutine(AnimateSectionOut(m_rewardDescAndTermsOverviewContent.gameObject, 
												 rewardDescAndTermsOverviewContent_OriginalPosition + new Vector3(-1200, 0, 0)));
			}
			m_nextButton.gameObject.SetActive(false);
			m_purchaseButton.gameObject.SetActive(false);
			m_soldOutButton.gameObject.SetActive(false);
			
			m_levelLockInfoObj.SetActive(false);
			m_acceptTermsObj.gameObject.SetActive(false);
		}
	}
	
	void SetFullDescContentVisible(bool isVisible)
	{
		m_backButton.gameObject.SetActive(isVisible);
		
		if (isVisible)
		{
			// Places the section 1500 units to the right of its origin before tweening it in. With
			// the origin at zero, it moves from (1500,0,0) to (0,0,0).
			m_fullDescContent.transform.localPosition = fullDescContent_OriginalPosition + new Vector3(1500, 0, 0);
			StartCoroutine(AnimateSectionIn(m_fullDescContent.gameObject, fullDescContent_OriginalPosition));
			m_slider.ResetUIPosToStart();
			m_fullDescContent.UpdateSlideAreaLayout(true);
		}
		else if(m_fullDescContent.gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimateSectionOut(m_fullDescContent.gameObject, 
											 fullDescContent_OriginalPosition + new Vector3(1500,0,0)));
		}
	}
	
	/// <summary>
	/// Shows the wallet and share buttons only with this section. Scrolling is turned off while the
	/// confirmation is displayed.
	/// </summary>
	void SetPurchaseConfirmedContentVisible(bool isVisible)
	{
		m_gotoWalletButton.gameObject.SetActive(isVisible);
		m_fbShareButton.gameObject.SetActive(isVisible);
		
		if(isVisible)
		{
			m_purchaseConfirmedContent.transform.localPosition = purchaseConfirmedContent_OriginalPosition + new Vector3(1500, 0, 0);
			StartCoroutine(AnimateSectionIn(m_purchaseConfirmedContent.gameObject, purchaseConfirmedContent_OriginalPosition));
			m_slider.ResetUIPosToStart();
			m_slider.SetSlideable(false);
		}
		else if(m_purchaseConfirmedContent.gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimateSectionOut(m_purchaseConfirmedContent.gameObject, 
											 purchaseConfirmedContent_OriginalPosition + new Vector3(1500,0,0)));
		}
	}
	
	void SetRewardTermsContentVisible(bool isVisible)
	{
		m_backButton.gameObject.SetActive(isVisible);
		
		if (isVisible)
		{
			m_rewardTermsContent.transform.localPosition = rewardTermsContent_OriginalPosition + new Vector3(1500, 0, 0);
			StartCoroutine(AnimateSectionIn(m_rewardTermsContent.gameObject, rewardTermsContent_OriginalPosition));
			m_slider.ResetUIPosToStart();
			m_rewardTermsContent.UpdateSlideAreaLayout(true);
		}
		else if (m_rewardTermsContent.gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimateSectionOut(m_rewardTermsContent.gameObject, 
											 rewardTermsContent_OriginalPosition + new Vector3(1500,0,0)));
		}
	}
	
	/// <summary>
	/// The purchase button is always disabled here. On entry it stays disabled until
	/// IsPurchaseEntryDataValidCallback reports valid input.
	/// </summary>
	void SetUserDataEntryContentVisible(bool isVisible)
	{
		m_purchaseButton.gameObject.SetActive(isVisible);
		m_purchaseButton.SetButtonEnabled(false);
		
		if (isVisible)
		{
			m_dataEntryContent.transform.localPosition = dataEntryContent_OriginalPosition + new Vector3(1500, 0, 0);
			StartCoroutine(AnimateSectionIn(m_dataEntryContent.gameObject, dataEntryContent_OriginalPosition));
			m_slider.ResetUIPosToStart();
			m_slider.SetSlideable(false);
		}
		else if(m_dataEntryContent.gameObject.activeInHierarchy)
		{
			// Data entry leaves 1500 units to the left, while the other detail sections leave to
			// the right.
			StartCoroutine(AnimateSectionOut(m_dataEntryContent.gameObject, 
											 dataEntryContent_OriginalPosition + new Vector3(-1500,0,0)));
		}
	}
	
	void ChangeToFullRewardDescDialog()
	{
		ChangeDialogState(RewardPurchaseDialogStateEnum.FullDesc);
	}
	
	void ChangeToRewardTermsAndConditionsDialog()
	{
		ChangeDialogState(RewardPurchaseDialogStateEnum.RewardTerms);
	}
	
	void SetRewardDescAndTermsOverviewShortDesc(string desc)
	{
		m_rewardDescAndTermsOverviewContent.SetRewardShortDescText(desc);
	}
	
	void SetRewardDescAndTermsOverviewRedemptionPeriod(string redemptionPeriodStr)
	{
		m_rewardDescAndTermsOverviewContent.SetRedemptionTimeText(redemptionPeriodStr);
	}
	
	/// <summary>
	/// Registered with the data-entry content in Start. It enables Buy only while the entered user
	/// data is valid.
	/// </summary>
	void IsPurchaseEntryDataValidCallback(bool isValid)
	{
		if (isValid)
		{
			m_purchaseButton.SetButtonEnabled(true);
		}
		else 
		{
			m_purchaseButton.SetButtonEnabled(false);
		}
	}
	
	public void SetPurchaseButtonCostText(string text)
	{
		m_purchaseButton.SetButtonText(text);
	}
	
	/// <summary>
	/// Disables the button so it cannot be pressed twice, then closes every dialog. Inside the
	/// waiting alert, ShowWalletView is subscribed before the wallet request, so a quick reply
	/// cannot be missed.
	/// </summary>
	void OnWalletButtonPressed(BaseButton button)
	{
		button.SetButtonEnabled(false);
		DialogManager.GetInstance().DismissAllDialogs();
		EventManager.OnShowWaitingAlert(true, "Getting Purchased Rewards", (alert) =>
		{
			RewardsManager.Instance.PurchasedRewardsDataReady += ShowWalletView;
			RewardsManager.Instance.RequestRewardsWalletFromServer();
		});
	}
	
	/// <summary>
	/// Logs a "Clicked" share event right away. The same reward_name payload is logged as "Shared"
	/// only when the share completes, and the dialog then closes. The label string built above is
	/// passed in the URL argument position of ShareReward.
	/// </summary>
	protected void ONFBShare(BaseButton btn)
	{
		string facebookShareTitle = string.Format("I Just Earned: {0}", m_selectedRewardDetails.NameShort);
		string facebookCaption = m_selectedRewardDetails.Description;
		string facebookImageUrl = m_selectedReward.ImageThumbUrl;
		string facebookURL = string.Format("SEE MORE {0} REWARDS", ConfigManager.Config.PRODUCT_NAME_SHORT.ToUpper());
		
		Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
		analyticsParams.Add("st2", "Clicked");
		
		Dictionary<string, string> jsonDict = new Dictionary<string, string>();
		jsonDict.Add("reward_name", m_selectedReward.NameShort);
		
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FACEBOOK_SHARE),
		                                                          analyticsParams, jsonDict);
		
		FacebookManager.Instance.ShareReward(m_selectedReward.NameShort, facebookShareTitle, facebookURL,
		                                     facebookCaption, facebookImageUrl, false, delegate
		{
			Dictionary<string, string> sharedParams = new Dictionary<string, string>();
			sharedParams.Add("st2", "Shared");
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FACEBOOK_SHARE),
			                                                          sharedParams, jsonDict);
			OnClose(false);
		});
	}
	
	
	/// <summary>
	/// Unsubscribes itself, so each wallet request opens the wallet view only once.
	/// </summary>
	void ShowWalletView()
	{
		RewardsManager.Instance.PurchasedRewardsDataReady -= ShowWalletView;
		EventManager.OnTransitionToMenu("RewardsWallet", false);
	}
	
	/// <summary>
	/// Also reached from OnFacebookGameServerLogin after a login. When logged out, it records where
	/// the connect started and opens the login dialog. When logged in, a cost above the balance
	/// clears the selection and shows the insufficient-loyalty dialog. For example, a cost of 5000
	/// against a balance of 4999 is refused, while a balance of exactly 5000 moves on to data
	/// entry.
	/// </summary>
	void OnDescAndTermsNextButtonPressed(BaseButton button)
	{
		if (FacebookManager.Instance.IsLoggedIn)
		{
			if (m_selectedRewardDetails.Value > PlayerProgressManager.GetInstance().loyaltyBalance)
			{
				m_clearSelectedRewardCallback();
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/InsufficientLoyaltyDialog");
			}
			else
			{
				ChangeDialogState(RewardPurchaseDialogStateEnum.UserDataEntry);
			}
		}
		else 
		{
			FacebookManager.Instance.LastFacebookConnectLocation = "Rewards";
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookLoginDialog", null, DialogManager.DialogTagEnum.FacebookLogin);	
		}
	}
	
	/// <summary>
	/// Keeps Next and Buy in step with the checkbox. Only one of the two is visible at a time, so
	/// both are set.
	/// </summary>
	void OnTermsAcceptCheckboxModified(CheckboxBase checkbox)
	{
		if (m_acceptTermsCheckbox.IsChecked)
		{
			m_nextButton.SetButtonEnabled(true);
			m_purchaseButton.SetButtonEnabled(true);
		}
		else 
		{
			m_nextButton.SetButtonEnabled(false);
			m_purchaseButton.SetButtonEnabled(false);
		}
	}
	
	/// <summary>
	/// Disables the button first to block repeat taps. On the insufficient-balance path it stays
	/// disabled.
	/// </summary>
	void OnRewardPurchaseDialogPurchasePressed(BaseButton button)
	{
		button.SetButtonEnabled(false);
		
		if (m_selectedRewardDetails.Value > PlayerProgressManager.GetInstance().loyaltyBalance)
		{
			m_clearSelectedRewardCallback();
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/InsufficientLoyaltyDialog");
			
		}
		else 
		{
			PurchaseReward();
		}
	}

	/// <summary>
	/// Joins three blocks: the title and details with one trailing newline, the redemption period
	/// with the default two, and the instructions. The instructions block ends with two newlines
	/// plus the more-info text when that section is shown, and with none otherwise.
	/// </summary>
	private string CreateFullRewardDescription()
	{
		string titleTxt = CreateScrollingTextBlock(m_selectedRewardDetails.NameShort, m_selectedRewardDetails.Details, 1);
		
		string redemptionDuration;
		Dictionary<string, string> lokiParams = new Dictionary<string, string>();
		
		if (m_selectedRewardDetails.ShouldUseRedemptionDeadline())
		{
			lokiParams.Clear();
			lokiParams.Add("{0}", m_selectedRewardDetails.RedemptionEndDate.ToShortDateString());
			redemptionDuration = CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REDEEM_PERIOD"), Language.Get("DIALOG_REWARD_DETAILS_REDEEM_DEADLINE", lokiParams));
		}
		else 
		{
			lokiParams.Clear();
			lokiParams.Add("{0}", m_selectedRewardDetails.DurationDays.ToString());
			redemptionDuration = CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REDEEM_PERIOD"), Language.Get("DIALOG_REWARD_DETAILS_REDEEM_DAYS", lokiParams));
		}
		
		string redemptionDetail;
		if (m_selectedRewardDetails.IsShowingMoreInfoSectionOfPurchaseDialog())
		{
			redemptionDetail = CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REDEEM_INSTRUCT_TITLE"), 
			                                            m_selectedRewardDetails.RedemptionInstructionsSummary, 2);
			redemptionDetail += Language.Get("DIALOG_REWARD_DETAILS_MORE_INFO");
		}                                            
		else 
		{                                            
			redemptionDetail = CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REDEEM_INSTRUCT_TITLE"), 
			                                            m_selectedRewardDetails.RedemptionInstructionsSummary, 0);
		}
		
		string fullRewardDescText = titleTxt + redemptionDuration + redemptionDetail;
		return fullRewardDescText;
	}

	/// <summary>
	/// Builds the limitations block from three parts in order: the partner limit line if a
	/// restriction exists, the player limit line if there is one, then the single-account warning.
	/// The refund text and a closing terms title line follow.
	/// </summary>
	private string CreateFullRewardPurchaseTermsSection()
	{
		string rewardTermsTxt = string.Empty;
		
		string purchaseLimitationText = string.Empty;
		
		// GetPurchaseRestrictionsForPartner may return null. Casting null still gives null, which
		// means the reward has no partner limit line.
		RewardRestriction restrictions = (RewardRestriction)RewardsManager.Instance.GetPurchaseRestrictionsForPartner(m_selectedRewardDetails.PartnerName);
		if (restrictions == null)
		{
			purchaseLimitationText = string.Empty;
		}
		else 
		{
			purchaseLimitationText = restrictions.GetPartnerPurchaseLimitationText() + "\n";
		}
		
		if (m_selectedRewardDetails.HasPlayerPurchaseLimitations())
		{
			purchaseLimitationText = purchaseLimitationText + m_selectedRewardDetails.GetPlayerPurchaseLimitationsText() + "\n";
		}
		
		purchaseLimitationText = purchaseLimitationText + Language.Get("DIALOG_REWARD_DETAILS_WARN_SINGLE_ACCOUNT");
			
		if (purchaseLimitationText != string.Empty)
		{
			rewardTermsTxt = rewardTermsTxt + CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_LIMITATIONS"),
			                                                           purchaseLimitationText, 2);
		}
			
		rewardTermsTxt = rewardTermsTxt + CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REWARD_TERMS_TITLE"), 
		                                                           m_selectedRewardDetails.TermsAndConditionsExtended, 2);
		
		rewardTermsTxt = rewardTermsTxt + CreateScrollingTextBlock(Language.Get("DIALOG_REWARD_DETAILS_REFUND_POLICY"),
		                                                           m_selectedRewardDetails.GetRefundText(), 2);
		
		rewardTermsTxt = rewardTermsTxt + Language.Get("DIALOG_REWARD_DETAILS_MYVEGAS_TERMS_TITLE") + "\n";
		
		
		return rewardTermsTxt;
	}
	
	/// <summary>
	/// With no restriction or a free slot, it buys straight away. Otherwise it hides the waiting
	/// alert and asks the player to confirm the partner warning, and the confirm and cancel
	/// handlers below decide the outcome.
	/// </summary>
	void OnRewardPartnerRestrictionsLoadSuccess()
	{
		RewardRestriction restrictions = (RewardRestriction)RewardsManager.Instance.GetPurchaseRestrictionsForPartner(m_selectedRewardDetails.PartnerName);
		if (restrictions == null || restrictions.IsRewardSlotAvaliable())
		{	
			PurchaseReward();		
		}
		else 
		{
			EventManager.OnHideWaitingAlert(delegate
			{
				DialogManager.GetInstance().ShowDialog(false,
				                                       Language.Get("DIALOG_REWARD_RESTRICTION_TITLE"), 
				                                       restrictions.GetPartnerRestrictionWarningText(),
				                                       null,
				                                       1100, true, 0.8f,
				                                       Language.Get("DIALOG_REWARD_RESTRICTION_CONFIRM"),
				                                       Language.Get("DIALOG_REWARD_RESTRICTION_CANCEL"),
				                                       OnConfirmPartnerRestrictionDialog,
				                                       OnCancelPartnerRestrictionDialog);
			});
		}
	}
	
	/// <summary>
	/// Clears the selection and closes all dialogs before showing the generic error. This runs
	/// inside the hide callback, so it happens after the waiting alert is gone.
	/// </summary>
	void OnRewardPartnerRestrictionsLoadFail()
	{
		EventManager.OnHideWaitingAlert(delegate
		{
			CallClearSelectedRewardCallback();
			DialogManager.GetInstance().DismissAllDialogs();
			AlertManager.GetInstance().ShowAlert(false, "SORRY", "An error occured!");
		});
	}
	
	/// <summary>
	/// Dismisses the restriction prompt before starting the purchase.
	/// </summary>
	void OnConfirmPartnerRestrictionDialog(Dialog dialog)
	{
		DialogManager.GetInstance().DismissDialog();
		
		PurchaseReward();
	}
	
	void OnCancelPartnerRestrictionDialog(Dialog dialog)
	{
		EventManager.OnHideWaitingAlert(delegate
		{
			CallClearSelectedRewardCallback();
		});
	}
	
	/// <summary>
	/// The server request is sent inside the waiting alert's callback, so the alert is up before
	/// any reply can arrive. Stored name and email are used when present, otherwise the fields from
	/// the data-entry section.
	/// </summary>
	void PurchaseReward()
	{
		EventManager.OnShowWaitingAlert(true, "Purchasing Reward", (waitingAlert) =>
		{
			if (RewardsManager.Instance.IsUserRewardPurchaseInfoStored())
			{
				DotNetMobileServer.GetInstance().Rewards_PurchaseReward(
			    	m_selectedRewardDetails.Id, RewardsManager.Instance.FirstNamePlayerPref,
			    	RewardsManager.Instance.LastNamePlayerPref, RewardsManager.Instance.EmailPlayerPref,
			    	OnRewardPurchaseRequestSuccess,
			    	OnRewardPurchaseRequestFailure);
			}
			else 
			{
				DotNetMobileServer.GetInstance().Rewards_PurchaseReward(
			    	m_selectedRewardDetails.Id, m_dataEntryContent.FirstNameText,
			    	m_dataEntryContent.LastNameText, m_dataEntryContent.EmailText,
			    	OnRewardPurchaseRequestSuccess,
			    	OnRewardPurchaseRequestFailure);
			}
		});
	}
	
	/// <summary>
	/// The UI work runs once the waiting alert hides. The three analytics events below are sent
	/// immediately and do not wait for it.
	/// </summary>
	void OnRewardPurchaseRequestSuccess(IPurchasedReward purchasedReward)
	{
		EventManager.OnHideWaitingAlert(delegate
		{
			// The first successful purchase saves the entered name and email, so later purchases
			// skip the data-entry step.
			if (!RewardsManager.Instance.IsUserRewardPurchaseInfoStored())
			{
				RewardsManager.Instance.StoreUserRewardPurchaseInfoInPlayerPrefs(m_dataEntryContent.FirstNameText, m_dataEntryContent.LastNameText, m_dataEntryContent.EmailText);
			}
			
			// Deducts the server-reported cost from the second balance, leaving the other two
			// unchanged. For example, a Cost of 2500 passes -2500.
			PlayerProgressManager.GetInstance().UpdateBalances(new decimal(0),
			                                                   -(purchasedReward.Cost),
			                                                   new decimal(0));
			ViewManager.GetInstance().GetMainView().ResetMeters();
			
			UpdatePurchaseConfirmationDisplay(purchasedReward);
			ChangeDialogState(RewardPurchaseDialogStateEnum.PurchaseConfirmed);
		});
		
		Dictionary<string, string> trackingParams = new Dictionary<string, string>();
		trackingParams.Add("st2", purchasedReward.PropertyName);
		trackingParams.Add("st3", purchasedReward.LocationName);
		
		Dictionary<string, string> jsonDict = new Dictionary<string, string>();
		jsonDict.Add("reward_name", purchasedReward.NameShort);
		
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Rewards_Purchase),
		                                                          trackingParams, jsonDict);
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASED_REWARD_DETAILED_DIALOG),
		                                                          trackingParams);
		
		//Leanplum Event Track
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add("name", purchasedReward.NameShort);
		args.Add("property", purchasedReward.PropertyName);
		args.Add("location", purchasedReward.LocationName);
		LeanplumManager.Instance.Track(LeanplumEventId.REWARD_PURCHASED, args);
	}
	/// <summary>
	/// An error is handleable when any of seven specific flags is set, and that result is returned
	/// to the caller. Inside the hide callback it closes all dialogs, shows one alert and logs a
	/// failed-purchase event.
	/// </summary>
	bool OnRewardPurchaseRequestFailure(IRewardPurchaseErrorResponse response)
	{
		var isHandleableError = response.DailyLimitReached || response.DuplicatePlayerEmail
			|| response.InsufficientLoyalty || response.PlayerLimitReached
				|| response.PurchaseRestricted || response.RewardQuantityReached
				|| response.PlayerRoomLimitReached;
		EventManager.OnHideWaitingAlert(delegate
		{
			// Handleable errors still save the entered info, unless the email itself was rejected
			// as a duplicate. Saving that email would keep the same rejected email for the next
			// purchase.
			if(isHandleableError && !RewardsManager.Instance.IsUserRewardPurchaseInfoStored() && !response.DuplicatePlayerEmail)
			{
				RewardsManager.Instance.StoreUserRewardPurchaseInfoInPlayerPrefs(m_dataEntryContent.FirstNameText, m_dataEntryContent.LastNameText, m_dataEntryContent.EmailText);
			}
			
			DialogManager.GetInstance().DismissAllDialogs();
			// Only the first matching flag in this chain picks the alert. For example, a response
			// with both DailyLimitReached and PlayerLimitReached shows only the daily-limit
			// message.
			if (response.DailyLimitReached)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "The daily limit for this reward has already been reached.", null, -1f, true, 1f, null, "OK");
			}
			else if(response.DuplicatePlayerEmail)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "The email address you entered is already in use.", null, -1f, true, 1f, null, "OK");
			}
			else if(response.InsufficientLoyalty)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "You don't have enough loyalty to purchase this reward.", null, -1f, true, 1f, null, "OK");
			}
			else if(response.PlayerRoomLimitReached)
			{
				// When the server gives a next reservation date, the alert includes it in long
				// month-day-year form. Without a date, a different message is shown.
				if (response.NextRoomReservationDate != null)
				{
					var nextRoomReservation = (System.DateTime)response.NextRoomReservationDate;
					AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", string.Format ("Players are limited to one complimentary room Reward at Harborview Hotels per visit.  You will not be able to purchase another room Reward until {0}.", nextRoomReservation.ToString("MMMM dd, yyyy")), null, -1f, true, 1f, null, "OK");
				}
				else if(response.NextRoomReservationDate == null)
				{
					AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "You already have a complimentary room reward in your wallet from Harborview Hotels.  Please contact Harborview Hotels to make your room reservation.", null, -1f, true, 1f, null, "OK");
				}
			}
			else if(response.PlayerLimitReached)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "Your purchase limit for this reward has been reached.", null, -1f, true, 1f, null, "OK");
			}
			else if(response.PurchaseRestricted)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "You are restricted from purchasing this reward.", null, -1f, true, 1f, null, "OK");
			}
			else if(response.RewardQuantityReached)
			{
				AlertManager.GetInstance().ShowAlert(false, "REWARDS ERROR", "Sorry, this reward is sold out.", null, -1f, true, 1f, null, "OK");
			}
			else
			{
				// The fallback alert is the only one that passes true, and it uses key-style
				// strings instead of literal text.
				AlertManager.GetInstance().ShowAlert(true, "ALERT_REWARD_PURCHASE_FAILED_TITLE", "ALERT_REWARD_PURCHASE_FAILED_BODY");
			}
			
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FAILED_REWARD_PURCHASE),
			                                                          new Dictionary<string, string>() { { "st3", "Failed to purchase reward" } });
		});
		return isHandleableError;
	}
	
	/// <summary>
	/// Copies the redemption code and expiry from the server response into the confirmation section
	/// before it slides in.
	/// </summary>
	void UpdatePurchaseConfirmationDisplay(IPurchasedReward purchasedReward)
	{
		m_purchaseConfirmedContent.SetRedemptionCode(purchasedReward.RedemptionCode);
		m_purchaseConfirmedContent.SetExpiration(purchasedReward.Expires);
	}
	
	/// <summary>
	/// Joins the title and body on separate lines, then adds numEndingNewlines line breaks. For
	/// example, ("A", "B", 2) gives "A\nB\n\n", and a count of 0 leaves no trailing break.
	/// </summary>
	private string CreateScrollingTextBlock(string title, string body, int numEndingNewlines = 2)
	{
		string textBlock = title + "\n" + body;
		for (int i = 0; i < numEndingNewlines; ++i)
		{
			textBlock = textBlock + "\n";
		}
		
		return textBlock;
	}
	
	void DismissedRewardPurchaseDialog()
	{
		CallClearSelectedRewardCallback();
	}
	
	/// <summary>
	/// Null-checked, so it is safe when no callback was supplied.
	/// </summary>
	private void CallClearSelectedRewardCallback()
	{
		if (m_clearSelectedRewardCallback != null)
		{
			m_clearSelectedRewardCallback();
		}
	}
	
	/// <summary>
	/// Undefined is the default value of m_dialogState, so no real state equals it before the first
	/// ChangeDialogState call.
	/// </summary>
	public enum RewardPurchaseDialogStateEnum
	{
		Undefined,
		DescAndTermsOverview,
		FullDesc,
		RewardTerms,
		UserDataEntry,
		PurchaseConfirmed,
	}
	
	/// <summary>
	/// Full description and terms both return here through the shared back button.
	/// </summary>
	void OnBackToDescAndTermsOverviewButtonPressed(BaseButton button)
	{
		ChangeDialogState(RewardPurchaseDialogStateEnum.DescAndTermsOverview);
	}
	
	/// <summary>
	/// The reward supplies the sold-out state and the share name and image. The details supply the
	/// texts, cost, id and unlock level.
	/// </summary>
	private AvailableReward m_selectedReward;
	private AvailableRewardDetails m_selectedRewardDetails;
	
	/// <summary>
	/// Supplied by the caller in SetSelectedRewardDetails. It runs on dismissal, on an insufficient
	/// balance, and on a failed restriction load or a cancelled restriction prompt.
	/// </summary>
	private System.Action m_clearSelectedRewardCallback;
	
	tk2dTextMesh m_rewardNameText;
	tk2dTextMesh m_rewardLocationText;
	
	GameObject m_rewardImagePlane;
	
	Slider m_slider;
	
	/// <summary>
	/// Changed only through ChangeDialogState.
	/// </summary>
	RewardPurchaseDialogStateEnum m_dialogState;
	
	GameObject m_acceptTermsObj;
	GameObjectCheckbox m_acceptTermsCheckbox;
	GameObject m_levelLockInfoObj;
	VIPIcon m_levelLockIcon;
	tk2dSprite m_nextButtonLock;
	tk2dSprite m_buyButtonLock;
	ScalingButton m_nextButton;
	ScalingButton m_soldOutButton;
	RewardDescAndTermsOverviewContent m_rewardDescAndTermsOverviewContent;
	
	ScalingButton m_purchaseButton;
	RewardUserDataEntryContent m_dataEntryContent;
	
	ScalingButton m_gotoWalletButton;
	ScalingButton m_fbShareButton;
	RewardPurchaseConfirmedContent m_purchaseConfirmedContent;

	ScalingButton m_backButton;
	RewardFullDescContent m_fullDescContent;
	
	RewardTermsContent m_rewardTermsContent;
	
	/// <summary>
	/// Targets the sections tween back to. They are reset to zero in Awake and in
	/// SetSelectedRewardDetails, and the enter and exit offsets are added to them.
	/// </summary>
	Vector3 fullDescContent_OriginalPosition;
	Vector3 dataEntryContent_OriginalPosition;
	Vector3 rewardTermsContent_OriginalPosition;
	Vector3 purchaseConfirmedContent_OriginalPosition;
	/// <summary>
	/// Captured once in Awake from the laid-out overview and not reset afterwards.
	/// </summary>
	Vector3 rewardDescAndTermsOverviewContent_OriginalPosition;
}
