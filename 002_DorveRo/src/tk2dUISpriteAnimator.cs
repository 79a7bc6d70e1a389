using UnityEngine;

/// <summary>
/// This overrides the default tk2dSpriteAnimator spritesheet functionality, and makes it 
/// not dependent on UI and game speeds
/// </summary>
[AddComponentMenu("2D Toolkit/UI/Core/tk2dUISpriteAnimator")]
public class tk2dUISpriteAnimator : tk2dSpriteAnimator
{
	/// <summary>
	/// Steps the animation with tk2dUITime so it keeps moving when timeScale is zero.
	/// </summary>
	public override void LateUpdate ()
	{
		UpdateAnimation (tk2dUITime.deltaTime);
	}
}
