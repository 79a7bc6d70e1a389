/*
 * Drives a progressive jackpot banner on the game HUD. The initilize coroutine loads per-game art
 * from an asset bundle and tints the banner, edges, logo and jackpot letters. Afterwards
 * changeState switches between qualifying and non-qualifying looks using colour fades, letter
 * animations and timed warning popups. A state requested while the object is inactive is held in
 * queuedGameState, and Update applies it once the object is active. The runningFade and
 * playingAnim flags keep the warning fade and the winner announcement from overlapping. Start and
 * OnDestroy add and remove the view lock handlers as a pair.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;
using DorveRo.Meta;
using DorveRo.Social;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	/// <summary>
	/// Progressive container controller.
	/// </summary>
	public class ProgressiveContainerController : BaseProgressiveContainerController
	{
		/// <summary>
		/// eNone is the "nothing set" value; queuedGameState uses it to mean no pending state, and
		/// changeState has no case for it, so passing it only clears the queue.
		/// </summary>
		public enum ProgressiveGameState
		{
			eNone           = 0,
			eStateQualifying  = 1,
			eStateNonqualifying = 2,
		}

		#region private Window Variables

		/// <summary>
		/// Main jackpot text; its colour fades between the active and inactive colours, and it is
		/// hidden while the winner text is shown.
		/// </summary>
		[SerializeField]
		private tk2dTextMesh textObject;
		/// <summary>
		/// Banner backing; its parent must hold the LeftEdge and RightEdge children that the edge
		/// sprite lookups search for.
		/// </summary>
		[SerializeField]
		private tk2dSlicedSprite BodySprite;
		/// <summary>
		/// Animator whose layer 0 states "On", "OnIdle", "Off", "OffIdle" and "Winner" are checked
		/// by toggleJackpotLetters.
		/// </summary>
		[SerializeField]
		private Animator jackpotLetters;
		/// <summary>
		/// Bet hint objects; showJackpotWarningQual always leaves exactly one of this pair active.
		/// </summary>
		[SerializeField]
		private GameObject CanIncreaseBetLevel;
		[SerializeField]
		private GameObject CannotIncreaseBetLevel;
		[SerializeField]
		private GameObject JackpotLettersGo;
		[SerializeField]
		private GameObject jackpotWarningUIQual;
		[SerializeField]
		private GameObject jackpotWarningUINonQual;
		/// <summary>
		/// Rotated around the x axis by tweens during the remote winner animation.
		/// </summary>
		[SerializeField]
		private GameObject SpinningObject;
		[SerializeField]
		private GameObject WinnerElement;
		/// <summary>
		/// Holds the winner text mesh and, in its children, the profile picture controller; the
		/// text transitions also tint its text mesh.
		/// </summary>
		[SerializeField]
		private GameObject WinnerDataElement;
		[SerializeField]
		private ProgressiveWinner RemoteWinner;
		[SerializeField]
		private GameObject ContainerActiveEffect;
		/// <summary>
		/// Optional parent for the active effect instance; when it is null the instance is parented
		/// to this object.
		/// </summary>
		[SerializeField]
		private GameObject ContainerActiveEffectPlacement;

		/// <summary>
		/// Set for the whole remote winner animation; later calls poll it every 0.5 s before they
		/// start.
		/// </summary>
		private bool playingAnim = false;
		/// <summary>
		/// Guards fadeAllWarningDialogs against running twice; the show coroutines clear it because
		/// they stop the fade coroutine before it can clear the flag itself.
		/// </summary>
		private bool runningFade = false;

		#endregion



		#region protected Properties

		/// <summary>
		/// Created once in initilize at local origin and hidden; only setContainerActive shows it.
		/// </summary>
		protected GameObject ContainerActiveEffectInst;

		/// <summary>
		/// Defaults that coLoadLogo replaces with the game data's meter colours once the asset
		/// loads.
		/// </summary>
		protected Color inactiveTextColor = new Color(0.89f, 0.753f, 0.243f);
		protected Color activeTextColor = new Color(1.0f, 0.992f, 0.51f);

		/// <summary>
		/// Set true when initilize skips evaluation, and set false in Update on a first entry in
		/// the non-qualifying state at or above the unlock level.
		/// </summary>
		protected bool hasPoppedPopsicle = false;
		/// <summary>
		/// Holds the inverse of the flag passed to setIsBetMaxEnabled.
		/// </summary>
		protected bool canIncreaseBetLevel;
		/// <summary>
		/// True when the loaded jackpot level string equals "multigame"; this changes how the edges
		/// and logo are built.
		/// </summary>
		protected bool isMultiGame;
		/// <summary>
		/// Logo sprite built only for single, non-multigame progressives; the base colour
		/// transitions tint it with the banner.
		/// </summary>
		protected tk2dSprite LogoInst;

		/// <summary>
		/// Starts as an empty lambda so it can be invoked with no subscribers; it is raised with
		/// false when a winner animation starts and with true when it ends.
		/// </summary>
		protected event Action<bool> OnTransitionAction = (value) => { };

		#endregion

		/// <summary>
		/// The last applied state; setContainerActive reads it before changeState overwrites it.
		/// </summary>
		protected ProgressiveGameState currentGameState = ProgressiveGameState.eNone;
		protected ProgressiveGameState queuedGameState = ProgressiveGameState.eNone;
		protected ProgressiveType _currentType;

		protected string jackpotLevelString;
		private static Action<bool> fva;

		/// <summary>
		/// Set by hideContainer and cleared by showContainer, which moves the container only while
		/// this is true.
		/// </summary>
		public bool containerHidden = false;



		#region public/protected methods

		protected override void OnDestroy()
		{
			// Removes the handlers that Start added, so the events stop calling into a destroyed
			// component.
			base.OnDestroy();
			// Unsubscribe from the lock button events
			EventManager.LockView -= OnLockView;
			EventManager.UnlockView -= OnUnlockView;
		}

		protected override void Start()
		{
			base.Start();

			// Subscribe to the lock button events
			EventManager.LockView += OnLockView;
			EventManager.UnlockView += OnUnlockView;
		}

		/// <summary>
		/// gameId, type and unlock level change only when dataModel is non-null; otherwise the
		/// earlier values are kept.
		/// </summary>
		public override IEnumerator initilize(ProgressiveDataElement dataModel, bool evaluateProgressive = false)
		{

			if (dataModel != null)
			{
				gameId = dataModel.GameId;
				_currentType = dataModel.TypeOfProgressive;
				// Compared with the player's level in evaluateProgressiveState and Update to
				// decide whether the jackpot is unlocked.
				ProgressiveUnlockLevel = DorveRo.LiteConfig.DataModelExtensions.GetProgressiveUnlockLevel(LiteConfigAdapter.Instance.DataModel, gameId);
			}

			IEnumerator loadLogo = null;

			// Only single progressives load game art; other types go straight to building the
			// effect, and the default text colours stay.
			if (_currentType == ProgressiveType.Single)
			{
				loadLogo = coLoadLogo<ProgressiveSingleJackpotGameData>();
			}

			if (loadLogo != null)
			{
				yield return StartCoroutine(loadLogo);
			}
			if (ContainerActiveEffect != null)
			{
				// Built here and not in setContainerActive, so repeated state changes only toggle
				// one instance.
				ContainerActiveEffectInst = UnityEngine.Object.Instantiate(ContainerActiveEffect);

				if (ContainerActiveEffectPlacement == null)
				{
					ContainerActiveEffectInst.transform.parent = this.transform;
				}
				else
				{
					ContainerActiveEffectInst.transform.parent = ContainerActiveEffectPlacement.transform;
				}

				ContainerActiveEffectInst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				ContainerActiveEffectInst.SetActive(false);
			}

			// Evaluating here may only queue the state, because changeState defers while the
			// object is inactive.
			if (evaluateProgressive)
			{
				evaluateProgressiveState();
			}
			else
			{
				hasPoppedPopsicle = true;
			}

			if (helpDialogButton)
			{
				helpDialogButton.ButtonPressedEvent += this.showHelpDialog;
			}

			// Called last, after the art load, with dataModel possibly null.
			initializeCounterView(dataModel);

			CheckDisplayProgressiveLock();
		}

		protected override void showHelpDialog(BaseButton baseBtn)
		{

		}

		/// <summary>
		/// Empty hook for subclasses to build their counter display.
		/// </summary>
		protected virtual void initializeCounterView(ProgressiveDataElement dataModel, ProgressiveGameData gameData = null)
		{
		}

		// Changes the state and evaluates if we should show a warning dialog.  
		public virtual void changeState(ProgressiveGameState state, bool shouldShowWarningDialog = true)
		{
			// If the gameobject is disabled, queue the state.
			if (this.gameObject.activeInHierarchy == false)
			{
				// A coroutine can't start on an inactive object, so the state is stored and Update
				// applies it once the object is active.
				queuedGameState = state;
				return;
			}
			
			// Turn off the queued state.
			queuedGameState = ProgressiveGameState.eNone;

			// The state is recorded only after setContainerActive or setContainerInactive runs, so
			// those methods still see the previous state.
			switch (state)
			{
				case ProgressiveGameState.eStateQualifying:
					if (shouldShowWarningDialog)
					{
						// Started by name so the other warning and fadeAllWarningDialogs can stop
						// it with StopCoroutine by name.
						StartCoroutine("showJackpotWarningQual");
					}
					setContainerActive();
					currentGameState = ProgressiveGameState.eStateQualifying;
					break;

				case ProgressiveGameState.eStateNonqualifying:
					if (shouldShowWarningDialog)
					{
						StartCoroutine("showJackpotWarningNonQual");
					}
					setContainerInactive();
					currentGameState = ProgressiveGameState.eStateNonqualifying;
					break;
			}
		}

		public override void dismissAllWarningDialogs()
		{
			// make them all fade out in a second dude
			StartCoroutine("fadeAllWarningDialogs");
		}

		/// <summary>
		/// Update runs only while the object is active, so changeState proceeds at once and clears
		/// the queue. Example: on a first entry at player level 20 with unlock level 15, a queued
		/// non-qualifying state shows its dialog; at level 10 it is applied silently.
		/// </summary>
		protected virtual void Update()
		{
			if (queuedGameState != ProgressiveGameState.eNone)
			{
				bool shouldShowDialog = false;

				// consumeFirstEntry is called only while a state is queued.
				if (MetaControllers.GetInstance().ProgressiveController.consumeFirstEntry()) // if it's the first time that the player has been to the game, show dialog
				{
					if (queuedGameState == ProgressiveGameState.eStateNonqualifying && PlayerProgressManager.GetInstance().currentLevel >= ProgressiveUnlockLevel)
					{
						hasPoppedPopsicle = false;
					}

					if (PlayerProgressManager.GetInstance().currentLevel >= ProgressiveUnlockLevel)
					{
						shouldShowDialog = true;
					}
				}

				changeState(queuedGameState, shouldShowDialog);
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Loads the game data asset of type T from "_menus/_progressive/&lt;gameId&gt;", then
		/// loads jackpot level data if missing. If the level is still missing it stops before
		/// placing the logo or setting the text colours. Otherwise it applies the shader, banner
		/// colour, edge sprites, letter textures and logo, and replaces any existing scene logo.
		/// </summary>
		private IEnumerator coLoadLogo<T>() where T : ProgressiveGameData
		{
			string actionStr = "_menus/_progressive/" + gameId;

			// Created before loading so it exists for the placement step; the scale of 2 is
			// overwritten with 0.5 when a scene logo is replaced.
			GameObject gameLogo = new GameObject();
			gameLogo.name = "GameLogo";
			gameLogo.transform.localScale = Vector3.one * 2.0f;

			string message = string.Format("PROGRESSIVE TYPE {0}", _currentType.ToString());
			System.Diagnostics.Trace.TraceInformation(message);

			// All the assets we need are in main_scene_data_bundle, so load the main bundle.
			var gameCor = AssetBundleManager.GetAssetFromBundle<T>(actionStr, "progressivegamedata", true, true, false);
			yield return gameCor.coroutine;

			if (gameCor.Value != null)
			{
				if (gameCor.Value.getJackpotLevel() == null)
				{
					// Fills in the level data through the controller, then the check below is
					// repeated.
					yield return StartCoroutine(MetaControllers.GetInstance().ProgressiveController.LoadProgressiveData<T>(gameCor.Value, this.gameId));

					if (gameCor.Value.getJackpotLevel() == null)
					{
						// No level data: nothing is tinted, and the default text colours stay.
						yield break;
					}
				}

				ProgressiveLevelData level = gameCor.Value.getJackpotLevel();
				this.jackpotLevelString = gameCor.Value.JackpotLevelString;

				this.isMultiGame = this.jackpotLevelString == "multigame";

				// load shader and texture
				yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/OverlayShader", delegate (Shader shader)
				{
					// Runs when the shader arrives; the renderer's material gets the overlay
					// shader before the banner colour is set below.
					BodySprite.transform.GetComponent<Renderer>().material.shader = shader;
				} );

				BodySprite.transform.GetComponent<Renderer>().material.SetColor("_Color", level.BannerColor);
				Transform LeftObj = BodySprite.transform.parent.FindChild("LeftEdge");
				Transform RightObj = BodySprite.transform.parent.FindChild("RightEdge");

				// Needs both edge anchors and an edge texture. It makes two separate sprites named
				// "L" and "R", which findEdgeSprites later finds by those names; z of -10 places
				// them in front of their anchors.
				if(LeftObj != null && RightObj != null && level.EdgeTexture != null)
				{
					tk2dSprite spriteL = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(level.EdgeTexture);
					tk2dSprite spriteR = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(level.EdgeTexture);
					spriteL.gameObject.name = "L";
					spriteR.gameObject.name = "R";
					spriteL.transform.parent = LeftObj;
					spriteR.transform.parent = RightObj;
					spriteL.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
					spriteR.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
					spriteL.transform.localScale = Vector3.one;
					spriteR.transform.localScale = Vector3.one;
					spriteR.gameObject.layer = LeftObj.gameObject.layer;
					spriteL.gameObject.layer = RightObj.gameObject.layer;
				} else if (RightObj != null && isMultiGame) {
					RightObj.name = "VoidObject";
					MeshRenderer mren = this.BodySprite.gameObject.GetComponent<MeshRenderer>();
					if (mren != null) {
						mren.enabled = false;
					}
				}

				// Each letter child J, A, C, K, P, O, T gets its bold texture only when the level
				// has the matching plain texture.
				if (level.JTex != null)
				{
					JackpotLettersGo.transform.FindChild("J").GetComponent<Renderer>().material.mainTexture = level.JTexBold;
				}

				if (level.ATex != null)
				{
					JackpotLettersGo.transform.FindChild("A").GetComponent<Renderer>().material.mainTexture = level.ATexBold;
				}

				if (level.CTex != null)
				{
					JackpotLettersGo.transform.FindChild("C").GetComponent<Renderer>().material.mainTexture = level.CTexBold;
				}

				if (level.KTex != null)
				{
					JackpotLettersGo.transform.FindChild("K").GetComponent<Renderer>().material.mainTexture = level.KTexBold;
				}

				if (level.PTex != null)
				{
					JackpotLettersGo.transform.FindChild("P").GetComponent<Renderer>().material.mainTexture = level.PTexBold;
				}

				if (level.OTex != null)
				{
					JackpotLettersGo.transform.FindChild("O").GetComponent<Renderer>().material.mainTexture = level.OTexBold;
				}

				if (level.TTex != null)
				{
					JackpotLettersGo.transform.FindChild("T").GetComponent<Renderer>().material.mainTexture = level.TTexBold;
				}

				// Builds the logo at 1.5 times the data's LogoScale, so a LogoScale of (1,1,1)
				// gives 1.5, and moves it by -10 in z plus LogoOffSet.
				if (_currentType == ProgressiveType.Single && jackpotLevelString != "multigame")
				{
					ProgressiveSingleJackpotGameData singleProgressive = gameCor.Value as ProgressiveSingleJackpotGameData;
					tk2dSprite sprite = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(singleProgressive.LogoTexture);
					sprite.gameObject.name = "Logo";
					sprite.transform.parent = gameLogo.transform;
					sprite.transform.localScale = singleProgressive.LogoScale * 1.5f;
					sprite.transform.localPosition = sprite.transform.localPosition + new Vector3(0.0f, 0.0f, -10.0f) + singleProgressive.LogoOffSet;
					this.LogoInst = sprite;
					sprite.gameObject.layer = 16;
				}
			}

			gameLogo.layer = 16;

			// If we have a logo already in the scene, destroy it now and position our game logo there.
			if (logoGo != null)
			{
				gameLogo.transform.parent = logoGo.transform.parent;
				gameLogo.transform.localPosition = logoGo.transform.localPosition;
				gameLogo.transform.localScale = Vector3.one * 0.5f; // ugh liteconfig and ipeqa and ios-all changes all over
				Destroy(logoGo.gameObject);
			}

			if (gameCor.Value != null)
			{
				// These must be set before a text transition starts, because each transition reads
				// its target colour only once, at its start.
				setActiveTextColor(gameCor.Value.inGameMeterActiveTextColor);
				setInActiveTextColor( gameCor.Value.inGameMeterInactiveTextColor );
			}
			yield return null;
		}



		#endregion

		# region Multigame Utils

		/// <summary>
		/// Evaluates the progressive state to see if the player is qualified or not qualified.
		/// </summary>
		public override void evaluateProgressiveState(bool showFlyouts = true)
		{
			// Qualifying needs both a controller level of at least 1 and the player at or above
			// the unlock level. Example: controller level 2, player level 8, unlock level 10 gives
			// non-qualifying.
			int qualifiedProgressivelevel = MetaControllers.GetInstance().ProgressiveController.progressiveQualifyingLevel(gameId);   // if higher than 0, then we are qualifying for this level
			if (qualifiedProgressivelevel >= 1 && PlayerProgressManager.GetInstance().currentLevel >= ProgressiveUnlockLevel)
			{
				changeState(ProgressiveGameState.eStateQualifying);
			}
			else
			{
				changeState(ProgressiveGameState.eStateNonqualifying);
			}
		}

		/// <summary>
		/// Sets the is bet max enabled.
		/// </summary>
		/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
		public override void setIsBetMaxEnabled(bool isEnabled)
		{
			// Example: passing true stores canIncreaseBetLevel as false.
			canIncreaseBetLevel = !isEnabled;
		}

		/// <summary>
		/// The text transitions read colours through these virtual getters, so subclasses can
		/// supply their own.
		/// </summary>
		protected virtual Color getInActiveTextColor()
		{
			return inactiveTextColor;
		}

		protected virtual void setInActiveTextColor(Color newColor)
		{
			inactiveTextColor = newColor;
		}


		protected virtual Color getActiveTextColor()
		{
			return activeTextColor;
		}

		protected virtual void setActiveTextColor(Color newColor)
		{
			activeTextColor = newColor;
		}

		/// <summary>
		/// Shows the qualifying warning for about 6 s: 0.25 s fade in, 5.25 s hold, 0.5 s fade out,
		/// plus 0.1 s first when the non-qualifying dialog has to be cleared.
		/// </summary>
		protected IEnumerator showJackpotWarningQual()
		{
			if (jackpotWarningUIQual != null)
			{
				StopCoroutine("showJackpotWarningNonQual");
				StopCoroutine("fadeAllWarningDialogs");
				// The fade coroutine was just stopped mid-run, so its guard is cleared here or
				// later dismiss calls would do nothing.
				runningFade = false;

				if (!MetaControllers.GetInstance().ProgressiveController.progressiveCanIncreaseBetLevel()) // Means we are in max bet level
				{
					CanIncreaseBetLevel.SetActive(true);
					CannotIncreaseBetLevel.SetActive(false);
				}
				else
				{
					CanIncreaseBetLevel.SetActive(false);
					CannotIncreaseBetLevel.SetActive(true);
				}

				// 2. Fade In - Qual - Everything is working fine
				if (jackpotWarningUIQual.GetComponent<tk2dFade>() != null)
				{
					tk2dFade fadeObj = jackpotWarningUIQual.GetComponent<tk2dFade>();
					fadeObj.GetAlphableComponents();
					fadeObj.FadeInTo1(0.01f);
				}

				// 1. Fade out the non-qual if it's active
				if (jackpotWarningUINonQual != null && jackpotWarningUINonQual.gameObject.activeInHierarchy)
				{
					if (jackpotWarningUINonQual.GetComponent<tk2dFade>() != null)
					{
						tk2dFade fadeObj = jackpotWarningUINonQual.GetComponent<tk2dFade>();
						fadeObj.FadeOutTo0(0.05f);
					}
			
					yield return new WaitForSeconds(0.1f);
					jackpotWarningUINonQual.SetActive(false);
				}

				// WAIT. If the dialog is already visible (because something stopped the hiding, then don't do it!)
				if (jackpotWarningUIQual.gameObject.activeInHierarchy)
				{
					yield break;
				}

				jackpotWarningUIQual.SetActive(true);

				// 2. Fade In - Qual
				if (jackpotWarningUIQual.GetComponent<tk2dFade>() != null)
				{
					tk2dFade fadeObj = jackpotWarningUIQual.GetComponent<tk2dFade>();
					fadeObj.GetAlphableComponents();
					fadeObj.FadeInTo1(0.25f);
				}

				// 3. Wait for it to fade away.
				yield return new WaitForSeconds(5.25f);

				// 4. Fade out - Qual
				if (jackpotWarningUIQual.GetComponent<tk2dFade>() != null)
				{
					tk2dFade fadeObj = jackpotWarningUIQual.GetComponent<tk2dFade>();
					fadeObj.FadeOutTo0(0.5f);
				}

				// 5. Wait to hide
				yield return new WaitForSeconds(0.5f);

				// 6. Turn off
				jackpotWarningUIQual.SetActive(false);
			}

			yield return null;
		}

		// For notes about this function, view showJackpotWarningQual
		protected IEnumerator showJackpotWarningNonQual()
		{
			if (jackpotWarningUINonQual != null)
			{
				// Stop everything!
				StopCoroutine("showJackpotWarningQual");
				StopCoroutine("fadeAllWarningDialogs");
				runningFade = false;

				// 1. Fade out the qual if it's active
				if (jackpotWarningUIQual != null && jackpotWarningUIQual.gameObject.activeInHierarchy)
				{
					if (jackpotWarningUIQual.GetComponent<tk2dFade>() != null)
					{
						tk2dFade fadeObj = jackpotWarningUIQual.GetComponent<tk2dFade>();
						fadeObj.FadeOutTo0(0.05f);
					}
			
					yield return new WaitForSeconds(0.1f);
					jackpotWarningUIQual.SetActive(false);
				}

				// WAIT. If the dialog is already visible (because something stopped the hiding, then don't do it!)
				if (jackpotWarningUINonQual.gameObject.activeInHierarchy)
				{
					yield break;
				}

				jackpotWarningUINonQual.SetActive(true);

				// 2. Fade In
				if (jackpotWarningUINonQual.GetComponent<tk2dFade>() != null)
				{
					tk2dFade fadeObj = jackpotWarningUINonQual.GetComponent<tk2dFade>();
					fadeObj.FadeInTo1(0.25f);
				}

				// 3. Wait for it to fade away.
				yield return new WaitForSeconds(5.25f);

				// 4. Fade out
				if (jackpotWarningUINonQual.GetComponent<tk2dFade>() != null)
				{
					tk2dFade fadeObj = jackpotWarningUINonQual.GetComponent<tk2dFade>();
					fadeObj.GetAlphableComponents();
					fadeObj.FadeOutTo0(0.5f);
				}

				// 5. Wait to hide
				yield return new WaitForSeconds(0.5f);

				// 6. Turn off
				jackpotWarningUINonQual.SetActive(false);
			}

			yield return null;
		}

		// Cleanly fades away either/or Qualifying or Non%Qualifying warning dialogs
		public override IEnumerator fadeAllWarningDialogs()
		{
			// already running - bail now
			if (runningFade)
			{
				yield break;
			}

			// save state
			runningFade = true;

			yield return new WaitForSeconds(HidingWait);

			// 1. Stop all currently running dialog coroutines
			StopCoroutine("showJackpotWarningQual");
			StopCoroutine("showJackpotWarningNonQual");

			// 2. Start them both fading out - but only if they are active
			if (jackpotWarningUIQual != null && jackpotWarningUIQual.gameObject.activeInHierarchy && jackpotWarningUIQual.GetComponent<tk2dFade>() != null)
			{
				tk2dFade fadeObj = jackpotWarningUIQual.GetComponent<tk2dFade>();
				fadeObj.FadeOutTo0(0.2f);				
			}

			if (jackpotWarningUINonQual != null && jackpotWarningUINonQual.gameObject.activeInHierarchy && jackpotWarningUINonQual.GetComponent<tk2dFade>() != null)
			{
				tk2dFade fadeObj = jackpotWarningUINonQual.GetComponent<tk2dFade>();
				fadeObj.FadeOutTo0(0.2f);
			}

			// 3. Wait for it to fade away.
			yield return new WaitForSeconds(0.25f);

			// 4. Turn off
			if (jackpotWarningUIQual != null)
			{
				jackpotWarningUIQual.SetActive(false);
			}

			if (jackpotWarningUINonQual != null)
			{
				jackpotWarningUINonQual.SetActive(false);
			}

			runningFade = false;
		}

		/// <summary>
		/// Stops the opposite transitions before starting these, so two lerps don't write the same
		/// colours in one frame.
		/// </summary>
		protected virtual void setContainerInactive()
		{
			StopCoroutine("transitionTextToActive");
			StartCoroutine("transitionTextToInactive");
			StopCoroutine("transitionBaseToWhite");
			StartCoroutine("transitionBaseToGrey");
			if (ContainerActiveEffectInst != null)
			{
				ContainerActiveEffectInst.SetActive(false);
			}
			StartCoroutine(toggleJackpotLetters(false));		
		}

		protected virtual void setContainerActive()
		{
			StopCoroutine("transitionTextToInactive");
			StartCoroutine("transitionTextToActive");
			StopCoroutine("transitionBaseToGrey");
			StartCoroutine("transitionBaseToWhite");
			if (ContainerActiveEffectInst != null)
			{
				ContainerActiveEffectInst.SetActive(true);
			}
			StartCoroutine(toggleJackpotLetters(true));

			// currentGameState still holds the previous state, so the sound plays only on entering
			// qualifying and not when qualifying is applied again.
			if (currentGameState != ProgressiveGameState.eStateQualifying)
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_activate, 0.5f, 0f, false, true);
			}
		}

		// The edge sprites beside the main backing, both null unless LeftEdge and RightEdge each
		// have theirs.
		private void findEdgeSprites(out tk2dSprite LeftObj, out tk2dSprite RightObj)
		{
			Transform left = BodySprite.transform.parent.FindChild("LeftEdge");
			Transform right = BodySprite.transform.parent.FindChild("RightEdge");
			LeftObj = null;
			RightObj = null;

			Transform leftL = (left != null && right != null) ? left.FindChild("L") : null;
			Transform rightR = leftL != null ? right.FindChild("R") : null;
			if(leftL != null && rightR != null)
			{
				// Either component can still be null if a child lacks a tk2dSprite; callers check
				// each one.
				LeftObj = leftL.gameObject.GetComponent<tk2dSprite>();
				RightObj = rightR.gameObject.GetComponent<tk2dSprite>();
			}
		}

		// transition the main backing to a grey
		protected IEnumerator transitionBaseToGrey()
		{
			float t = 0.0f;
			float time = 0.25f;

			Color startColor = BodySprite.color;
			Color endColor = new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f);

			tk2dSprite LeftObj;
			tk2dSprite RightObj;
			findEdgeSprites(out LeftObj, out RightObj);


			while (true)
			{
				t += Time.deltaTime;

				// Clamping makes t equal time exactly, so the last frame lands on endColor and the
				// equality test below ends the loop.
				if (t > time)
				{
					t = time;
				}

				BodySprite.color = Color.Lerp(startColor, endColor, t / time);
				
				if (LogoInst != null)
				{
					LogoInst.color = Color.Lerp(startColor, endColor, t / time);
				}

				if (LeftObj != null)
				{
					LeftObj.color = Color.Lerp(startColor, endColor, t / time);
				}

				if (RightObj != null)
				{
					RightObj.color = Color.Lerp(startColor, endColor, t / time);
				}

				// Breaks before yielding, so the final colour is set without waiting an extra
				// frame.
				if (t == time)
				{
					break;
				}

				yield return null;
			}
		}


		// transition the main backing to a white
		protected IEnumerator transitionBaseToWhite()
		{			
			float t = 0.0f;
			float time = 0.25f;

			Color startColor = BodySprite.color;
			Color endColor = new Color(1.0f, 1.0f, 1.0f);

			tk2dSprite LeftObj;
			tk2dSprite RightObj;
			findEdgeSprites(out LeftObj, out RightObj);

			while (true)
			{
				t += Time.deltaTime;

				if (t > time)
				{
					t = time;
				}

				BodySprite.color = Color.Lerp(startColor, endColor, t / time);

				if (LogoInst != null)
				{
					LogoInst.color = Color.Lerp(startColor, endColor, t / time);
				}

				if (LeftObj != null)
				{
					LeftObj.color = Color.Lerp(startColor, endColor, t / time);
				}

				if (RightObj != null)
				{
					RightObj.color = Color.Lerp(startColor, endColor, t / time);
				}

				if (t == time)
				{
					break;
				}

				yield return null;
			}
		}

		// transition the text.
		protected IEnumerator transitionTextToActive()
		{
			float t = 0.0f;
			float time = 0.25f;

			Color startColor = textObject.color;
			Color endColor = getActiveTextColor();

			while (true)
			{
				t += Time.deltaTime;

				if (t > time)
				{
					t = time;
				}

				textObject.color = Color.Lerp(startColor, endColor, t / time);

				if (WinnerDataElement.GetComponent<tk2dTextMesh>())
				{
					WinnerDataElement.GetComponent<tk2dTextMesh>().color = Color.Lerp(startColor, endColor, t / time);
				}

				if (t == time)
				{
					break;
				}

				yield return null;
			}
		}

		// transition the text.
		protected IEnumerator transitionTextToInactive()
		{
			float t = 0.0f;
			float time = 0.25f;

			Color startColor = textObject.color;
			Color endColor = getInActiveTextColor();

			while (true)
			{
				t += Time.deltaTime;

				if (t > time)
				{
					t = time;
				}

				textObject.color = Color.Lerp(startColor, endColor, t / time);

				if (WinnerDataElement.GetComponent<tk2dTextMesh>())
				{
					WinnerDataElement.GetComponent<tk2dTextMesh>().color = Color.Lerp(startColor, endColor, t / time);
				}

				if (t == time)
				{
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// The prefab path comes from the current progressive level data. The instance is parented
		/// to this container's parent, so the hide tween on this transform doesn't move it.
		/// </summary>
		public IEnumerator createAndShowWinCelebration(long Amount)
		{
			string prefabPath = SlotsMetaControllers.GetInstance().SlotsProgressiveController.currentProgressiveLevelData.WinCelebrationPath;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", prefabPath, delegate (GameObject prefab)
			{
				WinCelebrationInst = UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<ProgressiveWinCelebration>();
				WinCelebrationInst.transform.parent = this.transform.parent; //pull up a level in hierarchy
				WinCelebrationInst.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				WinCelebrationInst.gameObject.SetActive(true);

				WinCelebrationInst.initilize();
				WinCelebrationInst.showWinCelebration(Amount, -1);
				} );
		}


		/// <summary>
		/// Hides the container in both branches; the first call loads the celebration
		/// asynchronously, and later calls reuse the instance.
		/// </summary>
		public override void showWinCelebration(long Amount ,int Level)
		{	
			if (WinCelebrationInst != null)
			{
				hideContainer();
				WinCelebrationInst.showWinCelebration(Amount, -1);
			}
			else
			{
				hideContainer();
				StartCoroutine(createAndShowWinCelebration(Amount));
			}
		}

		public override void hideWinCelebration()
		{
			// Does nothing until a celebration instance has been created.
			if (WinCelebrationInst != null)
			{
				showContainer();
				WinCelebrationInst.hideWinCelebration();
			}
		}

		public override void showContainer()
		{
			// Needs a HUDItem and moves only while hidden, tweening over 0.25 s to the showing
			// position.
			if (this.gameObject.GetComponent<HUDItem>() && containerHidden)
			{
				containerHidden = false;
				this.gameObject.transform.localPositionTo(0.25f, this.gameObject.GetComponent<HUDItem>().showingPosition);
			}
		}

		public override void hideContainer()
		{
			// Does not check containerHidden, so repeated calls tween to the hiding position
			// again.
			if (this.gameObject.GetComponent<HUDItem>())
			{
				containerHidden = true;
				this.gameObject.transform.localPositionTo(0.25f, this.gameObject.GetComponent<HUDItem>().hidingPosition);
			}
		}
		#endregion

		#region new work

		public override void playRemoteWinnerAnimation(string facebookId, long Amount)
		{
			// Each call starts its own coroutine; calls that overlap wait on playingAnim.
			StartCoroutine(coPlayRemoteWinnerAnimation(facebookId, Amount));
		}

		protected IEnumerator coPlayRemoteWinnerAnimation(string facebookId, long Amount)
		{
			// Polls every 0.5 s while another announcement is playing.
			while (playingAnim)
			{
				yield return new WaitForSeconds(0.5f);
			}

			if (OnTransitionAction != null)
			{
				OnTransitionAction(false);
			}

			playingAnim = true;

			RemoteWinner.SetupWinner(facebookId, Amount);

			bool nameCallbackFinished = false;
			string amountWon = NumberFormatter.FormatNumber(Amount, NumberFormatter.FORMATTING.COMMAS_ONLY, 2);
			// Used when there is no id, or when the lookup doesn't supply a name.
			string userName = "Guest";

			// Grab handles to the profile controller.
			ProfilePicController ctrl = WinnerDataElement.GetComponentInChildren<ProfilePicController>();
			if (ctrl != null)
			{
				// Clears the previous winner's picture before the new one loads.
				ctrl.ShowDefaultUserImage();
				ctrl.unloadImage();
			}

			// If we have a facebookId, sweet, go grab their info.
			if (!string.IsNullOrEmpty(facebookId))
			{
				long fbId;
				// The id must parse as a long; if it doesn't, the name wait counts as finished and
				// "Guest" is kept.
				if (long.TryParse(facebookId, out fbId))
				{	
					Singleton<IFacebookManager, FacebookManager>.Instance.GetFacebookUser(fbId, (IFacebookUser user) =>
					{ 
						nameCallbackFinished = true; 
						userName = Util.FirstNameLastInitial(user.Name, 12).ToUpper();
					} );
					// A lookup made while logged out never calls back.
					nameCallbackFinished |= !Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn;
				}
				else
				{
					Trace.TraceError("Couldn't parse long from facebook id: " + facebookId + " please check that the data is correct");
					nameCallbackFinished = true;
				}			
			}

			WinnerDataElement.SetActive(true);
			WinnerDataElement.SetActive(false);

			bool didLoadImage = false;

			// Wait for profile image to load. 
			if (!string.IsNullOrEmpty(facebookId))
			{
				bool shouldContinue = false;
				// Once the name step is done, every branch ends the loop on the next end of frame;
				// didLoadImage is true only if the picture was already loaded by then.
				while (!shouldContinue)
				{
					if (nameCallbackFinished)
					{
						if (ctrl != null && ctrl.isImageLoaded())
						{
							didLoadImage = true;
							shouldContinue = true;
						}
						else if(ctrl == null)
						{
							shouldContinue = true;
						}
						else
						{
							shouldContinue = true;
						}
					}
					yield return new WaitForEndOfFrame();				
				}
			}

			if (WinnerDataElement.GetComponent<tk2dTextMesh>() != null)
			{
				// The text reads "<name> won <amount>" in upper case.
				tk2dTextMeshUtils.SetText(WinnerDataElement.GetComponent<tk2dTextMesh>(), (userName + " won " + amountWon).ToUpper());
			}


			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_win_announcement, 0.5f, 0f, false, true);
			// Play jackpot off animation.
			// Play jackpot winner animation.
			WinnerElement.SetActive(false);
			// Letters play "Winner" while the spinner turns 360 degrees over 1.2 s; after 1.05 s
			// the jackpot text is swapped for the winner text.
			jackpotLetters.Play("Winner");
			var tweenTwo = SpinningObject.transform.localEularAnglesTo(1.2f, new Vector3(360, 0.0f, 0.0f), true);
			tweenTwo.easeType = GoEaseType.BackIn;
			yield return new WaitForSeconds(1.05f);

			// Swap Jackpot Text with text mesh.
			textObject.gameObject.SetActive(false);
			WinnerDataElement.SetActive(true);

			if (didLoadImage)
			{
				if (ctrl != null && !string.IsNullOrEmpty(facebookId))
				{
					// Applied only when the image had loaded during the wait above.
					ctrl.applyImage();
				}
			}

			yield return new WaitForSeconds(2.5f);

			// reopen the badges
			WinnerElement.SetActive(true);
			var tweenOne = SpinningObject.transform.localEularAnglesTo(0.6f, new Vector3(180, 0.0f, 0.0f), true); // 180 degrees
			tweenOne.easeType = GoEaseType.BackIn;
			yield return new WaitForSeconds(0.6f);

			yield return new WaitForSeconds(1.5f);

			// close down the window again
			textObject.gameObject.SetActive(false);
			WinnerDataElement.SetActive(true);
			var tweenThree = SpinningObject.transform.localEularAnglesTo(0.6f, new Vector3(180, 0.0f, 0.0f), true); // 180 degrees
			tweenThree.easeType = GoEaseType.BackIn;
			yield return new WaitForSeconds(0.6f);

			WinnerElement.SetActive(false);
			yield return new WaitForSeconds(2.5f);

			// reopen the badges
			WinnerElement.SetActive(false);
			// A -360 degree turn over 0.8 s; the texts swap back halfway through, after 0.4 s.
			var tweenFour = SpinningObject.transform.localEularAnglesTo(0.8f, new Vector3(-360, 0.0f, 0.0f), true);
			tweenFour.easeType = GoEaseType.BackIn;
			yield return new WaitForSeconds(0.4f);

			// swap texts
			textObject.gameObject.SetActive(true);
			WinnerDataElement.SetActive(false);

			yield return new WaitForSeconds(0.4f);

			yield return new WaitForSeconds(1.0f);

			// toggleJackpotLetters accepts "Winner" as the current state for either target, so the
			// letters always return to On or Off to match the state.
			if (currentGameState == ProgressiveGameState.eStateNonqualifying)
			{
				StartCoroutine(toggleJackpotLetters(false));
			}
			else
			{
				StartCoroutine(toggleJackpotLetters(true));
			}

			if (OnTransitionAction != null)
			{
				OnTransitionAction(true);
			}

			// Cleared last, so waiting announcements start only after the transition callback has
			// fired with true.
			playingAnim = false;
		}

		protected IEnumerator toggleJackpotLetters(bool jackpotLettersActive)
		{
			// The Play call runs in the same frame StartCoroutine is called, since nothing yields
			// before it. On plays only from the Off, OffIdle or Winner states, and Off only from
			// On, OnIdle or Winner, so a letter already in place isn't restarted.
			if (jackpotLettersActive)
			{
				if (jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("Off") || jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("OffIdle") || jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("Winner"))
				{
					jackpotLetters.Play("On");
				}
			}
			else 
			{
				if(jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("On") || jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("OnIdle") || jackpotLetters.GetCurrentAnimatorStateInfo(0).IsName("Winner"))
				{
					jackpotLetters.Play("Off");
				}
			}

			yield return null;
		}


		private void OnLockView(bool lockedBack)
		{
			// The lockedBack value is ignored; locking always disables the help button.
			if (helpDialogButton != null)
			{
				helpDialogButton.SetButtonEnabled(false);
			}
		}

		private void OnUnlockView()
		{
			// Unlocking always enables the help button again.
			if (helpDialogButton != null)
			{
				helpDialogButton.SetButtonEnabled(true);
			}
		}

		#endregion
	}
}
