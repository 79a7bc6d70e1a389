using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using Ninject;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Dragon Feature Strategy
    /// </summary>
    internal class DragonFeatureStrategy : AViewStrategy
	{
        #region private members

        /// <summary>
        /// Dragon effect group game object - it shows wilds on dragon. 
        /// </summary>
        private GameObject dragonWildsObject = null;

        /// <summary>
        ///  Dragon animation game object
        /// </summary>
        private GameObject dragonObject = null;

        /// <summary>
        /// current dragon (shown) of a list of dragons
        /// </summary>
        private int currentDragonIndex = 0;

        /// <summary>
        /// dragon indices whose wilds effect enter from the right reel
        /// </summary>
        private int[] rightEnteringDragons = new int[16];

        /// <summary>
        /// wilds over spinning reel is active on a reel basis
        /// </summary>
        private bool[] OverlayWildsOverSpinningReelActive = new bool[5];



        /// <summary>
        /// Minimum Music Volume Percentage. During the dragon feature 
        /// the current music volume level is faded to this lower volume level.
        /// </summary>
        protected float minimumMusicVolume = 0.1f;
        #endregion

		#region Constructors

        /// <summary>
        /// Create a new instance of DragonFeatureStrategy
        /// </summary>
		public DragonFeatureStrategy() 
        {

		}
		#endregion

		#region Overridden Methods

        /// <summary>
        /// Hides all dragons, their wilds and the overlay wilds, and registers for the reel stopped event.
        /// </summary>
        public void Init()
        {
            // rightEnteringDragons is only ever written here. The rest of the array already
            // defaults to 0.
            rightEnteringDragons[0] = 0;

            // DragonContainers are game object list of dragon containers, each dragon container has dragon and dragon wilds object
            if (DragonContainers.Count == 0)
            {
                System.Diagnostics.Trace.TraceError("[Init] DragonContainers doesn't contain any dragon container objects.");
                return;
            }

            // The shared fields are reused as a cursor per container because
            // DeactivateAllWildsOnDragon and GetDragonWild act on dragonWildsObject rather than on
            // a parameter.
            foreach (GameObject dragonContainer in DragonContainers)
            {
                dragonWildsObject = GetDragonContainerSubObject(dragonContainer, "DragonWilds");
                // Children are reset before the group is hidden, so the next time the group is
                // shown no cell from an earlier outcome is left active.
                DeactivateAllWildsOnDragon();
                dragonWildsObject.SetActive(false);            // enough show the whole group

                dragonObject = GetDragonContainerSubObject(dragonContainer, "Dragon");
                dragonObject.SetActive(false);
            }

            if (DragonIntroObject != null)      // optional
            {
                DragonIntroObject.SetActive(false);
            }

            DeativateAllWildsOnOverlay();
            // Only the first SlotReelStrategies.Count entries are touched. The array has 5 slots,
            // so a reel set with more than 5 reels would throw.
            SetOverlayWildsOverSpinningReelActive(false);

            // The fields are cleared so that nothing acts on the last container until a play
            // method selects one.
            dragonWildsObject = null;   // not needed
            dragonObject = null;    // not needed
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.REEL_STOPPED, Handle_REEL_STOPPED);
        }

        /// <summary>
        /// De-register all events
        /// See <see cref="AViewStrategy.OnDestroy"/>
        /// </summary>
        public void OnDestroy()
        {
			// While the application is quitting the game manager may already be torn down, so
			// events are not unregistered then.
			if (!GE2GameManager.isApplicationQuitting)
			{
	            GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
        }

        private GameObject GetDragonContainerSubObject(GameObject dragonContainer, string objectName)
        {
            Transform targetTransform = null;
            GameObject targetObject = null;

            targetTransform = dragonContainer.transform.Find(objectName);
            if (targetTransform != null)
            {
                targetObject = targetTransform.gameObject;
            }
            else
            {
                System.Diagnostics.Trace.TraceError("[GetDragonContainerSubObject] " + objectName + " doesn't exist.");
            }

            return targetObject;
        }

        /// <summary>
        /// Helper function to get the dragon wilds object of a dragon container 
        /// </summary>
        /// <returns></returns>
        private GameObject GetDragonWildsObject(GameObject dragonContainer)
        {
            Transform dragonWildsTransform = null;
            GameObject dragonWildsObject = null;

            dragonWildsTransform = dragonContainer.transform.Find("DragonWilds");
            if (dragonWildsTransform != null)
            {
                dragonWildsObject = dragonWildsTransform.gameObject;
            }
            else
            {
                System.Diagnostics.Trace.TraceError("[GetDragonWildsObject] dragonWildsTransform doesn't exist.");
            }

            if (dragonWildsObject == null)
            {
                System.Diagnostics.Trace.TraceError("[GetDragonWildsObject] dragonWildsObject doesn't exist.");
            }

            return dragonWildsObject;
        }
        #endregion

        #region Public & Protected Methods

        /// <summary>
        /// Helper function to set the visibility of overlay wilds
        /// </summary>
        /// <param name="value"></param>
        private void SetOverlayWildsOverSpinningReelActive(bool value)
        {
            int totalReelCount = ReelSet.SlotReelStrategies.Count();

            for (int i = 0; i < totalReelCount; ++i)
            {
                OverlayWildsOverSpinningReelActive[i] = value;
            }
        }

        /// <summary>
        /// Helper function to get Reveal Outcome (possible wild feature)
        /// </summary>
        /// <returns></returns>
        private RevealOutcome GetRevealOutcome()
        {
            GameModel gameModel = GE2GameManager.GetInstance().GameModel;
            RevealOutcomesModelStrategy revealOutcomesModelStrategy = gameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
            if (revealOutcomesModelStrategy != null)
            {
                if ((revealOutcomesModelStrategy.PossibleWildFeature != null))
                {
                    // Only the first outcome is used. An empty PossibleWildFeature returns null,
                    // and callers then skip the feature.
                    foreach (RevealOutcome outcome in revealOutcomesModelStrategy.PossibleWildFeature)  // there is only one possible wild feature
                    {
                        return outcome;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Play introduction effect.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayDragonIntroEffect()
        {
            if (DragonIntroObject != null)      // optional
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = "DragonIntro";
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                DragonIntroObject.SetActive(true);
                yield return new WaitForSeconds(1.5f);
                DragonIntroObject.SetActive(false);
            }
        }

        /// <summary>
        /// Helper function to get a specific dragon wild
        /// </summary>
        /// <param name="reelIndex"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private GameObject GetDragonWild(int reelIndex, int rowIndex)
        {
            if (dragonWildsObject == null)
            {
                return null;
            }

            Transform effectGroupTransform = null;

            // Only the first child of the wilds group is searched. Cell objects must sit under
            // that single effect group, and an empty group makes the loop below throw.
            foreach (Transform effectGroup in dragonWildsObject.transform)
            {
                effectGroupTransform = effectGroup;
                break;
            }

            foreach (Transform wilds in effectGroupTransform)
            {
                GameObject wildsGameObject = wilds.gameObject;
                TagComponent tagComponent = (TagComponent)wildsGameObject.GetComponent("TagComponent");
                if (tagComponent != null)
                {
                    string tagString = tagComponent.Tag;
                    // Tags follow "c<reel>r<row>dragon", for example reel 2 row 1 gives
                    // "c2r1dragon". Effects use the same pattern with a "dragonFX" suffix.
                    string matchTagString = "c" + reelIndex.ToString() + "r" + rowIndex.ToString() + "dragon";
                    if (tagString == matchTagString)
                    {
                        return wildsGameObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Helper function to get a specific dragon wild effect
        /// </summary>
        /// <param name="reelIndex"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private GameObject GetDragonWildEffect(int reelIndex, int rowIndex)
        {
            if (dragonWildsObject == null)
            {
                return null;
            }

            Transform effectGroupTransform = null;

            foreach (Transform effectGroup in dragonWildsObject.transform)
            {
                effectGroupTransform = effectGroup;
                break;
            }

            foreach (Transform wilds in effectGroupTransform)
            {
                GameObject wildsGameObject = wilds.gameObject;
                TagComponent tagComponent = (TagComponent)wildsGameObject.GetComponent("TagComponent");
                if (tagComponent != null)
                {
                    string tagString = tagComponent.Tag;
                    string matchTagString = "c" + reelIndex.ToString() + "r" + rowIndex.ToString() + "dragonFX";
                    if (tagString == matchTagString)
                    {
                        return wildsGameObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Helper function to deactivate all wilds and wild effects on the Dragon Wilds group
        /// </summary>
        private void DeactivateAllWildsOnDragon()
        {
            // Rows come from each reel's OutcomeSymbolsCount, so reels with different heights are
            // handled cell by cell.
            if ((dragonWildsObject == null) || (ReelSet == null))
            {
                return;
            }

            int reelCount = ReelSet.SlotReelStrategies.Count();
            int rowCount = 0;

            for (int reelIndex = 0; reelIndex < reelCount; reelIndex++)
            {
                ASlotReelStrategy slotReel = ReelSet.SlotReelStrategies[reelIndex];
                rowCount = slotReel.OutcomeSymbolsCount;
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    DragonWildSetActive(reelIndex, rowIndex, false);
                }
            }
        }

        /// <summary>
        /// Helper function to set dragon wild and effect visibility
        /// </summary>
        /// <param name="reelIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="value"></param>
        private void DragonWildSetActive(int reelIndex, int rowIndex, bool value)
        {
            GameObject dragonWild = GetDragonWild(reelIndex, rowIndex);
            if (dragonWild != null)
            {
                dragonWild.SetActive(value);
            }

            GameObject dragonWildEffect = GetDragonWildEffect(reelIndex, rowIndex);
            if (dragonWildEffect != null)
            {
                dragonWildEffect.SetActive(value);
            }

        }

        /// <summary>
        /// Activate possible wilds on Dragon
        /// </summary>
        /// <param name="revealOutcome"></param>
        private void ActivateWildsOnDragon(RevealOutcome revealOutcome)
        {
            if ((dragonWildsObject == null) || (ReelSet == null))
            {
                return;
            }

            int reelIndex = 0;
            int[][] reelIndicesForOverlay = revealOutcome.PerReelRowIndicesForOverlay;
            if (revealOutcome.PerReelRowIndicesForOverlay != null)
            {
                for (reelIndex = 0; reelIndex < reelIndicesForOverlay.Length; reelIndex++)
                {
                    // An empty row array means the reel has no wilds. A null inner array would
                    // throw here.
                    if (reelIndicesForOverlay[reelIndex].Length != 0)           // for this reel there is overlay wilds
                    {
                        int[] rowIndices = reelIndicesForOverlay[reelIndex];
                        foreach (int rowIndex in rowIndices)
                        {
                            DragonWildSetActive(reelIndex, rowIndex, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deactivate all wilds on Overlay
        /// </summary>
        private void DeativateAllWildsOnOverlay()
        {
            if ((OverlayObject == null) || (ReelSet == null))
            {
                return;
            }

            int reelCount = ReelSet.SlotReelStrategies.Count();
            int rowCount = 0;
            int reelIndex = 0;
            int rowIndex = 0;
            string overlayTag = string.Empty;

            Transform overlayTransform = null;
            GameObject overlayGameObject = null;

            for (reelIndex = 0; reelIndex < reelCount; reelIndex++)
            {
                ASlotReelStrategy slotReel = ReelSet.SlotReelStrategies[reelIndex];
                rowCount = slotReel.OutcomeSymbolsCount;
                for (rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    // Overlay children are named "c<reel>r<row>", for example "c0r2". Find returns
                    // null for a missing name, and reading .gameObject on it throws before the
                    // null check below.
                    overlayTag = "c" + reelIndex.ToString() + "r" + rowIndex.ToString();
                    overlayTransform = OverlayObject.transform.Find(overlayTag);
                    overlayGameObject = overlayTransform.gameObject;
                    if (overlayGameObject != null)
                    {
                        overlayGameObject.SetActive(false);
                    }
                }
            }


        }

        /// <summary>
        /// Activate possible wilds on Overlay
        /// </summary>
        /// <param name="revealOutcome"></param>
        private void ActivateWildsOnOverlay(RevealOutcome revealOutcome)
        {
            if ((OverlayObject == null) || (ReelSet == null))
            {
                return;
            }

            int reelIndex = 0;
            string overlayTag = string.Empty;

            Transform overlayTransform = null;
            GameObject overlayGameObject = null;

            int[][] reelIndicesForOverlay = revealOutcome.PerReelRowIndicesForOverlay;
            if (revealOutcome.PerReelRowIndicesForOverlay != null)
            {
                for (reelIndex = 0; reelIndex < reelIndicesForOverlay.Length; reelIndex++)
                {
                    if (reelIndicesForOverlay[reelIndex].Length != 0)           // for this reel there is overlay wilds
                    {
                        int[] rowIndices = reelIndicesForOverlay[reelIndex];
                        foreach (int rowIndex in rowIndices)
                        {
                            overlayTag = "c" + reelIndex.ToString() + "r" + rowIndex.ToString();
                            overlayTransform = OverlayObject.transform.Find(overlayTag);
                            overlayGameObject = overlayTransform.gameObject;
                            if (overlayGameObject != null)
                            {
                                overlayGameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// fade music volume
        /// </summary>
        /// <param name="volume"></param>
        private void FadeMusic(float volume)
        {
            SoundEventData musicData = new SoundEventData();
            musicData.Handler = SoundEventData.SoundEventHandler.FadeMusic;
            musicData.Volume = volume;
            musicData.FadeOutDuration = 1.0f;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, musicData);
        }

        /// <summary>
        /// Set wilds on reels over spinning reels
        /// </summary>
        /// <param name="slotReel"></param>
        private void SetWildsOnReel (ASlotReelStrategy slotReel)
        {
            RevealOutcome revealOutcome = GetRevealOutcome();
            // Aux[0] names the feature variant. Only "Dragon" is handled while the reels are
            // spinning.
            if ((revealOutcome == null) || (revealOutcome.Aux.Length == 0) )
            {
                return;
            }

            if (revealOutcome.Aux[0] != "Dragon")
            {
                return;
            }

            int[][] reelIndicesForOverlay = revealOutcome.PerReelRowIndicesForOverlay;
			if (revealOutcome.PerReelRowIndicesForOverlay != null)
			{
                int reelIndex =slotReel.ReelIndex;
                // The stopped reel's own index selects its row list. Wild cells are swapped to
                // stars and their overlay copies are hidden, so the wild shows only once.
                if (reelIndicesForOverlay[reelIndex].Length != 0)           // for this reel there is overlay wilds
                {
                    int[] rowIndices = reelIndicesForOverlay[reelIndex];
                    foreach (int rowIndex in rowIndices)
                    {
                        ASlotSymbolStrategy slotSymbol = slotReel.GetSlotSymbol(rowIndex);
                        if (slotSymbol.CurrentSymbolName=="BALL")
                        {
                            slotSymbol.DisplaySymbol("STARandBALL", reelIndex, rowIndex, true);
                        }
                        else
                        {
                            slotSymbol.DisplaySymbol("STAR", reelIndex, rowIndex, true);
                        }

                        string overlayTag = "c" + reelIndex.ToString() + "r" + rowIndex.ToString();
                        Transform overlayTransform = OverlayObject.transform.Find(overlayTag);
                        GameObject overlayGameObject = overlayTransform.gameObject;
                        if (overlayGameObject != null)
                        {
                            overlayGameObject.SetActive(false);
                        }
                   }
               }

			}
        }

        /// <summary>
        /// Handle event when reel is stopped
        /// it sets wilds on the reel based on the wilds over spinning reel
        /// </summary>
        /// <param name="eventData"></param>
        private void Handle_REEL_STOPPED(object eventData)
        {
            ASlotReelStrategy reelStoppedSlotReel = eventData as ASlotReelStrategy;
            if (reelStoppedSlotReel == null)
            {
                return;
            }

            int reelIndex = reelStoppedSlotReel.ReelIndex;
            // The flag is per reel and indexed by ReelIndex, so ReelIndex must be below 5.
            if (OverlayWildsOverSpinningReelActive[reelIndex])
            {
                SetWildsOnReel(reelStoppedSlotReel);
            }
        }

        #endregion

        #region AViewStrategy's Members
        public AReelSetStrategy ReelSet { get; set; }
        public GameObject DragonIntroObject { get; set; }
        public List<GameObject> DragonContainers { get; set; }
        public float MinimumMusicVolume { get { return minimumMusicVolume; } set { minimumMusicVolume = value; } }

        /// <summary>
        /// Overlay Object is the foreground of reels 
        /// </summary>
        public GameObject OverlayObject { get; set; }

       /// <summary>
        /// Play Dragon Over Spinning Reels, it could be over spinning reels or stopped reels
        /// This does aesthetic pieces: intro, dragon animations and sound, and show dragon wilds over spinning reels or stopped reels.
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlayDragonAnimOverSpinningReels()
        {
            RevealOutcome revealOutcome = GetRevealOutcome();
            if ((revealOutcome == null) || (revealOutcome.Aux.Length == 0) )
            {
                yield break;
            }

            if (revealOutcome.Aux[0] != "Dragon")
            {
                yield break;
            }
            
            // Advances to the next dragon container and wraps to 0 after the last one. With 3
            // containers the order is 1, 2, 0, 1, ... starting from the initial value 0, so the
            // first dragon shown is container 1, not container 0.
            currentDragonIndex += 1;
            if (currentDragonIndex >= DragonContainers.Count)
            {
                currentDragonIndex = 0;
            }
            // Random.Range with int arguments excludes the upper bound, so this yields 0 to
            // currentDragonIndex-1. When currentDragonIndex is 0 or 1 the result is always 0. It
            // only chooses the entry sound; the container shown is still currentDragonIndex.
            int randomIndex = UnityEngine.Random.Range(0, currentDragonIndex);

            // After the wrap above, this can only be reached when DragonContainers is empty. In
            // that case currentDragonIndex is 0 and 0 < 1.
            if (DragonContainers.Count < (currentDragonIndex+1))
            {
                System.Diagnostics.Trace.TraceError("[PlayDragonAnimOverSpinningReels] DragonContainers doesn't contain dragon container" + currentDragonIndex);
                yield break;
            }
            dragonWildsObject = GetDragonContainerSubObject(DragonContainers[currentDragonIndex], "DragonWilds");
            dragonObject = GetDragonContainerSubObject(DragonContainers[currentDragonIndex], "Dragon");
            // Both objects are hidden before the waits so that a dragon left visible by an earlier
            // run cannot show during the intro. GetDragonContainerSubObject returns null when the
            // child is missing, and these calls do not guard against that.
            dragonObject.SetActive(false);
            dragonWildsObject.SetActive(false);

           // play sound then wait before dragon appears
            yield return new WaitForSeconds(1.0f);

            // The music volume is read from the writable model before fading down, so it can be
            // restored when the dragon leaves. If "MusicVolume" is absent the default is 0.0, and
            // the restore at the end fades the music to silence.
            float savedMusicVolume = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0.0f);

            FadeMusic(MinimumMusicVolume);

            // dragon introduction effect 
            yield return StartCoroutine(PlayDragonIntroEffect());

            // rightEnteringDragons holds 16 ints that default to 0, so Contains(0) is always true.
            // Any randomIndex of 0 therefore picks the right-to-left sound.
            string soundName = rightEnteringDragons.Contains<int>(randomIndex) ? "DragonRightToLeft" : "DragonLeftToRight";
            SoundEventData eventData = new SoundEventData();
            eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
            eventData.SoundName = soundName;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            dragonObject.SetActive(true);
           dragonWildsObject.SetActive(true);
            // The wilds group is enabled before its children are reset. DeactivateAllWildsOnDragon
            // clears every cell of the current container, so only the outcome's cells show after
            // ActivateWildsOnDragon.
            DeactivateAllWildsOnDragon();
            ActivateWildsOnDragon(revealOutcome);

            yield return new WaitForSeconds(2.5f);
            // The overlay wilds are switched on after the dragon has shown its wilds for 2.5 s.
            // The dragon then stays another 2.5 s before it is hidden.
            ActivateWildsOnOverlay(revealOutcome);

            yield return new WaitForSeconds(2.5f);
            DeactivateAllWildsOnDragon();
            FadeMusic(savedMusicVolume); 
            dragonObject.SetActive(false);
            dragonWildsObject.SetActive(false);

            // This is set last, so reels that stop during the 1 + 1.5 + 5 s animation are not
            // given stars by Handle_REEL_STOPPED. Only reels stopping after this point swap their
            // overlay cells for STAR symbols.
            SetOverlayWildsOverSpinningReelActive(true);
        }

        /// <summary>
        /// Play Dragon Over Stopped Reels, called in feature delay case
        /// This does aesthetic pieces: intro, dragon animations and sound, and show dragon wilds over spinning reels or stopped reels.
        /// </summary>
        /// <returns></returns>
		public IEnumerator PlayDragonAnimOverStoppedReels()
		{
			RevealOutcome revealOutcome = GetRevealOutcome();
			if ((revealOutcome == null) || (revealOutcome.Aux.Length == 0))
			{
				yield break;
			}

			// This path only runs for the "DragonDelay" outcome, while the spinning-reel path
			// needs "Dragon". So at most one of the two animations acts on a given outcome.
			if (revealOutcome.Aux[0] != "DragonDelay")
			{
				yield break;
			}

			currentDragonIndex += 1;
			if (currentDragonIndex >= DragonContainers.Count)
			{
				currentDragonIndex = 0;
			}
			int randomIndex = UnityEngine.Random.Range(0, currentDragonIndex);

			if (DragonContainers.Count < (currentDragonIndex + 1))
			{
				System.Diagnostics.Trace.TraceError("[PlayDragonAnimOverSpinningReels] DragonContainers doesn't contain dragon container" + currentDragonIndex);
				yield break;
			}
			dragonWildsObject = GetDragonContainerSubObject(DragonContainers[currentDragonIndex], "DragonWilds");
			dragonObject = GetDragonContainerSubObject(DragonContainers[currentDragonIndex], "Dragon");
			dragonObject.SetActive(false);
			dragonWildsObject.SetActive(false);

			float savedMusicVolume = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0.0f);

			FadeMusic(MinimumMusicVolume);

			// dragon introduction effect 
			yield return StartCoroutine(PlayDragonIntroEffect());

			string soundName = rightEnteringDragons.Contains<int>(randomIndex) ? "DragonRightToLeft" : "DragonLeftToRight";
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = soundName;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			dragonObject.SetActive(true);
			dragonWildsObject.SetActive(true);
			DeactivateAllWildsOnDragon();
			ActivateWildsOnDragon(revealOutcome);

			yield return new WaitForSeconds(2.5f);
			ActivateWildsOnOverlay(revealOutcome);

			yield return new WaitForSeconds(2.5f);
			DeactivateAllWildsOnDragon();
			FadeMusic(savedMusicVolume);
			dragonObject.SetActive(false);
			dragonWildsObject.SetActive(false);

            // The reels are already stopped here, so the overlay is cleared and the symbols are
            // swapped directly below rather than through REEL_STOPPED.
            DeativateAllWildsOnOverlay();

            if (ReelSet == null)
            {
                yield break;
            }

            int reelIndex = 0;
            int[][] reelIndicesForOverlay = revealOutcome.PerReelRowIndicesForOverlay;
			if (revealOutcome.PerReelRowIndicesForOverlay != null)
			{
				// Indexing SlotReelStrategies by the outcome's reel count assumes the outcome has
				// no more reels than the reel set. An extra entry would throw.
				for (reelIndex = 0; reelIndex < reelIndicesForOverlay.Length; reelIndex++)
				{
                    ASlotReelStrategy slotReel = ReelSet.SlotReelStrategies[reelIndex];
					if (reelIndicesForOverlay[reelIndex].Length != 0)           // for this reel there is overlay wilds
					{
						int[] rowIndices = reelIndicesForOverlay[reelIndex];
						foreach (int rowIndex in rowIndices)
						{
							// A BALL cell becomes the combined "STARandBALL" symbol so the ball
							// stays visible under the wild. Every other symbol becomes plain
							// "STAR".
							ASlotSymbolStrategy slotSymbol = slotReel.GetSlotSymbol(rowIndex);
							if (slotSymbol.CurrentSymbolName == "BALL")
							{
								slotSymbol.DisplaySymbol("STARandBALL", reelIndex, rowIndex, true);
							}
							else
							{
								slotSymbol.DisplaySymbol("STAR", reelIndex, rowIndex, true);
							}
						}
					}

				}

			}
		}
		#endregion
	}

    /// <summary>
    /// DragonsWealth' envelope plaque
    /// </summary>
    public class DragonsWealthEnvelopePlaqueStrategy : AViewStrategy
	{
        #region partent fields
        /// <summary>
        /// How long it takes to tween the plaque from scale zero back to a scale of zero.
        /// </summary>
        protected float plaqueTweenDuration;

        /// <summary>
        /// How long it takes to increment the amount displayed on the plaque.
        /// </summary>
        protected float plaqueAmountIncrementDuration;

        /// <summary>
        /// The scale the plaque displays before it tweens back to zero.
        /// </summary>
        protected string plaqueToTweenScale;

        /// <summary>
        /// Amount the coin will travel up before it tweens down to the envelops center
        /// </summary>
        protected float coinYPositionHeight;

        /// <summary>
        /// Amount of time it takes for the coin to tween from up of the screen to down to the envelope center
        /// </summary>
        protected float coinTweenDuration;

        /// <summary>
        /// Amount of time it takes for the coins to fade out
        /// </summary>
        protected float coinFadeOutDuration;

        /// <summary>
        /// The height for the bezier curve
        /// </summary>
        protected float coinBezierHeight;

        /// <summary>
        /// The initial coins to tween scale
        /// The amount of time it will take for the coin to be the size of the envelope.
        /// </summary>
        protected string coinsInitialToTweenScale;

        /// <summary>
        /// The final coins to tween scale
        /// The amount of time it will take before teh coins should start to tween to the size of the envelope.
        /// </summary>
        protected string coinsFinalToTweenScale;

        /// <summary>
        /// The plaque
        /// </summary>
        protected AGameObjectListStrategy plaque;

        /// <summary>
        /// Text displayed on the plaque
        /// </summary>
        protected AMessageStrategy plaqueText;

        /// <summary>
        /// Collection of coins.
        /// </summary>
        protected AGameObjectListStrategy coinList;

        /// <summary>
        /// Collection of coins with the coins' particle effects.
        /// </summary>
        protected AGameObjectListStrategy coinFxList;

        /// <summary>
        /// The reels.
        /// </summary>
        protected AReelSetStrategy reelSet;
        #endregion

        #region parent's Methods
        /// <summary>
        /// How long it takes to tween the plaque from scale zero back to a scale of zero.
        /// </summary>
        public float PlaqueTweenDuration
        {
            get 
            {
                return this.plaqueTweenDuration;
            }

            set
            {
                this.plaqueTweenDuration = value;
            }
        }

        /// <summary>
        /// How long it takes to increment the amount displayed on the plaque.
        /// </summary>
        public float PlaqueAmountIncrementDuration
        {
            get 
            {
                return this.plaqueAmountIncrementDuration;
            }

            set
            {
                this.plaqueAmountIncrementDuration = value;
            }
        }
        
        /// <summary>
        /// The scale the plaque displays before it tweens back to zero.
        /// </summary>
        public string PlaqueToTweenScale
        {
            get
            {
                return this.plaqueToTweenScale;
            }
            
            set
            {
                this.plaqueToTweenScale = value;
            }
        }

        /// <summary>
        /// Amount the coin will travel up before it tweens down to the envelops center
        /// </summary>
        public float CoinYPositionHeight
        {
            get
            {
                return this.coinYPositionHeight;
            }
            
            set
            {
                this.coinYPositionHeight = value;
            }
        }

        /// <summary>
        /// Amount of time it takes for the coin to tween from up of the screen to down to the envelope center
        /// </summary>
        public float CoinTweenDuration
        {
            get
            {
                return this.coinTweenDuration;
            }
            
            set
            {
                this.coinTweenDuration = value;
            }
        }

        /// <summary>
        /// Amount of time it takes for the coins to fade out
        /// </summary>
        public float CoinFadeOutDuration
        {
            get
            {
                return this.coinFadeOutDuration;
            }
            
            set
            {
                this.coinFadeOutDuration = value;
            }
        }

        /// <summary>
        /// The height for the bezier curve
        /// </summary>
        public float CoinBezierHeight
        {
            get
            {
                return this.coinBezierHeight;
            }
            
            set
            {
                this.coinBezierHeight = value;
            }
        }

        /// <summary>
        /// The initial coins to tween scale
        /// The amount of time it will take for the coin to be the size of the envelope.
        /// </summary>
        public string CoinsInitialToTweenScale
        {
            get
            {
                return this.coinsInitialToTweenScale;
            }
            
            set
            {
                this.coinsInitialToTweenScale = value;
            }
        }

        /// <summary>
        /// The final coins to tween scale
        /// The amount of time it will take before teh coins should start to tween to the size of the envelope.
        /// </summary>
        public string CoinsFinalToTweenScale
        {
            get
            {
                return this.coinsFinalToTweenScale;
            }
            
            set
            {
                this.coinsFinalToTweenScale = value;
            }
        }

        /// <summary>
        /// fx played when envelope pops open
        /// </summary>
        /// <value>The name of the intro audio.</value>
        public string IntroAudioName { get; set; }

        /// <summary>
        /// fx played when amount rolls on the plaque
        /// </summary>
        /// <value>The name of the rollup audio.</value>
        public string RollupAudioName { get; set; }

        /// <summary>
        /// The plaque.
        /// </summary>
        public AGameObjectListStrategy Plaque
        {
            get
            {
                return this.plaque;
            }
            
            set
            {
                this.plaque = value;
            }
        }

        /// <summary>
        /// Text displayed on the plaque.
        /// </summary>
        public AMessageStrategy PlaqueText
        {
            get
            {
                return this.plaqueText;
            }
            
            set
            {
                this.plaqueText = value;
            }
        }

        /// <summary>
        /// Collection of coins.
        /// </summary>
        public AGameObjectListStrategy CoinList
        {
            get
            {
                return this.coinList;
            }
            
            set
            {
                this.coinList = value;
            }
        }

        /// <summary>
        /// Collection of coins with the coins' particle effects.
        /// </summary>
        public AGameObjectListStrategy CoinFxList
        {
            get
            {
                return this.coinFxList;
            }
            
            set
            {
                this.coinFxList = value;
            }
        }

        /// <summary>
        /// The reels.
        /// </summary>
        public AReelSetStrategy ReelSet
        {
            get
            {
                return this.reelSet;
            }
            
            set
            {
                this.reelSet = value;
            }
        }
        #endregion

        #region Methods
        
        #region Protected Methods and Coroutines
        
        /// <summary>
        /// Finds the symbols that have red envelopes so they can be animated.
        /// </summary>
        /// <returns>The envelope symbols on playfield.</returns>
        protected List<ASlotSymbolStrategy> FindRedEnvelopeSymbolsOnPlayfield()
        {
            List<ASlotSymbolStrategy> redEnvelopes = new List<ASlotSymbolStrategy>();

            foreach (ASlotReelStrategy slotReel in this.reelSet.SlotReelStrategies)
            {
                for (int symbolIndex = 0; symbolIndex < slotReel.OutcomeSymbolsCount; symbolIndex++)
                {
                    ASlotSymbolStrategy slotSymbol = slotReel.GetSlotSymbol(symbolIndex);
                    
                    // Find the symbols that have a red envelope
                    if (slotSymbol.CurrentSymbolName.CompareTo("REDENVELOPE") == 0)
                    {
                        redEnvelopes.Add(slotSymbol);
                    }
                }
            }            
            
            return redEnvelopes;
        }

        /// <summary>
        /// Finds the symbol located at the reel index of 2 and row index of 1 so the coin can animate to that position.
        /// </summary>
        /// <returns>The symbol at center position.</returns>
        protected ASlotSymbolStrategy FindSymbolAtCenterPosition()
        {
            foreach (ASlotReelStrategy slotReel in this.reelSet.SlotReelStrategies)
            {
                foreach (ASlotSymbolStrategy slotSymbol in slotReel.SlotSymbolStrategies)
                {
                    if ((slotSymbol.RowIndex == 1) && slotSymbol.ReelIndex == 2)
                    {
                        return slotSymbol;
                    }
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Plays the envelopes' animation.
        /// </summary>
        /// <returns>The animation.</returns>
        /// <param name="symbols">Symbols.</param>
        /// <param name="animationName">Animation name.</param>
        protected IEnumerator PlayAnimation(List<ASlotSymbolStrategy> symbols, string animationName)
        {
            GameObjectListStrategy objects = new GameObjectListStrategy();

            foreach (ASlotSymbolStrategy symbol in symbols)
            {
                // Find the symbols with the original name of redEnvelope so the animation can play. This will find
                // child game objects since some symbols have transition states nested inside.
                foreach(Transform trans in symbol.SlotSymbolObject.transform)
                {
                    if (trans.name.CompareTo("REDENVELOPE") == 0)
                    {
                        objects.GameObjects.Add(trans.gameObject);
                        break;
                    }
                }
            }

            string[] args = new string[1];
            args[0] = animationName;
            yield return StartCoroutine(objects.PlayAnimation(args));

            // Wait for the animation to finish
            yield return new WaitForSeconds(1f);
        }
        
        /// <summary>
        /// Coroutine that will tween the coins up and wait a couple of seconds before tweening back to the center of the red envelope.
        /// </summary>
        /// <returns>Enumerator.</returns>
        /// <param name="gameObjectList">Game object list.</param>
        /// <param name="symbol">Symbol.</param>
        protected IEnumerator TweenCoinsToPositionAndFade(AGameObjectListStrategy gameObjectList, ASlotSymbolStrategy symbol)
        {
            // The coin rises for half of CoinTweenDuration. For example, a duration of 2 gives a
            // rise of "1".
            string halfTime = (this.CoinTweenDuration / 2).ToString();
            string initialPosition = string.Empty;
            string finalPosition = string.Empty;
            
            // Create arguments to tween the positions up and then back to the envelope
            string[] positionTweenArgs = new string[6];
            for (int i = 0; i < CoinList.GameObjects.Count; ++i)
            {
                // Position for going up off the screen
                initialPosition = CoinList.GameObjects[i].transform.localPosition.x + "," +
                    CoinList.GameObjects[i].transform.localPosition.y + "," +
                        CoinList.GameObjects[i].transform.localPosition.z;
                
                // The final position is the same except it signifies new positions
                finalPosition = CoinList.GameObjects[i].transform.localPosition.x + "," +
                        (CoinList.GameObjects[i].transform.localPosition.y + this.CoinYPositionHeight) + "," +
                        CoinList.GameObjects[i].transform.localPosition.z;
                
                // Set the tween arguments
                positionTweenArgs[0] = halfTime;
                positionTweenArgs[1] = initialPosition;
                positionTweenArgs[2] = finalPosition;
                positionTweenArgs[3] = "Linear";
                // Passing the same index as both start and end limits each tween to coin i only.
                positionTweenArgs[4] = i.ToString();
                positionTweenArgs[5] = i.ToString();
                
                // Tween the positional up and back to the envelope
                StartCoroutine(this.CoinList.TweenLocalPosition(positionTweenArgs));
            }

            // The full duration is waited even though the rise takes half of it, which leaves the
            // coins at the peak for the other half.
            yield return new WaitForSeconds(this.CoinTweenDuration);

            // the coins go from being smaller than the envelope to the size of the evenvelope
            string[] scaleTweenArgs = new string[3];
            scaleTweenArgs[0] = halfTime;
            scaleTweenArgs[1] = this.CoinsInitialToTweenScale;
            scaleTweenArgs[2] = this.CoinsFinalToTweenScale;
            StartCoroutine(this.CoinList.TweenLocalScale(scaleTweenArgs));
            
            // Tween the coins along a bezier curve to the envelope symbol, adding height to the bezier curves peak
            // so the coin arcs over the reels going to the symbol.
            foreach (GameObject tweenObject in gameObjectList.GameObjects)
            {
                // The curve's control point is the midpoint between coin and target, raised by the
                // target's world y plus CoinBezierHeight. For example, a coin at y 0, a target at
                // y 2 and a height of 3 give a midpoint y of 1 + 5 = 6.
                Vector3 middle = tweenObject.transform.position +
                    (symbol.SlotSymbolObject.transform.position - tweenObject.transform.position) / 2;
                middle += (Vector3.up * (symbol.SlotSymbolObject.transform.position.y + this.CoinBezierHeight));
                
                StartCoroutine(
                    BezierCurve.BezierAnimation(
                        tweenObject,
                        this.CoinTweenDuration,
                        symbol.SlotSymbolObject.transform.position,
                        middle,
                        middle,
                        GoEaseLinear.EaseNone)
                    );
            }
            
            yield return new WaitForSeconds(this.CoinTweenDuration);
            
            // Activate particle fx
            string[] param = new string[1];
            param[0] = "true";
            yield return StartCoroutine(this.CoinFxList.SetActive(param));
            
            // Fade the coins out during the particle fx
            scaleTweenArgs[0] = this.CoinFadeOutDuration.ToString();
            scaleTweenArgs[1] = "1.0";
            scaleTweenArgs[2] = "0.0";
            yield return StartCoroutine(this.CoinList.Fade(scaleTweenArgs));
        }
        
        /// <summary>
        /// Coroutine that tweens the plaque and then rolls the amount up on the plaque's text.
        /// </summary>
        /// <returns>Enumerator.</returns>
        protected IEnumerator TweenAndIncrementPlaqueAmount()
        {
            // One third of PlaqueTweenDuration is used for each scale-in and each scale-out. For
            // example, a duration of 3 gives 1 s each, despite the name halfTime.
            string halfTime = (this.PlaqueTweenDuration / 3).ToString();

            string[] tweenArgs = new string[4];
            tweenArgs[0] = halfTime;
            tweenArgs[1] = "0,0,0";
            tweenArgs[2] = this.PlaqueToTweenScale;
            tweenArgs[3] = "BackOut";

            yield return StartCoroutine(Plaque.TweenLocalScale(tweenArgs));
            
            // Set the value on the plaque
            string value =
                GE2GameManager.GetInstance().GameModel.writableModel.
                GetTypedElement<string>("RedEnvelopeValue", null);
            // long.Parse throws if "RedEnvelopeValue" is missing (null) or is not an integer.
            yield return
                StartCoroutine(IncrementPlaqueAmount(long.Parse(value), this.PlaqueAmountIncrementDuration));
            
            // Animate the plaque back to 0,0,0
            yield return new WaitForSeconds(this.PlaqueTweenDuration);
            tweenArgs[0] = halfTime;
            tweenArgs[1] = this.PlaqueToTweenScale;
            tweenArgs[2] = "0,0,0";
            tweenArgs[3] = "BackIn";
            
            yield return StartCoroutine(Plaque.TweenLocalScale(tweenArgs));
        }

        /// <summary>
        /// Coroutine that allows the amount displayed on the plaque to grow to the factual amount of the total payout.
        /// </summary>
        /// <returns>The plaque amount.</returns>
        /// <param name="totalPayout">Total payout.</param>
        /// <param name="duration">Duration.</param>
        protected IEnumerator IncrementPlaqueAmount(long totalPayout, float duration)
        {
            // playing rollup sound fx when rolling up feature earnings
            SoundEventData eventData = new SoundEventData();
            eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
            eventData.SoundName = this.RollupAudioName;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                
            long growingTotal = 0;
            float timeElapsed = 0;
            
            // A duration of 0 or less skips the loop, and the plaque text is then never set to the
            // payout.
            while (timeElapsed < duration)
            {
                timeElapsed += Time.deltaTime;
                // The lerp is clamped at t = 1, so the last frame shows the full payout. For
                // example, a payout of 1000 at t = 0.5 shows "500". Mathf.Lerp works in float, so
                // values above about 16.7 million can lose precision.
                growingTotal =
                    (long)Mathf.Lerp(0,
                                     totalPayout,
                                     timeElapsed / duration);

                // Convert the amount to a comma seperated value
                this.PlaqueText.MessageText = growingTotal.ToString("N0");
                yield return StartCoroutine(this.PlaqueText.ShowMessage());
            }
        }
        
        /// <summary>
        /// Sets the parameters on game object list.
        /// </summary>
        /// <returns>The parameters on game object list.</returns>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        protected IEnumerator SetParametersOnGameObjectList(string type, string value)
        {
            string[] param = new string[1];
            param[0] = value;
            
            if (type.CompareTo("scale") == 0)
            {
                yield return StartCoroutine(Plaque.SetLocalScale(param));
                
                // The coins are reset to their own starting scale rather than to the plaque's
                // value.
                param[0] = this.CoinsInitialToTweenScale;
                yield return StartCoroutine(CoinList.SetLocalScale(param));
            }
            else if (type.CompareTo("active") == 0)
            {
                yield return StartCoroutine(this.CoinList.SetActive(param));
                yield return StartCoroutine(this.Plaque.SetActive(param));
                
                // The coin particle effects are only ever hidden here. They are switched on later
                // in TweenCoinsToPositionAndFade.
                if (value.CompareTo("false") == 0)
                {
                    yield return StartCoroutine(this.CoinFxList.SetActive(param));
                }
            }
            else if (type.CompareTo("alpha") == 0)
            {
                yield return StartCoroutine(this.CoinList.SetAlpha(param));
            }
        }
        #endregion
        #endregion
      
        #region AViewStrategy's Methods
        /// <summary>
        /// Initialization for this strategy.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator Init()
        {
            yield return StartCoroutine(this.PlaqueText.Init());
            yield return StartCoroutine(this.SetParametersOnGameObjectList("active", "false"));
        }
        
        /// <summary>
        /// Play the animation and effects for this strategy.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator Play()
        {
            // Find the symbols of the envelops that are located on the reels
            List<ASlotSymbolStrategy> envelopes = this.FindRedEnvelopeSymbolsOnPlayfield();
            
            // When there is a red envlope on the playfield play it
            if (envelopes.Count == this.CoinList.GameObjects.Count)
            {
                this.PlaqueText.MessageText = string.Empty;
                yield return StartCoroutine(this.PlaqueText.ShowMessage());
                
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = this.IntroAudioName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                
                // Play envelop animation 
                yield return StartCoroutine(this.PlayAnimation(envelopes, "RedPocketOpen"));

                // Set the coins on the envelopes
                for (int coinIndex = 0; coinIndex < 2; ++coinIndex)
                {
                    this.CoinList.GameObjects[coinIndex].transform.localPosition =
                        new Vector3(envelopes[coinIndex].LocalPosition.x,
                            envelopes[coinIndex].LocalPosition.y,
                                envelopes[coinIndex].LocalPosition.z);
                }
                
                // Set up the coins0 for tweening
                yield return  StartCoroutine(this.SetParametersOnGameObjectList("alpha", "1"));
                yield return  StartCoroutine(this.SetParametersOnGameObjectList("scale", "0,0,0"));
                yield return  StartCoroutine(this.SetParametersOnGameObjectList("active", "true"));
                
                // The coins fly to the symbol at reel 2, row 1. If that symbol is not found this
                // returns null, and the tween then throws.
                ASlotSymbolStrategy symbolToTweenTo = this.FindSymbolAtCenterPosition();
                
                yield return StartCoroutine(this.TweenCoinsToPositionAndFade(this.CoinList, symbolToTweenTo));
                yield return StartCoroutine(this.TweenAndIncrementPlaqueAmount());
                yield return new WaitForSeconds(1f);
                yield return  StartCoroutine(this.SetParametersOnGameObjectList("active", "false"));
            }

            yield return null;
        }
        #endregion 
    }
}
