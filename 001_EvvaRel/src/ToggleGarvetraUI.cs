/*
 * Filter toggle stored under the "ShowGarvetraGames" PlayerPrefs key.
 */
using UnityEngine;

public class ToggleGarvetraUI : ToggleUIBase
{	
	public override void Init(TogglePanel parentPanel)
	{
		Key = "ShowGarvetraGames";
		base.Init(parentPanel);
	}
}
