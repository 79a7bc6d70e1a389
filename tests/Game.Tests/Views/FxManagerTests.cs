using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// FxManager runs each effect in its named group; a finished effect is cleaned up, and the
	/// group's holder goes once its last effect is done.
	/// </summary>
	public class FxManagerTests
	{
		private class CountingFx : IManagedFx
		{
			public string Group { get; set; }
			public FxCoroutainer Coroutainer { get; set; }
			public int Plays;
			public int CleanUps;

			public IEnumerator Play(fxCompleteCallback completeCallback)
			{
				Plays++;
				yield return null;
				completeCallback(this);
			}

			public IEnumerator CleanUp()
			{
				CleanUps++;
				yield return null;
			}
		}

		[Fact]
		public void Finished_effect_is_cleaned_up_and_its_group_removed()
		{
			var manager = new GameObject("FxManagerTest").AddComponent<FxManager>();
			var first = new CountingFx();
			var second = new CountingFx();

			manager.SpawnFX(first, "wins");
			manager.SpawnFX(second, "wins");
			Assert.NotNull(manager.transform.Find("Fxgroup_wins"));

			EngineLoop.RunFrames(10);

			Assert.Equal(1, first.Plays);
			Assert.Equal(1, first.CleanUps);
			Assert.Equal(1, second.CleanUps);
			Assert.Null(manager.transform.Find("Fxgroup_wins"));
		}
	}
}
