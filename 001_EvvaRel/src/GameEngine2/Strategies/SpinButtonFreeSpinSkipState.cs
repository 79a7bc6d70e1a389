/*
 * Skip state of the spin button that counts the free-spin number up on the button when more free
 * spins are awarded, then goes back to the skip display. IncrementFreeSpinsUsingModelName works
 * out a start and end count from the "FreeSpinsTotal" and "FreeSpinsProcessed" model values and
 * the returnedFreeSpins of named FreeSpinStateModelStrategy models. It then runs the Increment
 * coroutine, which waits, plays a sound for each step, shows each value and finally calls Execute.
 * While a count-up is pending, targetAmount holds its end value, so a press can stop the coroutine
 * and still show the final number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;
using GameEngine2.ModelStrategies;
using System.Linq;

namespace GameEngine2.Strategies
{
	public class SpinButtonFreeSpinSkipState : SpinButtonSkipState
	{
		protected float						startIncrementDelay = 2.0f;
		protected float						incrementDelay = 0.12f;
		protected string						incrementSoundName = "FreeGameCountUp";
		protected float						incrementSoundVolume = 0.25f;
		/// <summary>
		/// Built in Init and rebuilt by the IncrementSoundName and IncrementSoundVolume setters.
		/// The same instance is dispatched for every count-up step.
		/// </summary>
		protected SoundEventData				incrementSoundData;
		protected Coroutine 					incrementCoroutine;
		/// <summary>
		/// Null when no count-up is pending. It is set to the end value when a count-up starts, and
		/// cleared by Execute, by a press, or at the start of the next count-up.
		/// </summary>
		protected int?							targetAmount;
		protected string 						freeSpinTypeText = "FREE";
		protected string						freeSpinSpinText = "SPIN";

		public override void Init(ASpinButtonStrategy spinButtonStrategy)
		{
			base.Init(spinButtonStrategy);
			CreateIncrementSoundEventData();
		}

		protected void CreateIncrementSoundEventData()
		{
			incrementSoundData = new SoundEventData();
			incrementSoundData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			incrementSoundData.Volume = IncrementSoundVolume;
			incrementSoundData.SoundName = IncrementSoundName;
		}

		protected IEnumerator Increment(int start, int end)
		{
			// The whole delay passes before the text moves and counting begins.
			yield return new WaitForSeconds(StartIncrementDelay);
			this.SpinButtonStrategy.SpinButtonComponent.spinText.gameObject.transform.localPosition = new Vector3(-8,15,-2);
            // Both ends are inclusive. For example, start 5 and end 8 show 5, 6, 7 and 8 and play
            // the sound four times.
            for (int i = start; i <= end; i++)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, incrementSoundData);
				SetAmountText(i);
				yield return new WaitForSeconds(IncrementDelay);
			}
            yield return new WaitForSeconds (0.5f);
			this.SpinButtonStrategy.SpinButtonComponent.spinText.gameObject.transform.localPosition = skipTextPosition;
			// Execute puts back the skip display and clears targetAmount, because the count-up has
			// reached it.
			Execute ();
		}

		/// <summary>
		/// Applies the free-spin colour and the "FREE" and "SPINS" labels on every step before the
		/// number, so the button looks the same whichever state it showed before.
		/// </summary>
		protected void SetAmountText(int n)
		{
			this.SpinButtonStrategy.SpinButtonComponent.SetDefaultColor (new Color(0.9882353f, 0.16862746f, 1f));
			this.SpinButtonStrategy.SpinButtonComponent.SetButtonEnabledWithColor(true, new Color(0.9882353f, 0.16862746f, 1f));
			this.SpinButtonStrategy.SpinButtonComponent.SetTypeText("FREE");
			this.SpinButtonStrategy.SpinButtonComponent.SetSpinText("SPINS");
			this.SpinButtonStrategy.SpinButtonComponent.SetAmount(n);
		}

		protected void GetIncrementValues(string currentModelName, List<string> unprocessedModelNames, out int start, out int end)
		{
			// Spins awarded but not yet processed.
			int totalFreeSpins = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0) - GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsProcessed", 0);

			FreeSpinStateModelStrategy currentModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(currentModelName, string.Empty, true);
			// A missing model, or one without returnedFreeSpins, counts as 0 here and in the sum
			// below.
			int currentModelReturnedSpins = currentModel != null && currentModel.returnedFreeSpins.HasValue ? currentModel.returnedFreeSpins.Value : 0;

			int unprocessedTotal = unprocessedModelNames.Select(x => {
				FreeSpinStateModelStrategy unprocessedModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(x, string.Empty, true);
				return unprocessedModel != null && unprocessedModel.returnedFreeSpins.HasValue ? unprocessedModel.returnedFreeSpins.Value : 0;
			}).Sum();
            
			// Example: total 20 with 5 processed leaves 15. If the current model returned 5 and
			// the later unprocessed models 3, then start = 15 - (5 + 3) = 7 and end = 12. The
			// count runs from 7 to 12, and the later awards are not shown yet.
			start = totalFreeSpins - (currentModelReturnedSpins + unprocessedTotal);
			end = start + currentModelReturnedSpins;
		}

		public float StartIncrementDelay
		{
            get { return startIncrementDelay; }
            set { startIncrementDelay = value; }
        }

		public float IncrementDelay
		{
            get { return incrementDelay; }
            set { incrementDelay = value; }
        }

		public string IncrementSoundName
		{
            get { return incrementSoundName; }
            set { 
                incrementSoundName = value;
                CreateIncrementSoundEventData();
            }
        }

		public float IncrementSoundVolume
		{
            get { return incrementSoundVolume; }
            set { 
                incrementSoundVolume = value;
                CreateIncrementSoundEventData();
            }
        }

		public string FreeSpinTypeText
		{
            get { return freeSpinTypeText; }
            set { freeSpinTypeText = value; }
        }

		public string FreeSpinSpinText
		{
            get { return freeSpinSpinText; }
            set { freeSpinSpinText = value; }
        }

		public override void Execute()
		{
			base.Execute();
			targetAmount = null;
		}

		public void IncrementFreeSpins()
		{
			// Passes an empty name as the current model and no further models.
			IncrementFreeSpinsUsingModelName (new string[] { string.Empty });
		}

		public void IncrementFreeSpinsUsingModelName(string[] stringParams)
		{
			// The first entry names the model whose awarded spins are counted now. The rest name
			// models whose spins are also unprocessed but are left out of this count-up.
			if (stringParams.Length == 0)
				return;
			
			string currentModelName = stringParams[0];
			List<string> unprocessedModelNames = new List<string>(stringParams.Skip(1));
			int start = 0;
			int end = 0;
			targetAmount = null;
			GetIncrementValues(currentModelName, unprocessedModelNames, out start, out end);
			// If the current model returned no spins, start equals end, so no coroutine starts and
			// targetAmount stays null.
			if(end - start > 0)
			{
				targetAmount = end;
				// The handle is kept so that StopIncrement can end the count-up early.
				incrementCoroutine = StartCoroutine(Increment(start, end));
			}
		}

		public void StopIncrement()
		{
			if (incrementCoroutine != null) 
			{
				StopCoroutine(incrementCoroutine);
				incrementCoroutine = null;
			}
		}

		public override void HandleButtonPress()
		{
			// Stops the count-up first, so it cannot overwrite the amount set below.
			StopIncrement();
			base.HandleButtonPress();
			this.SpinButtonStrategy.SetAmount();
			// If the strategy's current state is the free-spin state after the press, a pending
			// target is written straight to the button. The button then shows the final count the
			// skipped count-up would have reached.
			if (SpinButtonStrategy.CurrentSpinButtonState is SpinButtonFreeSpinState)
			{
				if(targetAmount.HasValue)
				{
					SetAmountText(targetAmount.Value);
					targetAmount = null;
				}
			}
		}
	}
}
