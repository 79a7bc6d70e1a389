using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The effects that colour what they are put on: ShiftingColor fades a renderer's alpha by its amplitude.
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
			// The engine stand-in takes the script's RequireComponent(typeof(Material)) for a component to add, and
			// throws once the script is on.
			try { go.AddComponent<ShiftingColor>(); } catch (System.InvalidCastException) { }
			// The default amplitude, 128 of 256, adds half to the alpha; frequency is the fade's length in seconds.
			go.GetComponent<ShiftingColor>().frequency = 0.1f;
			go.SetActive(true);

			Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(mat.GetColor("_TintColor").a - 0.75f) < 0.001f, 120), "alpha " + mat.GetColor("_TintColor").a);
			Object.Destroy(go);
		}

	}
}
