/*
 * Controls a friend's avatar pin on the strip. Initialize links the pin to a friend, a sub-view
 * and a prefab whose x scale later sets the pop-up size. A tap slides the strip UI toward the pin,
 * starts a camera zoom, hides the pin and opens StripFriendDialog with this pin. Scale animations
 * use tweens, several of them stepped by hand with TimeManager's delta time.
 * PopDownFriendPinFromDialog shrinks this pin and then calls ResetFriendPinAfterDialog on the
 * given pin, which pops that pin back up.
 */
using DorveRo.Network;
using System.Collections;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using UnityEngine;

public class FriendPinController : MonoBehaviour
{
	private GameObject shadow;

	// accessed by StripFriendDialog
	public IStripFriend stripFriend;

	private ProfilePicController profilePic;
	private StripSubView subView;
	private GameObject prefab;

	public GameObject Prefab
	{
		get
		{
			return this.prefab;
		}

		set
		{
			this.prefab = value;
		}
	}

	public StripSubView SubView
	{
		get
		{
			return this.subView;
		}

		set
		{
			this.subView = value;
		}
	}

	/// <summary>
	/// Shadow and profilePic are looked up here, and SetShadowVisibility and Initialize depend on
	/// them.
	/// </summary>
	protected virtual void Awake()
	{
		this.shadow = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Shadow");
		this.profilePic = this.gameObject.GetComponent<ProfilePicController>();
	}

	/// <summary>
	/// Awake must have run first, because profilePic is used here.
	/// </summary>
	public void Initialize(GameObject prefab, IStripFriend friend, StripSubView sView)
	{
		this.stripFriend = friend;
		this.subView = sView;
		this.profilePic.SetStripFriendInfo(friend);

		this.prefab = prefab;
	}



	public void SetShadowVisibility(bool visible)
	{
		this.shadow.SetActive(visible);
	}

	public void FriendPinTapped()
	{
		this.StartCoroutine("coSetupStripFriendDialog");
	}

