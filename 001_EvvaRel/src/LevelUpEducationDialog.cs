/*
 * A level-up dialog that shows the next level on two icons, a progress line, and optional chip and
 * loyalty award amounts, plus a checkbox whose state is persisted in PlayerPrefs. Awake caches the
 * child objects and syncs the checkbox from the stored value. Callers then push the level, XP and
 * award values through the public setters. Start reads nextLevel to decide which icon shows. The
 * award setters flag zero amounts, and modifyIfValuesAreZero later reads those flags to collapse
 * the layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class LevelUpEducationDialog : Dialog
{
	protected tk2dTextMesh xpToLevelText;

	protected VIPIcon centerLevelIcon;

	protected VIPIcon cornerLevelIcon;

	protected GameObject chipAwardObject;

	protected tk2dTextMesh chipAmountText;

	protected GameObject loyaltyAwardObject;

	protected tk2dTextMesh loyaltyAmountText;

	/// <summary>
	/// Becomes true when SetLoyaltyAwardAmountText receives 0. Only modifyIfValuesAreZero reads it.
	/// </summary>
	protected bool loyaltyZero;

	protected bool chipsZero;

	protected CheckboxBase lvUpCheckBox;

	/// <summary>
	/// Stays -1 until SetNextLevelNumber runs, so Start checks level -1 if the setter has not been
	/// called by then.
	/// </summary>
	protected int nextLevel = -1;

	public LevelUpEducationDialog()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		// GameObject.Find searches the whole scene by path, not only this dialog's children. If
		// nothing matches, the checkbox is never wired or synced.
		GameObject neverObject = GameObject.Find("Body/Never");
		if (neverObject != null)
		{
			this.lvUpCheckBox = neverObject.GetComponent<CheckboxBase>();
			this.lvUpCheckBox.OnCheckboxModifiedEvent += new CheckboxBase.CheckboxModifiedDelegate(this.OnLevelUpCheckboxModified);
			// A missing key shows the box checked, the same as a stored 1.
			if (PlayerPrefs.HasKey("PlayerPrefs_LevelUpDialogOn"))
			{
				if (Convert.ToBoolean(PlayerPrefs.GetInt("PlayerPrefs_LevelUpDialogOn")))
				{
					this.lvUpCheckBox.IsChecked = true;
				}
				else
				{
					this.lvUpCheckBox.IsChecked = false;
				}
			}
			else
			{
				this.lvUpCheckBox.IsChecked = true;
			}
		}
		this.xpToLevelText = GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/XPToLevelText").GetComponent<tk2dTextMesh>();
		this.centerLevelIcon = GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "CenterVIPIcon").GetComponent<VIPIcon>();
		this.cornerLevelIcon = GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "CornerVIPIcon").GetComponent<VIPIcon>();
		this.chipAwardObject = GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/ChipAward");
		this.chipAmountText = GameObjectUtils.GetChildGameObjectByName(this.chipAwardObject, "ChipAmountText").GetComponent<tk2dTextMesh>();
		this.loyaltyAwardObject = GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/LoyaltyAward");
		this.loyaltyAmountText = GameObjectUtils.GetChildGameObjectByName(this.loyaltyAwardObject, "LoyaltyAmountText").GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_HUD_XP_meter_click_open, 1f, 0f, false, true, null, null);
		// Exactly one icon ends up active: the corner icon when something unlocks at nextLevel,
		// otherwise the center icon.
		if (GameManagerBase.GetInstance().IsAnyUnlockAtLevel(this.nextLevel))
		{
			this.DisplayUnlockedItem();
		}
		else
		{
			this.HideAllUnlockables();
		}
		base.Start();
	}

	/// <summary>
	/// Flips the stored value instead of reading the checkbox's state, so the stored value stays in
	/// step only if every modification is a toggle. A missing key counts as on, so the first change
	/// writes 0.
	/// </summary>
	protected void OnLevelUpCheckboxModified(CheckboxBase checkbox)
	{
		if (PlayerPrefs.HasKey("PlayerPrefs_LevelUpDialogOn"))
		{
			if (Convert.ToBoolean(PlayerPrefs.GetInt("PlayerPrefs_LevelUpDialogOn")))
			{
				PlayerPrefs.SetInt("PlayerPrefs_LevelUpDialogOn", 0);
			}
			else
			{
				PlayerPrefs.SetInt("PlayerPrefs_LevelUpDialogOn", 1);
			}
		}
		else
		{
			PlayerPrefs.SetInt("PlayerPrefs_LevelUpDialogOn", 0);
		}
		PlayerPrefs.Save();
	}

	protected virtual void DisplayUnlockedItem()
	{
		this.cornerLevelIcon.gameObject.SetActive(true);
		this.centerLevelIcon.gameObject.SetActive(false);
	}

	protected virtual void HideAllUnlockables()
	{
		this.cornerLevelIcon.gameObject.SetActive(false);
		this.centerLevelIcon.gameObject.SetActive(true);
	}

	private void OnViewRewardsButtonPressed(BaseButton button)
	{
		// The button is disabled before the transition starts.
		button.SetButtonEnabled(false);
		this.ShowRewardView();
	}

	private void ShowRewardView()
	{
		EventManager.OnTransitionToMenu("Rewards", false);
	}

	public virtual void SetNextLevelNumber(int nextLevelNum)
	{
		this.nextLevel = nextLevelNum;
		this.centerLevelIcon.SetLevel(nextLevelNum);
		this.cornerLevelIcon.SetLevel(nextLevelNum);
	}

	public virtual void SetExperienceToNextLevel(long xpToNextLevel)
	{
		Dictionary<string, string> localizationParams = new Dictionary<string, string>();
		// Multiplying by 1.0 turns the long into a double before formatting, so 40 becomes "40%",
		// which fills {0} in the localized string.
		localizationParams.Add("{0}", (xpToNextLevel * 1.0).ToString() + "%");
		tk2dTextMeshUtils.SetText(this.xpToLevelText, Language.Get("DIALOG_VIP_LEVEL_EDU_XP_TO_NEXT_LVL", localizationParams));
	}

	public void SetLoyaltyAwardVisible(bool isVisible)
	{
		// activeInHierarchy is also false when a parent is inactive. In that case SetActive(true)
		// is still called even though the object is already active itself.
		if (this.loyaltyAwardObject.activeInHierarchy != isVisible)
		{
			this.loyaltyAwardObject.SetActive(isVisible);
		}
	}

	public void SetLoyaltyAwardAmountText(long loyaltyAmount)
	{
		Dictionary<string, string> localizationParams = new Dictionary<string, string>();
		localizationParams.Add("{0}", Language.FormatNumberWithSperators(loyaltyAmount));
		tk2dTextMeshUtils.SetText(this.loyaltyAmountText, Language.Get("DIALOG_VIP_LEVEL_EDU_LOYALTY_AMNT", localizationParams));
		if (loyaltyAmount == 0L)
		{
			this.loyaltyZero = true;
		}
	}

	public void SetChipAwardVisible(bool isVisible)
	{
		if (this.chipAwardObject.activeInHierarchy != isVisible)
		{
			this.chipAwardObject.SetActive(isVisible);
		}
	}

	public virtual void SetChipAwardAmountText(long chipAmount)
	{
		Dictionary<string, string> localizationParams = new Dictionary<string, string>();
		localizationParams.Add("{0}", Language.FormatNumberWithSperators(chipAmount));
		tk2dTextMeshUtils.SetText(this.chipAmountText, Language.Get("DIALOG_VIP_LEVEL_EDU_CHIP_AMNT", localizationParams));
		if (chipAmount == 0L)
		{
			this.chipsZero = true;
		}
	}

	protected override bool OnBackButtonPressed()
	{
		return true;
	}

	/// <summary>
	/// Meant to run after both amount setters. If loyalty is zero and chips are zero, the whole
	/// award area is hidden and the mirrored top background is shown. If only loyalty is zero, the
	/// chip award shifts 300 units left in its own local space. A nonzero loyalty amount leaves the
	/// layout unchanged even when chips are zero.
	/// </summary>
	public virtual void modifyIfValuesAreZero()
	{
		if (this.loyaltyZero)
		{
			this.loyaltyAwardObject.SetActive(false);
			if (this.chipsZero)
			{
				this.chipAwardObject.SetActive(false);
				GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/Divider").SetActive(false);
				GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/InnerBackgroundBottom").SetActive(false);
				GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/NP-awardText").SetActive(false);
				GameObjectUtils.GetChildGameObjectByName(this.BodyObject, "InnerContentArea/InnerBackgroundTopMirror").SetActive(true);
			}
			else
			{
				this.chipAwardObject.transform.Translate(new Vector3(-300f, 0f, 0f));
			}
		}
	}
}
