/*
 * Animates a column lock across games. When a lock group's first reel stops, an inactive moving
 * overlay is built at that reel and a static overlay is placed on it. The moving overlay then
 * tweens to each succeeding reel, where another static overlay is built and an audio cue plays.
 * SetEffectPathIndex chooses, from the reel's stacked symbol, which effect paths and audio list
 * are used, so it must run before the overlays are built. Overlays are destroyed on Init and at
 * spin start, and hidden at spin stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    public class ReelsLockedAnimationStrategy : AMultiSlotsReelsLockedStrategy
    {
        protected AGameObjectListStrategy reelLockOverlayList;
        /// <summary>
        /// Moving overlays keyed by the reel index they started from.
        /// </summary>
        protected Dictionary<int, GameObject> dyanmicReelOverlays = new Dictionary<int, GameObject>();
        protected float tweenObjectDuration = .2f;
        protected float beginTweenDelay = .1f;
        protected float staticOverlayDisplayDelay = .2f;
        protected float initialTweenDelay = .4f;
        protected float tweenObjectZDepth = 500f;
        protected List<ASlotReelStrategy> slotReelStrategies;
        protected string bundleName = string.Empty;
        /// <summary>
        /// Only child renderers whose object name contains this text get the lock sprite; by
        /// default "WILD".
        /// </summary>
        protected string dynamicSpriteNameExtention = "WILD";
        protected List<string> stackedSymbolNameToIndex = new List<string>();
        /// <summary>
        /// Shared by both overlay builders and the audio lookup; it is set per lock by
        /// SetEffectPathIndex.
        /// </summary>
        protected int effectPathIndex;
        protected List<string> staticReelEffectPaths = new List<string>();
        protected List<string> dynamicReelEffectPaths = new List<string>();
        protected List<string> effectIndexToReelSetAudioCue = new List<string>();
        /// <summary>
        /// Key is the effect index, value the audio cues for that effect, one per playfield.
        /// </summary>
        protected Dictionary<int, List<string>> symbolIndexToEffectsAudioMap = new Dictionary<int, List<string>>();
        protected List<GameObject> staticReelOverlays = new List<GameObject>();

        public ReelsLockedAnimationStrategy()
        {
        }

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies)
        {
            // Stores the reel list used to find reels by index for positions, parents and symbol
            // names.
            this.slotReelStrategies = slotReelStrategies;
            CreateEffectsAudioMap();
            DestroyOverlayObjects();
            yield return null;
        }

        protected void HideOverlayObjects()
        {
            foreach (KeyValuePair<int, GameObject> kvp in dyanmicReelOverlays)
            {
                kvp.Value.SetActive(false);
            }
            foreach (GameObject reelOverlay in staticReelOverlays)
            {
                reelOverlay.SetActive(false);
            }
        }

        protected void DestroyOverlayObjects()
        {
            foreach (KeyValuePair<int, GameObject> kvp in dyanmicReelOverlays)
            {
                Destroy(kvp.Value);
            }
            foreach (GameObject reelOverlay in staticReelOverlays)
            {
                Destroy(reelOverlay);
            }
            dyanmicReelOverlays.Clear();
            staticReelOverlays.Clear();
        }

        /// <summary>
        /// Builds a static overlay only if a reel with this index exists. It is parented to this
        /// reel's entry in ReelLockOverlayList, which is read by reel index, and takes that entry's
        /// layer. The overlay is kept in staticReelOverlays.
        /// </summary>
        protected IEnumerator CreateStaticReelOverlay(int reelIndex, Sprite sprite)
        {
            foreach (ASlotReelStrategy reel in slotReelStrategies)
            {
                if (reel.ReelIndex == reelIndex)
                {
                    yield return GameEngine2.GameObjectUtilities.BuildGameObject(BundleName, StaticReelEffectPaths[effectPathIndex], 
                        delegate (GameObject obj)
                        {   
                            if (obj != null)
                            {
                                SpriteRenderer[] spriteRenderers = obj.transform.GetComponentsInChildren<SpriteRenderer>();
                                if (spriteRenderers != null)
                                {
                                    foreach (SpriteRenderer sprRenderer in spriteRenderers)
                                    {
                                        // Only do this for dynamic SpriteNames
                                        if (sprRenderer.gameObject.name.Contains(DynamicSpriteNameExtention))
                                        {
                                            sprRenderer.sprite = sprite;
                                        }
                                    }
                                }
                                obj.layer = ReelLockOverlayList.GameObjects[reelIndex].layer;
                                staticReelOverlays.Add(obj);
                            }
                        },
                        ReelLockOverlayList.GameObjects[reelIndex], new Vector3(), GameEngine2.GameObjectUtilities.LAYER.OneAboveStaticText);                  
                    // Stops after the first matching reel, so at most one overlay is built per
                    // call.
                    yield break;
                }
            }
            yield break;
        }

        /// <summary>
        /// Builds the moving overlay under DynamicReelOverlayParent. It stays inactive and is
        /// placed at this reel's target point. If the build callback gets null, nothing is stored,
        /// and OnReelStop checks for that.
        /// </summary>
        protected IEnumerator CreateDynamicReelOverlay(int reelIndex, Sprite sprite)
        {
            yield return GameEngine2.GameObjectUtilities.BuildGameObject(BundleName, DynamicReelEffectPaths[effectPathIndex], 
                delegate (GameObject obj) 
                {   
                    if (obj != null)
                    {
                        SpriteRenderer[] spriteRenderers = obj.transform.GetComponentsInChildren<SpriteRenderer>();
                        if (spriteRenderers != null)
                        {
                            foreach (SpriteRenderer sprRenderer in spriteRenderers)
                            {
                                // Only do this for dynamic SpriteNames
                                if (sprRenderer.gameObject.name.Contains(DynamicSpriteNameExtention))
                                {
                                    sprRenderer.sprite = sprite;
                                }
                            }
                        }
                        obj.SetActive(false);
                        obj.transform.position = GetSlotReelTweenToPosition(reelIndex);
                        dyanmicReelOverlays.Add(reelIndex, obj);
                    }
                },
                DynamicReelOverlayParent, new Vector3(), GameEngine2.GameObjectUtilities.LAYER.OneAboveStaticText);
        }

        /// <summary>
        /// The target point takes x from the reel's CenterPosition, y from the world position of
        /// the symbol at slot 2, and z from TweenObjectZDepth. It is Vector3.zero when no reel has
        /// the index.
        /// </summary>
        protected Vector3 GetSlotReelTweenToPosition(int index)
        {
            Vector3 reelPosition = Vector3.zero;
            foreach (ASlotReelStrategy reelStrategy in slotReelStrategies)
            {
                if (reelStrategy.ReelIndex == index)
                {
                    ASlotSymbolStrategy symbolStrategy = reelStrategy.GetSlotSymbol(2);
                    Vector3 symbolPosition = symbolStrategy.SlotSymbolObject.transform.position;
                    reelPosition = new Vector3(reelStrategy.CenterPosition.x, symbolPosition.y, TweenObjectZDepth);
                    break;
                }
            }
            return reelPosition;
        }

        protected void CreateEffectsAudioMap()
        {
            for (int i = 0; i < EffectIndexToReelSetAudioCue.Count; ++i)
            {
                // Each entry is comma-separated, and an empty part keeps its slot. Example: "a,,b"
                // gives cues for playfields 0 and 2; playfield 1 stays silent.
                List<string> audioList = new List<string>(EffectIndexToReelSetAudioCue[i].Split(','));
                symbolIndexToEffectsAudioMap.Add(i, audioList);
            }
        }

        /// <summary>
        /// Uses the symbol at slot 1 of the reel. The first StackedSymbolNameToIndex entry
        /// contained in its name picks the index. Example: entries ["H1","M2"] and symbol "M2_S"
        /// give 1. If nothing matches, the index stays 0.
        /// </summary>
        protected void SetEffectPathIndex(int reelIndex)
        {
            effectPathIndex = 0;
            foreach (ASlotReelStrategy reel in slotReelStrategies)
            {
                if (reel.ReelIndex == reelIndex)
                {
                    for (int i = 0; i < StackedSymbolNameToIndex.Count; ++i)
                    {
                        if (reel.SlotSymbolStrategies[1].CurrentSymbolName.Contains(StackedSymbolNameToIndex[i]))
                        {
                            effectPathIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index is a playfield index. A playfield past the end of the list, or an empty cue,
        /// plays nothing.
        /// </summary>
        protected void PlayAudioCueBasedOnIndex(int index)
        {
            // Play Audio
            List<string> audioList = symbolIndexToEffectsAudioMap[effectPathIndex];
            if (audioList.Count > index)
            {
                string audioName = audioList[index];
                if (audioName != string.Empty)
                {
                    SoundEventData soundData = new SoundEventData();
                    soundData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                    soundData.SoundName = audioName;            
                    GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundData);
                }
            }
        }

        /// <summary>
        /// Audio cues need MultiSlotsReelSetUtilityStrategy for the playfield index; without it
        /// no cue plays.
        /// </summary>
        private void PlayAudioCueForReel(int reelIndex)
        {
            if (this.MultiSlotsReelSetUtilityStrategy != null)
            {
                PlayAudioCueBasedOnIndex(this.MultiSlotsReelSetUtilityStrategy.GetPlayfieldIndexFromReelIndex(reelIndex));
            }
        }

        public AGameObjectListStrategy ReelLockOverlayList
        {
            get
            {
                return reelLockOverlayList;
            }
            set
            {
                reelLockOverlayList = value;
            }
        }
            
        public float TweenObjectDuration
        {
            get
            {
                return tweenObjectDuration;
            }
            set
            {
                tweenObjectDuration = value;
            }
        }

        public float BeginTweenDelay
        {
            get
            {
                return beginTweenDelay;
            }
            set
            {
                beginTweenDelay = value;
            }
        }

        public float StaticOverlayDisplayDelay
        {
            get
            {
                return staticOverlayDisplayDelay;
            }
            set
            {
                staticOverlayDisplayDelay = value;
            }
        }

        public float InitialTweenDelay
        {
            get
            {
                return initialTweenDelay;
            }
            set
            {
                initialTweenDelay = value;
            }
        }

        public float TweenObjectZDepth
        {
            get
            {
                return tweenObjectZDepth;
            }
            set
            {
                tweenObjectZDepth = value;
            }
        }

        public string BundleName
        {
            get
            {
                return bundleName;
            }
            set
            {
                bundleName = value;
            }
        }

        public string DynamicSpriteNameExtention
        {
            get
            {
                return dynamicSpriteNameExtention;
            }
            set
            {
                dynamicSpriteNameExtention = value;
            }
        }

        public List<string> StackedSymbolNameToIndex
        {
            get
            {
                return stackedSymbolNameToIndex;
            }
            set
            {
                stackedSymbolNameToIndex = value;
            }
        }

        public List<string> StaticReelEffectPaths
        {
            get
            {
                return staticReelEffectPaths;
            }
            set
            {
                staticReelEffectPaths = value;
            }
        }

        public List<string> DynamicReelEffectPaths
        {
            get
            {
                return dynamicReelEffectPaths;
            }
            set
            {
                dynamicReelEffectPaths = value;
            }
        }

        public List<string> EffectIndexToReelSetAudioCue
        {
            get
            {
                return effectIndexToReelSetAudioCue;
            }
            set
            {
                effectIndexToReelSetAudioCue = value;
            }
        }

        public GameObject DynamicReelOverlayParent
        {
            get;
            set;
        }
            
        public AMultiSlotsReelSetUtilityStrategy MultiSlotsReelSetUtilityStrategy
        {
            get;
            set;
        }

        public override IEnumerator OnStartSpin()
        {
            // Destroyed rather than hidden, so each spin builds overlays again.
            DestroyOverlayObjects(); // Overlay objects must not be shown while spinning
            yield return null;
        }

        public override IEnumerator OnStopSpin()
        {
            // Only hidden here; destruction waits for the next spin start or Init.
            HideOverlayObjects();
            yield return null;
        }

        public override IEnumerator OnReelStop(int reelIndex, List<int> succeedingIndices, Sprite sprite)
        {
            if (this.MultiSlotsReelSetUtilityStrategy != null)
            {
                int totalReelsPerGame = this.MultiSlotsReelSetUtilityStrategy.TotalReelsPerReelSet();
                // Reels in the last reel set start no animation. Example: 20 reels with 5 per set
                // skip reels 15 to 19.
                if (reelIndex >= (slotReelStrategies.Count - totalReelsPerGame))
                {
                    yield break;
                }
            }
            
            SetEffectPathIndex(reelIndex);
            yield return StartCoroutine(CreateDynamicReelOverlay(reelIndex, sprite));
            if (!dyanmicReelOverlays.ContainsKey(reelIndex))
            {
                yield break; // Error case
            }
            GameObject tweenObject = dyanmicReelOverlays[reelIndex];
            // The first static overlay goes on the reel that started the lock, before the moving
            // overlay is shown.
            yield return StartCoroutine(CreateStaticReelOverlay(reelIndex, sprite));

            Vector3 initialPosition = tweenObject.transform.position;
            Vector3 toPosition = initialPosition;
            tweenObject.SetActive(true);
            PlayAudioCueForReel(reelIndex);
            // With the default delays, three succeeding reels take about 0.4 + 3 × (0.2 + 0.2 +
            // 0.1) = 1.9 seconds, plus build time.
            yield return new WaitForSeconds(InitialTweenDelay);

            foreach (int index in succeedingIndices)
            {
                toPosition = GetSlotReelTweenToPosition(index);
                // Moves the overlay over TweenObjectDuration and waits until the move ends before
                // the cue and the static overlay for that reel.
                yield return StartCoroutine(tweenObject.transform.positionTo(TweenObjectDuration, toPosition).waitForCompletion());
                PlayAudioCueForReel(index);
                yield return new WaitForSeconds(StaticOverlayDisplayDelay); // Wait
                yield return StartCoroutine(CreateStaticReelOverlay(index, sprite));
                yield return new WaitForSeconds(BeginTweenDelay);
            }
            // Only the moving overlay is hidden; the static overlays stay visible until the spin
            // stops.
            tweenObject.SetActive(false);
            yield return null;
        }
    }

}
