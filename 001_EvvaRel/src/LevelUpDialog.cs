/*
 * Shows the level-up dialog with a VIP icon, an optional unlock message, and chip and loyalty
 * awards. SetLevel and the two award setters must run before Start, which reports currentLevel (-1
 * until set) to the progress manager. Once the dialog has animated in, an unlock at this level
 * moves the VIP icon aside and swaps the reached-level text for the unlocked text. The OK button
 * pays out the awards with chip and loyalty effects.
 */
using System;
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class LevelUpDialog : Dialog
{
	protected const float LEVEL_TWEEN_TIME = 0.5f;

	protected const float LEVEL_WAIT_BEFORE_START_TWEEN = 0.5f;

	protected GameObject youveReachedLevelTextObject;

	protected GameObject youveUnlockedTextObject;

	protected VIPIcon vipIcon;

	protected GameObject levelIconEffect;

	protected GameObject loyaltyAwardObject;

	protected tk2dTextMesh loyaltyAwardText;

	protected GameObject chipAwardObject;

	protected tk2dTextMesh chipAwardText;

	protected long chipAwardTotal;

	protected int loyaltyAwardTotal;

	protected CheckboxBase lvUpCheckBox;

	protected int currentLevel = -1;

	protected override void Awake()
	{
		base.Awake();
		// GameObject.Find searches the whole scene by path, not only this dialog's children.
		GameObject neverCheckbox = GameObject.Find("Body/Never");
		if (neverCheckbox != null)
		{
			lvUpCheckBox = neverCheckbox.GetComponent<CheckboxBase>();
			lvUpCheckBox.OnCheckboxModifiedEvent += OnLevelUpCheckboxModified;
			lvUpCheckBox.IsChecked = false;
		}
		vipIcon = GameObjectUtils.GetChildGameObjectByName(BodyObject, "VIPIcon").GetComponent<VIPIcon>();
		levelIconEffect = GameObjectUtils.GetChildGameObjectByName(vipIcon.gameObject, "LevelUpEffect");
		levelIconEffect.SetActive(true);
		youveReachedLevelTextObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/YouveReachedLevelText");
		youveReachedLevelTextObject.SetActive(true);
		youveUnlockedTextObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/YouveUnlockedText");
		youveUnlockedTextObject.SetActive(false);
		loyaltyAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/LoyaltyAward");
		loyaltyAwardText = GameObjectUtils.GetChildGameObjectByName(loyaltyAwardObject, "LoyaltyAmountText").GetComponent<tk2dTextMesh>();
		loyaltyAwardObject.SetActive(false);
		chipAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChipAward");
		chipAwardText = GameObjectUtils.GetChildGameObjectByName(chipAwardObject, "ChipAmountText").GetComponent<tk2dTextMesh>();
		chipAwardObject.SetActive(false);
		// Routes the OK button to the award payout.
		okCallback = OkButtonPressed;
	}

	protected override void Start()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_level_window_appear, 0.5f, 0f, false, true, null, null);
		PlayerProgressManager.GetInstance().UpdatePlayerLevel(currentLevel);
		base.Start();
	}

	protected IEnumerator coTweenVIPIcon(GoTween tween)
	{
		float timeElapsed = 0f;
		// Waits just over 0.5 seconds of game time, counted from TimeManager's delta, before
		// moving the icon.
		while (timeElapsed <= LEVEL_WAIT_BEFORE_START_TWEEN)
		{
			timeElapsed += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		youveReachedLevelTextObject.SetActive(false);
		yield return StartCoroutine(EffectsManager.GetInstance().coForceTweenPlay(tween));
		DisplayUnlockedItem();
	}

	protected virtual bool ShouldDisplayUnlockedItem()
	{
		if (GameManagerBase.GetInstance().IsAnyUnlockAtLevel(currentLevel))
		{
			return true;
		}
		if (GameManagerBase.GetInstance().IsGameUnlockedAtLevel(currentLevel))
		{
			return true;
		}
		return false;
	}

	protected virtual void DisplayUnlockedItem()
	{
		youveUnlockedTextObject.SetActive(true);
	}

	protected virtual void OkButtonPressed(Dialog dialog)
	{
		// Spawns 5 chip doobers from the chip award position, claiming chipAwardTotal even when it
		// is 0. Loyalty is claimed only when positive.
		EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[] { chipAwardObject.transform.position }, 5L, ViewManager.GetInstance().GetMainView().AddChipClaim(chipAwardTotal));
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_close_chipsrise, 1f, 0f, false, true, null, null);
		if (loyaltyAwardTotal > 0)
		{
			EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim(loyaltyAwardObject.transform.position, ViewManager.GetInstance().GetMainView().AddLoyaltyClaim(loyaltyAwardTotal), null);
		}
	}

	protected void OnLevelUpCheckboxModified(CheckboxBase checkbox)
	{
		// Flips the stored value rather than reading the checkbox state. With no stored key, the
		// first change writes 0, the next writes 1, and so on.
		if (PlayerPrefs.HasKey("PlayerPrefs_LevelUpDialogOn"))
		{
			int dialogOn = PlayerPrefs.GetInt("PlayerPrefs_LevelUpDialogOn");
			if (Convert.ToBoolean(dialogOn))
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

	public override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		if (ShouldDisplayUnlockedItem())
		{
			levelIconEffect.SetActive(false);
			// The tween is paused at creation so coTweenVIPIcon can start it after its delay.
			GoTween tween = vipIcon.gameObject.transform.localPositionTo(LEVEL_TWEEN_TIME, new Vector3(-540f, 450f, vipIcon.gameObject.transform.localPosition.z), false);
			tween.easeType = GoEaseType.SineOut;
			tween.pause();
			StartCoroutine(coTweenVIPIcon(tween));
		}
	}

	public override void OnAnimateOutComplete()
	{
		base.OnAnimateOutComplete();
	}

	public virtual void SetLevel(int level)
	{
		currentLevel = level;
		vipIcon.SetLevel(level);
	}

	public virtual void SetLoyaltyAwardAmountText(int loyaltyAwardValue)
	{
		loyaltyAwardTotal = loyaltyAwardValue;
		// When there is no loyalty award, the chip award moves 300 units left to take the empty
		// space.
		if (loyaltyAwardTotal > 0)
		{
			loyaltyAwardText.gameObject.SetActive(true);
			loyaltyAwardObject.gameObject.SetActive(true);
			tk2dTextMeshUtils.SetText(loyaltyAwardText, Language.FormatNumberWithSperators(loyaltyAwardValue) + "\nLOYALTY");
		}
		else
		{
			chipAwardObject.transform.localPosition += Vector3.left * 300f;
		}
	}

	public virtual void SetChipAwardAmountText(long chipAwardValue)
	{
		chipAwardTotal = chipAwardValue;
		// When there is no chip award, the loyalty award moves 300 units left instead.
		if (chipAwardTotal > 0L)
		{
			chipAwardText.gameObject.SetActive(true);
			chipAwardObject.gameObject.SetActive(true);
			tk2dTextMeshUtils.SetText(chipAwardText, Language.FormatNumberWithSperators(chipAwardValue) + "\n" + ConfigManager.Config.CURRENCY_NAME.ToUpper());
		}
		else
		{
			loyaltyAwardObject.transform.localPosition += Vector3.left * 300f;
		}
	}
}
