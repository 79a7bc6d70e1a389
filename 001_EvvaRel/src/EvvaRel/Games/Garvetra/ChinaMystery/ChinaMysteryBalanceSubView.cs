/*
 * Runs the China Mystery balance bonus, where the player either takes free spins or collects a
 * credit prize, shown with a 3D scale scene, two buttons and a win dialogue. PrepareView reads the
 * free-spin count and the balance data from game metadata before it loads the scene and button
 * prefabs, whose setup depends on those fields. PlayOpeningAnimation reveals the buttons, or jumps
 * straight to CollectPrize when no free-spin state exists. Either choice goes through
 * DisableButtons, an orb colour fade and a server call; the prize path also reveals the amount
 * digit by digit before cashing out and returning to the slot game. ChinaMysteryBonusCameraIntro,
 * declared alongside, is a separate timed camera fly-in.
 */
using EvvaRel.Games.Garvetra.ChinaMystery;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;
using DorveRo.Segmentation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
    /// <summary>
    /// PrepareView fills the public GameObject fields at runtime, and the coroutines below share
    /// them together with the private flags and data.
    /// </summary>
    public class ChinaMysteryBalanceSubView : SubViewController
    {
        public GameObject scene;
        public Camera bonusCamera;
        public GameObject freeSpinsButton;
        public GameObject collectButton;
        public GameObject WinDialogue;

        private GameObject orbs;
        private Animator bofAnimator;
        /// <summary>
        /// Copied from the balance data when the collect button loads; its digit count sets how
        /// many places FakeAmount reveals.
        /// </summary>
        private long MaxChips = 0;
        private long Freespins = 0;
        /// <summary>
        /// Set when the metadata holds no free-spin state. The view then skips the choice and
        /// collects the prize itself, using the amount already stored in bofa instead of asking the
        /// server.
        /// </summary>
        private bool SkipToCreditsCollect = false;

        /// <summary>
        /// Balance entry read in PrepareView. It supplies the min and max labels and MaxChips, and
        /// in the skip path it also supplies the prize amount.
        /// </summary>
        private BalanceOfFortuneAvailable bofa;

        /// <summary>
        /// Adds the shared main bundle, the common Garvetra bundle and the China Mystery bundle, so
        /// every prefab and sound used here can load.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> bundleList = base.GetBundleDependencies();

            bundleList.AddRange(new List<string>()
            {
                "main",
                ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
                ConfigManager.Config.GetBundleForGame("Chinamystery"),
            });

            return (bundleList);
        }

        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        /// <summary>
        /// Only the header bar, chips, loyalty and level HUD items stay visible; every other type
        /// falls through to false.
        /// </summary>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            bool toReturn = false;

            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    toReturn = true;
                    break;
            }

            return toReturn;
        }

        public override IEnumerator PrepareView()
        {
            // Both metadata reads must finish before any prefab loads, because the button
            // callbacks below copy Freespins and bofa into their labels.
            var meta = (MetaData) GameManager.GetInstance().GetMetaData();
            if (meta.SlotsState.FreeSpinState.Length > 0)
            {
                Freespins = meta.SlotsState.FreeSpinState[0].NumRemainingFreeSpins;
            }
            else
            {
                SkipToCreditsCollect = true;
            }

            // The balance entry comes from the last spin result when there is one, and otherwise
            // from the slots state; only the first element of either array is used.
            if (meta.SlotsState.LastSpinResult != null)
            {
                bofa = meta.SlotsState.LastSpinResult.BOFA[0];
            }
            else
            {
                bofa = meta.SlotsState.BOFA[0];
            }

            // The prefabs load one after another. The scene must come first, because later code
            // reaches its camera, animator, orbs and dialogue through the transforms found here.
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Slots/Bonus/ChinaMysteryBalance", (GameObject prefab) =>
            {
                scene = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
                bonusCamera = scene.transform.FindChild("BonusCamera").GetComponent<Camera>();
                // Plays the opening camera clip at 1.25x speed, so its real length is the clip
                // length divided by 1.25.
                bonusCamera.GetComponent<Animation>().GetComponent<Animation>()["cameraAnim_start"].speed = 1.25f;
                WinDialogue = scene.transform.FindChild("WinDialogue").gameObject;

                viewObjects.Add(scene);

                bofAnimator = scene.transform.FindChild("Models/scale_doublesided_chains").gameObject.GetComponent<Animator>();
                orbs = scene.transform.FindChild("Models/orbs_no_animation").gameObject;
                // Started by name so that DisableButtons can stop it with StopCoroutine and the
                // same string; Unity only allows a stop by name for coroutines started by name.
                StartCoroutine("RotateOrbsOnBase");
            });

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Slots/Bonus/FreeSpinsButton", (GameObject prefab) =>
            {
                // Both buttons start inactive with input off; PlayOpeningAnimation turns them on
                // after the camera intro.
                freeSpinsButton  = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperLeft, new Vector3(-300, 306, 0));
                
                ScalingButton scalingBtn = freeSpinsButton.GetComponent<ScalingButton>();
                scalingBtn.targetObject = gameObject;
                scalingBtn.SetButtonEnabled(false);

                freeSpinsButton.transform.FindChild("FSAvailable").GetComponent<tk2dTextMesh>().text = Freespins.ToString();
                freeSpinsButton.SetActive(false);       
            });

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Slots/Bonus/CollectButton", (GameObject prefab) =>
            {
                collectButton = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperRight, new Vector3(300, 306, 0));

                ScalingButton scalingBtn = collectButton.GetComponent<ScalingButton>();
                scalingBtn.targetObject = gameObject;
                scalingBtn.SetButtonEnabled(false);

                // MaxChips must be set here, before any prize reveal, because FakeAmount sizes its
                // digit field from it.
                MaxChips = bofa.MaxChips;
                collectButton.transform.FindChild("Min").GetComponent<tk2dTextMesh>().text = bofa.MinChips.ToString();
                collectButton.transform.FindChild("Max").GetComponent<tk2dTextMesh>().text = bofa.MaxChips.ToString();
                collectButton.SetActive(false);
            });

            // The base view preparation runs last, after all three assets exist.
            yield return StartCoroutine(Base_ViewController_PrepareView());
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // In the normal path, the camera intro and music play and the code waits 6.5 s for
            // them. It then shows, enables and highlights both buttons so the player can pick.
            if (!SkipToCreditsCollect)
            {
                // Play with Freespins
                bonusCamera.GetComponent<Animation>().Play("cameraAnim_start");

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalTrans1);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalBGM_Intro, 0.5f, 4f);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalBGM_Loop, 0.5f, 6.3f, true);

                yield return new WaitForSeconds(6.5f);

                freeSpinsButton.SetActive(true);
                collectButton.SetActive(true);

                collectButton.GetComponent<ScalingButton>().SetButtonEnabled(true);
                freeSpinsButton.GetComponent<ScalingButton>().SetButtonEnabled(true);
                
                collectButton.transform.FindChild("PanelGlowIdle").gameObject.SetActive(true);
                freeSpinsButton.transform.FindChild("PanelGlowIdle").gameObject.SetActive(true);
            }
            else
            {
                // Skipto Collect Credits
                
                bonusCamera.GetComponent<Animation>().Play("cameraAnim_start");
                // Waits one frame so the clip is running, then jumps it to 7.5 s so the camera
                // lands in its end pose without the intro. After 2 s more, the prize is collected
                // with no button press.
                yield return null;
                bonusCamera.GetComponent<Animation>()["cameraAnim_start"].time = 7.5f;

                yield return new WaitForSeconds(2f);

                CollectPrize();
            }
        }

        /// <summary>
        /// Turns the orbs about the vertical axis, adding 15 times the frame time to the angle each
        /// frame, until DisableButtons stops it by name.
        /// </summary>
        public IEnumerator RotateOrbsOnBase()
        {
            float angle = 0f;
            while (true)
            {
                angle += 15f * Time.deltaTime % 360f;
                orbs.transform.rotation = Quaternion.Euler(new Vector3(0f, -angle, 0f));
                yield return null;
            }
        }

        /// <summary>
        /// Handles the free-spins choice: it locks out both buttons, fades the orbs to blue and
        /// runs the free-spins sequence.
        /// </summary>
        public void PlayFreeSpins()
        {
            DisableButtons();
            StartCoroutine(LerpOrbsColor(new Color(0f, 0f, 1f)));

            StartCoroutine(DoFreeSpinsCoreography());
        }

        public IEnumerator DoFreeSpinsCoreography()
        {
            bofAnimator.SetBool("fg_select",true);
            freeSpinsButton.transform.FindChild("PanelGlowSelected").gameObject.SetActive(true);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/ScalePlaqueGlowIdleFreeGame").gameObject.SetActive(false);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/ScalePlaqueGlowIdleCreditPrize").gameObject.SetActive(false);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/BalanceBigLensFlareFreeGame").gameObject.SetActive(true);
            scene.transform.FindChild("Models/orbs_no_animation/Ground/Base/Base_End/OrbsGlowBlue").gameObject.SetActive(true);

            yield return new WaitForSeconds(4f);

            // After a 4 s hold, asks the server to clear the balance state. The return to the slot
            // game, with the current slots state, happens only in the success callback, while the
            // win dialogue is hidden at once without waiting for it.
            DotNetMobileServer.GetInstance().ChinaMystery_BalanceOfFortune_Clear(() =>
            {
                MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
                EventManager.OnTransitionToGame("Chinamystery", metaData.SlotsState, ViewTransition.Type.BONUSGAME_OUT, false);
            });
            WinDialogue.SetActive(false);
        }

        /// <summary>
        /// Handles the credit-prize choice, which the skip path also reaches automatically. It
        /// mirrors PlayFreeSpins but fades the orbs to red.
        /// </summary>
        public void CollectPrize()
        {
            DisableButtons();

            StartCoroutine(LerpOrbsColor(new Color(1f, 0f, 0f)));
            StartCoroutine(CollectBalancePrize());
        }

        /// <summary>
        /// Fades the orb material's RGB from its current colour to finalColor over 1 s. Elapsed
        /// time is added before the ratio is taken, so the first frame already moves. The ratio can
        /// pass 1 on the last frame, which Mathf.Lerp clamps, and the exact target is set after the
        /// loop.
        /// </summary>
        private IEnumerator LerpOrbsColor(Color finalColor)
        {
            Transform OrbsToColor = orbs.transform.FindChild("optimized_scene_mesh/orbs").transform;

            Color startingColor = OrbsToColor.GetComponent<Renderer>().material.color;
            Color updatedColor = new Color();

            var elapsedTime = 0.0f;
            var dt = 0f;
            var duration = 1f;

            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                dt = elapsedTime / duration;

                updatedColor.r = Mathf.Lerp(startingColor.r, finalColor.r, dt);
                updatedColor.g = Mathf.Lerp(startingColor.g, finalColor.g, dt);
                updatedColor.b = Mathf.Lerp(startingColor.b, finalColor.b, dt);

                OrbsToColor.GetComponent<Renderer>().material.color = updatedColor;
                yield return null;
            }

            OrbsToColor.GetComponent<Renderer>().material.color = finalColor;
        }

        /// <summary>
        /// Plays the prize pick: the scale animation and glows, a 3.5 s hold, a sweep sound and 0.5
        /// s more. It then hides the buttons and zooms the camera before the amount is obtained.
        /// </summary>
        private IEnumerator CollectBalancePrize()
        {
            bofAnimator.SetBool("cp_select", true);
            collectButton.transform.FindChild("PanelGlowSelected").gameObject.SetActive(true);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/BalanceBigLensFlareCreditPrize").gameObject.SetActive(true);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/ScalePlaqueGlowIdleFreeGame").gameObject.SetActive(false);
            scene.transform.FindChild("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/ScalePlaqueGlowIdleCreditPrize").gameObject.SetActive(false);
            scene.transform.FindChild("Models/orbs_no_animation/Ground/Base/Base_End/OrbsGlowRed").gameObject.SetActive(true);

            yield return new WaitForSeconds(3.5f);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSweep);

            yield return new WaitForSeconds(0.5f);

            HideButtons();

            bonusCamera.GetComponent<Animation>().Play("cameraZoomInLeft");

            // In the normal path, the server creates the prize and its callback supplies the
            // amount. The lambda's bofa is that server response, not the field. In the skip path,
            // the amount already held in the field is used.
            if (!SkipToCreditsCollect)
            {
                DotNetMobileServer.GetInstance().ChinaMystery_BalanceOfFortune_Create(bofa =>
                {
                    StartCoroutine(FinalAmountAnticipation((long)bofa.MoneyLeft));
                }, () => { });
            }
            else
            {
                StartCoroutine(FinalAmountAnticipation(bofa.MoneyLeft));
            }

            yield return null;
        }

        /// <summary>
        /// Shows the win dialogue after 1 s and the amount field after another 0.5 s, logs the
        /// prize to analytics and Leanplum, reveals the amount, waits 2 s and then cashes out.
        /// </summary>
        private IEnumerator FinalAmountAnticipation(long amount)
        {
            yield return new WaitForSeconds(1f);

            WinDialogue.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            var winAmount = WinDialogue.transform.FindChild("WinAmount").gameObject;
            winAmount.SetActive(true);

            string amountText = amount.ToString();
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GAME_BONUS_GAME_AMOUNT), new Dictionary<string, string>()
            {
                { "st1", "Games" },
                { "st2", "Chinamystery"},
                { "st3", "Chinamystery_CreditsBonus" },
                { "n", "paid" },
                { "v", amountText }
            });
            LeanplumManager.Instance.Track(LeanplumEventId.BONUS_GAME, new Dictionary<string, object>()
            {
                { "game", "Chinamystery" },
                { "bonusGame", "Chinamystery_CreditsBonus"},
                { "chips", amount }
            });

            // The skip path shows the amount at once. The normal path waits for the FakeAmount
            // reveal to finish before its own 2 s pause.
            if (SkipToCreditsCollect)
            {
                winAmount.GetComponent<tk2dTextMesh>().text = amountText;

                yield return new WaitForSeconds(2f);
            }
            else
            {
                yield return StartCoroutine(FakeAmount(winAmount.GetComponent<tk2dTextMesh>(), amountText));
                yield return new WaitForSeconds(2f);
            }

            // In the success callback, the server's common events fire and the local free-spin
            // state is cleared before ExitBonusGame starts.
            DotNetMobileServer.GetInstance().ChinaMystery_BalanceOfFortune_CashOutAndClear(response =>
            {            
                TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
                MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
                State slotsState = metaData.GetState<State>("SlotsState");
                slotsState.ClearFreeSpinState();
                StartCoroutine(ExitBonusGame());
            }, () =>
            {
            });
        }

        /// <summary>
        /// Refreshes the chip display, allows 5 s for it, then returns to the slot game with null
        /// state, whereas the free-spins path passes the current slots state.
        /// </summary>
        private IEnumerator ExitBonusGame()
        {
            EventManager.OnUpdateChipDisplay(true, true);

            yield return new WaitForSeconds(5f);

            EventManager.OnTransitionToGame("Chinamystery", null, ViewTransition.Type.BONUSGAME_OUT, false);
            WinDialogue.SetActive(false);
        }

        /// <summary>
        /// First step of both choices. It stops the orb spin and the background loop, plays the
        /// pick sounds, and turns off input and the idle glow on both buttons so a second pick
        /// cannot start.
        /// </summary>
        private void DisableButtons()
        {
            StopCoroutine("RotateOrbsOnBase");
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.chinamystery_BalBGM_Loop);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalButton);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalPickFeat, 0.5f, 1f);

            collectButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
            collectButton.transform.FindChild("PanelGlowIdle").gameObject.SetActive(false);
            
            freeSpinsButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
            freeSpinsButton.transform.FindChild("PanelGlowIdle").gameObject.SetActive(false);
        }

        /// <summary>
        /// Called once the prize camera zoom starts, after both buttons are already disabled.
        /// </summary>
        public void HideButtons()
        {
            collectButton.SetActive(false);
            freeSpinsButton.SetActive(false);
        }

        /// <summary>
        /// Reveals amountText one digit per step, right to left, in a field as wide as MaxChips,
        /// while the unrevealed left part is re-randomised every 0.04 s. The first digit lands
        /// after 2 s, the next two after 1 s each, and later ones after 2.3 s each. For example,
        /// MaxChips 50000 with amount "12500" reveals 0, 0, 5, 2 and 1 at about 2, 3, 4, 6.3 and
        /// 8.6 s, ending as "12500".
        /// </summary>
        private IEnumerator FakeAmount(tk2dTextMesh text, string amountText)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSnareRoll, 0.5f, 0f, true);

            int maxChars = MaxChips.ToString().Length;
            char[] charValues = MaxChips.ToString().ToCharArray();

            float startTime = Time.time;
            float step = 2f;
            float lastStep = startTime;
            float fakeStep = 0.04f;
            float lastFakeStep = startTime;

            int stepsTaken = 0;
            float currentTime = startTime;
            int charsToSet = maxChars;

            // charsToSet counts the unrevealed places on the left. Each reveal lowers it by one,
            // so the scramble below never overwrites a revealed digit.
            while (stepsTaken < maxChars)
            {
                float delta = currentTime - lastStep;

                if (delta > step)
                {
                    step = 1f;
                    lastStep = currentTime;
                    stepsTaken++;
                    charsToSet--;

                    // Once more places have been revealed than amountText has digits, the
                    // remaining left places are filled with '0'.
                    if (stepsTaken > amountText.Length)
                    {
                        charValues[maxChars - stepsTaken] = '0';
                    }
                    else
                    {
                        charValues[maxChars - stepsTaken] = amountText[amountText.Length - stepsTaken];
                    }
                    
                    // Play Hit Sounds:

                    if(stepsTaken == maxChars)
                    {
                        // The last place plays the closing hit, explosion and impact sounds and
                        // leaves the loop before the scramble runs, so the final text is written
                        // after the loop.
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_BalHit6");
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalExplosionSingle);
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalImpactSingle);
                        break;
                    }

                    // Reveals 1 and 2 keep the 1 s gap. Reveal 3 stops the snare roll, and every
                    // reveal from 3 on stretches the next gap to 2.3 s with crescendo and sweep
                    // sounds.
                    if(stepsTaken < 6) // up to the 5th char
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_BalHit" + stepsTaken);
                        if(stepsTaken == 3)
                        {
                            step = 2.3f;

                            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.chinamystery_BalSnareRoll);
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSnareCrescendo);
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSweep);
                        }
                        else if(stepsTaken > 3)
                        {
                            step = 2.3f;

                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalExplosionSingleShort);
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSnareCrescendo);
                            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSweep);
                        }
                    }
                    else // 6th Char hit
                    {
                        step = 2.3f;
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_BalHit5");
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalExplosionSingleShort);
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSnareCrescendo);
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalSweep);
                    }
                }
                
                // The scramble runs on its own 0.04 s clock, independent of the reveal timer, and
                // writes the whole field to the text mesh each time.
                if (currentTime - lastFakeStep > fakeStep)
                {
                    for (int i = 0; i < charsToSet; i++)
                    {
                        charValues[i] = Random.Range(0, 9).ToString()[0];
                    }

                    text.text = new string(charValues);

                    lastFakeStep = currentTime;
                }

                yield return null;

                // Time is sampled after the yield, so each check uses the time of the frame it
                // runs in.
                currentTime = Time.time;
            }

            text.text = new string(charValues);
        }
    }
}

