/*
 * Adapts string-parameter sound commands onto the SoundManager singleton, resolving sound aliases
 * through the current stage's metadata sound list, with the current transition's list as a
 * fallback for one-shot effects. Init caches entries marked for caching and subscribes to the
 * SOUND_EVENT and ON_DESTROY events. Handle_SOUND_EVENT turns SoundEventData into string arrays
 * and routes them to the matching command method. A looping music track started by SwitchMusicLoop
 * can carry a sync interval. The three looping-music fields track its start and pause times, so
 * that effects flagged for sync are delayed to the next interval boundary.
 */
using System.Collections.Generic;
using EvvaRel.Audio;
using UnityEngine;
using System.Linq;
using System.Diagnostics;
using static GameEngine2.GameEvents;
namespace GameEngine2.Strategies
{
	public class SoundManagerAdapterStrategy : ASoundManagerAdapterStrategy
	{
		/// <summary>
		/// Time.time when the current synced loop started, shifted on resume. -1, or any value not
		/// above 0, means no synced loop is tracked, which disables sync delays and pause
		/// bookkeeping.
		/// </summary>
		private float loopingMusicStartTime = -1.0f;
		/// <summary>
		/// Time.time recorded by PauseMusic while a synced loop is tracked; ResumeMusic uses it to
		/// shift the start time.
		/// </summary>
		private float loopingMusicPauseTime;
		/// <summary>
		/// Interval in seconds, taken from the sixth sound-list item of the looping track, at which
		/// synced effects are aligned; 0 disables alignment.
		/// </summary>
		private float loopingMusicSyncTime;

		/// <summary>
		/// Alias of the loop last started by SwitchMusicLoop. Repeat requests for the same alias
		/// are ignored until SwitchMusic or StopMusic clears it.
		/// </summary>
		protected string currentMusicLoopName = string.Empty;

		public SoundManagerAdapterStrategy()
		{
		}

		public override void Init()
		{
			Dictionary<string, List<string>> soundList = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList;
			if (soundList != null)
			{
				for (int i = 0; i < soundList.Count; i++)
				{
					// Entries are read by position, so each list needs at least four items for the
					// cache check below.
					KeyValuePair<string, List<string>> kvp = soundList.ElementAt(i);
					List<string> list = kvp.Value;
					if (list [3] == "cache")
					{
						// Caches using the first item plus the second and third items joined; the
						// play methods pass the same joined value.
						SoundManager.GetInstance().CacheSoundEffect(list[0], list[1] + list[2], null);
					}
				}
			}

			// Management of events
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.ON_DESTROY, Handle_ON_DESTROY);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.SOUND_EVENT, Handle_SOUND_EVENT);

