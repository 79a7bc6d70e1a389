using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The effects that colour what they are put on: ShiftingColor fades a renderer's alpha by its amplitude, and the
	/// anticipation frame's highlights take the texture, colour and shader set for highlights.
	/// </summary>
	[Collection("EngineLoop")]
	public class EffectColourTests
	{
		[Fact]
		public void A_shifting_colour_fades_the_alpha_by_its_amplitude()
		{
			var go = new GameObject("Shift");
			go.SetActive(false);
			Material mat = go.AddComponent<MeshRenderer>().material;
			mat.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.25f));
			// The default amplitude, 128 of 256, adds half to the alpha; frequency is the fade's length in seconds.
			go.AddComponent<ShiftingColor>().frequency = 0.1f;
			go.SetActive(true);

			Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(mat.GetColor("_TintColor").a - 0.75f) < 0.001f, 120), "alpha " + mat.GetColor("_TintColor").a);
			Object.Destroy(go);
		}

		[Fact]
		public void An_anticipation_highlight_takes_the_highlight_texture_colour_and_shader()
		{
			var go = new GameObject("Sparkles");
			// Inactive: its frame, the slot library's prefab, is not built here; the highlight is played on its own.
			go.SetActive(false);
			var module = go.AddComponent<AnticipationSparkleModule>();
			module.sparkleTexture = new Texture2D(8, 8);
			module.highlightTexture = new Texture2D(4, 4);
			module.highlightColor = new Color(1f, 0.5f, 0f, 0.8f);
			var highlight = new GameObject("HighlightTop");
			Material mat = highlight.AddComponent<MeshRenderer>().material;
			// What init gives every part of the frame before its highlights play.
			mat.mainTexture = module.sparkleTexture;

			module.highlightAnim(highlight, 0f, 2).MoveNext();

			Assert.Same(module.highlightTexture, mat.mainTexture);
			Assert.Equal(new Color(1f, 0.5f, 0f, 0f), mat.GetColor("_TintColor"));
			Assert.True(EngineLoop.RunUntil(() => mat.shader != null, 600), "no highlight shader");
			Object.Destroy(go);
			Object.Destroy(highlight);
		}
	}
}
