/*
 * Marks this card's game as a favourite or not, using the PlayerPrefs string "FavorateGames" as
 * names joined by "|". Init reads that list to show OnAsset or OffAsset, and each press adds or
 * removes the name and flips the assets.
 */
using System;
using UnityEngine;
using System.Text;

public class ToggleFavorate : MonoBehaviour
{
	private SlotsGameCard GameCard;
	private string gameName;
	
	public GameObject OnAsset;
	public GameObject OffAsset;

	
	/// <summary>
	/// Nothing happens for a null card; gameName is assigned only inside the key check below.
	/// </summary>
	public void Init(SlotsGameCard gameCard)
	{
		GameCard = gameCard;
		
		if (GameCard != null)
		{
			BaseButton btn = GetComponent<BaseButton>();
			if (btn != null)
			{
				btn.ButtonPressedEvent += OnPressed;
			}
			if (PlayerPrefs.HasKey("FavorateGames") == true)
			{
				gameName = GameCard.GetGameName();
				string str = PlayerPrefs.GetString("FavorateGames");
				// A name is only matched whole, so "Ex" does not match "Excalibur".
				string[] values = str.Split(Char.Parse("|"));
				
				bool haveSeen = false;
				
				foreach (string val in values)
				{
					if (val == gameName)
					{
						haveSeen = true;
						if (OnAsset != null)
						{
							OnAsset.SetActive(true);
						}
						
						if (OffAsset != null)
						{
							OffAsset.SetActive(false);
						}
						break;
					}
				}
				
				if(haveSeen == false)
				{
					if (OffAsset != null)
					{
						OffAsset.SetActive(true);
					}
					if (OnAsset != null)
					{
						OnAsset.SetActive(false);
					}
				}
			}
		}
	}

	public void OnDestroy()
	{
		if (GameCard != null)
		{
			BaseButton btn = GetComponent<BaseButton>();
			if (btn != null)
			{
				btn.ButtonPressedEvent -= OnPressed;
			}
		}	
	}

	private void OnPressed(BaseButton button)
	{
		if (PlayerPrefs.HasKey("FavorateGames") == true)
		{
			string str = PlayerPrefs.GetString("FavorateGames");
			string[] strs = str.Split(Char.Parse("|"));
			bool have = false;
			
			foreach (string s in strs)
			{
				if (s == gameName)
				{
					have = true;
					break;
				}
			}
			
			if (have == false)
			{
				if (OnAsset != null)
				{
					OnAsset.SetActive(true);
				}
				
				if (OffAsset != null)
				{
					OffAsset.SetActive(false);
				}		
				
				// Appends with a separator, so "A|B" becomes "A|B|C".
				if (strs.Length > 0 || str != string.Empty)
				{
					str = str + "|" + gameName;
				}
				else
				{
					str = gameName;
				}
				
				PlayerPrefs.SetString("FavorateGames", str);
			}
			else
			{
				if (OnAsset != null)
				{
					OnAsset.SetActive(false);
				}
				
				if (OffAsset != null)
				{
					OffAsset.SetActive(true);
				}
				
				// Rebuilds the list without this name or empty entries, adding "|" after each
				// remaining name: removing B from "A|B|C" gives "A|C|", and the trailing empty
				// entry is skipped on the next read.
				StringBuilder sb = new StringBuilder();
				foreach(string s in strs)
				{
					if (s == gameName || s == string.Empty)
						continue;
					sb.Append(s + "|");
				}
				
				PlayerPrefs.SetString("FavorateGames", sb.ToString());
			}
		}
		else
		{
			// With no stored list yet, the list becomes just this name.
			PlayerPrefs.SetString("FavorateGames", gameName);
		}
	}
}
