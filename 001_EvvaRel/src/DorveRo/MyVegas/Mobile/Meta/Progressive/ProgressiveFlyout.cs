/*
 * Shows or hides a flyout for one progressive level and hides it again after five seconds.
 * EvaluateShow decides visibility from the current level, the player's level and whether the bet
 * can still be raised, and then calls Show or Hide. Update counts down only while the flyout is
 * shown. With a tk2dFade on the object both directions fade; otherwise the object is simply
 * activated or deactivated.
 */
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	internal class ProgressiveFlyout : MonoBehaviour
	{
		[SerializeField]
		private int activeLevel;
		[SerializeField]
		private bool SecondaryElement;
        [SerializeField]
        private bool MaxOnly;

		protected bool shown;
        /// <summary>
        /// Countdown in seconds. Every Show call restarts it, even when the flyout is already
        /// shown, so repeated evaluations keep the flyout up.
        /// </summary>
        private float timer = 5f;

        public void Update()
        {
            if(shown)
            {
                timer -= Time.deltaTime;
            
                // Hide clears shown, so this fires once and the countdown stops until the next
                // Show.
                if(timer < 0)
                {
                   Hide();                
                }
            }             
        }

		public void Show()
		{
            timer = 5f;                                                               
            if(!shown)
            {
                if (GetComponent<tk2dFade>() != null)
                {
                    tk2dFade fade = GetComponent<tk2dFade>();
                    fade.GetAlphableComponents();
                    fade.FadeInTo1(0.25f);
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(true);
                }
                shown = true;  
            }
		}

		public void Hide(bool instant = false)
		{
            if(shown)
            {
                if ( GetComponent<tk2dFade>() != null )
                {
                    tk2dFade fade = GetComponent<tk2dFade>();
                    fade.GetAlphableComponents();		
                    // In the fade path the object stays active and only its alpha goes to 0, over
                    // 0.01 s when instant and 0.3 s otherwise.
                    if(instant)
                    {
                        fade.FadeOutTo0(0.01f);                
                    }		
                    else
                    {
                        fade.FadeOutTo0(0.3f);                
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
                shown = false;            
                }
		}

		public void EvaluateShow(int currentLevel, int progressiveUnlockAtLevel, bool canIncreaseBetLevel)
		{     
			// Both conditions are needed: this flyout's level must equal the current level, and
			// the player's level must have reached the unlock level.
			if (activeLevel == currentLevel && PlayerProgressManager.GetInstance().currentLevel >= progressiveUnlockAtLevel )
			{
                // MaxOnly is checked before SecondaryElement, so an element with both flags set
                // behaves as MaxOnly and shows only when the bet cannot be raised.
                if(MaxOnly)
                {
                    if(!canIncreaseBetLevel)                    
                    {
                        Show();
                    }
                    else
                    {
				        Hide();
                    }

                }
                else if(SecondaryElement)
                {
                    if(canIncreaseBetLevel)
                    {
                        Show();
                    }
                    else
                    {
				        Hide();
                    }

                }
                else
                {
                    Show();
                }
			}
			else
			{
				Hide();
			}             
		}
	}
}
