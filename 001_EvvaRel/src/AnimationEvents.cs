/*
 * Turns single-string calls into C# events or audio commands. The dispatch methods forward the
 * string to subscribers, and the Animator variant also passes this object's Animator. The sound
 * and music methods expect a "bundle-name" string. They resolve the bundle part through the config
 * and hand the name, with the matching default volume, to the sound manager.
 */
using UnityEngine;
using EvvaRel.Audio;

public class AnimationEvents : MonoBehaviour 
{
	public delegate void StringEventHandler(string value);
	
	public delegate void StringEventHandlerWithAnimator(Animator animator, string value);
		
	/// <summary>
	/// Both events start with an empty delegate, so the dispatch methods can invoke them without a
	/// null check when nobody has subscribed.
	/// </summary>
	public event StringEventHandler StringEventListener = delegate{};

	public event StringEventHandlerWithAnimator AnimatorStringEventListener = delegate{};

	public float SfxDefaultVolume = 0.5f;

	public float MusicDefaultVolume = 1f;

    public void DispatchStringEvent(string value)
	{
		StringEventListener(value);
	}

	public void DispatchAnimatorStringEvent(string value) 
	{
		AnimatorStringEventListener(GetComponent<Animator>(), value);
	}

	public void PlaySoundFromBundleString(string soundName)
	{
		// Only the first two '-'-separated parts are used: "sfx-door-open" gives bundle key "sfx"
		// and sound "door".
		string[] bundleAndSound = soundName.Split('-');
		SoundManager.GetInstance().PlaySoundEffect(
			ConfigManager.Config.GetBundleForGame(bundleAndSound[0]),
			bundleAndSound[1], 
			SfxDefaultVolume
		);
	}

	public void SwitchMusicEvent(string music)
	{
		string[] bundleAndMusic = music.Split('-');
		SoundManager.GetInstance().SwitchMusic(
			ConfigManager.Config.GetBundleForGame(bundleAndMusic[0]),
			bundleAndMusic[1], 
			MusicDefaultVolume
		);
	}

	public void StopMusicEvent()
	{
		SoundManager.GetInstance().StopMusic();
	}
}