/// <summary>
/// Flies the object named Camera in three 1.5 s phases, each started by the previous coroutine.
/// First the camera moves forward at 600 units/s. Next this object turns 79.5°/s about its up axis
/// and 20°/s about world right. Finally it snaps to a fixed angle while the camera moves forward at
/// 500 units/s. Update tests the flags in order, so only one phase moves per frame.
/// </summary>
public class ChinaMysteryBonusCameraIntro : MonoBehaviour
{
    private GameObject cameraObject;
    private bool truckInOne = false;
    private bool rotateAround = false;
    private bool truckInTwo = false;

    void Start()
    {
        // The camera is found by name, so an object called Camera must exist when Start runs.
        cameraObject = GameObject.Find("Camera");
        StartCoroutine(TruckInBeginning());
    }

    void Update()
    {
        if (truckInOne)
        {
            cameraObject.transform.Translate(Vector3.forward * (Time.deltaTime * 600));
        }
        else if (rotateAround)
        {
            transform.Rotate(Vector3.up * (Time.deltaTime * 79.5f));
            transform.Rotate(Vector3.right * (Time.deltaTime * 20f), Space.World);
        }
        else if (truckInTwo)
        {
            cameraObject.transform.Translate(Vector3.forward * (Time.deltaTime * 500f));
        }
    }

    IEnumerator TruckInBeginning()
    {
        truckInOne = true;
        yield return new WaitForSeconds(1.5f);
        truckInOne = false;
        StartCoroutine(RotateAroundMid());
    }

    IEnumerator RotateAroundMid()
    {
        rotateAround = true;
        yield return new WaitForSeconds(1.5f);
        // Snapping to a fixed orientation makes the end pose independent of frame timing during
        // the rotation.
        transform.eulerAngles = new Vector3(-14.47f, 116.565f, 26.565f);
        rotateAround = false;
        StartCoroutine(TruckInEnd());
    }

    IEnumerator TruckInEnd()
    {
        truckInTwo = true;
        yield return new WaitForSeconds(1.5f);
        truckInTwo = false;
    }
}
