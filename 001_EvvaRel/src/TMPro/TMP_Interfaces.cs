/*
 * Text elements rebuild on canvas updates. The internal tween value takes a float percentage and
 * reports its duration, time-scale handling and target validity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public interface ITextElement
	{
		Material sharedMaterial { get; }
		void Rebuild(CanvasUpdate update);
		int GetInstanceID();
	}

	internal interface ITweenValue
	{
		void TweenValue(float floatPercentage);
		bool ignoreTimeScale { get; }
		float duration { get; }
		bool ValidTarget();
	}
}
