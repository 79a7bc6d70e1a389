/*
 * Replays a wheel bonus in which the player and a rival chef compete for pizzas and chips, using a
 * WheelBonusState taken from the game's metadata that already holds the slice layout and one
 * precomputed entry per spin. PrepareView loads that state, and BuildGameView creates the spin
 * button and restores progress from the count of completed spins. Each press of SpinButtonPressed
 * stops the wheel on the stored index. HandleSpinFinalize then runs ChipWheelFinalize, which
 * animates the player's result, then the chef's, and re-enables spinning. After the last spin,
 * HandleLastSpinFinalize runs BonusGameFinalize, which compares pizza totals, moves chips into the
 * total, and calls Exit; timesSpun, the running totals, isReadyToSpin and currentEffects are
 * shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.ReelChef
{
    // Handle flow for bonus game where player controls the chip multiplier wheel
    public class ReelChefWheelBonusSubView : WheelBonusSubView
    {
        private const int POS_Y_OFFSET = 650;
        /// <summary>
        /// Number of spin entries already consumed; BuildGameView restores it from
        /// numSpinsCompleted, and SpinButtonPressed increments it before the wheel stops, so during
        /// result handling entry timesSpun - 1 is the one being shown.
        /// </summary>
        public int              timesSpun;
        public RollUpDownTextField playerScoreText;
        public RollUpDownTextField chefScoreText;
        public RollUpTextField  playerPizzaText;
        public RollUpTextField  chefPizzaText;
        /// <summary>
        /// Parent of the pizza icons, which are looked up by name as lPizza1, lPizza2, … for the
        /// player and rPizza1, … for the chef, so a child must exist for every pizza count that can
        /// be reached.
        /// </summary>
        public GameObject       pizzaEffect;

        public tk2dTextMesh     VersusText;
        public RollUpDownTextField totalText;
        public GameObject       blackout;
        public GameObject       OnReelSpinEffects;
        /// <summary>
        /// Marker object whose children Entry, Wait, DoorOpen and DoorClosed are read by
        /// createPizzaEffects to move the player's new pizza in; rightPizzaPoints plays the same
        /// role for the chef.
        /// </summary>
        public GameObject       leftPizzaPoints;
        public GameObject       rightPizzaPoints;
        public tk2dTextMesh     leftPizzaText;
        public tk2dTextMesh     rightPizzaText;

        /// <summary>
        /// Spin button created in BuildGameView; setValues and SpinButtonPressed write the
        /// remaining spin count into its spinNumber child, and BonusGameFinalize hides it.
        /// </summary>
        private GameObject      spinGO;
        /// <summary>
        /// Running totals summed from spin entries below timesSpun; setValues and ChipWheelFinalize
        /// rebuild them from scratch each time rather than adding to them, and BonusGameFinalize
        /// compares the pizza totals to pick win, tie or loss.
        /// </summary>
        private int             playerChips;
        private int             chefChips;
        private int             playerPizza;
        private int             chefPizza;
        /// <summary>
        /// Read in SetWheelBonusState; only PrepareView calls that here, and every accessor below
        /// reads this field, so it must be set before BuildGameView or any spin runs.
        /// </summary>
        private WheelBonusState wheelBonusState;

        public tk2dSprite       playerAnim;
        public tk2dSprite       chefAnim;

        //drag all particleEffects that should be stopped when leaving bonus game -- here for now
        private List<GameObject> currentEffects = new List<GameObject>();

        // Add to the base list of dependencies
        public override List<string> GetBundleDependencies()
        {
            // Extends the base list with the shared "main" bundle and this game's own bundle,
            // since sounds and prefabs below are loaded from both.
            List<string> dependencies = base.GetBundleDependencies();
            dependencies.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame(GameName()) });

            return dependencies;
        }

        // Get the index for wheel to display
        protected override int GetLargestValueIndex()
        {
            // Always 0, so ShowChipWheelDisplay gives the max-value wedge colour to the first
            // wedge whatever the slice values are.
            return 0;
        }

        protected void SetWheelBonusState()
        {
            wheelBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).WheelBonusState;
        }

        protected int GetChipWheelSlicesLength()
        {
            return wheelBonusState.IndexedPrimarySlices.Length;
        }

        protected string GetChipWheelSliceAtIndex(int i)
        {
                // Builds the label in the form value_type that the wheel uses to pick wedge
                // assets: a slice valued 500 with type 1 gives "500_pizza", and any other type
                // gives "500_burnt".
                int sliceValue = (int)wheelBonusState.IndexedPrimarySlices[i];
                string ext = (wheelBonusState.WheelSlicesType[i] == 1) ? "_pizza" : "_burnt";
                return string.Empty + sliceValue.ToString() + ext;
        }

        protected int GetChipWheelStopIndex(int i)
        {
            return wheelBonusState.SpinEntries[i].PlayerSpunIndex;
        }

        protected int GetChipWheelStopIndexChef(int i)
        {
            // The chef's wedge is read three slots after the player's, wrapping with a single
            // subtraction: index 4 gives 7, and index 8 gives 11, then 1.
            int chefIndex = wheelBonusState.SpinEntries[i].PlayerSpunIndex + 3;
            if (chefIndex >= 10)
            {
                chefIndex -= 10;
            }
            return chefIndex;
        }

        protected bool GetHasBeenShownAtIndex(int i)
        {
            return wheelBonusState.SpinEntries[i].HasBeenShown;
        }

        protected bool GetHasChipWheelBeenShown()
        {
            return wheelBonusState.ChipWheel.HasBeenShown;
        }

        protected bool GetHasMultipWheelBonusBeenShown()
        {
            return wheelBonusState.MultiplierWheel.HasBeenShown;
        }

        protected int GetEntryLength()
        {
            return wheelBonusState.SpinEntries.Count;
        }

        protected override string GameName()
        {
            return "Reelchef";
        }

        // Load the view including spin button
        protected override IEnumerator BuildGameView()
        {
            // The button prefab comes from the game bundle and is anchored to the lower-right
            // corner; setValues below writes into spinGO, so this load and its callback must
            // finish before the yield returns.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                "Prefabs/WheelBonus/SpinButton",
                (GameObject prefab) =>
                {
                    spinGO = this.CreateSpinButton(prefab, NinePointAnchor.Location.LowerRight, -140f, 110f);
            });
            ((MetaData)GameManager.GetInstance().GetMetaData()).CurrentState = "WheelState";
            // Restoring the completed count lets a resumed bonus start where it stopped instead of
            // at the first spin.
            timesSpun = wheelBonusState.numSpinsCompleted;
            ShowChipWheelDisplay(false);
            // Passing -1 rebuilds the totals, pizza icons and remaining-spin text from the entries
            // already completed.
            setValues(-1);

            yield return StartCoroutine(Base_WheelBonusSubView_BuildGameView());
            // Handles a bonus resumed after every spin was used: with no spins left, it reports
            // completion with an advance value of 0 and goes straight to the final sequence.
            if ( timesSpun >= this.GetEntryLength())
            {
                SendMultiCompleteMessageToServer(0);
                StartCoroutine(this.BonusGameFinalize());
            }
        }

        //similar to allow the wheel to go for the next turn. kindof heavy handed because it should just change text/multipliers
        protected void ShowChipWheelDisplay(bool shouldShowEffects = false)
        {
            // Also clears isWheelUpdateRequired, so SpinButtonPressed redraws the chip labels only
            // after something else has set that flag again.
            wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
            isWheelUpdateRequired = false;

            int numberOfSlices = GetChipWheelSlicesLength();

            string[] displayValues = new string[numberOfSlices];
            for (int i = 0; i < numberOfSlices; i++)
            {
                // Each label is the slice value plus its type suffix, built by
                // GetChipWheelSliceAtIndex; the array has one label per slice, in slice order.
                string sliceLabel = GetChipWheelSliceAtIndex(i);       //format of wheel label <value>_<type> for reelchef wheel to load assets correctly
                displayValues[i] = string.Empty + sliceLabel;
            }

            // Runs as a coroutine, so the labels change after this method returns;
            // shouldShowEffects is passed through to the wheel's update.
            StartCoroutine(wheelCore.updateDisplayValues(displayValues, shouldShowEffects));
        }

        protected void setValues(int spun = -1)
        {
            // The count of entries to sum is taken from timesSpun, not from the argument.
            if (spun == -1) { spun = timesSpun; }
            playerChips = 0;
            chefChips = 0;
            playerPizza = 0;
            chefPizza = 0;
            // Only entries with an index below timesSpun add to the totals; with timesSpun 2 and
            // player chips 100, 0, 50 the player's chip total is 100.
            for (int i = 0; i < wheelBonusState.SpinEntries.Count();i++)
            {
                if (i < timesSpun)
                {
                    playerChips += wheelBonusState.SpinEntries[i].PlayerChipsHere;
                    chefChips += wheelBonusState.SpinEntries[i].ChefChipsHere;
                    playerPizza += wheelBonusState.SpinEntries[i].PlayerSliceHere;
                    chefPizza += wheelBonusState.SpinEntries[i].ChefSliceHere;
                }
            }

            // Remaining spins are the entry count minus completed spins, so 5 entries with 2 done
            // show 3.
            string spinText = (wheelBonusState.SpinEntries.Count - timesSpun).ToString();
            tk2dTextMeshUtils.SetText(spinGO.transform.FindChild("spinNumber").GetComponent<tk2dTextMesh>(), spinText);
            // Each roll-up field is set to the same short number format and then given its target
            // total.
            playerScoreText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            playerScoreText.SetRollUpTarget(playerChips);
            chefScoreText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            chefScoreText.SetRollUpTarget(chefChips);
            playerPizzaText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            playerPizzaText.SetRollUpTarget(playerPizza);
            chefPizzaText.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
            chefPizzaText.SetRollUpTarget(chefPizza);
            // Turns on icons 1 through the total count; icons above the count are not switched off
            // here.
            for (int i = 0; i < playerPizza;i++) //set player and rival pizza container to show pizza
            {
                GameObject pizzaSet = pizzaEffect.transform.FindChild("lPizza" + (i+1)).gameObject;
                pizzaSet.SetActive(true); 
            }
            for (int i = 0; i < chefPizza; i++) //set player and rival pizza container to show pizza
            {
                GameObject pizzaSet = pizzaEffect.transform.FindChild("rPizza" + (i + 1)).gameObject;
                pizzaSet.SetActive(true);
            }
            // Singular label for exactly one pizza, and plural for zero or more than one.
            if (playerPizza == 1){tk2dTextMeshUtils.SetText(leftPizzaText, "PIZZA");}
            else{tk2dTextMeshUtils.SetText(leftPizzaText, "PIZZAS");}
            if (chefPizza == 1) { tk2dTextMeshUtils.SetText(rightPizzaText, "PIZZA"); }
            else { tk2dTextMeshUtils.SetText(rightPizzaText, "PIZZAS"); }
        }

        private IEnumerator buildWheel()
        {
            yield return StartCoroutine(wheelCore.BuildWheel());
        }

       // Called after assets are loaded
        public override IEnumerator PrepareView()
        {

            // Loads the state before the base preparation so that anything it triggers can already
            // read wheelBonusState.
            SetWheelBonusState();

            yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());

            // A fresh bonus shows the goal after 2 seconds; a resumed one waits 4 seconds and
            // prompts a spin only if spinning is allowed by then.
            if (timesSpun == 0)
            {
                yield return new WaitForSeconds(2f);
                SlotsEffectsManager.GetInstance().DisplayHintText("GET MORE PIZZAS\nTO WIN BONUS", false, 1500);
            }
            else
            {
                yield return new WaitForSeconds(4f);

                if (isReadyToSpin)
                {
                    SlotsEffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL", true, 1500);
                }
            }
        }

        public override void SpinButtonPressed()
        {

            // A press is ignored while the wheel turns, after the last entry is used, or before
            // EnableSpin has re-armed the button.
            if (wheelCore.IsSpinning()
                || timesSpun >= GetEntryLength()
                || !isReadyToSpin)
            {
                return;
            }
            // Effects left from the previous result are destroyed before the new spin so they do
            // not stay on the moving wheel.
            for (int i = 0; i < currentEffects.Count(); i++)
            {
                Destroy(currentEffects[i]);
            }
            currentEffects.Clear();
            // Puts the chip labels back on the wheel when a flag asks for a redraw.
            if (isWheelUpdateRequired)      // reset back to chip display
            {
                ShowChipWheelDisplay(false);
            }
            // Refreshes totals and icons from the entries completed so far, before timesSpun is
            // incremented.
            setValues(timesSpun - 1);
            isReadyToSpin = false;
            // After this increment, entry timesSpun - 1 is the one this spin plays out; with 5
            // entries, spins 1 to 4 take the first branch below and spin 5 takes the last-spin
            // branch.
            timesSpun++;

            // The wheel starts turning at once; the stored stop index is applied by
            // StopWheelAtIndex below, so no server request decides the result.
            wheelCore.Spin();

            string spinText = (wheelBonusState.SpinEntries.Count - timesSpun).ToString();

            tk2dTextMeshUtils.SetText(spinGO.transform.FindChild("spinNumber").GetComponent<tk2dTextMesh>(), spinText);
            TurnWheelLights(true);
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bonuswheel_spin_buttonclick, 0.5f, 0f, false, true, null, null);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                SoundList.SFX_reelchef_wheelSequence, 
                0.5f, 
                0f, 
                true, 
                true, 
                null, 
                null);

            // Spin start time is recorded before the stop coroutine starts.
            spinStartTime = Time.time;
            if (timesSpun < GetEntryLength())
            {
                // Both branches stop at the player's stored index for this entry and differ only
                // in which callback runs after the stop.
                StartCoroutine(StopWheelAtIndex(this.GetChipWheelStopIndex(timesSpun - 1), () => HandleSpinFinalize()));
            }
            else
            {
                StartCoroutine(StopWheelAtIndex(this.GetChipWheelStopIndex(timesSpun - 1), () => HandleLastSpinFinalize()));
            }

            base.SpinButtonPressed();
            // Stopping by name only affects coroutines started by name, which is why showHintText
            // and ChipWheelFinalize are started with strings elsewhere; a new spin thereby cancels
            // a pending hint and the rest of the previous result animation.
            StopCoroutine("showHintText");
            StopCoroutine("ChipWheelFinalize");
        }

        private IEnumerator showHintText()
        {
            yield return new WaitForSeconds(2.50f);
            // The prompt appears only if spinning is still allowed after the 2.5 second wait.
            if (isReadyToSpin)
            {
                SlotsEffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL", true, 1500);
            }
        }

        // Callback for wheel stopping
        private void HandleSpinFinalize()
        {
            TurnWheelLights(false);
            // Ends the looping wheel sound started in SpinButtonPressed.
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_reelchef_wheelSequence);
            // Reports the finished spin and fires the common events from the reply.
            this.SendChipCompleteMessageToServer();
            // Started by name so the next SpinButtonPressed can stop it part way through.
            StartCoroutine("ChipWheelFinalize");
        }


        protected IEnumerator EnableSpin()
        {
            yield return new WaitForSeconds(0.25f);
            // Re-arms the button only while entries remain, so after the last spin it stays
            // disabled.
            if (timesSpun < this.GetEntryLength())
            {
                EnableSpinButton(true);
                isReadyToSpin = true;
            }
        }

        // Transition wheel back to display values
        // Update values and spinnum
        protected IEnumerator ChipWheelFinalize()
        {
            // Spinning is re-enabled 0.25 seconds in, while the animations below still run; an
            // early spin stops this coroutine by name.
            StartCoroutine(EnableSpin());
            playerChips = 0;
            chefChips = 0;
            playerPizza = 0;
            chefPizza = 0;
            WheelBonusState.SpinEntry currentEntry = null;
            if (wheelBonusState != null)
            {
                // timesSpun is at most the entry count here, which picks the entry just played; a
                // larger count falls back to the first entry.
                if (timesSpun < wheelBonusState.SpinEntries.Count()+1)
                {
                    currentEntry = wheelBonusState.SpinEntries[timesSpun - 1];
                }
                else
                {
                    currentEntry = wheelBonusState.SpinEntries[0];
                }
            

                // Totals are rebuilt from scratch, so they now include the entry just played.
                for (int i = 0; i < wheelBonusState.SpinEntries.Count(); i++)
                {
                    if (i < timesSpun)
                    {
                        playerChips += wheelBonusState.SpinEntries[i].PlayerChipsHere;
                        chefChips += wheelBonusState.SpinEntries[i].ChefChipsHere;
                        playerPizza += wheelBonusState.SpinEntries[i].PlayerSliceHere;
                        chefPizza += wheelBonusState.SpinEntries[i].ChefSliceHere;
                    }
                }
            }

            if (wheelCore != null && currentEntry != null)
            {
                // The player's stopped wedge gets a burnt effect when the entry gave no chips and
                // a cooked effect when it gave a pizza.
                StartCoroutine(createWedgeEffect(wheelCore.WheelPiecesReference[GetChipWheelStopIndex(timesSpun - 1)],
                                                     (currentEntry.PlayerChipsHere == 0), (currentEntry.PlayerSliceHere > 0)));
            }

            if (currentEntry != null && currentEntry.PlayerSliceHere > 0 && pizzaEffect != null)
            {
                // playerPizza already counts the new pizza, so a total of 3 animates icon lPizza3.
                Transform pizzaChild = pizzaEffect.transform.FindChild("lPizza" + playerPizza);
                if (pizzaChild != null)
                {
                    this.StartCoroutine(createPizzaEffects(leftPizzaPoints, pizzaChild.gameObject, true));
                    // Gives the pizza time to travel in before the counters roll up.
                    yield return new WaitForSeconds(0.45f);
                }
            }
            if (playerScoreText != null)
            {
                playerScoreText.SetRollUpTarget(playerChips);
            }

            if (playerPizzaText != null)
            {
                playerPizzaText.SetRollUpTarget(playerPizza);
            }
            if (currentEntry != null && currentEntry.PlayerSliceHere > 0)
            {
                yield return new WaitForSeconds(0.1f);
                playerAnim.GetComponent<tk2dSpriteAnimator>().Play();
                yield return new WaitForSeconds(0.1f);
            }
            if (playerPizza == 1)
            {
                tk2dTextMeshUtils.SetText(leftPizzaText, "PIZZA");
            }
            else
            {
                tk2dTextMeshUtils.SetText(leftPizzaText, "PIZZAS");
            }

            if (currentEntry != null && currentEntry.PlayerChipsHere > 0)
            {
                bounceObject(playerScoreText);
            }
            // Pause before the chef's result is shown.
            yield return new WaitForSeconds(2f);

            if (currentEntry != null)
            {
                // Mirrors the player sequence for the chef, using the wedge three slots ahead and
                // the chef's chips and pizza from the same entry.
                StartCoroutine(createWedgeEffect(wheelCore.WheelPiecesReference[GetChipWheelStopIndexChef(timesSpun - 1)],
                                                     (currentEntry.ChefChipsHere == 0), (currentEntry.ChefSliceHere > 0)));
                if (currentEntry.ChefSliceHere > 0 && pizzaEffect != null)
                {
                    Transform pizzaChild = pizzaEffect.transform.FindChild("rPizza" + chefPizza);
                    if (pizzaChild != null)
                    {
                        this.StartCoroutine(createPizzaEffects(rightPizzaPoints, pizzaChild.gameObject, false));
                        yield return new WaitForSeconds(0.45f);
                    }
                }
            }
            if (chefScoreText != null)
            {
                chefScoreText.SetRollUpTarget(chefChips);
            }

            if (chefPizzaText != null)
            {
                chefPizzaText.SetRollUpTarget(chefPizza);
            }
            if (currentEntry != null && currentEntry.ChefSliceHere > 0)
            {
                yield return new WaitForSeconds(0.1f);
                chefAnim.GetComponent<tk2dSpriteAnimator>().Play();
                yield return new WaitForSeconds(0.1f);
            }
            if (chefPizza == 1)
            {
                tk2dTextMeshUtils.SetText(rightPizzaText, "PIZZA");
            }
            else
            {
                tk2dTextMeshUtils.SetText(rightPizzaText, "PIZZAS");
            }
            if (currentEntry.ChefChipsHere > 0)
            {
                bounceObject(chefScoreText);
            }
            Vector3 chefScoreScale = chefScoreText.transform.localScale;
            // Tweens the chef score to the scale it already has, with a bounce ease.
            GoTween scaleTween = chefScoreText.transform.scaleTo(0.25f, new Vector3(chefScoreScale.x, chefScoreScale.y, chefScoreScale.z), false);
            scaleTween.easeType = GoEaseType.BounceEaseInOut;
            scaleTween.play();
            yield return new WaitForSeconds(1.1f);
            // Redraws the chip labels only if EnableSpin re-armed the wheel, which does not happen
            // after the last entry.
            if (isReadyToSpin)
            {
                ShowChipWheelDisplay(true);
            }
            // Started by name so SpinButtonPressed can cancel the pending prompt.
            StartCoroutine("showHintText");      //update hint text when wheel is done

            yield return null;
        }

        private void bounceObject(MonoBehaviour field)
        {
            GoTweenChain TextBounce = new GoTweenChain();
            GoTween scaleUp, scaleDown;
            // Grows the object to 1.5 and back to 1 over 0.65 seconds each, ending at unit scale
            // whatever scale it had before; the GameObject overload below does the same.
            scaleUp = field.transform.scaleTo(0.65f, new Vector3(1.5f, 1.5f, 1.5f), false);
            scaleUp.easeType = GoEaseType.BounceEaseIn;
            scaleDown = field.transform.scaleTo(0.65f, new Vector3(1f, 1f, 1f), false);
            scaleDown.easeType = GoEaseType.BounceEaseOut;
            TextBounce.append(scaleUp);
            TextBounce.append(scaleDown);
            TextBounce.play();
        }

        private void bounceObject(GameObject field)
        {
            GoTweenChain TextBounce = new GoTweenChain();
            GoTween scaleUp, scaleDown;
            scaleUp = field.transform.scaleTo(0.65f, new Vector3(1.5f, 1.5f, 1.5f), false);
            scaleUp.easeType = GoEaseType.BounceEaseIn;
            scaleDown = field.transform.scaleTo(0.65f, new Vector3(1f, 1f, 1f), false);
            scaleDown.easeType = GoEaseType.BounceEaseOut;
            TextBounce.append(scaleUp);
            TextBounce.append(scaleDown);
            TextBounce.play();
        }

        private IEnumerator createPizzaEffects(GameObject pizzaPos, GameObject pizza, bool left)
        {
            Vector3 entryPos = pizzaPos.transform.Find("Entry").localPosition;
            Vector3 waitPos = pizzaPos.transform.Find("Wait").localPosition;
            // The pizza's scene position is kept as its destination before it is moved to the
            // Entry point.
            Vector3 endPos = pizza.transform.localPosition;
            GameObject openDoor = pizzaPos.transform.Find("DoorOpen").gameObject;
            GameObject closedDoor = pizzaPos.transform.Find("DoorClosed").gameObject;
            yield return new WaitForSeconds(0.25f);
            pizza.SetActive(true);
            pizza.transform.localPosition = entryPos;
            // Path: Entry, to Wait over 0.1 seconds, then to the stored end position over 0.27
            // seconds.
            pizza.transform.localPositionTo(0.1f, waitPos, false);
            yield return new WaitForSeconds(0.1f);
            pizza.transform.localPositionTo(0.27f, endPos, false);

            yield return new WaitForSeconds(0.125f);

            // The door opens 0.125 seconds into the final move, and a fire burst is spawned at the
            // closed door's pose.
            openDoor.SetActive(true);
            closedDoor.SetActive(false);
            string fx = left ? "FX/LeftBurstPizzaFire" : "FX/RightBurstPizzaFire";
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                fx,
                (GameObject prefab) =>
                {
                    GameObject effect = Instantiate(prefab);

                    effect.transform.position = closedDoor.transform.position;
                    effect.transform.rotation = closedDoor.transform.rotation;
                    // The burst is parented to this view but not added to currentEffects, so the
                    // next spin does not destroy it.
                    effect.transform.parent = this.transform;
                }
            );
            // The door shows open for 1.25 seconds, then closes again.
            yield return new WaitForSeconds(1.25f);
            openDoor.SetActive(false);
            closedDoor.SetActive(true);
        }
        // Callback for the last spin complete so we can finish the game.
        private void HandleLastSpinFinalize()
        {
            TurnWheelLights(false);
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_reelchef_wheelSequence);
            // Reports completion with an advance value of 1, unlike the resume path in
            // BuildGameView, which sends 0.
            SendMultiCompleteMessageToServer(1);

            StartCoroutine(this.BonusGameFinalize());
        }

        private IEnumerator createWedgeEffect(GameObject wedge, bool isBurnt, bool isPizza)
        {
            // A wedge with both chips and no pizza gets the plain chip effect; a burnt and a
            // cooked effect can both fire when an entry has no chips and a pizza.
            if (!isBurnt && !isPizza)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                    "FX/ChipWedgeRC",
                    (GameObject prefab) =>
                {
                    // Skips the effect if the wheel is spinning again by the time the asset loads,
                    // so a quick re-spin leaves no stale effect on the wheel.
                    if (!wheelCore.IsSpinning())
                    {
                        GameObject effect = Instantiate(prefab);
                        effect.transform.position = wedge.transform.position;
                        effect.transform.rotation = wedge.transform.rotation;
                        effect.transform.parent = this.transform;
                        SoundManager.GetInstance().PlaySoundEffect("main",
                              SoundList.SFX_generic_chip_count_loop, 
                              0.5f, 
                              0.1f, 
                              true, 
                              true, 
                              null, 
                              null
                              );
                        currentEffects.Add(effect);
                    }
                });
            }

            if (isBurnt)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                    "FX/BurntWedgeRC",
                    (GameObject prefab) =>
                {
                    if (!wheelCore.IsSpinning())
                    {
                        GameObject effect = Instantiate(prefab);
                        effect.transform.position = wedge.transform.position;
                        effect.transform.rotation = wedge.transform.rotation;
                        effect.transform.parent = this.transform;
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_wheelLose, 
                              0.5f, 
                              0f, 
                              false, 
                              true, 
                              null, 
                              null);
                        currentEffects.Add(effect);
                    }
                });
            }

            // Cooked wedges play the win sound and start the looping chip-count sound.
            if (isPizza)
            {
                 yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                    "FX/CookedWedgeRC",
                    (GameObject prefab) =>
                 {
                     if (!wheelCore.IsSpinning())
                     {
                         GameObject effect = Instantiate(prefab);
                         effect.transform.position = wedge.transform.position;
                         effect.transform.rotation = wedge.transform.rotation;
                         effect.transform.parent = this.transform;
                         SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()), 
                             SoundList.SFX_reelchef_wheelWin, 
                             0.5f, 
                             0f, 
                             false, 
                             true, 
                             null, 
                             null);
                         SoundManager.GetInstance().PlaySoundEffect("main",
                            SoundList.SFX_generic_chip_count_loop,
                            0.5f,
                            0.1f,
                            true,
                            true,
                            null,
                            null
                            );
                         currentEffects.Add(effect);
                     }
                 });
            }
        }

        // Ask server for spin results
        protected override void SendSpinRequestToServer()
        {
            // No participating server needed
        }

        // Send ws request to slots game servlet
        protected void SendChipCompleteMessageToServer()
        {
            // Reply events are passed to the common handler; the failure callback does nothing.
            DotNetMobileServer.GetInstance().ReelChef_WheelBonus_Spin(1, false, 0, (spinResult) =>
            {
                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
            }, () =>
            {
            });
        }

        protected void SendMultiCompleteMessageToServer(int advance = 1)
        {
            // Sends the remaining money with the completion message; the advance value comes from
            // the caller.
            DotNetMobileServer.GetInstance().ReelChef_WheelBonus_Spin(advance, true, wheelBonusState.MoneyLeft, (spinResult) =>
            {
                TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
            }, () =>
            {
            });
        }

        protected IEnumerator ShowTextWithDelay(string txt, float delay, int textSize = 1500)
        {
            yield return new WaitForSeconds(delay);
            SlotsEffectsManager.GetInstance().DisplayHintText(txt, false, textSize);
        }

        protected IEnumerator BonusGameFinalize()
        {
            // Runs the last result animation to its end first, so the pizza totals compared below
            // include the final entry.
            yield return StartCoroutine(ChipWheelFinalize());
            // Plays a looping outcome sound: win when the player has more pizzas, tie when equal,
            // lose otherwise.
            if (playerPizza > chefPizza)
            {
                 SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_wheelbonuswin,
                              0.5f,
                              0.1f,
                              true,
                              true,
                              null,
                              null);
            }
            else if(playerPizza == chefPizza)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_wheelbonustie,
                              0.5f,
                              0.1f,
                              true,
                              true,
                              null,
                              null);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_wheelbonuslose,
                              0.5f,
                              0.1f,
                              true,
                              true,
                              null,
                              null);
            }
            // Hides the spin button and fades in the blackout behind the summary.
            spinGO.SetActive(false);
            blackout.SetActive(true);
            StartCoroutine(tk2dSpriteUtils.Fade(blackout.GetComponent<tk2dSprite>(), 1f, 0.3f, 5f));
            for(int i = 0; i < playerPizza;i++)
            {
                GameObject pizza = pizzaEffect.transform.FindChild("lPizza" + (i + 1)).gameObject;
                // Stacks each side's pizzas, each one 20 units higher and 5 units nearer in z:
                // player pizza 0 goes to (-200, -400, -50) and pizza 2 to (-200, -360, -60).
                GoTween tween = pizza.transform.localPositionTo(0.4f, new Vector3(-200, -400 + (i * 20), -50-(5*i)), false);
                tween.easeType = GoEaseType.BackEaseIn;
            }
            leftPizzaText.transform.localPositionTo(0.4f, new Vector3(363,-341,-250), false);
            playerPizzaText.transform.localPositionTo(0.4f, new Vector3(292, -347, -250), false);
            for (int i = 0; i < chefPizza; i++)
            {
                GameObject pizza = pizzaEffect.transform.FindChild("rPizza" + (i + 1)).gameObject;
                GoTween tween = pizza.transform.localPositionTo(0.4f, new Vector3(200, -400 + (i * 20), -50 - (5 * i)), false);
                tween.easeType = GoEaseType.BackEaseIn;
            }
            rightPizzaText.transform.localPositionTo(0.4f, new Vector3(-479, -341, -250), false);
            chefPizzaText.transform.localPositionTo(0.4f, new Vector3(-562, -347, -250), false);
            VersusText.transform.localPositionTo(0.4f, new Vector3(0, -350, -35), false);
            yield return new WaitForSeconds(1f);
            // The total panel slides in after the pizzas and labels have moved for one second.
            totalText.transform.localPositionTo(0.5f, new Vector3(0, -40, -35), false);
            tk2dTextMesh displayText = null;
            // The outcome headline needs a txt child; without it the headline is skipped but the
            // chip transfer still runs.
            if (totalText.transform.FindChild("txt"))
            {
                displayText = totalText.transform.FindChild("txt").gameObject.GetComponent<tk2dTextMesh>();
            }

            if (displayText != null)
            {
                if (playerPizza > chefPizza)
                {
                    tk2dTextMeshUtils.SetText(displayText, "YOU'RE A REELCHEF!");
                    // The follow-up hint appears 2 seconds later; the tie case shows an empty
                    // hint.
                    StartCoroutine(ShowTextWithDelay("WINNER! RIVAL'S CHIPS ADDED", 2f, 2500));
                }
                else if (playerPizza < chefPizza)
                {
                    displayText.wordWrapWidth = 500;
                    tk2dTextMeshUtils.SetText(displayText, "BACK TO THE KITCHEN");
                    StartCoroutine(ShowTextWithDelay("BETTER LUCK NEXT TIME", 2f, 1700));
                }
                else
                {
                    tk2dTextMeshUtils.SetText(displayText, "IT'S A TIE!");
                    StartCoroutine(ShowTextWithDelay(string.Empty, 2f, 1700));

                }
            }
            yield return new WaitForSeconds(0.55f);
            // Moves the player's chips into the total while the player's score rolls down to 0.
            totalText.SetRollUpTarget(playerChips);
            playerScoreText.SetRollUpTarget(0);
            SoundManager.GetInstance().PlaySoundEffect("main",
                               SoundList.SFX_generic_chip_count_loop,
                               0.5f, 0.1f, true, true, null, null);
            bounceObject(playerScoreText);
            // The transfer effect is skipped if the wheel is spinning when the asset arrives.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                "FX/ChipTransferRC",
                (GameObject prefab) =>
            {
                if (!wheelCore.IsSpinning())
                {
                    GameObject effect = Instantiate(prefab);
                    effect.transform.position = totalText.transform.position;
                    effect.transform.rotation = totalText.transform.rotation;
                    effect.transform.parent = this.transform;
                    currentEffects.Add(effect);
                }
            });
            yield return new WaitForSeconds(1f);
            // Only a win also takes the chef's chips: the chef score rolls to 0 and the total
            // becomes both sums, so 300 player chips and 200 chef chips give 500.
            if (playerPizza > chefPizza)
            {
                yield return new WaitForSeconds(0.5f);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_wheelWin,
                              0.5f,
                              0f,
                              false,
                              true,
                              null,
                              null);
                yield return new WaitForSeconds(0.5f);
                bounceObject(chefScoreText);
                chefScoreText.SetRollUpTarget(0);
                totalText.SetRollUpTarget(playerChips+chefChips);
                SoundManager.GetInstance().PlaySoundEffect("main",
                               SoundList.SFX_generic_chip_count_loop,
                               0.5f, 0.1f, true, true, null, null);
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()),
                    "FX/ChipTransferRC",
                    (GameObject prefab) =>
                {
                    if (!wheelCore.IsSpinning())
                    {
                        GameObject effect = Instantiate(prefab);
                        effect.transform.position = totalText.transform.position;
                        effect.transform.rotation = new Quaternion(0, 180, 0, 0);
                        effect.transform.parent = this.transform;
                        currentEffects.Add(effect);
                    }
                });
                yield return new WaitForSeconds(1f);
            }
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameName()),
                              SoundList.SFX_reelchef_TransitionOut,
                              0.5f,
                              0f,
                              false,
                              true,
                              null,
                              null);
            yield return new WaitForSeconds(1.5f);
            // Spawns two bursts of 25 chip doobers each, 45% of the world height below the screen
            // centre, at 20% of the world width left and right of centre.
            for (int i = 0; i < 2; i++)     // spawn chip dobbers from each corner
            {
                  SlotsEffectsManager.GetInstance().SpawnChipDoobers(
                  new Vector3[] { new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.2f + (i * ScreenUtils.WorldWidth * 0.4f), ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f, -500f ) },
                      25);
              }
            // Exit only happens if this flag is still set after the 6.5 second wait.
            isReadyToExit = true;
            yield return new WaitForSeconds(4.5f);
            totalText.transform.localPositionTo(0.5f, new Vector3(0, 1300, -35), false);
            yield return new WaitForSeconds(2f);
            if (isReadyToExit)
            {
                Exit();
            }
        }

        protected override void Exit()
        {
           // Clears effects, records the winnings, returns to the main game and clears the exit
           // flag before logging.
           StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
           // Winnings come from MoneyLeft in the state, cast to int, not from the chip totals
           // shown on screen.
           GameManager.GetInstance().SetLastBonusGameWinnings((int)wheelBonusState.MoneyLeft);
           EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);      //return to main game
           isReadyToExit = false;

           // Logs the bonus end with the game name, the wheel bonus name and MoneyLeft, then sends
           // a matching segmentation event with the same values.
           DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.
                GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.WidgetClick_WheelBonusEnd),
            new Dictionary<string, string>
            { 
                { "st2",
                    GameName() },
                { "st3",
                    ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)},
                { "v",
                    wheelBonusState.MoneyLeft.ToString()}
            }, null);
            DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.BonusEnd_Id,
            new Dictionary<string, object>
            {
                { "game", GameName() },
                { "bonusGame",
                    ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus) },
                { "chips", wheelBonusState.MoneyLeft }
            });
        }

        //turn on/off side lights for wheel
        private void TurnWheelLights(bool active)
        {
            // Both light groups are found by fixed child paths under this view, and a missing path
            // makes the lookup fail.
            GameObject particlePatent = transform.FindChild("MiddleCenter/l/LightShowBotLeft").gameObject;
            GameObject particleChildPatent = transform.FindChild("MiddleCenter/r/LightShowBotRight").gameObject;
            // Includes inactive children, so particle systems are found even while their parents
            // are switched off.
            ParticleSystem[] leftWheelLightsCount = particlePatent.transform.GetComponentsInChildren<ParticleSystem>(true);
            ParticleSystem[] rightWheelLightsCount = particleChildPatent.transform.GetComponentsInChildren<ParticleSystem>(true);
            if (active)
            {
                for (int i = 0; i < leftWheelLightsCount.Count(); i++)
                {
                    leftWheelLightsCount[i].Play(true);
                }
                for (int i = 0; i < rightWheelLightsCount.Count(); i++)
                {
                    rightWheelLightsCount[i].Play(true);
                }
            }
            else
            {
                for (int i = 0; i < leftWheelLightsCount.Count(); i++)
                {
                    leftWheelLightsCount[i].Stop(true);
                }
                for (int i = 0; i < rightWheelLightsCount.Count(); i++)
                {
                    rightWheelLightsCount[i].Stop(true);
                }
            }
            // The parents are toggled after their particles start or stop, so turning the lights
            // off both stops and hides them.
            particlePatent.SetActive(active);
            particleChildPatent.SetActive(active);
        }

    }
}
