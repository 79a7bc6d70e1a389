/*
 * Runs a server-driven bonus wheel: it builds the wheel, the characters and the running chip and
 * multiplier totals from the stored bonus state, plays each spin, and ends on a level-complete
 * dialog. PrepareView reads the bonus state from the game metadata. BuildGameView loads the
 * prefabs and totals the spins already played. ShowWheelDisplay turns the current spin's wheel
 * data into twelve wedges. Each spin press stops the wheel at the index already fixed in that
 * state, then sends the spin to the server. On reply it animates the result and either readies the
 * next spin (ChipWheelFinalize) or closes the bonus (BonusGameFinalize). CurrentSpin is shared by
 * all of these and picks both the stop index and the server call.
 */
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Network.Models.Games.ValraVex;
using DorveRo.Segmentation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Audio;
using Object = System.Object;

namespace EvvaRel.Games.ValraVex
{
    /// <summary>
    /// Relies on the base wheel view for wheelCore, spinButton, viewObjects and the isReadyToSpin,
    /// isWheelUpdateRequired and isReadyToExit flags; this class supplies the game's prefabs, wedge
    /// decoding and result handling.
    /// </summary>
    public class ValraVexBonusSubView : WheelBonusSubView
    {
        #region Vars

        /// <summary>
        /// Snapshot of the bonus taken from the metadata in PrepareView; almost every method
        /// indexes its SpinData, so none of them can run before that call.
        /// </summary>
        private BonusState wheelBonusState;

        /// <summary>
        /// Counts only the spins taken since this view opened; spins played earlier are counted by
        /// PastPreEndingSpins.Length, so the overall spin number is the sum of the two.
        /// </summary>
        private int CurrentSpin;

        /// <summary>
        /// Chip total shown in the CHIPS label; seeded from past spins in BuildGameView and raised
        /// in TextAnimation.
        /// </summary>
        private int CurrentChipCount;

        /// <summary>
        /// Starts at 1 so that multiplying in past MUL entries and won multiplier wedges begins
        /// from the identity.
        /// </summary>
        private int CurrentMultiplier = 1;

        /// <summary>
        /// Holder on the wheel center whose children are named by number; SetCenterSpinNumber
        /// leaves exactly one of them visible.
        /// </summary>
        private Transform SpinNumberGameObject;

        /// <summary>
        /// The one surfer model chosen by level, driven through its Animator for win, wipe-out and
        /// trick reactions.
        /// </summary>
        private GameObject Surfer;

        private GameObject SurfersContainer;

        private GameObject Aya;

        /// <summary>
        /// Panel holding the CHIPS and MULTIPLIER labels; TextAnimation slides it up, flies the won
        /// value into a label, then slides it back.
        /// </summary>
        private GameObject Text;

        /// <summary>
        /// Highlight that ChipWheelFinalize moves onto the winning wedge; it is hidden again on
        /// each spin press.
        /// </summary>
        private GameObject WinningWedgeEffect;

        public ValraVexStarContainer starContainer;

        /// <summary>
        /// Twelve entries in wheel order, indexed with the same stop index used for
        /// wheelCore.WheelPiecesReference, so a wedge and its wheel piece always correspond.
        /// </summary>
        public List<ValraVexWedges> Wedges;
        
        /// <summary>
        /// Set to true only after the wheel core has taken the new wedge values; PrepareView waits
        /// on it before showing the first hint.
        /// </summary>
        protected bool WheelIsReady;

        /// <summary>
        /// Surfer number from the first MidGame entry, or 1 when there is none; it selects the
        /// surfer model and is passed to the star container and the wheel core.
        /// </summary>
        private int level;

        #endregion
        
        /// <summary>
        /// Takes the base list and appends the shared "main" bundle and this game's bundle.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> dependencies = base.GetBundleDependencies();
            dependencies.AddRange(new List<string>() // Dependencies are not transitive - need to retype for each bundle
            {
                "main", 
                ConfigManager.Config.GetBundleForGame("Valravex")

            });
            return (dependencies);
        }
        /// <summary>
        /// Always reports index 0, whatever the wedge values are.
        /// </summary>
        protected override int GetLargestValueIndex()
        {
            return 0;
        }

