/*
 * Drives scene reactions from game events. Init registers one handler chosen by currentEvent, and
 * each matching event runs HandleEvent. HandleEvent switches objects on or off, plays or
 * cross-fades animators, tweens sprite colour and transform, and adjusts particles for every
 * GameObjects entry. Reel, symbol and win handlers first filter the data against the symbol from
 * SetSpinData or against winEventLevel. With usingDevUtils set, HandleEvent can also test and
 * write the writable model, play a sound and dispatch a named event before the visual steps.
 * Delays and fades run as coroutines on this component.
 */
using UnityEngine;
using EvvaRel.Audio;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// ExecuteInEditMode makes Unity run the lifecycle callbacks, such as OnDestroy, in the editor
	/// as well.
	/// </summary>
	[ExecuteInEditMode]
	public class GE2AnimateEvent : MonoBehaviour
	{

		/// <summary>
		/// When true, HandleEvent does nothing while this object is inactive in the hierarchy;
		/// false lets disabled objects still react.
		/// </summary>
		public bool RequireActive = true;
        public bool foldout = false;
        public GameEngine2.GameEvents.ArtEvent currentEvent;
		public string customEventName;
		public bool usingDevUtils = false;


		public void Awake()
		{
			
			
		}
		/// <summary>
		/// Removes every event registration this component holds; the null check covers a manager
		/// that no longer exists.
		/// </summary>
		public void OnDestroy()
		{
			GameEngine2.GE2GameManager gm = GameEngine2.GE2GameManager.GetInstance();
			if (gm != null)
			{
				gm.Events.UnRegisterAll(this);
			}
			

		}
		/// <summary>
		/// Drops the registrations and the button subscription, so a later Init call registers
		/// again.
		/// </summary>
		public void clearInit() {
			GameEngine2.GE2GameManager gm = GameEngine2.GE2GameManager.GetInstance();
			if (gm != null)
			{
				gm.Events.UnRegisterAll(this);
			}
			if (buttonEvent != null)
			{
				buttonEvent.ButtonPressedEvent -= HandleButtonEvent;
			}
			hasInit = false;
		}

        /// <summary>
        /// Guards Init so repeated calls do not register the handler twice; only clearInit resets
        /// it.
        /// </summary>
        private bool hasInit = false;
		/// <summary>
		/// Registers one handler, chosen by currentEvent, and only on the first call after creation
		/// or clearInit. The branches use enum ordering, so reordering ArtEvent changes which
		/// handler each value gets.
		/// </summary>
		public void Init(){

            if (!hasInit)
            {
                hasInit = true;
                if (currentEvent == GameEngine2.GameEvents.ArtEvent.GAMECORE_SPECIFIC)
                {
                    GE2GameManager.GetInstance().Events.RegisterEvent(customEventName, HandleEvent);
                }
                else if (currentEvent > GameEngine2.GameEvents.ArtEvent.REELS_EVENTS_STARTING_MARKER && currentEvent <= GameEngine2.GameEvents.ArtEvent.REEL_CUSTOM)
                {

                    if (currentEvent == GameEngine2.GameEvents.ArtEvent.REEL_CUSTOM)
                    {
                        GE2GameManager.GetInstance().Events.RegisterEvent(customEventName, HandleReelEvent);
                    }
                    else
                    {
                        GE2GameManager.GetInstance().Events.RegisterEvent(currentEvent, HandleReelEvent);
                    }
                }
                else if (currentEvent > GameEngine2.GameEvents.ArtEvent.SYMBOL_EVENTS_STARTING_MARKER && currentEvent <= GameEngine2.GameEvents.ArtEvent.SYMBOL_CUSTOM)
                {
                    if (currentEvent == GameEngine2.GameEvents.ArtEvent.SYMBOL_CUSTOM)
                    {
                        GE2GameManager.GetInstance().Events.RegisterEvent(customEventName, HandleSymbolEvent);
                    }
                    else
                    {
                        // Symbol values after SYMBOL_ALL and before SYMBOL_CUSTOM
                        // register by enum value here.
                        GE2GameManager.GetInstance().Events.RegisterEvent(currentEvent, HandleSymbolEvent);
                    }
                }
                else if (currentEvent > GameEngine2.GameEvents.ArtEvent.WINCELEBRATION_EVENTS_STARTING_MARKER && currentEvent < GameEngine2.GameEvents.ArtEvent.WINCELEBRATION_EVENTS_ENDING_MARKER)
                {
                    GE2GameManager.GetInstance().Events.RegisterEvent(currentEvent, HandleWinCelebrationEvent);
                }
                else if (currentEvent == GameEngine2.GameEvents.ArtEvent.UI_BUTTON_SPECIFIC)
                {
                    // buttonEvent must be assigned or this throws. This subscription is not
                    // removed by UnRegisterAll, so clearInit removes it itself.
                    buttonEvent.ButtonPressedEvent += HandleButtonEvent;
                }
                else
                {
                    GE2GameManager.GetInstance().Events.RegisterEvent(currentEvent, HandleEvent);
                }
            }

        }

        /// <summary>
        /// The reel this component answers to in SINGLE or CURRENT mode; it is overwritten from the
        /// symbol's ReelIndex whenever SetSpinData has supplied one.
        /// </summary>
        public int currentReel = 0;
        private ASlotSymbolStrategy symbol = null;
		/// <summary>
		/// Stores the symbol whose reel and row the reel and symbol handlers compare against; until
		/// it is set, HandleSymbolEvent never fires.
		/// </summary>
		public void SetSpinData(ASlotSymbolStrategy sym) {
            symbol = sym;
		}
        public enum ReelOptions { SINGLE, CURRENT, ALL }
        public ReelOptions OptionReels = ReelOptions.SINGLE;
        
		/// <summary>
		/// ALL passes every reel event through. Otherwise the data must be an int reel index equal
		/// to currentReel: event data 2 with currentReel 2 runs HandleEvent, while data 3 does not.
		/// SINGLE and CURRENT take the same path here.
		/// </summary>
		public void HandleReelEvent(object data ) {
            if (OptionReels == ReelOptions.ALL)
            {
                HandleEvent(data);
               
            }
            else {
                
                int dataNumber =  (int)data;
                if (symbol != null)
                {
                    currentReel = symbol.ReelIndex;
                }
                if(dataNumber == currentReel) {
                   
                    HandleEvent(data);
                }
                
            }
		}

		/// <summary>
		/// The data must be a List&lt;int&gt; holding reel and then row; with a symbol at reel 1,
		/// row 2, only the list {1, 2} triggers HandleEvent.
		/// </summary>
		public void HandleSymbolEvent(object data ) {
            var symbolData = (List<int>)data;
            if (symbol != null && symbol.ReelIndex == symbolData[0] && symbol.RowIndex == symbolData[1])
            {

                HandleEvent(data);
            }
		}
		public enum WinLevels { ALL, SMALL,MEDIUM,HUGE,EPIC}
		public WinLevels winEventLevel = WinLevels.ALL;
		/// <summary>
		/// The data is a string compared with the enum name, so "HUGE" matches winEventLevel HUGE,
		/// and ALL accepts any level.
		/// </summary>
		public void HandleWinCelebrationEvent (object data) {
			string winData = (string)data;

			if (winData == winEventLevel.ToString() || winEventLevel == WinLevels.ALL)
			{
				HandleEvent(data);
			}
		}

		public BaseButton buttonEvent;
		/// <summary>
		/// Button presses carry no event data, so HandleEvent receives null.
		/// </summary>
		public void HandleButtonEvent(BaseButton button) {
			HandleEvent(null);
		}

		public enum GameObjectOptions { ON, OFF, DURATION };
		public enum AnimateOptions { ANIMATE, CROSS_FADE };

		/// <summary>
		/// Target position, rotation and scale for WaitAndTransformTo; each part applies only when
		/// its should flag is set, after TransformToWaitTime and over TransformToAnimateTime.
		/// </summary>
		[System.Serializable]
		public class TransformData{
			public bool shouldTransformPos = false;
			public Vector3 tPosition;
			public bool shouldTransformRot = false;
			public Vector3 tRotation;
			public bool shouldTransformScale = false;
			public Vector3 tScale = new Vector3 (1, 1, 1);
			public float TransformToWaitTime = 0f;
			public float TransformToAnimateTime = 0f;
		}

		/// <summary>
		/// One target of HandleEvent. The foldout flags also act as switches: foldoutAnim,
		/// foldoutSprite, foldoutTransform and foldoutPart must be true for that step to run, and
		/// foldoutTransform starts false.
		/// </summary>
		[System.Serializable]
		public class GameObjectInstance{
			public bool foldout = true;
			public GameObject go;
			public GameObjectOptions goOptions = GameObjectOptions.ON;
			public float goDuration = 0f;

			public bool foldoutAnim = true;
			public Animator spriteAnimator;
			public AnimateOptions animOptions = AnimateOptions.ANIMATE;
			public string animationStateName;
			public float crossFadeTime;

			public bool foldoutSprite = true;
			public SpriteRenderer sprite;
			public Color ColorTo = new Color(1,1,1,1);
			public float ColorToWaitTime = 0f;
			public float ColorToAnimateTime = 0f;

			public bool foldoutTransform = false;
			public TransformData transformData;

			public bool foldoutPart = true;
			public ParticleSystem particle;
			public bool hasStartingColor = false;
			public Color startingColor;
			/// <summary>
			/// Used only when hasEmissionRate is true, and then it becomes the constant emission
			/// rate.
			/// </summary>
			public int EmissionRate = -1;
			public bool hasEmissionRate;
		}
		[SerializeField]
		public List<GameObjectInstance> GameObjects = new List<GameObjectInstance> ();
		/// <summary>
		/// Every handler funnels here. The dev-utility steps run first, and a failed condition
		/// returns before any visual step.
		/// </summary>
		public void HandleEvent(object data)
		{
			if (RequireActive==false || gameObject.activeInHierarchy == true) {


				if (usingDevUtils) {

					// The condition is skipped when the key is empty. The stored element is cast
					// to int, so the key must hold an int. BETWEEN is inclusive at both ends: with
					// bounds 3 and 7, values 3 to 7 pass.
					if (WritableModelConditon != string.Empty) {
						bool conditionMet = true;
						switch (writableModelConditionType) {
                            case writableModelLogic.EQUAL:
							conditionMet = ((int)GE2GameManager.GetInstance().GameModel.writableModel.GetElement(WritableModelConditon) == writableModelConditionInt);
							break;
                            case writableModelLogic.GREATER:
							conditionMet = ((int)GE2GameManager.GetInstance().GameModel.writableModel.GetElement(WritableModelConditon) > writableModelConditionInt);
							break;
                            case writableModelLogic.LESS:
							conditionMet = ((int)GE2GameManager.GetInstance().GameModel.writableModel.GetElement(WritableModelConditon) < writableModelConditionInt);
							break;
                            case writableModelLogic.BETWEEN:
							        int value = (int)GE2GameManager.GetInstance().GameModel.writableModel.GetElement(WritableModelConditon);
                                    conditionMet = value >= writableModelConditionInt && value <= writableModelConditionInt2;
							break;

						}if(!conditionMet){
							return;
						}
					}

					// ADD adds writableModelSaveInt through ModifyInt, SET stores it, and CLEAR
					// removes the key.
					if (WritableModelSave != string.Empty) {

						switch (writableModelSaveType) {
                            case writableModelOperations.ADD:
                                GE2GameManager.GetInstance().GameModel.writableModel.ModifyInt(WritableModelSave,writableModelSaveInt);
							break;
                            case writableModelOperations.SET:
                                GE2GameManager.GetInstance().GameModel.writableModel.SetElement(WritableModelSave,writableModelSaveInt);
							break;
                            case writableModelOperations.CLEAR:
                                GE2GameManager.GetInstance().GameModel.writableModel.UnsetElement(WritableModelSave);
							break;

						}
					}
							

                    if (soundEffect != null)
                    {
                        // A delay of zero or less plays the clip at once; otherwise the clip is
                        // checked again when the wait ends, since it may have been cleared
                        // meanwhile.
                        if (soundDelay <= 0)
                        {
                            SoundManager.GetInstance().PlaySoundEffect(soundEffect);
                        }
                        else
                        {
                            StartCoroutine(WaitForDuration(soundDelay, delegate
                            {
                                if (soundEffect != null)
                                {
                                    SoundManager.GetInstance().PlaySoundEffect(soundEffect);
                                }
                            }));
                        }
                    }
						  
					if (EventName != null) {
						GE2GameManager.GetInstance ().Events.DispatchEvent (EventName, null);
					}


				}

				foreach(GameObjectInstance goInstance in GameObjects){

					// The delayed deactivation below captures goI and checks go again, because the
					// object may be destroyed before the timer fires.
					var goI = goInstance;

					if (goI.go != null) {
						switch (goI.goOptions) {
							case GameObjectOptions.ON:
													goI.go.SetActive (true);
													break;
							case GameObjectOptions.OFF:
													goI.go.SetActive (false);
													break;
							// DURATION turns the object on now and off after goDuration seconds.
							case GameObjectOptions.DURATION:
													goI.go.SetActive (true);
													StartCoroutine (WaitForDuration (goI.goDuration, delegate {
														if (goI.go != null) {
															goI.go.SetActive (false);
														}
													}));
													break;
						}
					}

					// ANIMATE jumps to animationStateName, while CROSS_FADE blends into it over
					// crossFadeTime.
					if (goI.spriteAnimator != null && goI.foldoutAnim == true) {
						if (goI.animOptions == AnimateOptions.ANIMATE) {
							goI.spriteAnimator.Play (goI.animationStateName);

						} else if (goI.animOptions == AnimateOptions.CROSS_FADE) {
							goI.spriteAnimator.CrossFade (goI.animationStateName, goI.crossFadeTime);
						}
					}

					if (goI.sprite != null && goI.foldoutSprite == true) {
						StartCoroutine (WaitAndColorTo (goI.sprite, goI.ColorTo, goI.ColorToWaitTime, goI.ColorToAnimateTime));
					}

					if (goI.transformData != null && goI.foldoutTransform == true) {
						StartCoroutine (WaitAndTransformTo (goI.go, goI.transformData));
					}

					if (goI.particle != null && goI.foldoutPart == true) {
						if (goI.hasStartingColor == true) {
							goI.particle.startColor = goI.startingColor;
						}
						if (goI.hasEmissionRate == true) {
							// MinMaxCurve is a struct, so the edited curve must be written back
							// through em.rate to take effect.
							ParticleSystem.EmissionModule em = goI.particle.emission;
							ParticleSystem.MinMaxCurve rate = em.rate;
							rate.mode = ParticleSystemCurveMode.Constant;
							rate.constantMax = goI.EmissionRate;
							rate.constantMax= goI.EmissionRate;
							em.rate = rate;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fades the sprite from its colour at the end of the wait to colorTo by linear
		/// interpolation each frame; 0.5 s into a 1 s fade the colour is halfway. The last
		/// assignment lands exactly on colorTo, and with animateTime 0 the loop is skipped and the
		/// colour changes at once.
		/// </summary>
		IEnumerator WaitAndColorTo(SpriteRenderer spr, Color colorTo, float waitTime, float animateTime) {
			if (waitTime != 0) {
				yield return new WaitForSeconds(waitTime);
			}
			Color colorFrom = spr.color;
			float fTime= 0f;
			while (fTime < animateTime) {
				spr.color = Color.Lerp (colorFrom, colorTo, fTime / animateTime);
				fTime += Time.deltaTime;
				yield return null;
			}
			spr.color = colorTo;
		}


		/// <summary>
		/// Waits, then starts one tween for each enabled part with TransformToAnimateTime as its
		/// length; this coroutine ends right after starting them and does not wait for them.
		/// </summary>
		IEnumerator WaitAndTransformTo(GameObject go, TransformData transformTo) {
			if (transformTo.TransformToWaitTime != 0) {
				yield return new WaitForSeconds(transformTo.TransformToWaitTime);
			}
			if (transformTo.shouldTransformPos == true) {
				go.transform.localPositionTo (transformTo.TransformToAnimateTime, transformTo.tPosition, false);
			}
			if (transformTo.shouldTransformRot == true) {
				go.transform.localEularAnglesTo (transformTo.TransformToAnimateTime, transformTo.tRotation, false);
			}
			if (transformTo.shouldTransformScale == true) {
				go.transform.scaleTo (transformTo.TransformToAnimateTime, transformTo.tScale, true);
			}
		
		}

		/// <summary>
		/// Runs the callback after Duration seconds of scaled time; a null callback just ends the
		/// wait.
		/// </summary>
		private IEnumerator WaitForDuration(float Duration, System.Action callback) {
			yield return new WaitForSeconds(Duration);
			if (callback != null) {
				callback();
			}

		}



		/// <summary>
		/// Played from HandleEvent only when usingDevUtils is set; soundDelay is in seconds.
		/// </summary>
		public AudioClip soundEffect;
		public float soundDelay;


		/// <summary>
		/// Comparison made against writableModelConditionInt; BETWEEN also uses
		/// writableModelConditionInt2 as the upper bound.
		/// </summary>
		public enum writableModelLogic { GREATER, LESS, BETWEEN, EQUAL };
		public writableModelLogic writableModelConditionType;
		public int writableModelConditionInt = 0;
		public int writableModelConditionInt2 = 0;
		public enum writableModelOperations { ADD, SET, CLEAR };
		public writableModelOperations writableModelSaveType = writableModelOperations.ADD;
		public int writableModelSaveInt = 0;

		/// <summary>
		/// Dispatched with null data from HandleEvent when usingDevUtils is set.
		/// </summary>
		public string EventName = string.Empty;
		/// <summary>
		/// Key read by the dev-utility condition; leaving it empty turns the condition off.
		/// </summary>
		public string WritableModelConditon = string.Empty;
		/// <summary>
		/// Key written by the dev-utility save step; leaving it empty turns the step off.
		/// </summary>
		public string WritableModelSave = string.Empty;
	}





}
