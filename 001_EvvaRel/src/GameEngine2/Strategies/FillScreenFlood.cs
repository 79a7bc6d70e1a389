/*
 * Grows the children of each scale-asset root from a near-zero scale to their original size, and
 * later shrinks them to zero, using GoKit tweens. Init must run before Show: it captures each
 * child's scale and builds paused tweens that Show plays, while Hide builds its own shrink tweens.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class FillScreenFlood : AFillScreen
	{
		protected List<GameObject> scaleAssets;

		protected float showDuration = 0.4f;

		protected float hideDuration = 0.25f;

		/// <summary>
		/// When false, the show tweens survive completion and Hide rewinds them so a later Show can
		/// play them again.
		/// </summary>
		protected bool autoRemoveOnComplete = true;

		public List<GoTween> CreatedTweens = new List<GoTween>();

		public FillScreenFlood()
			: base()
		{

		}

		public override IEnumerator Init()
		{
			Transform child = null;
			foreach (GameObject scaleAssetRoot in this.ScaleAssets)
			{
				for (int i = 0; i < scaleAssetRoot.transform.childCount; i++)
				{
					child = scaleAssetRoot.transform.GetChild(i);
					if (child == null)
					{
						continue;
					}
					//these children heights should be 0 at this point
					Vector3 originalScale = child.localScale;
					//include a small height so it won't be 0 since GoTween doesn't register tweening to 0
					child.localScale = Vector3.one * 0.01f;
					child.gameObject.SetActive(true);
					// The tween is created paused and collected for Show; calling Init again
					// appends another set.
					GoTween tween = child.transform.scaleTo(this.ShowDuration, originalScale, true);
					tween.autoRemoveOnComplete = this.AutoRemoveOnComplete;
					tween.easeType = GoEaseType.BackOut;
					tween.pause();
					CreatedTweens.Add(tween);
				}
			}
			yield return null;
		}

		public override float ShowDuration
		{ 
			get 
			{
				return this.showDuration;
			}
			set
			{
				this.showDuration = value;
			}
		}

		public override float HideDuration
		{
			get
			{
				return this.hideDuration;
			}
			set
			{
				this.hideDuration = value;
			}
		}

		public override List<GameObject> ScaleAssets
		{
			get
			{
				return this.scaleAssets;
			}
			set
			{
				this.scaleAssets = value;
			}
		}


		public bool AutoRemoveOnComplete
		{
			get
			{
				return this.autoRemoveOnComplete;
			}
			set
			{
				this.autoRemoveOnComplete = value;
			}
		}


		public override IEnumerator Show()
		{
			int i = 0;
			foreach (GoTween tween in CreatedTweens)
			{
				i++;

				// i starts at 1, so a short random wait precedes the 2nd, 4th and other
				// even-numbered tweens, staggering their starts.
				if (i % 2 == 0)
				{
					float randomWaitTime = UnityEngine.Random.Range(0f, 2e-09f);
					yield return new WaitForSeconds(randomWaitTime);
				}

				tween.playForward();
			}

			// Waiting one show duration after the last tween starts makes the coroutine end as
			// that tween finishes.
			yield return new WaitForSeconds(this.ShowDuration);
		}

		public override IEnumerator Hide()
		{
			foreach (GameObject scaleAssetRoot in this.ScaleAssets)
			{
				for (int i = 0; i < scaleAssetRoot.transform.childCount; i++)
				{
					Transform child = scaleAssetRoot.transform.GetChild(i);

					// Here i is the zero-based child index within each root, so the wait precedes
					// children 0, 2, 4 of every root.
					if (i % 2 == 0)
					{
						float randomWaitTime = UnityEngine.Random.Range(0f, 2e-09f);
						yield return new WaitForSeconds(randomWaitTime);
					}

					// Shrink tweens start from the current scale and are not added to
					// CreatedTweens.
					GoTween tween = child.transform.scaleTo(this.HideDuration, Vector3.zero);
					tween.easeType = GoEaseType.BackIn;
				}
			}
			yield return new WaitForSeconds(this.HideDuration);

			if (!this.AutoRemoveOnComplete)
			{
				this.CreatedTweens.ForEach(delegate (GoTween tween) { tween.rewind(); });
			}
		}
	}
}
