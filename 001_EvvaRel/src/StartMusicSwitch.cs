/*
 * Applies the saved music setting once at Start: a stored PlayerPrefs int of zero removes the
 * object's AudioSource, while any other value, or no saved key, plays it.
 */
using System;
using UnityEngine;

public class StartMusicSwitch : MonoBehaviour
{
	public StartMusicSwitch()
	{
	}

	private void Start()
	{
		var isMusicOn = true;

		if (PlayerPrefs.HasKey("PlayerPrefs_MusicOn"))
		{
			int isMusicOnInt = PlayerPrefs.GetInt("PlayerPrefs_MusicOn");
			if (System.Convert.ToBoolean(isMusicOnInt))
			{
				isMusicOn = true;
			}
			else
			{
				isMusicOn = false;
			}
		}

		else
		{
			isMusicOn = true;
		}

		// Check if music game object has ta audio source
		if (GetComponent<AudioSource>() != null)
		{
			if (isMusicOn == false)
			{
				Destroy(GetComponent<AudioSource>());
			}
			else
			{
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
