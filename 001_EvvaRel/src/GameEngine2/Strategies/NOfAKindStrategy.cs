/*
 * Plays a celebration when a spin pays at least WinMultiplierThreshold times the bet and a payline
 * covers exactly the reels in PaylineMaskTemplate with a listed symbol on one of them. Play reads
 * the payline wins from the model and collects each contributing {reel, row} cell once. It then
 * shows a celebration prefab with a random sound while the music is lowered, and afterwards turns
 * on a named effect child on each cell with its own sound. Init subscribes to state changes so
 * that a skip sets a flag Play's waits check. CleanUp hides every activated effect, stops the last
 * sound, and fades music back to the stored volume.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class NOfAKindStrategy : ANOfAKindStrategy
    {
        #region Private Fields

        /// <summary>
        /// Set by the OnSkip state; Play returns at once while it is true, and only Reset clears
        /// it.
        /// </summary>
        protected bool skipPressed = false;
        protected List<ASlotReelStrategy> slotReelStrategies;
        /// <summary>
        /// Every object Play created or activated, collected so CleanUp can deactivate them
        /// together.
        /// </summary>
        protected List<GameObject> effectsList = new List<GameObject>();
        protected float minimumMusicVolume = 0f;

        #endregion

        #region Protected Fields

        /// <summary>
        /// Name of the most recent sound started by PlaySoundEffect; only this one is stopped
        /// during cleanup.
        /// </summary>
        protected string SoundToStop = string.Empty;

        protected float symbolEffectDuration = 2.34f;
        protected float celebrationEffectDuration = 4.7f;
        protected float musicFadeDuration = 1.0f;
        /// <summary>
        /// Bit mask with one bit per reel: 31 is binary 11111, so a qualifying payline must cover
        /// reels 0 to 4.
        /// </summary>
        protected int paylineMaskTemplate = 31;

        protected List<string> symbolNames = new List<string>();
        protected string symbolEffectName = "FiveOfAKind";
        protected string celebrationBundleName = "_games/commonkonami";
        protected string celebrationPathName = "FX/FiveOfAKindEffect";
        /// <summary>
        /// Minimum payout-to-bet ratio; 5 means the total payout must be at least five times the
        /// bet.
        /// </summary>
        protected float winMultiplierThreshold = 5f;
        protected List<string> celebrationSoundNames = new List<string>();
        protected string symbolSoundName = string.Empty;

        #endregion

        #region Public Methods

        public NOfAKindStrategy()
            : base()
        {
        }

        public override void Init()
        {
            // The handler lets a skip interrupt Play, and OnDestroy removes it again.
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_STATE, Handle_CHANGE_STATE);
        }

        public void OnDestroy()
        {
            // if application not Quitting Unregister from Events
            if (!GE2GameManager.isApplicationQuitting)
            {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// True when any reel whose bit is set in PaylineMaskTemplate shows a symbol named in
        /// SymbolNames on this payline; matching symbols on reels outside the mask are ignored.
        /// </summary>
        protected bool PaylineContainsRequiredSymbol(List<int> symbolIndecies)
        {
            for (int reelIndex = 0; reelIndex < symbolIndecies.Count; reelIndex++)
            {
                ASlotReelStrategy reel = SlotReelStrategies[reelIndex];
                // symbolIndecies[reelIndex] is the row this payline uses on that reel.
                ASlotSymbolStrategy slotSymbol = reel.GetSlotSymbol(symbolIndecies[reelIndex]);
                string symbolName = slotSymbol.CurrentSymbolName;
                if (SymbolNames.Contains(symbolName))
                {
                    int reelSymbolMask = (PaylineMaskTemplate & (1 << reelIndex)) >> reelIndex;
                    if (reelSymbolMask == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected void PlaySoundEffect(string soundName)
        {
            // An empty name plays nothing and leaves SoundToStop on the previous sound, so with an
            // empty SymbolSoundName the cleanup step stops the celebration sound instead.
            if (soundName != string.Empty)
            {
                SoundEventData evtData = new SoundEventData();
                evtData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                evtData.SoundName = soundName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, evtData);
                SoundToStop = soundName;
            }
        }

        protected void StopLastSoundEffect()
        {
            if (SoundToStop != string.Empty)
            {
                SoundEventData evtData = new SoundEventData();
                evtData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
                evtData.SoundName = SoundToStop;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, evtData);
            }
        }

        protected void FadeMusic(float volume)
        {
            SoundEventData evtData = new SoundEventData();
            evtData.Handler = SoundEventData.SoundEventHandler.FadeMusic;
            evtData.Volume = volume;
            // The fade to the given volume runs over MusicFadeDuration seconds.
            evtData.FadeOutDuration = MusicFadeDuration;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, evtData);
        }

        protected void Handle_CHANGE_STATE(object eventData)
        {
            // Event data that is not a string becomes null and is ignored.
            string desStateName = eventData as string;

            if (desStateName == "OnSkip")
            {
                skipPressed = true;
                // Cleanup runs immediately so the effects vanish on skip; Play's wait loops then
                // see the flag and finish.
                CleanUp();
            }
        }

        #endregion

        #region Public Properties

        public override List<ASlotReelStrategy> SlotReelStrategies
        {
            get { return this.slotReelStrategies; }
            set { this.slotReelStrategies = value; }
        }

        public override float SymbolEffectDuration
        {
            get { return this.symbolEffectDuration; }
            set { this.symbolEffectDuration = value; }
        }

        public override float CelebrationEffectDuration
        {
            get { return this.celebrationEffectDuration; }
            set { this.celebrationEffectDuration = value; }
        }

        public override float MusicFadeDuration
        {
            get { return this.musicFadeDuration; }
            set { this.musicFadeDuration = value; }
        }

        public override int PaylineMaskTemplate
        {
            get { return this.paylineMaskTemplate; }
            set { this.paylineMaskTemplate = value; }
        }

        public override List<string> SymbolNames
        {
            get { return this.symbolNames; }
            set { this.symbolNames = value; }
        }

        public override string SymbolEffectName
        {
            get { return this.symbolEffectName; }
            set { this.symbolEffectName = value; }
        }

        public override string CelebrationBundleName
        {
            get { return this.celebrationBundleName; }
            set { this.celebrationBundleName = value; }
        }

        public override string CelebrationPathName
        {
            get { return this.celebrationPathName; }
            set { this.celebrationPathName = value; }
        }

        public override float WinMultiplierThreshold
        {
            get { return this.winMultiplierThreshold; }
            set { this.winMultiplierThreshold = value; }
        }

        public override List<string> CelebrationSoundNames
        {
            get { return this.celebrationSoundNames; }
            set { this.celebrationSoundNames = value; }
        }

        public override string SymbolSoundName
        {
            get { return this.symbolSoundName; }
            set { this.symbolSoundName = value; }
        }

        public override float MinimumMusicVolume
        {
            get { return this.minimumMusicVolume; }
            set { this.minimumMusicVolume = value; }
        }

        #endregion

        public override void Reset()
        {
            this.skipPressed = false;
        }

        /// <summary>
        /// Play N Of A Kind effect
        /// </summary>
        public override IEnumerator Play()
        {
            if (skipPressed)
            {
                yield break;
            }

            //check for correct win multiplier
            GameModel gameModel = GE2GameManager.GetInstance().GameModel;
            // Without a payline model there is nothing to celebrate.
            PaylineModelStrategy paylineModel = gameModel.ComponentModel.getModel<PaylineModelStrategy>(string.Empty, string.Empty, true);

            if (paylineModel == null)
            {
                yield break;
            }

            #region Get triggered paylines
            long[] payLineWins = paylineModel.PLW;
            int i = 0;
            // TotalPayout defaults to 0 when absent, which keeps the multiplier below any positive
            // threshold.
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);

            //data
            List<MetaInfoUnlock> lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
            // The saved bet index picks the line bet multiplier and defaults to the first entry.
            int lastBetIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            long lastBetMultiplier = lineBets[lastBetIndex].value;
            int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
            long bet = lastBetMultiplier * baseBet;
            // Example: payout 500 with line bet value 2 and base bet 50 gives a bet of 100 and a
            // multiplier of 5, which meets the default threshold. A zero bet gives an infinite or
            // NaN ratio, and neither is less than the threshold.
            float winMultiplier = totalPayout / (float)bet;

            if(winMultiplier < WinMultiplierThreshold)
            {
                yield break;
            }

            List<string> winningReelRowStrings = new List<string>();

            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines != null)
            {
                List<List<int>> parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;
                i = 0;

                while (i < payLineWins.Length)
                {
                    // PLW is read three values per win, with index 0 the payline and index 2 the
                    // reel mask; GetRange throws if fewer than three values remain.
                    long[] winParameters = new List<long>(payLineWins).GetRange(i, 3).ToArray();
                    int paylineMask = (int)winParameters[2];
                    int paylineIndex = (int)winParameters[0];

                    List<int> symbolIndecies = parsedPaylines[paylineIndex];

                    // Only wins whose mask equals the template exactly qualify: with template 31,
                    // a win on reels 0 to 3 (mask 15) is skipped.
                    if ((paylineMask == PaylineMaskTemplate) && PaylineContainsRequiredSymbol(symbolIndecies))
                    {
                        for (int reelIndex = 0; reelIndex < symbolIndecies.Count; reelIndex++)
                        {
                            int reelSymbolMask = (paylineMask & (1 << reelIndex)) >> reelIndex;

                            if (reelSymbolMask == 1)
                            {
                                // Cells are deduplicated as "reel,row" strings, so a symbol shared
                                // by two winning lines is collected once.
                                string reelRowString = reelIndex.ToString() + "," + symbolIndecies[reelIndex].ToString();
                                if (!winningReelRowStrings.Contains(reelRowString))
                                {
                                    winningReelRowStrings.Add(reelRowString);
                                }
                            }
                        }
                    }
                    i += 3;
                }
            }

            // Turns each string back into an int pair: "2,1" becomes {2, 1}.
            int[][] reelRowsContributing = winningReelRowStrings.Select(tags =>
                tags.Split(new char[] { ',' })
                    .Select(s => int.Parse(s))
                    .ToArray()
            ).ToArray();
            #endregion

            effectsList = new List<GameObject>();

            float currentTime = 0.0f;
            float targetTime = 0.0f;
            string soundName = string.Empty;

            // With no qualifying payline, or with no payline metadata, nothing is shown and
            // CleanUp is not called.
            if ((reelRowsContributing.Length > 0) && !skipPressed)
            {
                #region Celebration
                //Load and show celebration
                yield return GameObjectUtilities.BuildAndAnchorGameObject(
                    CelebrationBundleName,
                    CelebrationPathName,
                    (returnValue) =>
                    {
                        // Only a successfully built celebration is tracked for cleanup.
                        if (returnValue != null)
                        {
                            GameObject fxHolder = returnValue;
                            effectsList.Add(fxHolder);
                        }
                    },
                    NinePointAnchor.Location.MiddleCenter,
                    Vector3.zero,
                    GameObjectUtilities.LAYER.Middle);

                FadeMusic(MinimumMusicVolume);
                // The int overload of UnityEngine.Random.Range excludes its upper bound, so any
                // listed sound can be picked; CelebrationSoundNames must not be empty, or the
                // indexing throws.
                int index = UnityEngine.Random.Range(0, CelebrationSoundNames.Count);
                soundName = CelebrationSoundNames[index];
                PlaySoundEffect(soundName);
                currentTime = Time.time;
                targetTime = currentTime + CelebrationEffectDuration;

                // Waits frame by frame on Time.time until CelebrationEffectDuration passes or a
                // skip arrives.
                while ((currentTime < targetTime) && !skipPressed)
                {
                    yield return null;
                    currentTime = Time.time;
                }
                #endregion

                #region Symbol Effect
                foreach (int[] reelRowContributing in reelRowsContributing)
                {
                    // Entries with fewer than two values are skipped.
                    if (reelRowContributing.Length >= 2)
                    {
                        ASlotReelStrategy slotReel = SlotReelStrategies[reelRowContributing[0]];
                        ASlotSymbolStrategy slotSymbol = slotReel.GetSlotSymbol(reelRowContributing[1]);
                        GameObject slotSymbolObject = slotSymbol.SlotSymbolObject;
                        // Looks for a child named SymbolEffectName (default "FiveOfAKind"); a
                        // symbol without that child gets no effect.
                        Transform symbolEffectTransform = slotSymbolObject.transform.Find(SymbolEffectName);

                        if (symbolEffectTransform != null)
                        {
                            GameObject symbolEffectObject = symbolEffectTransform.gameObject;
                            symbolEffectObject.SetActive(true);
                            effectsList.Add(symbolEffectObject);
                        }
                    }
                }

                PlaySoundEffect(SymbolSoundName);

                currentTime = Time.time;
                targetTime = currentTime + SymbolEffectDuration;

                // Same frame-by-frame wait, this time for SymbolEffectDuration.
                while ((currentTime < targetTime) && !skipPressed)
                {
                    yield return null;
                    currentTime = Time.time;
                }
                #endregion

                // When a skip ended the waits early, cleanup runs a second time here; that pass
                // finds an empty effect list and repeats the sound stop and music fade.
                CleanUp();
            }
        }

        public override void CleanUp()
        {
            foreach(GameObject celebrationFX in effectsList)
            {
                // Deactivates rather than destroys, so the celebration instance remains in the
                // scene, hidden.
                celebrationFX.SetActive(false);
            }

            effectsList = new List<GameObject>();

            #region Audio CleanUp
            StopLastSoundEffect();

            //Return music to full volume
            float musicVolume = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0.0f); //hard coded value 
            FadeMusic(musicVolume);
            #endregion
        }
    }
}