			// Seeds MusicVolume at 0.5, the same default the music commands use when no volume is
			// given; SwitchMusic and SwitchMusicLoop overwrite it.
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<float>("MusicVolume", 0.5f);

		}

		/// <summary>
		/// Unregisters every handler this instance added, except while GE2GameManager reports the
		/// application is quitting.
		/// </summary>
		public void OnDestroy()
		{
			if (!GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}

		/// <summary>
		/// Returns how long to wait until the next sync boundary of the tracked loop, or 0 when no
		/// synced loop is tracked, music is not playing, or the position sits exactly on a
		/// boundary.
		/// </summary>
		protected float GetMusicSyncDelay()
		{
			float syncDelay = 0;

			bool isMusicPlaying = SoundManager.GetInstance().IsMusicPlaying();
			if(isMusicPlaying && loopingMusicStartTime > 0 && loopingMusicSyncTime > 0)
			{
				float curTime = UnityEngine.Time.time;
				float loopElapseTimeWithBuffer = curTime - loopingMusicStartTime;
				float loopLength = SoundManager.GetInstance().GetMusicLength();

				int loopCount = 0;
				if(loopLength > 0)
				{
					// Counts whole loops completed since the start. With a non-positive length it
					// stays 0, so the full elapsed time is used as the position.
					loopCount = (int)(loopElapseTimeWithBuffer / loopLength);
				}

				float loopElapseTime = loopElapseTimeWithBuffer - (loopLength * loopCount);

				// Example: start 10, now 25.5, loop length 4, sync 1.0 gives elapsed 15.5, 3
				// loops, position 3.5, multiplier 3, and a delay of 4.0 - 3.5 = 0.5.
				int multiplier = (int)(loopElapseTime / loopingMusicSyncTime);
				if(loopElapseTime != multiplier * loopingMusicSyncTime)
				{
					syncDelay = ((multiplier + 1) * loopingMusicSyncTime) - loopElapseTime;
				}
			}

			return syncDelay;
		}

		/// <summary>
		/// Stops music when ON_DESTROY is dispatched.
		/// </summary>
		protected void Handle_ON_DESTROY(System.Object eventData)
		{
			SoundManager.GetInstance().StopMusic();
		}

		protected void Handle_SOUND_EVENT(System.Object eventData)
		{
			SoundEventData data = eventData as SoundEventData;

			if (data == null)
			{
				Trace.TraceError("Event SOUND_EVENT Requires eventData in the form of a SoundEventData");
				return;
			}

			// Five slots cover the widest command. Each case fills only the indexes its target
			// method reads, and the unused slots stay null.
			string[] str = new string[5];

			switch (data.Handler)
			{
				case SoundEventData.SoundEventHandler.PlaySoundEffect:
					str[0] = data.SoundName;
					str[1] = data.Volume.ToString();
					str[2] = data.AfterDelay.ToString();
					// Lowercasing turns bool text such as True into true, which the play methods
					// compare against exactly.
					str[3] = data.Replace.ToString().ToLower();
					str[4] = data.ProvideSource.ToString().ToLower();
					PlaySoundEffect(str);
					break;
				case SoundEventData.SoundEventHandler.LoopSoundEffect:
					str[0] = data.SoundName;
					str[1] = data.Volume.ToString();
					str[2] = data.AfterDelay.ToString();
					str[3] = data.Replace.ToString().ToLower();
					str[4] = data.ProvideSource.ToString().ToLower();
					LoopSoundEffect(str);
					break;
				case SoundEventData.SoundEventHandler.PauseAllSoundEffects:
					PauseAllSoundEffects();
					break;
				case SoundEventData.SoundEventHandler.ResumeAllSoundEffects:
					ResumeAllSoundEffects();
					break;
				case SoundEventData.SoundEventHandler.StopSoundEffect:
					str[0] = data.SoundName;
					StopSoundEffect(str);
					break;
				case SoundEventData.SoundEventHandler.StopLoopingSoundEffect:
					str[0] = data.SoundName;
					StopLoopingSoundEffect(str);
					break;
				case SoundEventData.SoundEventHandler.StopAllLoopingSoundEffects:
					StopAllLoopingSoundEffects();
					break;

				case SoundEventData.SoundEventHandler.SwitchMusic:
					str[0] = data.SoundName;
					str[1] = data.Volume.ToString();
					str[2] = data.AfterDelay.ToString();
					str[3] = data.FadeInDuration.ToString();
					SwitchMusic(str);
					break;
				case SoundEventData.SoundEventHandler.SwitchMusicLoop:
					str[0] = data.SoundName;
					str[1] = data.Volume.ToString();
					str[2] = data.AfterDelay.ToString();
					str[3] = data.FadeInDuration.ToString();
					SwitchMusicLoop(str);
					break;
				case SoundEventData.SoundEventHandler.PlayMusic:
					str[0] = data.AfterDelay.ToString();
					str[1] = data.FadeInDuration.ToString();
					PlayMusic(str);
					break;
				case SoundEventData.SoundEventHandler.PlayMusicOnce:
					str[0] = data.AfterDelay.ToString();
					str[1] = data.FadeInDuration.ToString();
					PlayMusicOnce(str);
					break;
				case SoundEventData.SoundEventHandler.ClearMusicName:
					ClearMusicName();
					break;
				case SoundEventData.SoundEventHandler.StopMusic:
					StopMusic();
					break;
				case SoundEventData.SoundEventHandler.PauseMusic:
					PauseMusic();
					break;
				case SoundEventData.SoundEventHandler.ResumeMusic:
					ResumeMusic();
					break;
				case SoundEventData.SoundEventHandler.FadeMusic:
					str[0] = data.Volume.ToString();
					str[1] = data.FadeOutDuration.ToString();
					FadeMusic(str);
					break;
				case SoundEventData.SoundEventHandler.ToggleMusic:
					ToggleMusic();
					break;
				case SoundEventData.SoundEventHandler.PanStereo:
					str[0] = data.PanValue.ToString();
					PanStereo(str);
					break;
				// Handlers without a case here are ignored.
				default:
					break;
			}
		}

		/// <summary>
		/// parameters[0] is the alias. Optional entries 1 to 4 are volume, delay, replace and
		/// provide-source, defaulting to 0.5, 0, true and false. Non-numeric volume or delay text
		/// makes float.Parse throw.
		/// </summary>
		public override void PlaySoundEffect(string[] parameters)
		{
			string soundName = parameters[0];
			float volume = 0.5f;
			float delay = 0.0f;
			bool replace = true;

			bool provideSource = false;
			AudioSource source = null;

			if (parameters.Length > 1)
				volume = float.Parse(parameters[1]);

			if (parameters.Length > 2)
				delay = float.Parse(parameters[2]);

			if (parameters.Length > 3)
				replace = (parameters[3] == "true");

			if (parameters.Length > 4)
			{
				provideSource = (parameters[4] == "true");
			}

			// The SoundManager's own AudioSource is handed along either on request or whenever a
			// non-zero pan is set on it.
			float panStereo = SoundManager.GetInstance().GetComponent<AudioSource>().panStereo;
			if (provideSource || panStereo != 0)
			{
				source = SoundManager.GetInstance().GetComponent<AudioSource>();
			}

			// The stage sound list is searched first; the current transition's list is only
			// consulted when the stage lacks the alias.
			if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList != null &&
				GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName))
			{
				List<string> list = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName];
				if(list.Count >= 5)
				{
					// A fifth item of sync adds GetMusicSyncDelay to the requested delay, pushing
					// the start to the next boundary of the tracked loop; it adds 0 when no synced
					// loop is tracked.
					string constraint = list[4];
					if(constraint == "sync")
					{
						delay += GetMusicSyncDelay();
					}
				}

				// The false argument requests a one-shot play, whereas LoopSoundEffect passes
				// true.
				SoundManager.GetInstance().PlaySoundEffect(list[0], list[1] + list[2], volume, delay, false, replace, source, null);
			}
			else if (GE2GameManager.GetInstance().getCurrentTransition() != null &&
				 GE2GameManager.GetInstance().getCurrentTransition().MetaData != null &&
				 GE2GameManager.GetInstance().getCurrentTransition().MetaData.SoundList != null &&
				 GE2GameManager.GetInstance().getCurrentTransition().MetaData.SoundList.ContainsKey(soundName))
			{
				List<string> list = GE2GameManager.GetInstance().getCurrentTransition().MetaData.SoundList[soundName];
				if(list.Count >= 5)
				{
					string constraint = list[4];
					if(constraint == "sync")
					{
						delay += GetMusicSyncDelay();
					}
				}

				SoundManager.GetInstance().PlaySoundEffect(list[0], list[1] + list[2], volume, delay, false, replace, source, null);
			}
			else
			{
				Trace.TraceWarning("Sound: [" + soundName + "] Not Found in soundlist");
			}
		}

		/// <summary>
		/// Same parameter handling as PlaySoundEffect, but it looks only in the stage sound list,
		/// ignores the sync item and asks SoundManager to loop.
		/// </summary>
		public override void LoopSoundEffect(string[] parameters)
		{
			string soundName = parameters[0];
			float volume = 0.5f;
			float delay = 0.0f;
			bool replace = true;

			bool provideSource = false;
			AudioSource source = null;

			if (parameters.Length > 1)
				volume = float.Parse(parameters[1]);

			if (parameters.Length > 2)
				delay = float.Parse(parameters[2]);

			if (parameters.Length > 3)
				replace = (parameters[3] == "true");

			if (parameters.Length > 4)
			{
				provideSource = (parameters[4] == "true");
			}

			float panStereo = SoundManager.GetInstance().GetComponent<AudioSource>().panStereo;
			if (provideSource || panStereo != 0)
			{
				source = SoundManager.GetInstance().GetComponent<AudioSource>();
			}

			if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList != null && 
				GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName))
			{
				List<string> list = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName];
				SoundManager.GetInstance().PlaySoundEffect(list[0], list[1] + list[2], volume, delay, true, replace, source, null);
			}
			else
			{
				Trace.TraceWarning("Sound: [" + soundName + "] Not Found in soundlist");
			}
		}

		public override void PauseAllSoundEffects()
		{
			SoundManager.GetInstance().PauseAllSoundEffects();
		}

		public override void ResumeAllSoundEffects()
		{
			SoundManager.GetInstance().ResumeAllSoundEffects();
		}

		/// <summary>
		/// Also clears sync tracking. Handle_SOUND_EVENT has no case for this command.
		/// </summary>
		public override void StopAllSoundEffects()
		{
			SoundManager.GetInstance().StopAllSoundEffects();
			ResetLoopingMusicSync();
		}

		/// <summary>
		/// Stops by the third sound-list item alone, unlike the play calls, which pass the second
		/// and third items joined.
		/// </summary>
		public override void StopSoundEffect(string[] soundName)
		{
			if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList != null &&
				GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName[0]))
			{
				List<string> list = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName[0]];
				SoundManager.GetInstance().StopSoundEffect(list[2]);
			}
			else
			{
				Trace.TraceWarning("Sound: [" + soundName[0] + "] Not Found in soundlist");
			}
		}

		public override void StopLoopingSoundEffect(string[] soundName)
		{
			if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList != null && 
				GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName[0]))
			{
				List<string> list = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName[0]];
				SoundManager.GetInstance().StopLoopingSoundEffect(list[2]);
			}
			else
			{
				Trace.TraceWarning("Sound: [" + soundName[0] + "] Not Found in soundlist");
			}
		}

		public override void StopAllLoopingSoundEffects()
		{
			SoundManager.GetInstance().StopAllLoopingSoundEffects();
		}

		/// <summary>
		/// Switches to a non-looping track (final argument false) and records the volume in the
		/// model. It clears the loop alias and sync tracking, so synced effects stop aligning.
		/// </summary>
		public override void SwitchMusic(string[] parameters)
		{
			string aliasName = parameters[0];

			float volume = 0.5f;
			float delay = 0.0f;
			float fadeIn = 0.0f;

			if (parameters.Length > 1)
				volume = float.Parse(parameters[1]);

			if (parameters.Length > 2)
				delay = float.Parse(parameters[2]);

			if (parameters.Length > 3)
				fadeIn = float.Parse(parameters[3]);

			Dictionary<string, List<string>> soundList = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList;
			if (soundList != null && soundList.ContainsKey(aliasName))
			{
				List<string> list = soundList[aliasName];
				SoundManager.GetInstance().SwitchMusic(list[0], list[1] + list[2], volume, delay, fadeIn, false);
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<float>("MusicVolume", volume);
				currentMusicLoopName = string.Empty;
				ResetLoopingMusicSync();
			}
			else
			{
				Trace.TraceWarning("Sound: [" + aliasName + "] Not Found in soundlist");
			}
		}

		public override void SwitchMusicLoop(string[] parameters)
		{
			string aliasName = parameters[0];
			// A repeated request for the loop already current returns before any parsing, so the
			// track is not restarted and any new volume is ignored.
			if(currentMusicLoopName == aliasName)
			{
				return;
			}

			float volume = 0.5f;
			float delay = 0.0f;
			float fadeIn = 0.0f;

			if (parameters.Length > 1)
				volume = float.Parse(parameters[1]);

			if (parameters.Length > 2)
				delay = float.Parse(parameters[2]);

			if (parameters.Length > 3)
				fadeIn = float.Parse(parameters[3]);

			Dictionary<string, List<string>> soundList = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList;
			if (soundList != null && GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(aliasName))
			{
				List<string> list = soundList[aliasName];
				SoundManager.GetInstance().SwitchMusic(list[0], list[1] + list[2], volume, delay, fadeIn, true);
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<float>("MusicVolume", volume);
				currentMusicLoopName = aliasName;

				// A sixth sound-list item gives the sync interval, parsed with the invariant
				// culture so a dot decimal works under any locale, and the loop clock starts now.
				// For example, an item of 0.5 aligns synced effects to half-second steps from this
				// moment.
				if(list.Count >= 6)
				{
					loopingMusicSyncTime = float.Parse(list[5], System.Globalization.CultureInfo.InvariantCulture);
					loopingMusicStartTime = Time.time;
				}
				else
				{
					loopingMusicSyncTime = 0;
					loopingMusicStartTime = -1;
				}
				// Any pause recorded for an earlier loop is discarded.
				loopingMusicPauseTime = 0;
			}
			else
			{
				Trace.TraceWarning("Sound: [" + aliasName + "] Not Found in soundlist");
			}
		}

		/// <summary>
		/// Parameters are delay then fade-in, both optional and 0 by default.
		/// </summary>
		public override void PlayMusic(string[] parameters)
		{
			float delay = 0.0f;
			float fadeIn = 0.0f;

			if (parameters.Length > 0)
				delay = float.Parse(parameters[0]);

			if (parameters.Length > 1)
				fadeIn = float.Parse(parameters[1]);


			SoundManager.GetInstance().PlayMusic(delay, fadeIn);
		}

		public override void PlayMusicOnce(string[] parameters)
		{
			float delay = 0.0f;
			float fadeIn = 0.0f;
			if (parameters.Length > 0)
				delay = float.Parse(parameters[0]);
			if (parameters.Length > 1)
				fadeIn = float.Parse(parameters[1]);

			SoundManager.GetInstance().PlayMusicOnce(delay, fadeIn);
		}

		public override void ClearMusicName()
		{
			SoundManager.GetInstance().ClearMusicName();
		}

		/// <summary>
		/// Clears the loop alias first, so a later SwitchMusicLoop with the same alias starts again
		/// instead of being ignored.
		/// </summary>
		public override void StopMusic()
		{
			currentMusicLoopName = string.Empty;
			SoundManager.GetInstance().StopMusic();

			ResetLoopingMusicSync();
		}

		/// <summary>
		/// Clears the looping-music sync tracking, as when no synced loop is playing.
		/// </summary>
		private void ResetLoopingMusicSync()
		{
			loopingMusicSyncTime = 0;
			loopingMusicStartTime = -1;
			loopingMusicPauseTime = 0;
		}

		public override void PauseMusic()
		{
			SoundManager.GetInstance().PauseMusic();

			// Pause time is only recorded while a synced loop is tracked.
			if(loopingMusicStartTime > 0)
			{
				loopingMusicPauseTime = Time.time;
			}
		}

		public override void ResumeMusic()
		{
			SoundManager.GetInstance().ResumeMusic();

			if(loopingMusicStartTime > 0)
			{
				// Restores the position inside the loop. With start 10, pause at 16 and resume at
				// 30, the offset of 6 makes the new start 24, so the paused span does not count
				// toward sync delays.
				float curTime = Time.time;
				float pauseTime = loopingMusicPauseTime - loopingMusicStartTime;
				loopingMusicStartTime = curTime - pauseTime;
			}
		}

		/// <summary>
		/// Parameters are the target volume and a second value that Handle_SOUND_EVENT fills from
		/// FadeOutDuration; they default to 0.5 and 0.
		/// </summary>
		public override void FadeMusic(string[] parameters)
		{
			float volume = 0.5f;
			float delay = 0.0f;

			if (parameters.Length > 0)
				volume = float.Parse(parameters[0]);

			if (parameters.Length > 1)
				delay = float.Parse(parameters[1]);

			SoundManager.GetInstance().FadeMusic(volume, delay);
		}

		public override void ToggleMusic()
		{
			SoundManager.GetInstance().ToggleMusic();
		}

		/// <summary>
		/// Sets the pan directly on the SoundManager's AudioSource, or 0 when no parameter is
		/// given. A non-zero value also makes PlaySoundEffect and LoopSoundEffect pass that source
		/// along.
		/// </summary>
		public override void PanStereo(string[] parameters)
		{
			float pan = 0f;

			if (parameters.Length > 0)
				pan = float.Parse(parameters[0]);

			AudioSource source = SoundManager.GetInstance().GetComponent<AudioSource>();
			source.panStereo = pan;
		}
	}
}
