/*
 * Sends the menu to the Rewards view when its press handler runs.
 */
using UnityEngine;


public class TutorialRewardsButton : MonoBehaviour
{
    

	public void RewardsButtonPressed ()
    {
		EventManager.OnTransitionToMenu("Rewards");
	}
}
