/*
 * Shows a friend's bronze, silver and gold star tallies, challenge name and friend name, with a
 * copy of that friend's pin displayed inside the dialog. Awake caches the text meshes and a
 * placement anchor. The caller then passes the original pin to SetFriendPin, which clones it,
 * places the clone on the anchor and fills the texts through SetupDialog, so StripFriend has to be
 * set before that call. On close the clone is moved out of the dialog and handed to the original
 * pin to animate down. coRunOnClose is a separate coroutine that shrinks the clone to nothing and
 * then resets the original pin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class StripFriendDialog : Dialog
{
	/// <summary>
	/// Must be assigned before SetFriendPin, because SetupDialog reads every displayed value from
	/// it.
	/// </summary>
	public DorveRo.Network.IStripFriend StripFriend { get; set; }

	tk2dTextMesh friendName;
	tk2dTextMesh challenge;
	tk2dTextMesh bronzeTallyText;
	tk2dTextMesh silverTallyText;
	tk2dTextMesh goldTallyText;

	FriendPinController friendPin;
	GameObject friendPinClone;
	FriendPinController friendPinRef;
	GameObject friendPinReference;

	protected override void Awake()
	{
		base.Awake();
		friendName = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/FriendName").GetComponent<tk2dTextMesh>();
		challenge = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/DynamicChallengeText").GetComponent<tk2dTextMesh>();
		bronzeTallyText = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/StarText/BronzeStarTallyText").GetComponent<tk2dTextMesh>();
		silverTallyText = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/StarText/SilverStarTallyText").GetComponent<tk2dTextMesh>();
		goldTallyText = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/StarText/GoldStarTallyText").GetComponent<tk2dTextMesh>();
		// Only this object's local position and scale are used, as the place and size for the
		// cloned pin.
		friendPinReference = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/FriendPinReference");
	}

	protected override void Start()
	{
		base.Start();
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_small_infowindow_appear, 0.5f, 0f);
	}

	public void SetupDialog()
	{
		tk2dTextMeshUtils.SetText(bronzeTallyText, StripFriend.BronzeStarsCompleted.ToString());
		tk2dTextMeshUtils.SetText(silverTallyText, StripFriend.SilverStarsCompleted.ToString());
		tk2dTextMeshUtils.SetText(goldTallyText, StripFriend.GoldStarsCompleted.ToString());
		tk2dTextMeshUtils.SetText(challenge, StripFriend.GetFullChallengeName());
		// Only the name is fitted into an 820 by 150 box; the tallies and challenge text are set
		// as they are.
		tk2dTextMeshUtils.SetTextInBounds(friendName, StripFriend.FriendName, new Vector2(820f, 150f));
	}

	public void SetFriendPin(FriendPinController pin)
	{
		// The original pin is kept so it can be given back the clone on close and reset after
		// coRunOnClose.
		friendPinRef = pin;
		// The pin is cloned, so the original stays where it is while the copy sits under the
		// dialog's Body.
		friendPinClone = UnityEngine.Object.Instantiate(pin.gameObject);
		friendPinClone.transform.parent = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body").transform;
		friendPin = friendPinClone.GetComponent<FriendPinController>();
		// The clone is initialized with the original's prefab, friend and sub-view, so it shows
		// the same friend.
		friendPin.Initialize(pin.Prefab, pin.stripFriend, pin.SubView);
		if (friendPin != null)
		{
			friendPin.SetShadowVisibility(false);
			// The clone has no shadow, is on the default layer, sits on the anchor, and pops up to
			// its current x scale.
			friendPin.SetFriendPinToDefaultLayer(true);
			friendPin.transform.localPosition = friendPinReference.transform.localPosition;
			friendPin.transform.localScale = friendPinReference.transform.localScale;
			friendPin.PopupFriendPin(friendPin.transform.localScale.x);
		}
		SetupDialog();
	}

	public override void OnClose(BaseButton button)
	{
		// The clone is reparented to the dialog's parent before the original pin animates it down,
		// so it is no longer a child of this dialog when that starts.
		friendPin.transform.parent = transform.parent;
		friendPin.PopDownFriendPinFromDialog(friendPinRef);
		base.OnClose(button);
	}

	public IEnumerator coRunOnClose(BaseButton button)
	{
		GoTweenConfig configDown;
		GoTween tweenDown;

		configDown = new GoTweenConfig()
			.scale(Vector3.zero);
		tweenDown = Go.to(friendPin.gameObject.transform, 0.4f, configDown);
		tweenDown.easeType = GoEaseType.BackIn;
		tweenDown.play();

		// Each frame advances the tween by TimeManager's delta time until elapsed time reaches the
		// 0.4 second duration.
		while (tweenDown.totalElapsedTime < tweenDown.totalDuration)
		{
			tweenDown.update(TimeManager.GetInstance().DeltaTime);
			yield return null;
		}

		// complete() puts the tween at its end, zero scale, even if the last frame's step stopped
		// short of it.
		tweenDown.complete();
		friendPin.gameObject.SetActive(false);
		friendPinRef.ResetFriendPinAfterDialog();
		yield return null;
	}
}
