/*
 * Loads audio clips through a coroutine that asks the asset bundle manager once per bundle and
 * path, then serves them from a cache. Clips play on AudioSource components added to the manager's
 * own GameObject. A non-looping effect may have several live sources per key, each watched by a
 * PlayEffect coroutine that removes and destroys it when it ends. A looping effect has one source
 * per key, which lives until it is stopped. Music plays on a dedicated source, and musicKey marks
 * the track asked for last so an older, slower load cannot replace it. When a clip is not cached
 * yet, playback starts only after its load finishes.
 */
namespace EvvaRel.Audio
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using DorveRo.Network;
	using EvvaRel.Framework;
	using UnityEngine;

	/// <summary>
	/// Plays the game's sound effects and its one music track. Clips come from the asset bundle the
	/// caller names, at Audio/ plus the sound's name, and stay cached by bundle and path. An effect
	/// is keyed by its name without the folder, which is the name callers stop it by. The player's
	/// sound and music switches are kept in PlayerPrefs.
	/// </summary>
	public class SoundManager : Manager
	{
		private const string AUDIO_FOLDER = "Audio/";

		private static SoundManager instance;

		/// <summary>
		/// Keyed by bundle, a colon and the path, so one path in two bundles is cached twice.
		/// Entries are only ever added, and failed loads are not stored.
		/// </summary>
		private readonly Dictionary<string, AudioClip> clipCache = new Dictionary<string, AudioClip>();
		private readonly Dictionary<string, List<AudioSource>> playingEffects = new Dictionary<string, List<AudioSource>>();
		private readonly Dictionary<string, AudioSource> loopingEffects = new Dictionary<string, AudioSource>();
		/// <summary>
		/// Sources paused by PauseAllSoundEffects. PlayEffect treats these as still playing, so it
		/// does not end them.
		/// </summary>
		private readonly List<AudioSource> pausedSources = new List<AudioSource>();

		private AudioSource musicSource;
		private string musicKey;
		private float musicVolume = 0.5f;
		private Coroutine musicFade;

		public static SoundManager GetInstance()
		{
			return GetInstance<SoundManager>(ref instance);
		}

		protected override void Initialize()
		{
			// The manager's own source: callers read its pan and hand it back to play an effect on.
			if (GetComponent<AudioSource>() == null)
			{
				gameObject.AddComponent<AudioSource>();
			}
			// Music gets its own source, so stopping or pausing effects never touches it. Adding
			// it after the manager's own source keeps that source first, and
			// GetComponent<AudioSource>() in PlayEffect relies on this.
			musicSource = gameObject.AddComponent<AudioSource>();
			musicSource.loop = true;
		}

		#region Settings

		public bool IsSoundEnabled()
		{
			return PlayerPrefs.GetInt(PersistentPlayerPrefsManager.SFX_ON, 1) == 1;
		}

		public bool IsMusicEnabled()
		{
			return PlayerPrefs.GetInt(PersistentPlayerPrefsManager.MUSIC_ON, 1) == 1;
		}

		public void ToggleSound()
		{
			bool enabled = !IsSoundEnabled();
			PlayerPrefs.SetInt(PersistentPlayerPrefsManager.SFX_ON, enabled ? 1 : 0);
			PlayerPrefs.Save();
			if (!enabled)
			{
				StopAllSoundEffects();
			}
		}

		public void ToggleMusic()
		{
			bool enabled = !IsMusicEnabled();
			PlayerPrefs.SetInt(PersistentPlayerPrefsManager.MUSIC_ON, enabled ? 1 : 0);
			PlayerPrefs.Save();
			if (enabled)
			{
				// PlayMusic restarts the current clip from its start and sets it to loop, even if
				// SwitchMusic asked for a single play.
				PlayMusic();
			}
			else
			{
				musicSource.Stop();
			}
		}

		#endregion

		#region Effects

		public void CacheSoundEffect(string bundle, SoundList soundName, Action<AudioClip> callback = null)
		{
			CacheSoundEffect(bundle, AUDIO_FOLDER + soundName, callback);
		}

		public void CacheSoundEffect(string bundle, string soundPath, Action<AudioClip> callback = null)
		{
			StartCoroutine(LoadClip(bundle, soundPath, callback));
		}

		public void PlaySoundEffect(AudioClip clip, float volume = 0.5f, bool loop = false)
		{
			if (clip != null)
			{
				// Goes straight to StartEffect under the clip's name. It neither checks the sound
				// switch nor restarts a playing copy, and the clip is not cached.
				StartEffect(clip.name, clip, volume, 0f, loop, false, null, null, 0f, 1f);
			}
		}

		public void PlaySoundEffect(string bundle, SoundList soundName, float volume = 0.5f, float delay = 0f, bool loop = false, bool checkVolumeClample = true, AudioSource audioSource = null, Action callback = null, bool stopPrevious = false, bool looping = false, bool loopBgm = false, float pitch = 0f, float relativePitch = 1f, AudioSource soundInstance = null, AudioSource sourceTracking = null, bool shouldCheckFastDismiss = true)
		{
			PlaySoundEffect(bundle, AUDIO_FOLDER + soundName, volume, delay, loop, checkVolumeClample, audioSource, callback, stopPrevious, looping, loopBgm, pitch, relativePitch, soundInstance, sourceTracking, shouldCheckFastDismiss);
		}

		/// <summary>
		/// Plays the clip at soundPath after delay. With checkVolumeClample a copy of the same effect
		/// that is still playing is restarted rather than stacked on it; stopPrevious stops it first.
		/// pitch is a random spread around the normal pitch, relativePitch a fixed factor. The source
		/// to play on may be handed in as audioSource, soundInstance or sourceTracking.
		/// </summary>
		public void PlaySoundEffect(string bundle, string soundPath, float volume = 0.5f, float delay = 0f, bool loop = false, bool checkVolumeClample = true, AudioSource audioSource = null, Action callback = null, bool stopPrevious = false, bool looping = false, bool loopBgm = false, float pitch = 0f, float relativePitch = 1f, AudioSource soundInstance = null, AudioSource sourceTracking = null, bool shouldCheckFastDismiss = true)
		{
			// With sound off, the callback still runs at once, so code waiting on it carries on.
			if (!IsSoundEnabled())
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			// Audio/Spin and Spin both become the key Spin, the same key the Stop methods build
			// from a bare name. A name without a slash is kept whole, since LastIndexOf gives -1.
			string key = KeyOf(soundPath);
			if (stopPrevious)
			{
				StopSoundEffect(key);
			}
			// The first non-null of the three sources is used. When all three are null,
			// StartEffect reuses or creates a source.
			AudioSource source = audioSource ?? soundInstance ?? sourceTracking;
			bool loops = loop || looping || loopBgm;
			// For a cached clip, the coroutine runs to completion before StartCoroutine returns;
			// otherwise the effect starts when the load ends. A failed load still runs the
			// callback.
			StartCoroutine(LoadClip(bundle, soundPath, clip =>
			{
				if (clip != null)
				{
					StartEffect(key, clip, volume, delay, loops, checkVolumeClample, source, callback, pitch, relativePitch);
				}
				else if (callback != null)
				{
					callback();
				}
			}));
		}

		/// <summary>
		/// Sets a source's volume directly, whatever the sound switch says.
		/// </summary>
		public void ForcePlaySoundEffect(float value, AudioSource target)
		{
			// The target is not added to the tracking tables, so the Stop, Pause and Resume
			// methods reach it only if an earlier play registered it.
			if (target != null)
			{
				target.volume = value;
				if (!target.isPlaying)
				{
					target.Play();
				}
			}
		}

		public void StopSoundEffect(SoundList soundName)
		{
			StopSoundEffect(soundName.ToString());
		}

		public void StopSoundEffect(string soundName)
		{
			string key = KeyOf(soundName);
			List<AudioSource> sources;
			if (playingEffects.TryGetValue(key, out sources))
			{
				foreach (AudioSource source in sources)
				{
					if (source != null)
					{
						source.Stop();
					}
				}
				// Removing the key does not end the PlayEffect coroutines. Each one sees its
				// source stop, finds no list, then destroys its own source and runs its callback.
				playingEffects.Remove(key);
			}
			StopLoopingSoundEffect(key);
		}

		public void StopLoopingSoundEffect(SoundList soundName)
		{
			StopLoopingSoundEffect(soundName.ToString());
		}

		public void StopLoopingSoundEffect(string soundName)
		{
			string key = KeyOf(soundName);
			AudioSource source;
			if (loopingEffects.TryGetValue(key, out source))
			{
				if (source != null)
				{
					source.Stop();
				}
				loopingEffects.Remove(key);
			}
		}

		public bool IsLoopingSoundEffectAlreadyPlaying(string soundName)
		{
			AudioSource source;
			return loopingEffects.TryGetValue(KeyOf(soundName), out source) && source != null && source.isPlaying;
		}

		public void StopAllLoopingSoundEffects()
		{
			// The keys are copied first because StopLoopingSoundEffect removes entries, which
			// would break a live enumeration of the dictionary.
			foreach (string key in new List<string>(loopingEffects.Keys))
			{
				StopLoopingSoundEffect(key);
			}
		}

		public void StopAllSoundEffects()
		{
			foreach (string key in new List<string>(playingEffects.Keys))
			{
				StopSoundEffect(key);
			}
			StopAllLoopingSoundEffects();
			// Clearing the list lets PlayEffect see stopped paused sources as finished and clean
			// them up. It also keeps ResumeAllSoundEffects from unpausing them.
			pausedSources.Clear();
		}

		public void PauseAllSoundEffects()
		{
			foreach (AudioSource source in AllEffectSources())
			{
				if (source.isPlaying)
				{
					source.Pause();
					pausedSources.Add(source);
				}
			}
		}

		public void ResumeAllSoundEffects()
		{
			foreach (AudioSource source in pausedSources)
			{
				if (source != null)
				{
					source.UnPause();
				}
			}
			pausedSources.Clear();
		}

		#endregion

		#region Music

		public void SwitchMusic(string bundle, SoundList musicName, float volume = 0.5f, float delay = 0f, float fadeIn = 0f, bool loop = true)
		{
			SwitchMusic(bundle, AUDIO_FOLDER + musicName, volume, delay, fadeIn, loop);
		}

		/// <summary>
		/// Makes musicPath the music track and starts it; the track already playing keeps on.
		/// </summary>
		public void SwitchMusic(string bundle, string musicPath, float volume = 0.5f, float delay = 0f, float fadeIn = 0f, bool loop = true)
		{
			string key = KeyOf(musicPath);
			// Keys hold only the file name, so the same name from another bundle or folder counts
			// as the playing track and is not loaded.
			if (key == musicKey && musicSource.isPlaying)
			{
				return;
			}
			// Set before the load starts. If track A and then track B are asked for before A
			// loads, A's callback finds musicKey is B and drops its clip.
			musicKey = key;
			musicVolume = volume;
			StartCoroutine(LoadClip(bundle, musicPath, clip =>
			{
				if (clip == null || key != musicKey)
				{
					return;
				}
				musicSource.Stop();
				musicSource.clip = clip;
				musicSource.loop = loop;
				if (IsMusicEnabled())
				{
					StartMusic(delay, fadeIn);
				}
			}));
		}

		public void PlayMusic(float delay = 0f, float fadeIn = 0f)
		{
			musicSource.loop = true;
			if (IsMusicEnabled())
			{
				StartMusic(delay, fadeIn);
			}
		}

		public void PlayMusicOnce(float delay = 0f, float fadeIn = 0f)
		{
			musicSource.loop = false;
			if (IsMusicEnabled())
			{
				StartMusic(delay, fadeIn);
			}
		}

		public void PauseMusic()
		{
			musicSource.Pause();
		}

		public void ResumeMusic()
		{
			if (IsMusicEnabled())
			{
				musicSource.UnPause();
			}
		}

		public void StopMusic()
		{
			musicSource.Stop();
		}

		public bool IsMusicPlaying()
		{
			return musicSource != null && musicSource.isPlaying;
		}

		public float GetMusicLength()
		{
			return musicSource.clip != null ? musicSource.clip.length : 0f;
		}

		/// <summary>
		/// Forgets the current track's name, so switching to the same track starts it again.
		/// </summary>
		public void ClearMusicName()
		{
			musicKey = null;
		}

		public void FadeMusic(float volume, float duration)
		{
			musicVolume = volume;
			// Two fades on one source would each set the volume every frame; stopping the old one
			// leaves only the new one in charge.
			if (musicFade != null)
			{
				StopCoroutine(musicFade);
			}
			musicFade = StartCoroutine(Fade(musicSource, volume, duration));
		}

		#endregion

		private static string KeyOf(string soundPath)
		{
			// A null name (a celebration that stops the loop it never started) names no sound.
			return soundPath == null ? string.Empty : soundPath.Substring(soundPath.LastIndexOf('/') + 1);
		}

		private IEnumerator LoadClip(string bundle, string soundPath, Action<AudioClip> loaded)
		{
			string cacheKey = bundle + ":" + soundPath;
			AudioClip clip;
			if (!clipCache.TryGetValue(cacheKey, out clip))
			{
				// Waits on the asset bundle manager and takes the clip its callback returns. A
				// null clip is not cached, so a later call tries again.
				yield return AssetBundleManager.GetAssetFromBundle<AudioClip>(bundle, soundPath, found => clip = found);
				if (clip != null)
				{
					clipCache[cacheKey] = clip;
				}
			}
			if (loaded != null)
			{
				loaded(clip);
			}
		}

		private void StartEffect(string key, AudioClip clip, float volume, float delay, bool loop, bool restartPlaying, AudioSource source, Action callback, float pitch, float relativePitch)
		{
			// When no source is handed in and restartPlaying is set, a copy of the same key that
			// is still playing is reused. The effect then starts over on that source instead of
			// overlapping it.
			if (source == null && restartPlaying)
			{
				List<AudioSource> playing;
				if (playingEffects.TryGetValue(key, out playing))
				{
					source = playing.Find(s => s != null && s.isPlaying);
				}
			}
			if (source == null)
			{
				source = gameObject.AddComponent<AudioSource>();
			}
			source.clip = clip;
			source.volume = Mathf.Clamp01(volume);
			source.loop = loop;
			// With pitch 0.1 and relativePitch 1, the pitch falls between 0.9 and 1.1. A pitch of
			// 0 or below gives exactly relativePitch.
			source.pitch = relativePitch + (pitch > 0f ? UnityEngine.Random.Range(-pitch, pitch) : 0f);
			if (loop)
			{
				StopLoopingSoundEffect(key);
				loopingEffects[key] = source;
			}
			else
			{
				List<AudioSource> playing;
				if (!playingEffects.TryGetValue(key, out playing))
				{
					playingEffects[key] = playing = new List<AudioSource>();
				}
				if (!playing.Contains(source))
				{
					playing.Add(source);
				}
			}
			StartCoroutine(PlayEffect(key, source, delay, loop, callback));
		}

		private IEnumerator PlayEffect(string key, AudioSource source, float delay, bool loop, Action callback)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			source.Play();
			if (loop)
			{
				// A looping effect stays in loopingEffects and never runs its callback; only
				// StopLoopingSoundEffect ends it.
				yield break;
			}
			// Checked once per frame. Without the paused test, a paused effect would be taken as
			// finished and destroyed.
			while (source != null && (source.isPlaying || pausedSources.Contains(source)))
			{
				yield return null;
			}
			List<AudioSource> playing;
			if (playingEffects.TryGetValue(key, out playing))
			{
				playing.Remove(source);
			}
			// The manager's own source and handed-in sources stay; the ones made here go.
			if (source != null && source != GetComponent<AudioSource>() && source.gameObject == gameObject && source != musicSource && !loopingEffects.ContainsValue(source))
			{
				Destroy(source);
			}
			if (callback != null)
			{
				callback();
			}
		}

		private void StartMusic(float delay, float fadeIn)
		{
			musicSource.volume = fadeIn > 0f ? 0f : musicVolume;
			if (delay > 0f)
			{
				musicSource.PlayDelayed(delay);
			}
			else
			{
				musicSource.Play();
			}
			if (fadeIn > 0f)
			{
				// The fade starts now while PlayDelayed waits, so it spans delay plus fadeIn. With
				// delay 1, fadeIn 2 and volume 0.6, the track becomes audible at 0.2 and reaches
				// 0.6 after 3 seconds.
				FadeMusic(musicVolume, fadeIn + delay);
			}
		}

		private IEnumerator Fade(AudioSource source, float target, float duration)
		{
			float start = source.volume;
			// Linear over duration in game time: going from 0 to 0.5 over 2 seconds gives 0.25
			// after 1 second. A duration of 0 or less skips the loop, and the target is then set
			// at once.
			for (float t = 0f; t < duration; t += Time.deltaTime)
			{
				source.volume = Mathf.Lerp(start, target, t / duration);
				yield return null;
			}
			source.volume = target;
		}

		private IEnumerable<AudioSource> AllEffectSources()
		{
			foreach (List<AudioSource> sources in playingEffects.Values)
			{
				foreach (AudioSource source in sources)
				{
					if (source != null)
					{
						yield return source;
					}
				}
			}
			foreach (AudioSource source in loopingEffects.Values)
			{
				if (source != null)
				{
					yield return source;
				}
			}
		}
	}
}