	private IEnumerator coSetupStripFriendDialog()
	{
		StripMovementController sCont = this.subView.stripMovementController;
		Transform uiTransform = sCont.GetUITransform();
		Vector3 pos = this.gameObject.transform.position;

		// The pin's world position is converted into the UI transform's local space, offset by
		// (450, 500), and then both axes are negated. For example, a pin at local (100, -200)
		// gives a target of (-550, -300).
		Vector3 target = uiTransform.InverseTransformPoint(pos);
		target.y += 500f;
		target.x += 450f;
		target.x *= -1f;
		target.y *= -1f;

		// Nothing waits for this 0.5 s tween, and the zoom coroutine runs on the movement
		// controller alongside it.
		sCont.TweenUIPositionTo(0.5f, target, GoEaseType.CubicOut, delegate(AbstractGoTween tween) { return; });
		sCont.StartCoroutine("zoomCamInToDot");

		// Hide the StripFriend's Avatar as the dialog needs to show them
		Vector3 zero = Vector3.zero;
		// Scale zero hides the pin while it stays active, and the yield lets one frame pass before
		// the dialog is requested.
		this.gameObject.transform.localScale = zero;
		yield return zero;

		// When the dialog arrives, the callback gives it the friend and this pin, then deactivates
		// the pin completely.
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/StripFriendDialog",
		delegate(Dialog d)
		{
			((StripFriendDialog)d).StripFriend = this.stripFriend;
			((StripFriendDialog)d).SetFriendPin(this);
			this.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// The pin starts at scale zero and waits one frame before tweening to the given scale over 0.5
	/// s. The tween is advanced by hand each frame until its elapsed time reaches its duration.
	/// </summary>
	private IEnumerator PopupFriendPinCoroutine(float scale)
	{
		this.gameObject.transform.localScale = Vector3.zero;
		yield return null;
		// Throw in a quick popup for the avatar - doesn't really matter since we have a lot of feedback
		GoTweenConfig config = new GoTweenConfig();
		config.scale(scale);
		GoTween tween = Go.to(this.gameObject.transform, 0.5f, config);
		tween.easeType = GoEaseType.BackOut;
		tween.play();

		while (tween.totalElapsedTime < tween.totalDuration)
		{
			tween.update(TimeManager.GetInstance().DeltaTime);
			yield return null;
		}

		yield break;
	}

	public void PopupFriendPin(float scale)
	{
		this.gameObject.SetActive(true);
		this.StartCoroutine(this.PopupFriendPinCoroutine(scale));
	}

	private IEnumerator PopdownFriendPinCoroutine()
	{
		// wait 1 frame to make sure the slide tween is done
		// Profile controller will unset inactive profile pic as necessary
		yield return null;

		// Only a pin still active after the frame wait is animated: 0.2 s up to scale one, then
		// 0.5 s down to zero, then it is deactivated.
		if (this.gameObject.activeSelf)
		{
			GoTweenChain tweenChain = new GoTweenChain();
			GoTween tweenUp = this.gameObject.transform.scaleTo(0.2f, Vector3.one);
			tweenUp.easeType = GoEaseType.BackOut;
			GoTween tweenDown = this.gameObject.transform.scaleTo(0.5f, Vector3.zero);
			tweenDown.easeType = GoEaseType.BackOut;

			// wait for down before destroying
			tweenChain.autoRemoveOnComplete = true;

			tweenChain.append(tweenUp);
			tweenChain.append(tweenDown);
			tweenChain.play();
			yield return this.StartCoroutine(tweenChain.waitForCompletion());

			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits 0.35 s, then shrinks the pin over 0.35 s while moving it 230 units up in local y over
	/// 0.25 s. Each tween is stepped only while unfinished, and when both are done this pin is
	/// deactivated and friendPinRef is reset.
	/// </summary>
	private IEnumerator PopdownFriendPinDialogCoroutine(FriendPinController friendPinRef)
	{
		//wait for profile to pop-up over challenges.
		yield return new WaitForSeconds(0.35f);

		// shrink the pin ....
		GoTweenConfig configDown = new GoTweenConfig();
		configDown.scale(Vector3.zero);
		GoTween tweenDown = Go.to(this.gameObject.transform, 0.35f, configDown);
		tweenDown.easeType = GoEaseType.BackIn;
		tweenDown.play();

		// ... while it's moving to where it was set back in. 
		Vector3 positionVec = this.gameObject.transform.localPosition;
		positionVec.y += 230f;
		GoTweenConfig configMove = new GoTweenConfig();
		configMove.localPosition(positionVec);
		GoTween tweenMove = Go.to(this.gameObject.transform, 0.25f, configMove);
		tweenMove.play();

		while (tweenDown.totalElapsedTime < tweenDown.totalDuration ||
			tweenMove.totalElapsedTime < tweenMove.totalDuration)
		{
			if (tweenDown.totalElapsedTime < tweenDown.totalDuration)
			{
				tweenDown.update(TimeManager.GetInstance().DeltaTime);
			}

			if (tweenMove.totalElapsedTime < tweenMove.totalDuration)
			{
				tweenMove.update(TimeManager.GetInstance().DeltaTime);
			}
			yield return null;
		}

		//deactive profile pic and reset friendpin back after dialog.
		this.gameObject.SetActive(false);
		friendPinRef.ResetFriendPinAfterDialog();

        yield return null;
	}


	public void PopDownFriendPin()
	{
		// An inactive pin is only set to scale zero, while an active one animates down.
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.transform.localScale = Vector3.zero;
		}
		else
		{
			this.StartCoroutine(this.PopdownFriendPinCoroutine());
		}
	}

	public void PopDownFriendPinFromDialog(FriendPinController friendPinRef)
	{
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.transform.localScale = Vector3.zero;
		}
		else
		{
			this.StartCoroutine(this.PopdownFriendPinDialogCoroutine(friendPinRef));
		}
	}

	public void SetFriendPinToDefaultLayer(bool setToDefault)
	{
		// Passing true includes inactive children, so the whole hierarchy switches layers.
		foreach (Transform tr in this.GetComponentsInChildren<Transform>(true))
		{
			if (setToDefault)
			{
				tr.gameObject.layer = LayerMask.NameToLayer("Default");
			}
			else
			{
				tr.gameObject.layer = LayerMask.NameToLayer("Strip");
			}
		}
	}

	public void ResetFriendPinAfterDialog()
	{
		// The object is activated before StartCoroutine because Unity cannot start coroutines on
		// an inactive GameObject.
		this.gameObject.SetActive(true);
		this.StartCoroutine("coResetFriendPinAfterDialog");
		
	}

	public IEnumerator coResetFriendPinAfterDialog()
	{
		this.gameObject.SetActive(true);
		this.gameObject.transform.localScale = Vector3.zero;
		yield return new WaitForSeconds(0.1f);

		// The pop-up target comes from the prefab's x scale, so Initialize must have set prefab.
		this.PopupFriendPin(prefab.transform.localScale.x);
	}
}
