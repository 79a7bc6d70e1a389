/*
 * Shows an award card that scales in, with the OK button usable only while the card reports ready.
 * Awake finds the card and subscribes to cache-clean events so the card is refreshed; OnDestroy
 * removes that handler. Start initializes the card, requests a download if needed and starts the
 * scale tween. Update checks readiness on every frame. Pressing OK on a launchable card goes to
 * the strip when its bundle is cached, and otherwise opens the download dialog.
 */
using UnityEngine;

public class StripUnlockDialog : Dialog
{
	protected const float GAME_CARD_SCALE_SPEED = 1.5f;
	protected const float STRIP_CARD_SCALE_SPEED = 1.5f;

	/// <summary>
	/// Target size of the award: 0.75 in x and y, with z left at 1.
	/// </summary>
	protected Vector3 GAME_CARD_SCALE = new Vector3(0.75f, 0.75f, 1f);
	protected Vector3 STRIP_CARD_SCALE = new Vector3(0.75f, 0.75f, 1f);

	private GameObject stripUnlockAwardObject;
	private GameObject stripCardObject;
	private StripCard stripCard;

	protected override void Awake()
	{
		base.Awake();
		stripUnlockAwardObject = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ChangeableAward/StripUnlockAward");
		stripCardObject = GameObjectUtils.GetChildGameObjectByName(stripUnlockAwardObject, "StripCard");
		stripCard = stripCardObject.GetComponent<StripCard>();

		EventManager.AssetBundleCacheClean += RefreshStripCard;
	}

	protected override void Start()
	{
		base.Start();
		DisplayStripUnlock();
	}

	protected override void OnDestroy()
	{
		EventManager.AssetBundleCacheClean -= RefreshStripCard;
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();
		// While the card is not ready, OK is disabled and the close button is shown as the way
		// out; once ready, close is hidden.
		if (stripCard.IsReady())
		{
			okButtonComp.SetButtonEnabled(true);
			closeButton.SetActive(false);
		}
		else
		{
			okButtonComp.SetButtonEnabled(false);
			closeButton.SetActive(true);
		}
	}

	private void DisplayStripUnlock()
	{
		// Starting at zero scale lets the tween grow the award from nothing to 0.75 over 1.5
		// seconds.
		stripUnlockAwardObject.transform.localScale = Vector3.zero;
		stripUnlockAwardObject.SetActive(true);
		okButtonComp.ButtonPressedEvent += VisitStripPressed;
		stripCard.Init();
		stripCard.DownloadIfRequired();

		if (stripCard.IsReady())
		{
			okButtonComp.SetButtonEnabled(true);
			closeButton.SetActive(false);
		}
		else
		{
			okButtonComp.SetButtonEnabled(false);
			closeButton.SetActive(true);
		}

		GoTween stripScaleTween = stripUnlockAwardObject.transform.scaleTo(STRIP_CARD_SCALE_SPEED, STRIP_CARD_SCALE, false);
		stripScaleTween.easeType = GoEaseType.ElasticOut;
		// The tween is paused so that it only starts when EffectsManager.ForceTweenPlay runs it.
		stripScaleTween.pause();
		EffectsManager.GetInstance().ForceTweenPlay(stripScaleTween);
	}

	void RefreshStripCard()
	{
		stripCard.Refresh();
	}

	public void VisitStripPressed(BaseButton button)
	{
		// A card that is not launchable makes the press do nothing, and the dialog stays open.
		if(stripCard.IsLaunchable())
		{
			if(AssetBundleManager.IsBundleCached("strip"))
			{
				EventManager.OnTransitionToStrip();
				// The transition event is raised before all dialogs, this one included, are
				// dismissed.
				DialogManager.GetInstance().DismissAllDialogs();
			}
			else
			{
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/Strip/DownloadStripDialog");
			}
		}
	}

	public override void OnAnimateOutComplete()
	{
		base.OnAnimateOutComplete();
	}
}
