/*
 * Filter toggle stored under the "ShowAllGames" PlayerPrefs key.
 */
using UnityEngine;

public class ToggleAllUI : ToggleUIBase
{	
	public override void Init(TogglePanel parentPanel)
	{
		Key = "ShowAllGames";
		base.Init(parentPanel);
	}
}
