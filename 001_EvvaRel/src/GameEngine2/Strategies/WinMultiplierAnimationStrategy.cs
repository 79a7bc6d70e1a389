/*
 * Declares the base for views that play a win-multiplier animation, and one version that chooses
 * the animation from the current WinMultiplier value. The base supplies Init and Play coroutines
 * that do nothing. The concrete class looks the multiplier up in WinMultiplierThresholds and plays
 * the entry at the same position in AnimationNames. It remembers which index it played last, so
 * calling Play again with the same or an unlisted multiplier starts nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
	#region Strategy

	public abstract class AWinMulitplierAnimationStrategy : AViewStrategy
	{
		#region Construction

		protected AWinMulitplierAnimationStrategy () : base () { }

		#endregion
		#region Properties

		public virtual AAnimationControllerStrategy AnimationController { get; set; }
		public virtual List<string> AnimationNames { get; set; }
		public virtual List<int> WinMultiplierThresholds { get; set; }

		#endregion
		#region API

		public virtual IEnumerator Init() { yield break; }
		public virtual IEnumerator Play() { yield break; }

		#endregion
	}
	
	public class WinMultiplierAnimationStrategy : AWinMulitplierAnimationStrategy
	{
		#region Construction
		
		public WinMultiplierAnimationStrategy()
			: base()
		{ }
		
		#endregion
		#region API

		public override IEnumerator Init()
		{
			if(AnimationController == null)
			{
				Trace.TraceError("[Init] AnimationController has no reference.");
				yield break;				
			}
			
			// Waits until the animation controller has finished its own initialisation.
			yield return StartCoroutine(AnimationController.Init());
		}

		#endregion
		#region Data

		protected AAnimationControllerStrategy		animationController;
		/// <summary>
		/// Starts at -1, so the first multiplier that matches a threshold always plays, even when
		/// it matches index 0.
		/// </summary>
		protected int							currentAnimationIndex = -1;
		protected List<string>					animationNames = new List<string>();
		protected List<int>						winMultiplierThresholds = new List<int>();
		#endregion
		#region Properties

		public override AAnimationControllerStrategy AnimationController		{ get { return animationController; }		set { animationController = value; } }
		public override List<string> AnimationNames 							{ get { return animationNames; }			set { animationNames = value; } }
		public override List<int> WinMultiplierThresholds						{ get { return winMultiplierThresholds; }	set { winMultiplierThresholds = value; } }

		#endregion
		#region IWinMultiplierAnimationStrategy

		// Plays the animation whose threshold equals the current win multiplier,
		// if it differs from the one played last.
		public override IEnumerator Play()
		{
			if(AnimationController == null)
			{
				Trace.TraceError("[Play] AnimationController has no reference.");
				yield break;
			}
			
			// A stored multiplier of 0 is read as 1 and written back, so other readers of the
			// model also see 1.
			int winMultiplier = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement("WinMultiplier", 0);
			if ( winMultiplier == 0 )
			{
				winMultiplier++;
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("WinMultiplier", winMultiplier);
			}
			
			// A multiplier that matches no threshold keeps the current index, so nothing new
			// plays. For example, with thresholds {1, 2, 5} and names {a, b, c}, a multiplier of 2
			// plays b, and a following 3 or 2 plays nothing.
			int newAnimationIndex = currentAnimationIndex;
			if (WinMultiplierThresholds.Contains(winMultiplier))
			{
				newAnimationIndex = WinMultiplierThresholds.IndexOf(winMultiplier);
			}
			
			// The count check stops an index from being used when AnimationNames is shorter than
			// WinMultiplierThresholds.
			if (newAnimationIndex != currentAnimationIndex && AnimationNames.Count > newAnimationIndex)
			{
				currentAnimationIndex = newAnimationIndex;
				string[] parameters = new string[1];
				parameters[0] = AnimationNames[currentAnimationIndex];
				yield return StartCoroutine(AnimationController.Play(parameters));
			}
		}

		#endregion
	}
		
	#endregion
}
