/*
 * Abstract contract for revealing remapped symbols. Implementations show them on the reels or on
 * an overlay as coroutines, then either move overlay symbols onto the reels or clear the overlay.
 * The reel set, overlay controller, outcome provider and both delays are settable inputs.
 */
using System.Collections;

namespace GameEngine2.Strategies
{
	public abstract class ARevealRemappedSymbolsStrategy : AViewStrategy
	{
		protected ARevealRemappedSymbolsStrategy()
		{
		}
		
		public virtual AReelSetStrategy ReelSet
		{
			get;
			set;
		}
		
		public virtual OverlayControllerStrategy OverlayController
		{
			get;
			set;
		}
		
		public virtual IGetSymbolSpinOutcome SymbolSpinOutcomeProvider
		{
			get;
			set;
		}
		
		public virtual float ShowOnReelsDelayTime
		{
			get;
			set;
		}
		
		public virtual float ShowOnOverlayDelayTime
		{
			get;
			set;
		}
		
		public abstract IEnumerator ShowOnReels();
		
		public abstract IEnumerator ShowOnOverlay();
		
		public abstract void TransferOverlaySymbolToReels();
		
		public abstract void ClearOverlay();
	}
}
