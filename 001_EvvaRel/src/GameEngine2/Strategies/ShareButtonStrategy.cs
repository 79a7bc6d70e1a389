/*
 * Shows a share prompt with a close control for a limited time, or just waits for a set time when
 * sharing does not apply. ShowOrWait is the coroutine that does the work. The prompt is shown only
 * when the Facebook manager reports a logged-in user with free-spin sharing on and
 * EvaluateCelebrationInternal agrees. In that case it activates the button objects, attaches the
 * press handlers on the first show, starts a timer and suspends until buttonPressed is set.
 * FinishShowing is the only place that sets the flag, whether a share press, a close press or the
 * timer calls it, and it hides the objects.
 */
using UnityEngine;
using System.Collections;
using DorveRo.Social;
using System;
using System.Diagnostics;
using System.Globalization;

namespace GameEngine2.Strategies
{
	public class ShareButtonStrategy : AViewStrategy
	{
		protected BaseButton				shareButton;
		protected BaseButton				closeButton;
		/// <summary>
		/// Reset to false at the start of each prompt. The WaitUntil in ShowOrWait checks it every
		/// frame and resumes once FinishShowing sets it.
		/// </summary>
		protected bool						buttonPressed;
		private	  float						showTimeNormal = 4.0f;
		private	  float						showTimeAutoSpin = 4.0f;

		public ShareButtonStrategy()
		{
		}

		public float ShowTimeNormal
		{
            get { return showTimeNormal; }
            set { showTimeNormal = value; }
        }

		public float ShowTimeAutoSpin
		{
            get { return showTimeAutoSpin; }
            set { showTimeAutoSpin = value; }
        }

		public GameObject ShareButtonObject { get; set; }
		public GameObject CloseButtonObject { get; set; }
		public AStateEvaluation AutoSpinStateEval { get; set; }

		public IEnumerator Show()
		{
			// Passing null parameters means the wait in the non-sharing branch lasts
			// ShowTimeAutoSpin.
			yield return StartCoroutine(ShowOrWait(null));
		}

		public IEnumerator ShowOrWait(string[] parameters)
		{
			var facebookManager = Singleton <IFacebookManager, FacebookManager> .Instance;
			if (facebookManager.IsLoggedIn && EvaluateCelebrationInternal() && facebookManager.IsSharingFreeSpin) 
			{
				bool isAutoSpin = false;
				if (AutoSpinStateEval != null) 
				{
					// Only chooses which show time the auto-close timer below uses.
					isAutoSpin = AutoSpinStateEval.EvaluateInternal();
				}

				buttonPressed = false;
				if (CloseButtonObject != null)
					CloseButtonObject.SetActive(true);

				if (ShareButtonObject != null)
				{
					ShareButtonObject.SetActive(true);

					// shareButton is cached after the first show, so the share and close handlers
					// are attached once and later shows reuse them.
					if (shareButton == null) 
					{
						shareButton = ShareButtonObject.GetComponent<BaseButton>();
						if (shareButton != null) 
						{
							shareButton .ButtonPressedEvent += 
								delegate(BaseButton button) 
							{
								OnButtonPressed();
							};
						}

						Transform closeButtonTransfrom = null;
						if (CloseButtonObject != null)
							closeButtonTransfrom = CloseButtonObject.transform;
						else
							closeButtonTransfrom = ShareButtonObject.transform.FindChild("MaskCollider");
							
	                    BaseButton btn = closeButtonTransfrom.GetComponent<BaseButton>();
						if (btn != null) 
						{
							btn.ButtonPressedEvent += 
								delegate(BaseButton button) 
								{
									FinishShowing();
								};
						}
					}
	                
	                // The timer runs in its own coroutine, so the wait below ends on whichever
	                // comes first, the timer or a button press.
	                StartCoroutine(RunDelayAction(() =>
	                {
	                    FinishShowing();
	                }, isAutoSpin ? ShowTimeAutoSpin : ShowTimeNormal));

					yield return new UnityEngine.WaitUntil (() => {
						return buttonPressed;
					});
				}
			} 
			else 
			{
				// For example, parameters {"2.5"} give a 2.5 second wait. Null, empty or
				// unparsable input keeps ShowTimeAutoSpin, and a parse error is only traced.
				float waitTime = ShowTimeAutoSpin;
				if (parameters != null && parameters.Length > 0) 
				{
                    try
                    {
                        waitTime = float.Parse(parameters[0], CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Invalide float parameter:" + e.ToString());
                    }
				}

				yield return new UnityEngine.WaitForSeconds(waitTime);
			}

			yield return null;
		}

		/// <summary>
		/// Ends the wait in ShowOrWait by setting buttonPressed, then hides the share object and,
		/// if one is assigned, the close object.
		/// </summary>
		protected void FinishShowing()
		{
			buttonPressed = true;
			ShareButtonObject.SetActive(false);
			if (CloseButtonObject != null)
				CloseButtonObject.SetActive(false);
		}

		protected IEnumerator RunDelayAction(Action action, float delay)
		{
			yield return new WaitForSeconds(delay);
            action();
		}

		/// <summary>
		/// Subclasses can override this to hold back the prompt. Returning false sends ShowOrWait
		/// to the plain timed wait.
		/// </summary>
		protected virtual bool EvaluateCelebrationInternal()
		{
			return true;
		}

		/// <summary>
		/// Subclasses can override this to act on a share press. This base version only ends the
		/// showing.
		/// </summary>
		protected virtual void OnButtonPressed()
		{
			FinishShowing ();
		}
	}
}
