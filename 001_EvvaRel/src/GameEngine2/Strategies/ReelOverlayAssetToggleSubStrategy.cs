/*
 * Shows and hides overlay game objects for the reels named by a reel column lock model. Init
 * switches every object in OverlayAssets off. Run switches on the object for each overlay reel and
 * fires the matching sound, Resolve repeats Run, and Hide switches those objects off again using
 * the model that Run stored. The object index is the reel index unless AssetEvaluationType is
 * "ReelMultiplier", in which case the model maps it; the same index also selects the sound name.
 */
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;
using UnityEngine;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    public class ReelOverlayAssetToggleSubStrategy : AReelOverlaySubStrategy
    {
        protected List<string> soundEventNameList;
        protected string assetEvaluationType = "ReelOverlay";
        public ReelOverlayAssetToggleSubStrategy()
        {
            
        }
        public override IEnumerator Init(ReelColumnLockModelStrategy model)
        {
            yield return StartCoroutine(ToggleGameObjectAssetState(OverlayAssets, false));
        }

        protected IEnumerator ToggleGameObjectListAssetAtIndex(AGameObjectListStrategy gameObjectList, int index, bool active)
        {
            if (gameObjectList == null)
            {
                yield break;;
            }
            // The flag is lowercased because bool.ToString gives "True" or "False"; the index
            // fills both of the following slots.
            string[] arg = new string[] {
                active.ToString().ToLower(),
                index.ToString(), index.ToString(),
            };
            yield return StartCoroutine(gameObjectList.SetActive(arg));
        }

        protected IEnumerator ToggleGameObjectAssetState(AGameObjectListStrategy gameObjectList, bool active)
        {
            if (gameObjectList == null)
            {
                yield break;
            }
            
            // Sets each object directly rather than through the list's SetActive, then waits one
            // frame.
            foreach (GameObject o in gameObjectList.GameObjects)
            {
                o.SetActive(active);
            }
            yield return null;
        }

        protected int GetGameObjectIndex(ReelColumnLockModelStrategy model, int reelIndex)
        {
            int gameObjectIndex = reelIndex;
            // The match is case-sensitive; any other value, including the default "ReelOverlay",
            // keeps the reel index unchanged.
            if (AssetEvaluationType.CompareTo("ReelMultiplier") == 0)
            {
                gameObjectIndex = model.GetOverlayReelIndexMultiplier(reelIndex, 0);
            }
            return gameObjectIndex;
        }

#region AUDIO_HACK
        protected void TriggerSoundNameWithIndex(int index)
        {
            // A missing list or an index past its end plays nothing, so sounds may be configured
            // for only the first few objects.
            if (SoundEventNameList == null || SoundEventNameList.Count <= index)
            {
                return;
            }
            SoundEventData data = new SoundEventData();
            data.SoundName = SoundEventNameList[index];
            data.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
            GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, data);
        }
#endregion

        public string AssetEvaluationType
        {
            get
            {
                return assetEvaluationType;
            }
            set
            {
                assetEvaluationType = value;
            }
        }

        public List<string> SoundEventNameList
        {
            get
            {
                return soundEventNameList;
            }
            set
            {
                soundEventNameList = value;
            }
        }

        public AGameObjectListStrategy OverlayAssets { get; set; }
        public override IEnumerator Run(ReelColumnLockModelStrategy model)
        {
            if (model == null)
            {
                yield break;
            }

            // Stored before any toggling so that Hide can turn off the same objects later, even if
            // this coroutine is stopped part way.
            PreviousReelLockModel = model;
            List<int> reelIndiciesWithOverlay = model.GetOverlayReels();
            foreach (int index in reelIndiciesWithOverlay)
            {
                int gameObjectIndex = GetGameObjectIndex(model, index);
                yield return StartCoroutine(ToggleGameObjectListAssetAtIndex(OverlayAssets, gameObjectIndex, true));
                // The sound fires after its object is switched on, once per overlay reel; Hide
                // plays no sound.
                TriggerSoundNameWithIndex(gameObjectIndex);                
            }
        }

        public override IEnumerator Resolve(ReelColumnLockModelStrategy model)
        {
            // Runs the activation again with the resolve model, which also replaces the stored
            // model that Hide uses.
            yield return StartCoroutine(Run(model));
        }

        public override IEnumerator Hide()
        {
            // There is nothing to hide if Run has not stored a model.
            if (PreviousReelLockModel == null)
            {
                yield break;
            }
            
            List<int> reelIndiciesWithOverlay = PreviousReelLockModel.GetOverlayReels();
            
            foreach (int index in reelIndiciesWithOverlay)
            {
                int gameObjectIndex = GetGameObjectIndex(PreviousReelLockModel, index);
                yield return StartCoroutine(ToggleGameObjectListAssetAtIndex(OverlayAssets, gameObjectIndex, false));                
            }
        }
    }
}
