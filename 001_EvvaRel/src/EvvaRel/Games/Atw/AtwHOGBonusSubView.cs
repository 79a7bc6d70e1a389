/*
 * Runs a hidden-object bonus round as a sub-view. PrepareView reads the bonus state from metadata
 * and builds the scene from asset bundles, and OnViewDidAppear shows an intro dialog, starts the
 * day countdown and shows the tutorial on first play. Taps arrive in ObjectTapped, which counts
 * down the six finds, swaps in replacement objects and refreshes the bottom UI. Finding the last
 * object or running out of days reports the result to the server and leaves through TransitionOut.
 * Buttons and dialogs are wired by setting ScalingButton.messageName to method names on this
 * class, so those strings must track the method names.
 */
using EvvaRel.Framework;
using EvvaRel.Games.Atw;
using DorveRo.Network.Models.Games.Atw;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Atw
{
    public class AtwHogBonusSubView : SubViewController
    {
        /// <summary>
        /// Owned by this view: set up against BG in BuildGameView, paused while any dialog is open,
        /// and resumed by ClosePopUp.
        /// </summary>
        private PinchZoom pinchZoom = new PinchZoom();

        /// <summary>
        /// Duration of the hint mask's slide back to its starting position after a hinted object is
        /// found; the hint button is only re-armed when that slide ends.
        /// </summary>
        private const float HINT_REGENERATION_RATE_IN_SECONDS = 10f;

        /// <summary>
        /// Taken from metadata in SetBonusState, then replaced with the metadata copy again once
        /// the server answers a game-over request.
        /// </summary>
        private HogBonusState hogBonusState;

        /// <summary>
        /// Seeded from hogBonusState, lowered by one per LengthOfADay in coBeginClock, shown by
        /// AtwCountDown and reported to the server at game end.
        /// </summary>
        public int DaysRemaining;

        // flags
        private bool CountDownBegan;
        /// <summary>
        /// Set by the first ClosePopUp so the opening zoom onto the background runs once.
        /// </summary>
        private bool HoGBeganFlag;
        /// <summary>
        /// True while a hint is spent; cleared only when the hinted object is found, so a second
        /// hint is refused until then.
        /// </summary>
        private bool HintButtonHasBeenPressed;
        /// <summary>
        /// Set when the last object is found; ends the clock loop at its next check and blocks a
        /// second win sequence.
        /// </summary>
        private bool isReadyToExit;
        /// <summary>
        /// Keeps repeated presses of the win dialog's button from sending more than one game-over
        /// request.
        /// </summary>
        private bool ThereCanBeOnlyOne;
        /// <summary>
        /// Set when the days run out; afterwards taps neither replace objects nor start the win
        /// sequence.
        /// </summary>
        private bool IsGameOver;
        /// <summary>
        /// Kept so StopClock can halt the loop started by BeginClock.
        /// </summary>
        private Coroutine clockCoroutine;

        // private market variables
        private int HiddenObjectsLeft;

        // public market variables

        /// <summary>
        /// /in seconds
        /// </summary>
        public float LengthOfADay;

        // stuff

        private GameObject BG;
        private GameObject BottomUI;
        private GameObject CountDown;

        private GameObject HintButton;

        private tk2dTextMesh HiddenObjectLeftText;
        private tk2dTextMesh HiddenObjectsWords;

        private GameObject Object1;

        private GameObject Object2;

        private GameObject Object3;

        private GameObject[] Text;

        private GameObject HintEffect;
        private GameObject NumberTextEffect;
        private GameObject ATWHelpButton;
        private GameObject HintButtonEffect;

        /// <summary>
        /// Local position of the hint mask, read once the hint button prefab is loaded;
        /// MoveToPosition slides the mask back here to refill the hint.
        /// </summary>
        private Vector3 HintMaskStartingPosition;

        private HiddenObjects hiddenObjects;

        // private methods

        public override List<string> GetBundleDependencies()
        {
            // Adds the shared main bundle and the Atw game bundle so every prefab and sound loaded
            // below can be found.
            List<string> stringList = base.GetBundleDependencies();
            stringList.AddRange(new List<string> { "main", ConfigManager.Config.GetBundleForGame("Atw") });
            return stringList;
        }

        protected void SetBonusState()
        {
            // Must run before BuildGameView, which reads the location and item count from
            // hogBonusState; LengthOfADay is the real-time length of one game day in seconds.
            hogBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).HogBonusState;
            DaysRemaining = (int)hogBonusState.DaysRemaining;
            LengthOfADay = (float)((MetaData)GameManager.GetInstance().GetMetaData()).HOGSecondsPerDay;
        }

        public string GameName()
        {
            return "Atw";
        }

        /// <summary>
        /// During the bonus only the header bar, chips, loyalty and level items remain visible;
        /// every other HUD item is hidden.
        /// </summary>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// /in child override the prepareView to do custom init
        /// </summary>
        /// <returns></returns>
        public override IEnumerator PrepareView()
        {
            // State first because BuildGameView depends on it; CountDownBegan is reset so
            // BeginClock can start the clock when the view appears.
            SetBonusState();

            CountDownBegan = false;

            // The scene is fully built before the base preparation runs, since each step is
            // awaited in turn.
            yield return StartCoroutine(BuildGameView());
            yield return StartCoroutine(Base_ViewController_PrepareView());
        }

        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);                 //no unlock popups over minigame
        }

        public override void OnViewDidAppear()
        {
            base.OnViewDidAppear();

            MetaData mData = (MetaData)GameManager.GetInstance().GetMetaData();
            // When there is no target location, no game-over entries, no free-spin state and days
            // remain, PopUp is shown and the current location is stored as the target; otherwise
            // the welcome dialog naming the location is shown.
            if (mData.CurrentTargetLocationName == string.Empty && mData.GameOver.Count == 0 && mData.SlotsState.FreeSpinState.Length == 0
                && mData.DaysRemainingIfRelevant > 0)
            {
                if(mData.SlotsState == null)
                {
                    Debug.Log("SLOTSSTATE!!!");
                }
                if (mData.CurrentTargetLocationName == string.Empty)
                {
                    Debug.Log("CurrentTargetLocationName");
                }

                PopUp();

                mData.CurrentTargetLocationName = getCurrentLocation();
            }
            else
            {
                EnterPopUp();
            }

            // Called here rather than from ClosePopUp, so the day count starts without waiting for
            // the intro dialog to be dismissed.
            BeginClock();

            //tutorial pop up check
            int count = PlayerPrefs.GetInt("HoGTutorial");

            if (count == 0)
            {
                TutorialPopUp();
                PlayerPrefs.SetInt("HoGTutorial", 1);
            }

        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Started without waiting, so the HUD items animate alongside the base opening
            // animation.
            StartCoroutine(ShowSubViewHUDItems());
            yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
        }

        public void PopUp()
        {
            // With the close button turned off, the cancel button's ClosePopUp message is the
            // dialog's way out.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"),"Prefabs/HogBonus/WelcomeBackDialog", (dialog) =>
            {
                dialog.closeButtonAvailable = false;
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "ClosePopUp";
            });

        }

        protected void TutorialPopUp()
        {
            // Also reached from the help button mid-game; controls stay paused until ClosePopUp
            // resumes them.
            this.pinchZoom.PauseControls(true);

            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/HogBonus/TutorialDialog", (dialog) =>
            {
                dialog.closeButtonAvailable = false;
                // The tutorial prefab uses its own button at Body/CloseButton rather than
                // cancelButton, wired to ClosePopUp.
                dialog.transform.Find("Body/CloseButton").GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.transform.Find("Body/CloseButton").GetComponent<ScalingButton>().messageName = "ClosePopUp";
                dialog.transform.Find("Body/CloseButton").GetComponent<ScalingButton>().messageString = "ClosePopUp";
            });
        }

        protected void YouWinPopUp()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/HogBonus/WelcomeBackDialog", (dialog) =>
            {
                dialog.closeButtonAvailable = false;
                dialog.SetTitle(false, string.Empty);
                // The text is fixed at six items, matching the starting value of
                // HiddenObjectsLeft.
                dialog.SetMessage(false, "GOOD SHOW!\nYOU FOUND 6 ITEMS\nWITH DAYS TO SPARE.", null, 26f, false, 0.3f);
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                // Goes through the guarded wrapper so the report is sent once, after which the
                // dialog closes and the view leaves.
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "coClosePopUpAndSendGameOver";
            });

        }

        protected void EnterPopUp()
        {
            this.pinchZoom.PauseControls(true);

            // For a location named "paris" the message reads "WELCOME TO" over "PARIS".
            string Place = getCurrentLocation().ToUpper();

            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/HogBonus/WelcomeBackDialog", (dialog) =>
            {
                dialog.closeButtonAvailable = false;
                dialog.SetTitle(false, string.Empty);
                dialog.SetMessage(false, "WELCOME TO\n" + Place, null, 26f, false, 0.4f);
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "ClosePopUp";
            });

        }

        /// <summary>
        /// The first call zooms into the background and sets HoGBeganFlag; later calls, such as
        /// after a tutorial opened from the help button, only dismiss the dialog and resume
        /// controls.
        /// </summary>
        public void ClosePopUp()
        {
            if (!this.HoGBeganFlag)
            {
                StartCoroutine(this.pinchZoom.HandleZoomAndTranslate(this.BG, 1f, 2f, 4f, 0.5f));
                this.HoGBeganFlag = true;
            }

            DialogManager.GetInstance().DismissDialog();
            this.pinchZoom.PauseControls(false);
        }

        /// <summary>
        /// Entry point for the win dialog's button message; it starts the reporting coroutine and
        /// sets the flag so further presses do nothing.
        /// </summary>
        public void coClosePopUpAndSendGameOver()
        {
            if (!this.ThereCanBeOnlyOne)
            {
                StartCoroutine(ClosePopUpAndSendGameOver());
                this.ThereCanBeOnlyOne = true;
            }
        }

        public IEnumerator ClosePopUpAndSendGameOver()
        {
            // Final days are written to the bonus state and metadata before the request is sent.
            hogBonusState.DaysRemaining = DaysRemaining;
            ((MetaData)GameManager.GetInstance().GetMetaData()).DaysRemainingIfRelevant = DaysRemaining;

			// Sends days left and objects found as 6 minus HiddenObjectsLeft, which is 6 on a win.
			// On success the response is applied to the slots state, effects are cleared, winnings
			// of 1000 are recorded, the state is re-read, and the dialog is dismissed before
			// leaving; the error callback takes no action.
			DotNetMobileServer.GetInstance().Atw_HogGameOver(DaysRemaining, (6 - HiddenObjectsLeft), response => 
			{
				var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
				metaData.SlotsState.ApplyHogBonusCompletion(response);
				StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				GameManager.GetInstance().SetLastBonusGameWinnings(1000);
                hogBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).HogBonusState;
                hogBonusState.DaysRemaining = DaysRemaining;
                // close
                DialogManager.GetInstance().DismissDialog();
                TransitionOut();
            },
			() => 
			{
			});

            // This wait does not cover the request; the success callback runs whenever the
            // response arrives.
            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// CountDownBegan keeps a second call from starting a second clock loop.
        /// </summary>
        public void BeginClock()
        {
            if (!CountDownBegan)
            {
                CountDownBegan = true;
                clockCoroutine = StartCoroutine(coBeginClock());
            }
        }

        public void StopClock()
        {
            if (CountDownBegan)
            {
                CountDownBegan = false;
                // The clock coroutine kept by BeginClock is stopped directly; the win path also
                // relies on isReadyToExit to end the loop.
                if (clockCoroutine != null)
                {
                    StopCoroutine(clockCoroutine);
                    clockCoroutine = null;
                }
            }
        }

        /// <summary>
        /// The location name selects the background prefab and appears in the welcome text.
        /// </summary>
        public string getCurrentLocation()
        {
            return hogBonusState.LocationName;
        }

        /// <summary>
        /// Each asset load is awaited before the next, so later steps can rely on BG, BottomUI,
        /// CountDown and HintButton already existing; the hint mask position and the HiddenObjects
        /// lookup depend on that order.
        /// </summary>
        protected virtual IEnumerator BuildGameView()
        {
            yield return null;

            string Place = getCurrentLocation();

            // The background prefab name is built from the location, e.g.
            // "prefabs/HogBonus/HogBackground_" followed by the location name.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HogBackground_" + Place, prefab =>
                {
                    BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleLeft, new Vector3(0, 0, 0));
                });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/BG", prefab =>
                {
                    viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-130, 0, 0));
                });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HiddenObject_UI", prefab =>
                {
                    BottomUI = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerLeft, new Vector3(0, 0, 0));
                    // The z offsets used here and below (-150, -151, -160, -2) set each item's
                    // depth relative to the background.
                    BottomUI.transform.position = BottomUI.transform.position + new Vector3(0, 0, -150);
                });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/WorldCountDown", prefab =>
                {
                    CountDown = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperRight, new Vector3(0, 0, -160));
                    CountDown.GetComponent<AtwCountDown>().setTime(DaysRemaining);
                });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HintButton", prefab =>
                {
                    HintButton = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperLeft, new Vector3(0, 0, 0));
                    HintButton.transform.position = HintButton.transform.position + new Vector3(0, 0, -151);
                });

            HintMaskStartingPosition = HintButton.transform.Find("Base/Mask").localPosition;

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/ATWHelpButton", prefab =>
                {
                    ATWHelpButton = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperCenter, new Vector3(0, 0, 0));
                    ATWHelpButton.GetComponent<ScalingButton>().targetObject = gameObject;
                    ATWHelpButton.GetComponent<ScalingButton>().messageName = "TutorialPopUp";
                    // The help button sends TutorialPopUp, reopening the tutorial during play.
                    ATWHelpButton.transform.position = ATWHelpButton.transform.position + new Vector3(-70, -200);
                });

            HintButton.GetComponent<ScalingButton>().targetObject = gameObject;
            HintButton.GetComponent<ScalingButton>().messageName = "HintButtonPressed";

            // The hidden objects live under the background prefab's HiddenObjects child;
            // ObjectTapped is registered as their tap callback in Setup below.
            hiddenObjects = BG.transform.Find("HiddenObjects").gameObject.GetComponent<HiddenObjects>();

            Object1 = BottomUI.transform.Find("UI_SpritePositions/Background/Object_1").gameObject;
            Object2 = BottomUI.transform.Find("UI_SpritePositions/Background/Object_2").gameObject;
            Object3 = BottomUI.transform.Find("UI_SpritePositions/Background/Object_3").gameObject;
            HiddenObjectLeftText = BottomUI.transform.Find("UI_SpritePositions/Words_Top/Number").GetComponent<tk2dTextMesh>();
            HiddenObjectsWords = BottomUI.transform.Find("UI_SpritePositions/Words_Top/FindWord2").GetComponent<tk2dTextMesh>();

            // One text label per bottom-UI object slot, each parented to its slot.
            Text = new GameObject[3];
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HoGText", prefab =>
              {
                  Text[0] = GameObjectUtils.AddAndPosition(prefab, Object1.gameObject);
                  Text[0].transform.position = Text[0].transform.position + new Vector3(0, 0, -2);
              });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HoGText", prefab =>
              {
                  Text[1] = GameObjectUtils.AddAndPosition(prefab, Object2.gameObject);
                  Text[1].transform.position = Text[1].transform.position + new Vector3(0, 0, -2);
              });

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/HogBonus/HoGText", prefab =>
              {
                  Text[2] = GameObjectUtils.AddAndPosition(prefab, Object3.gameObject);
                  Text[2].transform.position = Text[2].transform.position + new Vector3(0, 0, -2);
              });
            // Extra offsets applied after anchoring and after the hint mask position was recorded.
            CountDown.transform.position = CountDown.transform.position + new Vector3(100, 120, 0);
            HintButton.transform.position = HintButton.transform.position + new Vector3(-110, 120, 0);

            //auto scale board size
            float BGYSize = BG.GetComponent<Renderer>().bounds.size.y;

            // Scales the background so its height is the world height minus 375: a world height of
            // 1000 and a background height of 500 give a scale of 1.25.
            float adjustedScale = (ScreenUtils.WorldHeight - 375) / BGYSize;
            BG.transform.localScale = new Vector3(adjustedScale, adjustedScale, 1);
            // Then moves it down by half of (world height minus 95); for a world height of 1000
            // that is a shift of -452.5.
            BG.transform.position = BG.transform.position + new Vector3(0, (-ScreenUtils.WorldHeight + 95) / 2, 0);

            // Done after scaling so pinch zoom works from the board's final transform.
            this.pinchZoom.setup(this.viewAnchors, this.BG);

            /* Generation*/
            hiddenObjects.Setup(hogBonusState.ItemCount, 3, ObjectTapped);

            // Six finds are needed in total; found objects are replaced until the last one.
            HiddenObjectsLeft = 6;

            for (int i = 0; i < hiddenObjects.ActiveHiddenObjects.Count; i++)
            {
                Text[i].GetComponent<tk2dTextMesh>().text = hiddenObjects.ActiveHiddenObjects[i].gameObject.name;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Handles a tap on a hidden object: only taps matching an active entry count, and the loop
        /// stops at the first match.
        /// </summary>
        public void ObjectTapped(GameObject foundItem)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_HOG_Pick);

            // Disabling the collider first stops the same object from registering another tap.
            foundItem.GetComponent<Collider>().enabled = false;
 
            foreach (var x in hiddenObjects.ActiveHiddenObjects)
            {

                if (foundItem == x.gameObject)
                {
                    // The count is clamped so it never drops below zero.
                    if (HiddenObjectsLeft > 0)
                    {
                        HiddenObjectsLeft--;
                    }
                    else
                    {
                        HiddenObjectsLeft = 0;
                    }

                    // Not the last find: the object is replaced and the UI refreshed; if it was
                    // the hinted one, the hint is re-armed by sliding the mask back over ten
                    // seconds.
                    if (HiddenObjectsLeft > 0 && !IsGameOver)
                    {
                        hiddenObjects.ReplaceHiddenObject(foundItem);
                        StartCoroutine(UpdateUI(foundItem.name));

                        Debug.Log(x.gameObject.name + " " + x.hintFlag);
                        if (x.hintFlag)
                        {
                            HintButtonHasBeenPressed = false;
                            StartCoroutine(MoveToPosition(HintButton.transform.Find("Base/Mask"), HintMaskStartingPosition, HINT_REGENERATION_RATE_IN_SECONDS));

                        }
                    }
                    else
                    {
                        // Last find, once only and not after time ran out: the hint button is
                        // silenced, the clock stops, controls pause and the win dialog is shown.
                        if (!isReadyToExit && !IsGameOver)
                        {
                            isReadyToExit = true;
                            // An empty message name leaves the hint button doing nothing.
                            HintButton.GetComponent<ScalingButton>().messageName = string.Empty;

                            hiddenObjects.RemoveActiveHiddenObject(foundItem);
                            StartCoroutine(UpdateUI(foundItem.name));
                            StopClock();
                            this.pinchZoom.PauseControls(true);

                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_transitionToFreeSpin);

                            YouWinPopUp();

                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Refreshes the bottom UI after a find; the counter number itself is set only after the
        /// half-second wait, together with its burst effect.
        /// </summary>
        private IEnumerator UpdateUI(string name)
        {
            
            HiddenObjectLeftText.Commit();

            // Going from 2 left to 1 left switches the label to the singular form.
            if (HiddenObjectsLeft == 1)
            {
                HiddenObjectsWords.text = "Hidden Object";
                HiddenObjectsWords.Commit();
            }

            for (int i = 0; i < Text.Length; i++)
            {
                // The slot whose label equals the found object's name gets the word-found effect.
                if (Text[i].GetComponent<tk2dTextMesh>().text == name)
                {
                    Debug.Log(name);
                    Debug.Log(Text[i].GetComponent<tk2dTextMesh>().text);

                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/FX/WordFoundEffect", prefab =>
                    {
                        NumberTextEffect = GameObjectUtils.AddAndPosition(prefab, Text[i]);
                        NumberTextEffect.transform.position = NumberTextEffect.transform.position + new Vector3(0, 0, -2);
                    });
                }

                // A slot whose active entry has no object is left blank; otherwise it shows that
                // object's name.
                if (hiddenObjects.ActiveHiddenObjects[i].gameObject == null)
                {
                    Text[i].GetComponent<tk2dTextMesh>().text = string.Empty;
                }
                else
                {
                    Text[i].GetComponent<tk2dTextMesh>().text = hiddenObjects.ActiveHiddenObjects[i].gameObject.name;
                }

                Text[i].GetComponent<tk2dTextMesh>().Commit();
            }

            yield return new WaitForSeconds(0.5f);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/FX/CounterBurstEffect", prefab =>
            {
                HiddenObjectLeftText.text = HiddenObjectsLeft.ToString();
                NumberTextEffect = GameObjectUtils.AddAndPosition(prefab, HiddenObjectLeftText.gameObject);
                NumberTextEffect.transform.position = NumberTextEffect.transform.position + new Vector3(0, 0, -2);
            });
        }

        /// <summary>
        /// Spends the hint: only when not already spent, a random active object with a game object
        /// gets the hint effect and its entry is flagged and stored back in the list.
        /// </summary>
        public IEnumerator HintButtonPressed()
        {
            if (!this.HintButtonHasBeenPressed)
            {
                this.HintButtonHasBeenPressed = true;

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_hintClick);

                List<HiddenObjects.HiddenObject> tmp = new List<HiddenObjects.HiddenObject>();
                foreach (var x in this.hiddenObjects.ActiveHiddenObjects)
                {
                    if (x.gameObject != null)
                    {
                        tmp.Add(x);
                    }
                }

                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/FX/HintEffect", prefab =>
                {
                    var index = Random.Range(0, tmp.Count);
                    HintEffect = GameObjectUtils.AddAndPosition(prefab, tmp[index].gameObject);
                    var tmpObj = this.hiddenObjects.ActiveHiddenObjects[index];
                    tmpObj.hintFlag = true;
                    this.hiddenObjects.ActiveHiddenObjects[index] = tmpObj;
                    Debug.Log(this.hiddenObjects.ActiveHiddenObjects[index].gameObject + " " + this.hiddenObjects.ActiveHiddenObjects[index].hintFlag );
                    HintEffect.transform.position = HintEffect.transform.position + new Vector3(0, 0, -2);
                });
            }

            // Runs on every press: the button is silenced until MoveToPosition re-arms it.
            HintButton.GetComponent<ScalingButton>().messageName = string.Empty;

            // Subtracting the mask's own y sets its local y to 0; the refill later slides it back
            // to HintMaskStartingPosition.
            HintButton.transform.Find("Base/Mask").localPosition = HintButton.transform.Find("Base/Mask").localPosition - new Vector3(0, HintButton.transform.Find("Base/Mask").localPosition.y);

            // Zoom is reset so the hinted object's effect is visible.
            pinchZoom.ResetAll();
        }

        /// <summary>
        /// Linear slide by local position: with time 10, after 5 seconds the target is halfway.
        /// Once the time has elapsed, the hint button is re-armed and an availability effect is
        /// attached.
        /// </summary>
        protected IEnumerator MoveToPosition(Transform target, Vector3 newPosition, float time)
        {
            float elapsedTime = 0;
            Vector3 startingPosition = target.localPosition;
            while (elapsedTime < time)
            {
                target.localPosition = Vector3.Lerp(startingPosition, newPosition, (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return new WaitForSeconds(0);
            }

            if (elapsedTime >= time)
            {
                HintButton.GetComponent<ScalingButton>().messageName = "HintButtonPressed";
                Coroutine<GameObject> coGetView = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/FX/HintButtonAvailable");
                yield return coGetView.coroutine;
                HintButtonEffect = GameObjectUtils.AddAndPosition(coGetView.Value, HintButton);
                HintButtonEffect.transform.position = HintButtonEffect.transform.position + new Vector3(0, 0, -2);
                yield break;
            }
        }

        /// <summary>
        /// Game clock: each pass plays the ticking sound, waits one day, lowers DaysRemaining and
        /// updates the display; with 3 days and 10-second days, the days run out after 30 seconds.
        /// At zero days it starts GameOver, and it leaves without action once isReadyToExit is set.
        /// </summary>
        protected IEnumerator coBeginClock()
        {
            CountDownBegan = true;

            while (true)
            {
                if (isReadyToExit)
                {
                    break;
                }

                if (DaysRemaining == 0 && !isReadyToExit)
                {
                    StartCoroutine(GameOver());
                    IsGameOver = true;
                    break;
                }
                else
                {
                    StartCoroutine(TickingSound());
                    yield return new WaitForSeconds(LengthOfADay);
                    DaysRemaining = DaysRemaining - 1;
                    CountDown.GetComponent<AtwCountDown>().setTime(DaysRemaining);
                    yield return new WaitForSeconds(0);
                }
            }

            yield break;
        }

        /// <summary>
        /// Plays the day sound, then five ticks at LengthOfADay/6 intervals; for a 10-second day
        /// they fall at about 1.67, 3.33, 5, 6.67 and 8.33 seconds.
        /// </summary>
        protected IEnumerator TickingSound()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_countdown_days);

            for (int i = 0; i < 5; i++)
            {
                yield return new WaitForSeconds(LengthOfADay / 6);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_countdown_seconds);
            }
        }

        /// <summary>
        /// Losing path: reports like the win path, with 2 objects left reporting 4 found. The
        /// losing dialog is shown right away rather than after the response, and its button sends
        /// TransitionOut.
        /// </summary>
        protected IEnumerator GameOver()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_lose_message);

            hogBonusState.DaysRemaining = DaysRemaining;
            ((MetaData)GameManager.GetInstance().GetMetaData()).DaysRemainingIfRelevant = DaysRemaining;
			
			DotNetMobileServer.GetInstance().Atw_HogGameOver(DaysRemaining, (6 - HiddenObjectsLeft), response => 
			{
				var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
				metaData.SlotsState.ApplyHogBonusCompletion(response);
				StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				GameManager.GetInstance().SetLastBonusGameWinnings(1000);
                hogBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).HogBonusState;
                hogBonusState.DaysRemaining = DaysRemaining;
            },
			() => 
			{
			});

            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"),"Prefabs/HogBonus/WelcomeBackDialog", (dialog) =>
            {
                dialog.closeButtonAvailable = false;
                dialog.SetTitle(false, string.Empty);
                dialog.SetMessage(false, "FIDDLESTICKS!\nYOU RAN OUT OF DAYS\nBEFORE COLLECTING\n6 ITEMS.\n\nBETTER LUCK\nNEXT TIME.", null, 26f, false, 0.25f);
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "TransitionOut";
            });

            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Creates an empty object under the current view's middle-center anchor, clears slot
        /// effects, and requests the bonus-out transition back to the game named by GameName.
        /// </summary>
        protected void TransitionOut()
        {
            var deferralObj = new GameObject();
            deferralObj.transform.parent = ViewManager.GetInstance().GetCurrentViewController().viewAnchors.middleCenter.transform;
            deferralObj.transform.localPosition = Vector3.zero;
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            EventManager.OnTransitionToGame(this.GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
        }
    }
}
