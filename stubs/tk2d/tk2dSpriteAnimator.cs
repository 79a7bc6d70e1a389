// Stands in for 2D Toolkit's sprite animators (tk2dSpriteAnimator and the older tk2dAnimatedSprite).
// They keep which clip plays and step its frame with the frame time, at the clip's frame rate;
// the clips' frames are art that is not in the repo, so a clip is its name and a frame count.
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name = string.Empty;
	public float fps = 30f;
	public int frameCount = 1;
	public bool loop = true;
}

/// <summary>The playback both animators share: the clip, its time, and whether it plays.</summary>
internal class tk2dClipPlayback
{
	public tk2dSpriteAnimationClip DefaultClip = new tk2dSpriteAnimationClip();
	public tk2dSpriteAnimationClip CurrentClip;
	public float ClipTime;
	public bool Playing;

	public int CurrentFrame { get { return CurrentClip == null ? 0 : Mathf.Min((int)(ClipTime * CurrentClip.fps), CurrentClip.frameCount - 1); } }

	public void Play(string name, int frame)
	{
		tk2dSpriteAnimationClip clip = CurrentClip ?? DefaultClip;
		if (name != null && clip.name != name)
			clip = new tk2dSpriteAnimationClip { name = name };
		CurrentClip = clip;
		ClipTime = clip.fps > 0f ? frame / clip.fps : 0f;
		Playing = true;
	}

	/// <summary>Advances the playing clip by deltaTime; a clip that does not loop stops at its end.</summary>
	public void Update(float deltaTime)
	{
		if (!Playing || CurrentClip == null)
			return;
		ClipTime += deltaTime;
		float length = CurrentClip.fps > 0f ? CurrentClip.frameCount / CurrentClip.fps : 0f;
		if (ClipTime < length)
			return;
		if (CurrentClip.loop && length > 0f)
		{
			ClipTime %= length;
		}
		else
		{
			ClipTime = length;
			Playing = false;
		}
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	private readonly tk2dClipPlayback playback = new tk2dClipPlayback();

	public tk2dSpriteAnimationClip CurrentClip { get { return playback.CurrentClip; } }
	public int CurrentFrame { get { return playback.CurrentFrame; } }
	public bool Playing { get { return playback.Playing; } }

	public void Play() { playback.Play(null, 0); }

	public void Play(string name) { playback.Play(name, 0); }

	public void PlayFromFrame(int frame) { playback.Play(null, frame); }

	public void Stop() { playback.Playing = false; }

	public void StopAndResetFrame()
	{
		playback.Playing = false;
		playback.ClipTime = 0f;
	}

	public void UpdateAnimation(float deltaTime) { playback.Update(deltaTime); }

	public virtual void LateUpdate() { UpdateAnimation(Time.deltaTime); }
}

/// <summary>The older animated sprite: a sprite that animates itself the same way.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	private readonly tk2dClipPlayback playback = new tk2dClipPlayback();

	public bool Playing { get { return playback.Playing; } }

	public void Play() { playback.Play(null, 0); }

	public void Play(string name) { playback.Play(name, 0); }

	public void Stop() { playback.Playing = false; }

	public void StopAndResetFrame()
	{
		playback.Playing = false;
		playback.ClipTime = 0f;
	}

	private void LateUpdate() { playback.Update(Time.deltaTime); }
}
