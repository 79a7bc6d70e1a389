/*
 * Runs a three-button pick dialog for free spins. Start loads a shroud and a header message from
 * asset bundles and keeps buttons Body/1 to Body/3 disabled. coAnimateIn slides the body in, and
 * OnAnimateInComplete then enables the buttons and sets allowInput. Selected, called with the
 * clicked source, accepts one pick, disables the buttons again, plays the pick sound, slides the
 * body out and passes the chosen position to FreeSpinController.ContinueFS. Subclasses can change
 * the sound, bundle, message and shroud offset through the virtual members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
	public class FSChoiceDialog : Dialog 
	{
		public SlotsSubView SubView;
		public ChoiceBasedAccumFreeSpinController FreeSpinController;
		public GoTween tween ;
		public Vector3 currentPosition ;
		public float AnimateInTiming;
		public float AnimateOutTiming;

		private GameObject inGameMsgsPrefab;
		private GameObject inGameMsgsInstance;

		/// <summary>
		/// Gate for Selected. It is set only when the entrance animation completes and is cleared
		/// by the first accepted pick, so early or repeated clicks are ignored.
		/// </summary>
		protected bool allowInput = false;

		private GameObject shroudPrefab;

		/// <summary>
		/// Local offset used when the shroud is attached. The default is 100 units along -z from
		/// the dialog.
		/// </summary>
		protected virtual Vector3 ShroudOffset { get { return Vector3.back * 100;} }

		public virtual SoundList PickSound(int pick) { return SoundList.SFX_game_card_click; }
		public virtual string GameBundle { get { return "main"; } }
		public virtual string GameMessage { get {return "PICK YOUR FREE SPIN"; } }

		protected override void Start()
		{
			// Both durations are overwritten from config here, so values set on the component
			// before Start do not survive.
			AnimateInTiming = ConfigManager.Config.DIALOG_SCALE_INTERVAL;
			AnimateOutTiming = ConfigManager.Config.DIALOG_SCALE_INTERVAL;
			base.Start();
			StartCoroutine(CreateShroud());
			StartCoroutine(coCreateMsg());

			// Buttons are found by child name, and a missing child makes .gameObject throw. They
			// stay disabled until OnAnimateInComplete.
			for ( int i = 1; i <= 3 ; i++ )
			{
				GameObject go = transform.FindChild("Body/"+i).gameObject;
				go.GetComponent<ScalingButton>().SetButtonEnabled(false);
			}
		}

		public virtual void Selected(System.Object source)
		{
			if ( allowInput == false )
				return;

			allowInput = false;

			for ( int i = 1; i <= 3 ; i++ )
			{
				GameObject go = transform.FindChild("Body/"+i).gameObject;
				go.GetComponent<ScalingButton>().SetButtonEnabled(false);
			}

			//Determine what was selected
			FSChoiceInfo info = null;
			// Only a GameObject source carrying FSChoiceInfo yields a position. Anything else
			// takes the else branch, which continues with position 0 without animating the dialog
			// out.
			if ( source is GameObject)
			{
				info = ((GameObject)source).GetComponent<FSChoiceInfo>();	
			}

			if ( info )
			{
				SoundManager.GetInstance().PlaySoundEffect(GameBundle, PickSound(info.position));
				// The exit slide runs as its own coroutine, so ContinueFS is called without
				// waiting for it.
				StartCoroutine(coAnimateOut());
				FreeSpinController.ContinueFS(info.position); // this starts FS(s)

				if (SubView != null)
				{
					SubView.paylineColor = Color.red;
				}
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(GameBundle, PickSound(0));
				FreeSpinController.ContinueFS(0); // this starts FS(s)
			}
		}

		public IEnumerator coCreateMsg() {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/System/CoopText-Orange", (GameObject prefab) => {

				this.inGameMsgsPrefab = prefab;
				this.inGameMsgsInstance = GameObjectUtils.AddAndPosition(inGameMsgsPrefab, this.gameObject);
				
				// The message starts at y 680 and is tweened over 0.1 s to y -380.
				// MoveTextToPosition keeps its z of -105.
				inGameMsgsInstance.transform.localPosition = new Vector3(0, 680, -105);
				SetText(inGameMsgsInstance, GameMessage, 0.45f);

				MoveTextToPosition(0.1f, new Vector3(0, -380));

			});
		}

		private void SetText (GameObject prefab, string msg, float scale = 0.45f) {
			var tm = prefab.GetComponent<tk2dTextMesh> ();
			// Caps the mesh at 30 characters and scales it uniformly by the given factor.
			tm.maxChars = 30;
			tm.scale = new Vector3(1f, 1f, 1f) * scale;
			tk2dTextMeshUtils.SetText(tm, msg);
		}

		private void MoveTextToPosition(float duration, Vector3 positionTo) {
			// Copies the current z so that only x and y are tweened.
			positionTo.z = inGameMsgsInstance.transform.localPosition.z;
			inGameMsgsInstance.transform.localPositionTo(duration,positionTo);	
		}

		private IEnumerator CreateShroud()
		{
			// The yield waits for the bundle load, whose callback stores the prefab instantiated
			// on the next line.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(GameBundle, "Prefabs/Shroud", (GameObject obj) =>{
				shroudPrefab = obj;
			});
			GameObject shroud = GameObjectUtils.AddAndPosition(shroudPrefab, gameObject,ShroudOffset);//go behind
			Util.SetLayerRecursively(shroud,16);	//SubView layer for this UI
			// The alpha tween runs in its own coroutine, so CreateShroud does not wait for the
			// fade.
			StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(shroud.GetComponent<tk2dSprite>(), 0.5f, 0.3f));
		}

		protected override IEnumerator coAnimateIn()
		{
			// The entrance is a vertical slide rather than a scale, so the body is set to full
			// scale first.
			bodyTransform.localScale = Vector3.one;		
			CameraUtils.SetLayerRecursively (gameObject, 16);	//SubView layer for this UI
			EventManager.OnDialogOpened( this );

			//Un-pause the gameTime
			TimeManager.GetInstance().PauseGameTime(false);

			//Do the Entrance!
			if ( bodyTransform != null )
			{
				Vector3 pos = new Vector3();
				pos.y = 1000;
				bodyTransform.localPosition = pos;

				// Slides from y 1000 to y -100 with BackOut easing. The wait keeps input disabled
				// until the slide finishes.
				GoTween tween = bodyTransform.localPositionTo(AnimateInTiming, new Vector3(0, -100, 0));
				tween.easeType = GoEaseType.BackOut;
				yield return StartCoroutine(tween.waitForCompletion());
			}


			// Done with Intro, Let Setup All Special Features as well as Idle Time
			OnAnimateInComplete();

		}
		
		protected override IEnumerator coAnimateOut()
		{
			TimeManager.GetInstance().PauseGameTime(false);
			if ( bodyTransform != null )
			{
				//Do the Exit!
				GoTween tween = bodyTransform.localPositionTo(AnimateOutTiming, new Vector3(0, 1000, 0));
				// Slides back up to y 1000 with BackIn easing, then reports completion to the base
				// dialog.
				tween.easeType = GoEaseType.BackIn;
				yield return StartCoroutine(tween.waitForCompletion());

			}


			OnAnimateOutComplete();
		}

		/// <summary>
		/// This is the only place where input and the three buttons become enabled.
		/// </summary>
		public override void OnAnimateInComplete ()
		{
			base.OnAnimateInComplete();

			allowInput = true;

			for ( int i = 1; i <= 3 ; i++ )
			{
				GameObject go = transform.FindChild("Body/"+i).gameObject;
				go.GetComponent<ScalingButton>().SetButtonEnabled(true);
			}
		}
	}
}
