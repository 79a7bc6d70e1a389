/*
 * Plays a temporary highlight effect on a reel. HighlightReel checks that every outcome-row symbol
 * is in SymbolNames, unless the first name is the wildcard AllSymbolsName. It then starts
 * coCreateHighlightEffect without waiting for it. That coroutine dispatches a sound event if a
 * sound name is set and builds the effect from the bundle and path at the reel's CenterPosition.
 * It then waits HighlightDisplayDelay seconds and destroys the object it built.
 */
using UnityEngine;
using System.Collections;
using static GameEngine2.GameEvents;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public class SlotReelHighlightStrategy : ASlotReelHighlightStrategy
	{
		protected string highlightSoundName = null;
		
		/// <summary>
		/// If the first entry of SymbolNames equals this value, every outcome symbol passes the
		/// check in HighlightReel.
		/// </summary>
		public string AllSymbolsName = "All";
		
		protected List<string> symbolNames = new List<string>();

        protected string highlightBundleName = "main";
        protected string highlightPathName = string.Empty;

		/// <summary>
		/// Lifetime of the effect in seconds before it is destroyed.
		/// </summary>
		protected float highlightDisplayDelay = 1.0f;
		
		protected IEnumerator coCreateHighlightEffect(ASlotReelStrategy slotReel)
        {
			// Only a null name skips the sound event. An empty string still dispatches one.
			if (HighlightSoundName != null)
			{
		        SoundEventData eventData = new SoundEventData();
		        eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
		        eventData.SoundName = HighlightSoundName;
		        GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			}
			// Built asynchronously; createdObject is set only if creation succeeds.
			GameObject createdObject = null;
			// The callback keeps the built object only when it is not null, so a failed build
			// leaves nothing to destroy later.
			yield return GameObjectUtilities.BuildGameObject(HighlightBundleName, HighlightPathName, delegate(GameObject returnValue) {
					if (returnValue != null) 
					{
						createdObject = returnValue;
					}}, 
					null, 
					slotReel.CenterPosition, 
					GameObjectUtilities.LAYER.noChange);
			
            // The effect lives for this many seconds and is then destroyed; each run destroys the
            // object it created, also when a second highlight started before that.
            yield return new WaitForSeconds(this.HighlightDisplayDelay);
            if (createdObject != null)
            {
                GameObject.Destroy(createdObject);
            }
        }

        public override List<string> SymbolNames
        {
            get { return symbolNames;}
            set { symbolNames = value; }
        }

        public override string HighlightBundleName
        {
            get { return highlightBundleName;}
            set { highlightBundleName = value; }
        }

        public override string HighlightPathName
        {
            get { return highlightPathName;}
            set { highlightPathName = value; }
        }

		public override string HighlightSoundName
		{
			get { return highlightSoundName; }
			set { highlightSoundName = value; }
		}

		public override float HighlightDisplayDelay
		{
			get { return highlightDisplayDelay;}
			set { highlightDisplayDelay = value; }
		}

        public override void HighlightReel(ASlotReelStrategy slotReel)
        {
			int i = 0;
            // The range covers exactly the outcome rows. With BeforeOutcomeSymbolsCount 1 and
            // three outcome entries, it checks indices 1, 2 and 3.
            for (i = slotReel.BeforeOutcomeSymbolsCount; i < slotReel.BeforeOutcomeSymbolsCount + slotReel.ReelBySymbolIndex.Length; i++)
            {
                ASlotSymbolStrategy slotSymbolStrategy = slotReel.SlotSymbolStrategies[i];
				// The first outcome symbol that fails ends the method with no effect. Example:
				// names [Wild] with outcomes Wild, Wild, Bar stops at Bar.
				if (!SymbolNames.Contains(slotSymbolStrategy.CurrentSymbolName) && SymbolNames[0] != AllSymbolsName)
				{
					return;
				}
			}

			// Started without waiting, so HighlightReel returns at once and the effect cleans
			// itself up later.
			StartCoroutine(coCreateHighlightEffect(slotReel));
        }
	}
}
