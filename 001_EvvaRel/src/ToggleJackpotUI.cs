/*
 * Filter toggle stored under the "ShowJackpotGames" PlayerPrefs key.
 */
using UnityEngine;

public class ToggleJackpotUI : ToggleUIBase
{	
	public override void Init(TogglePanel parentPanel)
	{
		Key = "ShowJackpotGames";
		base.Init(parentPanel);
	}
}
