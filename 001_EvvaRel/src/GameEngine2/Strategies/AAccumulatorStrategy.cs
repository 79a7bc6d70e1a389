/*
 * Abstract base for accumulator view strategies. It holds settable configuration: a bundle, asset
 * paths, a sound, a color, open and closed offsets and scales, a fill rate, a total, a transition
 * time and an anchor strategy. Subclasses supply four coroutine steps. Every property is virtual,
 * so subclasses can override it.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using UnityEngine;
using UnityEngine.UI;

namespace GameEngine2.Strategies
{
	public abstract class AAccumulatorStrategy : AViewStrategy
	{
		public virtual string BundleName { get; set; }
		public virtual string HideBarSoundName { get; set; }
		public virtual string AccumulatorAssetPath { get; set; }
		public virtual string AccumulatorIconPath { get; set; }
		public virtual string AccumulatorEffectPath { get; set; }
		public virtual Color AccumulatorColor { get; set; }
		public virtual Vector3 OpenMeterPositionOffset { get; set; }
		public virtual Vector3 ClosedMeterPositionOffset { get; set; }
		public virtual Vector3 OpenDescriptionTextPositionOffset { get; set; }
		public virtual Vector3 ClosedDescriptionTextPositionOffset { get; set; }
		public virtual Vector3 ClosedBarScale { get; set; }
		public virtual Vector3 ClosedBarFillScale { get; set; }
		public virtual Vector3 ClosedBarCountFillScale { get; set; }
		public virtual Vector3 ClosedBarShadowScale { get; set; }
		public virtual Vector3 AccumulationIconOffSet { get; set; }
		public virtual float MeterFillRate { get; set; }
		public virtual int AccumulationTotal { get; set; }
		public virtual float TransitionTime { get; set; }
		public virtual AttachToAnchorStrategy AttachToAnchorStrategy { get; set; }
		
		/// <summary>
		/// Each step returns an IEnumerator, so callers run it as a coroutine and can yield until
		/// it finishes.
		/// </summary>
		public abstract IEnumerator Init();
		public abstract IEnumerator Accumulate();
		public abstract IEnumerator CloseTray();
		public abstract IEnumerator Clear();
		
		protected AAccumulatorStrategy()
		{
		}
	}
}