        /// <summary>
        /// Casts the global metadata to this game's type and keeps its wheel bonus state.
        /// </summary>
        protected void SetWheelBonusState()
        {
            wheelBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).WheelBonusState;

        }

        /// <summary>
        /// Each wheel stores three numbers per slice, so a wheel array of 36 values gives 12
        /// slices; only the first wheel is measured.
        /// </summary>
        protected int GetChipWheelSlicesLength()
        {
            int ComponentWheelSlices = wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels.First().Length;
            return ComponentWheelSlices / 3;
        }

        /// <summary>
        /// Returns the raw triplet array for one spin, not a single slice.
        /// </summary>
        protected long[] GetChipWheelSliceAtIndex(int spinNumber)
        {
            return wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[spinNumber];
        }

        /// <summary>
        /// Uses the fixed stop for the current spin while CurrentSpin is still within
        /// FuturePreEndingSpins. Past the end, it uses the first halting spin when one exists.
        /// Example: with two future spins, CurrentSpin 0 and 1 use their own SI, and CurrentSpin 2
        /// uses PossibleGameHalting[0].SI.
        /// </summary>
        protected int GetChipWheelStopIndex()
        {
            if ((CurrentSpin > (wheelBonusState.SpinData.FuturePreEndingSpins.Length - 1)) && (wheelBonusState.SpinData.PossibleGameHalting.Length > 0))
                return wheelBonusState.SpinData.PossibleGameHalting.First().SI;
            else
                return wheelBonusState.SpinData.FuturePreEndingSpins[CurrentSpin].SI;
        }

        protected override string GameName()
        {
            return "Valravex";
        }

        /// <summary>
        /// Loads the state first, because everything after it reads wheelBonusState; CurrentSpin is
        /// reset so the first wheel shown matches the first unplayed spin.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            SetWheelBonusState();
            CurrentSpin = 0;
            yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());

            // Fills the wheel with the current spin's wedges at once, with no animated update.
            yield return StartCoroutine(ShowWheelDisplay(true));
            // The awaited ShowWheelDisplay has normally set the flag already, so this loop passes
            // immediately unless the flag is still false.
            while (!WheelIsReady)
                yield return null;
            EffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL", false, 1500, 0);

            // The hint is created elsewhere and parented under this view a frame or more later, so
            // the code polls for the clone by name before changing it.
            while (transform.Find("HintText(Clone)") == null)
                yield return null;

            GameObject hint = transform.Find("HintText(Clone)").gameObject;
            // Moves the hint and all its children to layer 16 so it renders with the rest of this
            // view.
            CameraUtils.SetLayerRecursively(hint, 16);

        }

    

        /// <summary>
        /// Loads and places every prefab in sequence, each awaited before it is used, and registers
        /// most of them in viewObjects; the wheel is parked out of view while this runs.
        /// </summary>
        protected override IEnumerator BuildGameView()
        {
            // Parks the wheel far below the center while assets load; it is put back at the end of
            // this method.
            wheelCore.transform.parent = viewAnchors.middleCenter.transform;
            wheelCore.transform.localPosition = new Vector3(0, -2000, 750);

            // Sums the first chip value and multiplies the first multiplier of every past spin.
            // Example: past spins with CH {500} and MUL {2}, then CH {300} and MUL {}, give 800
            // chips and a multiplier of 2.
            foreach (PreEndingSpinDTO SD in wheelBonusState.SpinData.PastPreEndingSpins)
            {
                if (SD.CH.Length > 0)
                    CurrentChipCount += (int)SD.CH.First();
                if (SD.MUL.Length > 0)
                    CurrentMultiplier *= SD.MUL.First();
            }
            
            Coroutine<GameObject> wheelCenterCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/WheelCenter", false, false, false, true);
            yield return wheelCenterCor.coroutine;

            GameObject center = InstantiateAndAnchorPrefab(wheelCenterCor.Value, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
            center.transform.localPosition = new Vector3(0, -100, 750);
            SpinNumberGameObject = center.transform.Find("Number");
            viewObjects.Add(center);

            // Shows the child for the next spin number, so with no past spins the child named "1"
            // appears.
            SetCenterSpinNumber(wheelBonusState.SpinData.PastPreEndingSpins.Length);

            Coroutine<GameObject> modelsCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/Models/Models", false, false, false, true);
            yield return modelsCor.coroutine;
            // The default of 1 holds when MidGame is empty.
            level = 1;
            if (((MetaData)GameManager.GetInstance().GetMetaData()).MidGame.Length > 0)
            {
                level = ((MetaData)GameManager.GetInstance().GetMetaData()).MidGame.First().CurrentOrTargetSurferNumber;
            }
            string name = string.Empty;

            switch (level)
            {
                case 1:
                    name = "Dax";
                    break;
                case 2:
                    name = "Finn";
                    break;
                case 3:
                    name = "Cat";
                    break;
            }

            // The models prefab holds all surfers; only the child under "Surfers/" named for the
            // level is kept and switched on.
            Surfer = InstantiateAndAnchorPrefab(modelsCor.Value, NinePointAnchor.Location.MiddleCenter, new Vector3(-700, 0, -300)).transform.Find("Surfers/" + name).gameObject;
            Surfer.SetActive(true);
            SurfersContainer = Surfer.transform.parent.gameObject;
            // Positions the whole surfers group, not just the chosen model.
            SurfersContainer.transform.localPosition = new Vector3(510, -475, 1200);

            Coroutine<GameObject> wheelFrameCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/WheelFrame", false, false, false, true);
            yield return wheelFrameCor.coroutine;
            GameObject frame = InstantiateAndAnchorPrefab(wheelFrameCor.Value, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
            frame.transform.localPosition = new Vector3(0, -100, 753);
            // The highlight starts inside the frame prefab and is later reparented onto wedges.
            WinningWedgeEffect = frame.transform.Find("WinningWedgeEffectMB").gameObject;

            viewObjects.Add(frame);

            Coroutine<GameObject> spinButtonCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/SpinButton", false, false, false, true);
            yield return spinButtonCor.coroutine;
            CreateSpinButton(spinButtonCor.Value, NinePointAnchor.Location.LowerRight, -140, 110);

            Coroutine<GameObject> backgroundCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/Background", false, false, false, true);
            yield return backgroundCor.coroutine;
            GameObject background = InstantiateAndAnchorPrefab(backgroundCor.Value, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
            background.transform.localPosition = new Vector3(0, 0, 1000);
            Aya = background.transform.Find("Aya/Character/MandalayBar_characterAya").gameObject;
            Text = background.transform.Find("Text").gameObject;
            // Leaves the chip label blank while the total is zero, and otherwise shows the short
            // formatted total with two decimals.
            Text.transform.Find("CHIPS").GetComponent<tk2dTextMesh>().text = CurrentChipCount == 0 ? string.Empty : NumberFormatter.FormatNumber(CurrentChipCount, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
            // Shows "1" rather than "0" when the product is zero.
            Text.transform.Find("MULTIPLIER").GetComponent<tk2dTextMesh>().text = CurrentMultiplier == 0 ? "1" : CurrentMultiplier.ToString();

            viewObjects.Add(background);

            Coroutine<GameObject> borderCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/Border", false, false, false, true);
            yield return borderCor.coroutine;

            // The same border prefab is used on both sides.
            GameObject border = InstantiateAndAnchorPrefab(borderCor.Value, NinePointAnchor.Location.MiddleLeft, Vector3.zero);
            border.transform.localPosition = new Vector3(0, 0, 0);
            border.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
            viewObjects.Add(border);

            GameObject border2 = InstantiateAndAnchorPrefab(borderCor.Value, NinePointAnchor.Location.MiddleRight, Vector3.zero);
            border2.transform.localPosition = new Vector3(0, 0, 0);
            // The negative X scale mirrors the right-hand border of the left one.
            border2.transform.localScale = new Vector3(-1.75f, 1.75f, 1f);
            viewObjects.Add(border2);

            Coroutine<GameObject> starContainerCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/StarContainer", false, false, false, true);
            yield return starContainerCor.coroutine;

            switch (level)
            {
                case 1:
                    name = "Dax";
                    break;
                case 2:
                    name = "Finn";
                    break;
                case 3:
                    name = "Cat";
                    break;
            }

            GameObject container = UnityEngine.Object.Instantiate(starContainerCor.Value);
            viewObjects.Add(container);
            // CurrentSpin is 0 here, so this equals the number of past spins, and the stars
            // already earned are redrawn for a resumed bonus.
            int newSpinCount = CurrentSpin + wheelBonusState.SpinData.PastPreEndingSpins.Length;
            starContainer = container.GetComponent<ValraVexStarContainer>();
            starContainer.Initialization(name, level);
            starContainer.AddStars(newSpinCount, CurrentMultiplier);

            // Returns the wheel to its anchor now that all pieces are in place.
            wheelCore.transform.localPosition = Vector3.zero;
            yield return null;
        }

        public override IEnumerator PlayOpeningAnimation()
        {                
            // Started without waiting, so the HUD appears while the opening animation runs.
            StartCoroutine(base.ShowSubViewHUDItems());
            // Starts the transition music only when it is not already playing as a looping effect,
            // so it is not layered twice.
            if (!SoundManager.GetInstance().IsLoopingSoundEffectAlreadyPlaying(SoundList.ValraVex_transitionToBonusMusic.ToString()))
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_transitionToBonusMusic, 0.5f, 0f, true, true, null, null);               
            yield return StartCoroutine(Base_WheelBonusSubView_PlayOpeningAnimation());

        }
        protected IEnumerator ShowWheelDisplay(bool instant)
        {
            // Cleared while the wedges are rebuilt; ChipWheelFinalize sets it again after a
            // result.
            isWheelUpdateRequired = false;

            Wedges = new List<ValraVexWedges>();

            // Picks the wheel for the overall spin number. Example: with one past spin and
            // CurrentSpin 0, wheel 1 is shown.
            int index = CurrentSpin + wheelBonusState.SpinData.PastPreEndingSpins.Length;
            // Reads the triplet for each slice in chips, multiplier, surf-cup order, and the first
            // non-zero value wins. Example: {0, 3, 0} becomes a MULTIPLIER wedge of 3, and {200,
            // 2, 0} becomes CHIPS 200.
            for (int i = 0; i < 12; i++)
            {
                if (wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3] != 0)
                {
                    Wedges.Add(new ValraVexWedges("CHIPS", (int)wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3]));
                }
                else if (wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3 + 1] != 0)
                {
                    Wedges.Add(new ValraVexWedges("MULTIPLIER", (int)wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3 + 1]));
                }
                else if (wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3 + 2] != 0)
                {
                    Wedges.Add(new ValraVexWedges("SURF CUP", (int)wheelBonusState.SpinData.ScaledWheels.ComponentTriNumWheels[index][i * 3 + 2]));
                }
                else
                {
                    // A slice with all three values zero becomes a wipe-out wedge worth 0.
                    Wedges.Add(new ValraVexWedges("WIPE OUT", 0));
                }
            }


            // Waits for the core to display the wedges for the current level before flagging the
            // wheel as ready.
            yield return StartCoroutine(((ValraVexWheelBonusCore)wheelCore).ValraVexUpdateDisplayValues(Wedges, level, instant));
            WheelIsReady = true;
        }

        /// <summary>
        /// Starts the visual spin at once and sends the request in parallel; the stop point comes
        /// from the stored state, not from the reply.
        /// </summary>
        public override void SpinButtonPressed()
        {
            base.SpinButtonPressed();
            // Disabling the collider blocks further taps until ChipWheelFinalize turns it back on.
            spinButton.GetComponent<Collider>().enabled = false;
            isReadyToSpin = false;
            wheelCore.Spin();
            spinStartTime = Time.time;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_uiClick, 1, 0f, false, true, null, null);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_BonusWheel_spin, 0.5f, 0f, false, true, null, null);
            // Must run after the spin has started, because the request path begins by stopping the
            // wheel at the fixed index.
            SendSpinRequestToServer();
            WinningWedgeEffect.SetActive(false);
        }

        /// <summary>
        /// Starts the result animation without waiting, so the finalize coroutine started right
        /// after it runs alongside.
        /// </summary>
        protected void DoWheelSpinAnimation(ValraVexWedges wedge, int currentSpinCount, int pastSpinCount)
        {
           
            StartCoroutine(coDoWheelSpinAnimation(wedge, currentSpinCount, pastSpinCount));
        }


        /// <summary>
        /// Plays the reaction for the won wedge: star doobers into the container, cheer text,
        /// surfer and Aya animations. Callers pass CurrentSpin before it is incremented, so the
        /// first spin overall gives newSpinCount 0, and the checks for 1 and 2 match the second and
        /// third spins.
        /// </summary>
        protected IEnumerator coDoWheelSpinAnimation(ValraVexWedges wedge, int currentSpinCount, int pastSpinCount)
        {
            int newSpinCount = currentSpinCount + pastSpinCount;
            // Doobers start from the wheel piece the wheel stopped on.
            GameObject wedgeGO = wheelCore.WheelPiecesReference[GetChipWheelStopIndex()].gameObject;
            float dooberScaleStart = 1.1f;
            float dooberEndingScale = .6f;
            // The three delays stagger successive doobers at 0, 1 and 2, and each doober gets the
            // same flight time.
            float delaySpawnTime = 0f;
            float delayFlightTime = .5f;
            float extraDelayTime = 1f;
            float extraExtraDelayTime = 2f;

            if (wedge.Key == "CHIPS")
            {
                if (newSpinCount == 2)
                {

                    // CurrentMultiplier still holds the product from earlier spins here, because
                    // TextAnimation applies this spin's value only after its own waits; the value
                    // picks star slot 1 or slot 0.
                    if (CurrentMultiplier > 1)
                    {

                        //First chip get
                        starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, true);
                        yield return null;
                        StartCoroutine(CheerAnimation("BONUS!", "NO WIPEOUT"));


                    }
                    else
                    {
                        //First chip get
                        starContainer.DooberToContainer(wedge, wedgeGO, 0, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, true);
                        yield return null;
                        StartCoroutine(CheerAnimation("BONUS!", "NO WIPEOUT"));

                    }


                }
                // START THIS EVERYTIME
                yield return new WaitForSeconds(.5f);

                Surfer.GetComponent<Animator>().CrossFade("Win", 0.1f);

                yield return new WaitForSeconds(1f);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_mermaidHappy, 0.5f, 0f, false, true, null, null);
                Aya.GetComponent<Animator>().CrossFade("AyaWin", 0.1f);
                // END THIS EVERYTIME

            }
            else if (wedge.Key == "WIPE OUT")
            {

                Surfer.GetComponent<Animator>().CrossFade("WipeOut", 0.1f);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_Bonus_wipeout, 0.5f, 0f, false, true, null, null);


                yield return new WaitForSeconds(1f);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_mermaidSurprised, 0.5f, 0f, false, true, null, null);
                Aya.GetComponent<Animator>().CrossFade("AyaLose", 0.1f);

            }
            else if (wedge.Key == "SURF CUP")
            {
                // On the second overall spin a surf cup sends three doobers into slots 0, 1 and 2;
                // only the last one passes true.
                if (newSpinCount == 1)
                {
                    starContainer.DooberToContainer(wedge, wedgeGO, 0, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                    yield return null;

                    starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, extraDelayTime, delayFlightTime, false);
                    yield return null;

                    starContainer.DooberToContainer(wedge, wedgeGO, 2, dooberScaleStart, dooberEndingScale, extraExtraDelayTime, delayFlightTime, true);

                    StartCoroutine(CheerAnimation("CUP!", "SURF"));

                    yield return new WaitForSeconds(3f);
                }
                else if (newSpinCount == 2)
                {
                    // With a multiplier already above 1, slot 0 is treated as filled, so only
                    // slots 1 and 2 receive doobers and the wait drops to 2 seconds.
                    if (CurrentMultiplier > 1)
                    {
                        starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                        yield return null;

                        starContainer.DooberToContainer(wedge, wedgeGO, 2, dooberScaleStart, dooberEndingScale, extraDelayTime, delayFlightTime, true);


                        StartCoroutine(CheerAnimation("CUP!", "SURF"));

                        yield return new WaitForSeconds(2f);
                    }
                    else
                    {
                        starContainer.DooberToContainer(wedge, wedgeGO, 0, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                        yield return null;

                        starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, extraDelayTime, delayFlightTime, false);
                        yield return null;

                        starContainer.DooberToContainer(wedge, wedgeGO, 2, dooberScaleStart, dooberEndingScale, extraExtraDelayTime, delayFlightTime, true);
                        StartCoroutine(CheerAnimation("CUP!", "SURF"));

                        yield return new WaitForSeconds(3f);
                    }

                }

                // Any surf cup, at any spin number, ends with the bonus cheer and the win
                // reactions.
                StartCoroutine(CheerAnimation("BONUS!", "NO WIPEOUT"));
                yield return new WaitForSeconds(0.5f);

                Surfer.GetComponent<Animator>().CrossFade("Win", 0.1f);

                yield return new WaitForSeconds(1f);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_mermaidHappy, 0.5f, 0f, false, true, null, null);
                Aya.GetComponent<Animator>().CrossFade("AyaWin", 0.1f);

            }
            else
            {
                if (newSpinCount == 1)
                {
                    starContainer.DooberToContainer(wedge, wedgeGO, 0, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                    yield return null;
                }
                else if (newSpinCount == 2)
                {
                    if (CurrentMultiplier > 1)
                    {
                        starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                        yield return null;

                        starContainer.DooberToContainer(wedge, wedgeGO, 2, dooberScaleStart, dooberEndingScale, extraDelayTime, delayFlightTime, true);

                        yield return new WaitForSeconds(2f);

                    }
                    else
                    {
                        starContainer.DooberToContainer(wedge, wedgeGO, 0, dooberScaleStart, dooberEndingScale, delaySpawnTime, delayFlightTime, false);
                        yield return null;

                        starContainer.DooberToContainer(wedge, wedgeGO, 1, dooberScaleStart, dooberEndingScale, extraDelayTime, delayFlightTime, true);

                        yield return new WaitForSeconds(2f);


                    }
                    StartCoroutine(CheerAnimation("BONUS!", "NO WIPEOUT"));
                }
                yield return new WaitForSeconds(1.5f);

                // The surfer plays the trick animation named by the wedge itself, not a fixed
                // state.
                Surfer.GetComponent<Animator>().CrossFade(wedge.animation, 0.1f);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_Bonus_coolmove_flourish, 0.5f, 0f, false, true, null, null);

                yield return new WaitForSeconds(1f);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_mermaidHappy, 0.5f, 0f, false, true, null, null);
                Aya.GetComponent<Animator>().CrossFade("AyaWin", 0.1f);

            }
            yield return null;
        }


        /// <summary>
        /// Chooses among three server calls. If this spin is the last fixed spin and there is no
        /// halting spin, the bonus ends. If the fixed spins are used up and a halting spin exists,
        /// it also ends. Otherwise the wheel continues. Example: with two future spins and no
        /// halting spin, CurrentSpin 0 takes the last branch and CurrentSpin 1 takes the first.
        /// </summary>
        protected override void SendSpinRequestToServer()
        {
            if ((CurrentSpin == (wheelBonusState.SpinData.FuturePreEndingSpins.Length - 1)) && (wheelBonusState.SpinData.PossibleGameHalting.Length == 0))
            {
                // The server call is made only from the stop callback, so the reply is handled
                // once the wheel has settled on the wedge.
                StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), delegate
                    {
                        DotNetMobileServer.GetInstance().ValraVex_BonusWheelSpin(false, 0, true, true,
                            delegate(WheelGameAdvanceResponseDTO spinResult)
                            {
                                // Common reply events fire before the spin animation and the
                                // finalize step start.
                                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                                DoWheelSpinAnimation(Wedges[GetChipWheelStopIndex()], CurrentSpin, wheelBonusState.SpinData.PastPreEndingSpins.Length);
                                // The star count comes from the first ending entry in the reply;
                                // the wedge is looked up again with the unchanged CurrentSpin, so
                                // it is the one the wheel stopped on.
                                StartCoroutine(BonusGameFinalize(spinResult.WheelGameEnding.First().StarsGranted, Wedges[GetChipWheelStopIndex()]));
                            }, delegate
                                {
                                });
                    }));
            }
            else if ((CurrentSpin > (wheelBonusState.SpinData.FuturePreEndingSpins.Length - 1)) && (wheelBonusState.SpinData.PossibleGameHalting.Length > 0))
            {
                StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), delegate
                {
                    // Differs from the first branch only in its first argument to the server call.
                    DotNetMobileServer.GetInstance().ValraVex_BonusWheelSpin(true, 0, true, true,
                        delegate(WheelGameAdvanceResponseDTO spinResult)
                        {
                            TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                            DoWheelSpinAnimation(Wedges[GetChipWheelStopIndex()], CurrentSpin, wheelBonusState.SpinData.PastPreEndingSpins.Length);
                            StartCoroutine(BonusGameFinalize(spinResult.WheelGameEnding.First().StarsGranted, Wedges[GetChipWheelStopIndex()]));
                        }, delegate
                        {
                        });
                }));
            }
            else
            {
                StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), delegate
                {
                    DotNetMobileServer.GetInstance().ValraVex_BonusWheelSpin(false, 1, false, false,
                        delegate(WheelGameAdvanceResponseDTO spinResult)
                        {
                            TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                            DoWheelSpinAnimation(Wedges[GetChipWheelStopIndex()], CurrentSpin, wheelBonusState.SpinData.PastPreEndingSpins.Length);
                            // Mid-bonus replies lead to ChipWheelFinalize, which readies the next
                            // spin rather than ending the bonus.
                            StartCoroutine(ChipWheelFinalize(Wedges[GetChipWheelStopIndex()]));
                        }, delegate
                        {
                        });
                }));
            }
        }


        /// <summary>
        /// Shows the result of a mid-bonus spin and readies the next one. CurrentSpin must not
        /// advance until TextAnimation has finished, because both it and the highlight find their
        /// wedge through GetChipWheelStopIndex.
        /// </summary>
        protected IEnumerator ChipWheelFinalize(ValraVexWedges wedge)
        {
            // Advances the center display. Example: with no past spins and CurrentSpin 0, it shows
            // the child named "2".
            SetCenterSpinNumber(wheelBonusState.SpinData.PastPreEndingSpins.Length + CurrentSpin + 1);

            isWheelUpdateRequired = true;
            isReadyToSpin = true;
            // Parents the highlight to the winning piece and zeroes its local transform, so it
            // sits on that wedge and turns with it.
            WinningWedgeEffect.transform.parent = wheelCore.WheelPiecesReference[GetChipWheelStopIndex()].transform;
            WinningWedgeEffect.transform.localPosition = Vector3.zero;
            WinningWedgeEffect.transform.localRotation = Quaternion.identity;
            WinningWedgeEffect.SetActive(true);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_wheelSliceHilite_scoreDoober, 0.5f, 0f, false, true, null, null);

            yield return StartCoroutine(TextAnimation(wedge));

            // From here on, GetChipWheelStopIndex and the server branch choice refer to the next
            // spin.
            CurrentSpin++;
            

            base.EnableSpinButton(true);
            spinButton.GetComponent<Collider>().enabled = true;
            // The wedges are rebuilt from the next wheel only when exactly one spin has been
            // played overall; at other spin numbers the shown wedges stay as they are.
            if ((wheelBonusState.SpinData.PastPreEndingSpins.Length + CurrentSpin) == 1)
            {
                StartCoroutine(ShowWheelDisplay(false));
            }

            // The hint appears only while isReadyToSpin is still true, and it is given the same
            // polling and layer treatment as in PrepareView.
            if (isReadyToSpin)
            {
                SlotsEffectsManager.GetInstance().DisplayHintText("NOW SPIN AGAIN", true, 1500, 0);

                while (transform.Find("HintText(Clone)") == null)
                    yield return null;

                GameObject hint = transform.Find("HintText(Clone)").gameObject;
                CameraUtils.SetLayerRecursively(hint, 16);
            }
            yield return null;


        }


        /// <summary>
        /// Ends the bonus: shows any final win, waits, then fills the level-complete dialog with
        /// the surfer, the stars granted and the full monetary value.
        /// </summary>
        protected IEnumerator BonusGameFinalize(int stars, ValraVexWedges wedge)
        {
            EnableSpinButton(false);

            // A wipe-out has no value to fly into the totals, so its text animation is skipped.
            if (wedge.Key != "WIPE OUT")
                yield return StartCoroutine(TextAnimation(wedge));

            // Fixed pause so the spin reaction can play out before the dialog appears.
            yield return new WaitForSeconds(3.3f);
            // Set before the dialog loads, so the base view may exit from here on.
            isReadyToExit = true;
            Coroutine<GameObject> levelCompleteCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/WheelBonus/LevelComplete", false, false, false, true);
            yield return levelCompleteCor.coroutine;

            // Errors in the dialog lookups are caught and logged, so the closing sound below still
            // plays.
            try
            {
                GameObject dialog = InstantiateAndAnchorPrefab(levelCompleteCor.Value, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 0, 0));
                // Points the dialog's OK button at this view's object.
                dialog.GetComponent<Dialog>().okButton.GetComponent<ScalingButton>().targetObject = gameObject;
                DialogManager.GetInstance().AddDialog(dialog);

                int surferNum = 1;
                if (((MetaData)GameManager.GetInstance().GetMetaData()).MidGame.Length > 0)
                {
                    surferNum = ((MetaData)GameManager.GetInstance().GetMetaData()).MidGame.First().CurrentOrTargetSurferNumber;
                }
                // Surfer 1 and 2 get their own titles; any other number, 3 included, gets the last
                // title. The text is set on both the title and its cloned child.
                switch (surferNum)
                {
                    case 1:
                        {
                            dialog.transform.Find("Body/NP-titleText").GetComponent<tk2dTextMesh>().text = "GREAT JOB DAX";
                            dialog.transform.Find("Body/NP-titleText/NP-titleText(Clone)").GetComponent<tk2dTextMesh>().text = "GREAT JOB DAX";
                            break;
                        }
                    case 2:
                        {
                            dialog.transform.Find("Body/NP-titleText").GetComponent<tk2dTextMesh>().text = "GREAT JOB FINN";
                            dialog.transform.Find("Body/NP-titleText/NP-titleText(Clone)").GetComponent<tk2dTextMesh>().text = "GREAT JOB FINN";
                            break;
                        }
                    default:
                        {
                            dialog.transform.Find("Body/NP-titleText").GetComponent<tk2dTextMesh>().text = "GREAT JOB CAT";
                            dialog.transform.Find("Body/NP-titleText/NP-titleText(Clone)").GetComponent<tk2dTextMesh>().text = "GREAT JOB CAT";
                            break;
                        }
                }

                // Turns on the dialog child whose name is the surfer number.
                dialog.transform.Find("Body/LevelComplete/" + surferNum).gameObject.SetActive(true);

                // Sends one star per granted star out of the container, staggered by 0.15 each.
                // Example: 3 stars use slots 0, 1 and 2 with delays 0.15, 0.30 and 0.45; 0 stars
                // sends none.
                for (int i = 1; i <= stars; i++)
                {
                    GameObject star = dialog.transform.Find("Body/LevelComplete/star" + i).gameObject;
                    int starNumber = i - 1;
                    float starDelay = i * 0.15f;
                    starContainer.DooberFromContainer(star, starNumber, starDelay);
                }
                dialog.transform.Find("Body/NP-messageText").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(wheelBonusState.SpinData.FullMonetaryValue, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
            }
            catch (Exception e)
            {
                // Logs through System.Diagnostics tracing rather than the Unity console.
                System.Diagnostics.Trace.TraceError("error loading bonus game finalize, message: " + e.Message + " stacktrace: " + e.StackTrace);
            }

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_appear, 0.5f, 0f, false, true, null, null);
        }
        
        /// <summary>
        /// Hides every active descendant, the holder itself included since GetComponentsInChildren
        /// returns it too, then shows the holder and the single child named target + 1.
        /// </summary>
        private void SetCenterSpinNumber(int target)    
        {
            foreach (Transform numberChild in SpinNumberGameObject.GetComponentsInChildren<Transform>())
            {
                numberChild.gameObject.SetActive(false);
            }
            SpinNumberGameObject.gameObject.SetActive(true);
            // Example: target 2 shows the child named "3"; there must be a child for every number
            // reached.
            SpinNumberGameObject.Find((target + 1).ToString()).gameObject.SetActive(true);
        }

        /// <summary>
        /// Locks the spin button, logs completion to analytics and segmentation with the full
        /// monetary value, and hands off to the celebration.
        /// </summary>
        protected void GameOver()
        {
            EnableSpinButton(false);
            spinButton.GetComponent<Collider>().enabled = false;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_vanish, 0.5f, 0f, false, true, null, null);
            // st2 is the game name, st3 the configured name of its wheel bonus, and v the full
            // monetary value as text.
            DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FD_BONUSGAME_COMPLETE), new Dictionary<string, string>()
                {
                    { "st2", GameName()},
                    { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)},
                    { "v", wheelBonusState.SpinData.FullMonetaryValue.ToString()}
                }, null);
            // The chips value is sent as the raw number, not as text.
            DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BONUS_GAME_COMPLETE_EVENT_ID
             , new Dictionary<string, object>() {
                { "game", GameName() },
                { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
                { "chips", wheelBonusState.SpinData.FullMonetaryValue }});
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_vanish, 0.5f, 0f, false, true, null, null);
            StartCoroutine(GameOverCelebration());


        }

        /// <summary>
        /// Shows the bonus win for a fixed 10 seconds, then clears effects and leaves the bonus.
        /// </summary>
        protected IEnumerator GameOverCelebration()
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big, 0.5f, 0f, false, true, null, null);

            SlotsEffectsManager.GetInstance().CreateBonusCelebration(wheelBonusState.SpinData.FullMonetaryValue, "BONUS WIN!", string.Empty , "SUCCESS");
            yield return new WaitForSeconds(10f);
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            // Also stops the looping transition music started in PlayOpeningAnimation.
            SoundManager.GetInstance().StopAllLoopingSoundEffects();
            // Transitions back to the game with the bonus-out transition.
            EventManager.OnTransitionToGame("Valravex", null, ViewTransition.Type.BONUSGAME_OUT, true);
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Overrides the base per-frame update with an empty body, so none of its per-frame work
        /// runs for this view.
        /// </summary>
        public override void Update()
        {

        }

        /// <summary>
        /// Applies a won wedge to the running totals. It slides the panel up, drops a number above
        /// the winning piece, flies it into the matching label and updates that label, then slides
        /// the panel back.
        /// </summary>
        public IEnumerator TextAnimation(ValraVexWedges wedge)
        {
            Vector3 oldPosition = Text.transform.position;
            // Works in world positions, so the panel rises 900 units from wherever it currently
            // is.
            yield return StartCoroutine(MoveToPosition(Text, oldPosition + new Vector3(0, 900, 0), 1f));
            Coroutine<GameObject> textCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "prefabs/WheelBonus/Text", false, false, false, true);
            yield return textCor.coroutine;
            GameObject text = UnityEngine.Object.Instantiate(textCor.Value);
            // Parenting to the stopped piece makes the number appear over the wedge that won.
            text.transform.parent = wheelCore.WheelPiecesReference[GetChipWheelStopIndex()].transform;
            text.transform.localPosition = new Vector3(0, 500, -10);
            // Chips and surf cups both add their value to the chip total.
            if (wedge.Key == "CHIPS" || wedge.Key == "SURF CUP")
            {
                text.GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(wedge.Value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
                CurrentChipCount += wedge.Value;
                yield return StartCoroutine(MoveToPosition(text, Text.transform.Find("CHIPS").position, 1f));
                Text.transform.Find("CHIPS").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(CurrentChipCount, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);

            }
            else
            {
                // Any other key multiplies the total. Example: a multiplier of 2 and a wedge value
                // of 3 give 6.
                text.GetComponent<tk2dTextMesh>().text = wedge.Value.ToString();
                CurrentMultiplier *= wedge.Value;
                yield return StartCoroutine(MoveToPosition(text, Text.transform.Find("MULTIPLIER").position, 1f));
                Text.transform.Find("MULTIPLIER").GetComponent<tk2dTextMesh>().text = CurrentMultiplier.ToString();
            }
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_tutorial_star_flourish, 1, 0f, false, true, null, null);
            UnityEngine.Object.Destroy(text);
            // The return slide is started without waiting, so callers continue while the panel
            // moves back over one second.
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(MoveToPosition(Text, oldPosition, 1f));
        }

        /// <summary>
        /// Moves an object in world space from its current position toward the target over the
        /// given time, easing out with a quarter sine wave.
        /// </summary>
        public IEnumerator MoveToPosition(GameObject GO, Vector3 newPosition, float time)
        {
            float elapsedTime = 0;
            Vector3 startingPosition = GO.transform.position;

            while (elapsedTime < time)
            {
                // Example: halfway through, t = 0.5 becomes sin(π/4) ≈ 0.71, so about 71% of the
                // distance is already covered.
                var t = elapsedTime / time;
                t = Mathf.Sin(t * Mathf.PI * 0.5f);    // Slow at the end
                GO.transform.position = Vector3.Lerp(startingPosition, newPosition, t);
                elapsedTime += Time.deltaTime;

                // Advances once per rendered frame, using that frame's delta time.
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Shows a two-line cheer above the center: the trick string goes into the "Level" text and
        /// the cheer string into the "Number" text.
        /// </summary>
        public IEnumerator CheerAnimation(string cheer, string trick)
        {
            Coroutine<GameObject> cheerFXCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/WheelBonus/CheerEffect", false, false, false, true);
            yield return cheerFXCor.coroutine;
            GameObject cheerEffect = InstantiateAndAnchorPrefab(cheerFXCor.Value, NinePointAnchor.Location.MiddleCenter);
            cheerEffect.transform.localPosition = new Vector3(0, 300, 0);

            tk2dTextMesh trickText = cheerEffect.transform.Find("Level").GetComponent<tk2dTextMesh>();
            tk2dTextMeshUtils.SetText(trickText, trick);
            // Commit rebuilds the text mesh so the new string shows at once.
            trickText.Commit();

            tk2dTextMesh cheerText = cheerEffect.transform.Find("Number").GetComponent<tk2dTextMesh>();
            tk2dTextMeshUtils.SetText(cheerText, cheer);
            cheerText.Commit();
        }
    }
}
