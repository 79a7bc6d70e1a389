/*
 * Before the shared Init, seeds the favourites list on first run from the last played game or a
 * fixed default name, then uses "ShowFavorateGames".
 */
using UnityEngine;

public class ToggleFavorateUI : ToggleUIBase
{	
	public override void Init(TogglePanel parentPanel)
	{
		if (PlayerPrefs.HasKey("FavorateGames") == false)
		{
			if (PlayerPrefs.HasKey("LastPlayedGame") == true)
			{
				PlayerPrefs.SetString("FavorateGames", PlayerPrefs.GetString("LastPlayedGame"));
			}
			else
			{
				PlayerPrefs.SetString("FavorateGames", "Excalibur");
			}
		}
		
		Key = "ShowFavorateGames";
		
		base.Init(parentPanel);
	}
}
