/*
 * Serializable set of audio clips for a quest window, its nodes and its stages; a config either
 * starts empty or copies another config's clip references.
 */
using UnityEngine;
using System;

[Serializable]
public class AdventureQuestAudioConfig 
{
    public AudioClip WindowOpen;
    public AudioClip WindowClosed;
    public AudioClip NodeIdle;
    public AudioClip NodeComplete;
    public AudioClip[] StageAudio;

	public AdventureQuestAudioConfig()
	{
		WindowOpen = null;
		WindowClosed = null;
		NodeIdle = null;
		NodeComplete = null;
		StageAudio = new AudioClip[5];
	}
	
	public AdventureQuestAudioConfig(AdventureQuestAudioConfig audioConfig)
	{
		WindowOpen = audioConfig.WindowOpen;
		WindowClosed = audioConfig.WindowClosed;
		NodeIdle = audioConfig.NodeIdle;
		NodeComplete = audioConfig.NodeComplete;
		// Shares the source's array rather than copying it, so element changes show in both
		// configs.
		StageAudio = audioConfig.StageAudio;
	}
}
