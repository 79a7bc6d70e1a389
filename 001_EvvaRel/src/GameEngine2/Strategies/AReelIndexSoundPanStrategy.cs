/*
 * Abstract base for a view strategy that pans stereo sound by reel index, with settings for the
 * reel set, the final reel and a reset delay.
 */
using UnityEngine;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public abstract class AReelIndexSoundPanStrategy : AViewStrategy
	{
		public abstract void Init();
		

		public abstract void TurnPanningOn();
		

		public abstract void TurnPanningOff();
		
	
		
		public virtual AReelSetStrategy ReelSetStrategy { get; set; }
		
		
		public virtual int FinalReelIndex { get; set; }
		
		
		public virtual float DelayAfterFinalReelStop { get; set; }
	}
}
