/*
 * Shows the Golden Goose egg accumulator as text and rolls it up toward the newest value.
 * StartRollup restarts DoStartRollup. That coroutine waits for the delay, reads the target from
 * the Accum of the last completed player pick, and steps currentValue toward it frame by frame.
 * Each step goes through SetValue, which formats the number and passes it to
 * DoSetTextDisplayString. SetTargetValue jumps straight to the target without animating.
 * currentValue is kept between rollups, so each rollup starts where the previous one ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using UnityEngine;

using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public abstract class AGooseEggGameModelTextStrategy : DynamicTextStrategy
	{
		public abstract IEnumerator StartRollup (string[] stringParams);
		public abstract IEnumerator SetTargetValue ();
	}

	public class GooseEggGameModelTextStrategy : AGooseEggGameModelTextStrategy
	{
		public string FormatStringMinK { get; set; }

		public string FormatStringMinM { get; set; }
		
		protected bool concatValueDisplay;
		public virtual bool ConcatValueDisplay { get { return concatValueDisplay; } set { concatValueDisplay = value; } }

		protected bool punctuateOnConcat;
		public virtual bool PunctuateOnConcat { get { return punctuateOnConcat; } set { punctuateOnConcat = value; } }

		protected IGE2PickGameHelperWritableModel writableModelHelper;
		protected IGE2PickGameHelperWritableModel WritableModelHelper { get { return writableModelHelper; } set { writableModelHelper = value; } }
		
		protected long currentValue = 0L;
		protected long targetValue = 0L;
		protected string[] valueParameters = new string[1];

		protected override void DoInit ()
		{
			base.DoInit ();

			WritableModelHelper = new GE2PickGameHelperWritableModel();

			currentValue = 0L;
			targetValue = 0L;
		}

		protected virtual void SetValue (long value)
		{
			// Zero or negative values display as an empty string.
			if (value > 0L)
			{
				if (ConcatValueDisplay)
				{
					valueParameters[0] = NumberFormatter.FormatNumber(value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				}
				else
				{
					valueParameters[0] = value.ToString();
				}
			}
			else
			{
				valueParameters[0] = string.Empty;
			}
			
			DoSetTextDisplayString (valueParameters);
		}

		protected virtual IEnumerator DoStartRollup (string[] rollupParameters)
		{
			float rollupTime = 1.0f;
			float delayTime = 0.0f;
			GetRollupParameters (rollupParameters, out rollupTime, out delayTime);
			
			SetValue (currentValue);
			yield return new WaitForSeconds (delayTime);
			
			UpdateTargetValue ();
			// UpdateTargetValue has just displayed the target, so the current value is shown again
			// before the animation starts.
			SetValue (currentValue);
			if (rollupTime <= 0.0f)
			{
				SetValue (targetValue);
			}
			else
			{
				long startingValue = currentValue;
				float timer = 0.0f;
				while (timer < rollupTime)
				{
					float progress = timer / rollupTime;
					// Example: start 100, target 600 and rollupTime 2 s. At timer 0.5 s the
					// progress is 0.25, so the text shows 225.
					currentValue = (long)Mathf.Lerp(startingValue, targetValue, progress);
					SetValue (currentValue);
					
					yield return null;
					timer += Time.deltaTime;
				}
				// The loop exits before progress reaches 1, so the exact target is set here.
				currentValue = targetValue;
				SetValue (currentValue);
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Parameter 0 is the rollup duration and parameter 1 the delay, both in seconds and parsed
		/// with the invariant culture, so "1.5" reads the same in every locale. Missing values
		/// become 0, which makes the rollup instant.
		/// </summary>
		protected virtual void GetRollupParameters (string[] rollupParameters, out float rollupTime, out float delayTime)
		{
			rollupTime = 0.0f;
			delayTime = 0.0f;
			if ((rollupParameters != null) && (rollupParameters.Length > 0))
			{
				rollupTime = Convert.ToSingle(rollupParameters[0], CultureInfo.InvariantCulture);
			}
			if ((rollupParameters != null) && (rollupParameters.Length > 1))
			{
				delayTime = Convert.ToSingle(rollupParameters[1], CultureInfo.InvariantCulture);
			}
		}

		protected virtual void UpdateTargetValue()
		{
			GoosePickGameModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GoosePickGameModelStrategy>(string.Empty, string.Empty, true);
			if ((model != null) && (WritableModelHelper != null))
			{
				int roundIndex = WritableModelHelper.GetCurrentRound();
				int picksComplete = WritableModelHelper.GetPicksComplete(roundIndex);
				
				// Example: 3 picks complete reads PlayerPicks[2].Accum. Zero picks, or a count
				// beyond PlayerPicks, gives a target of 0. PostStopPicks are never read. The
				// selected pick's Accum must have a value.
				int playerPicksIndex = picksComplete - 1;
				if ((playerPicksIndex >= 0) && (playerPicksIndex < model.PlayerPicks.Length))
				{
					targetValue = model.PlayerPicks[playerPicksIndex].Accum.Value;
				}
				else
				{
					targetValue = 0L;
				}
				
				SetValue (targetValue);
			}
			else
			{
				Trace.TraceError ("GooseEggGameModelTextStrategy.UpdateTargetValue, Model error.");
			}
		}

		public override IEnumerator SetTargetValue ()
		{
			UpdateTargetValue();
			// Syncing currentValue makes the next rollup start from the target rather than animate
			// up to it again.
			currentValue = targetValue;
			yield return null;
		}

		public override IEnumerator StartRollup(string[] rollupParameters)
		{
			// Unity stops a coroutine by name only if it was started by that name, so both calls
			// use the string form.
			StopCoroutine("DoStartRollup");
			StartCoroutine("DoStartRollup", rollupParameters);
			
			yield return null;
		}
	}
}
