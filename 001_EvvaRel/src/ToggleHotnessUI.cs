/*
 * Filter toggle stored under the "ShowHottestGames" PlayerPrefs key.
 */
using UnityEngine;

public class ToggleHotnessUI : ToggleUIBase
{	
	public override void Init(TogglePanel parentPanel)
	{
		Key = "ShowHottestGames";
		base.Init(parentPanel);
	}
}
