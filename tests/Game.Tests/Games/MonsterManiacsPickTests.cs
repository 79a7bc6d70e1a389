using System.Linq;
using EvvaRel.Games.MonsterManiacs;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// MonsterManiacs' pick bonus: a coffin's pick takes the coffins out of play at once, so a second coffin tapped
	/// while the first pick's effects clear starts no second pick.
	/// </summary>
	[Collection("EngineLoop")]
	public class MonsterManiacsPickTests
	{
		[Fact]
		public void Once_a_coffin_is_picked_no_coffin_takes_a_tap_while_the_effects_clear()
		{
			// The scene's cameras, which the buttons' managers take as they are made.
			Views.DialogManagerTests.MakeViewport();
			var view = new GameObject("MonsterManiacsPickBonusSubView").AddComponent<MonsterManiacsPickBonusSubView>();
			try
			{
				view.BoxRoot = new GameObject("BoxRoot");
				view.BoxRoot.transform.parent = view.transform;
				var coffins = Enumerable.Range(0, 15).Select(i =>
				{
					var slot = new GameObject("boxRoot" + i);
					slot.transform.parent = view.BoxRoot.transform;
					var box = new GameObject("box");
					box.transform.parent = slot.transform;
					return box.AddComponent<ScalingButton>();
				}).ToList();

				view.Picked(coffins[0].gameObject);

				Assert.All(coffins, coffin => Assert.False(coffin.IsEnabled));
			}
			finally
			{
				Object.DestroyImmediate(view.gameObject);
			}
		}
	}
}
