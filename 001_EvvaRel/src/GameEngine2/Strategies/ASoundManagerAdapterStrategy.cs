/*
 * SoundEventData pairs one SoundEventHandler choice with the settings a sound request may need.
 * ASoundManagerAdapterStrategy declares one abstract method for each handler value, so an
 * implementation maps every request kind to its own sound back end. Elsewhere in this document,
 * strategies fill a SoundEventData with PlaySoundEffect and a name and dispatch it as the
 * SOUND_EVENT core event.
 */
using UnityEngine;

using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class SoundEventData
	{
		public enum SoundEventHandler
		{
			PlaySoundEffect,
			LoopSoundEffect,
			PauseAllSoundEffects,
			ResumeAllSoundEffects,
			StopAllSoundEffects,
			StopSoundEffect,
			StopLoopingSoundEffect,
			StopAllLoopingSoundEffects,
			SwitchMusic,
			SwitchMusicLoop,
			PlayMusic,
			PlayMusicOnce,
			ClearMusicName,
			StopMusic,
			PauseMusic,
			ResumeMusic,
			FadeMusic,
			ToggleMusic,
			PanStereo
		}

		/// <summary>
		/// The parameterless constructor leaves this at the enum's first value, PlaySoundEffect.
		/// </summary>
		public SoundEventHandler Handler;
		public string SoundName = string.Empty;
		/// <summary>
		/// Defaults apply to every request that does not set them: volume 0.5, replace on, no
		/// fade-out, no pan and no source.
		/// </summary>
		public float Volume = 0.5f;
		public bool Replace = true;
		public float AfterDelay;
		public float FadeInDuration;
		public float FadeOutDuration = 0;
		public float PanValue;
		public bool ProvideSource = false;

		public SoundEventData(){}

		/// <summary>
		/// Sets only the handler and the name; every other field keeps its default.
		/// </summary>
		public SoundEventData( SoundEventHandler handler, string soundName )
		{
			Handler = handler;
			SoundName = soundName;
		}
	}
	
	public abstract class ASoundManagerAdapterStrategy : AViewStrategy
    {
        public abstract void Init();
	
		#region Methods

		/// <summary>
		/// Methods that take string[] receive their arguments as strings, and each implementation
		/// decides how to read them.
		/// </summary>
		public abstract void PlaySoundEffect(string[] parameters);

        public abstract void LoopSoundEffect (string[] parameters);

        public abstract void PauseAllSoundEffects();

        public abstract void ResumeAllSoundEffects();

        public abstract void StopAllSoundEffects();

        public abstract void StopSoundEffect (string[] soundName);

        public abstract void StopLoopingSoundEffect (string[] soundName);

        public abstract void StopAllLoopingSoundEffects();

        public abstract void SwitchMusic(string[] parameters);

        public abstract void SwitchMusicLoop(string[] parameters);

        public abstract void PlayMusic(string[] parameters);
        
        public abstract void PlayMusicOnce(string[] parameters);
        
        public abstract void ClearMusicName();

        public abstract void StopMusic();

        public abstract void PauseMusic();

        public abstract void ResumeMusic();

        public abstract void FadeMusic(string[] parameters);
		
		public abstract void ToggleMusic();

        public abstract void PanStereo(string[] parameters);
		
		#endregion
    }
}
