using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// Chip piles and stacks build their chips from the "main" bundle's chip prefab: a pile's stacks
	/// near the middle of a row stand taller than the row's base; a stack builds its whole height
	/// even when the prefab comes after it is running.
	/// </summary>
	[Collection("EngineLoop")]
	public class ChipStackTests
	{
		[Fact]
		public void Pile_of_two_stacks_gives_each_its_own_bonus_over_the_row_base()
		{
			ChipPileController pile = new GameObject("ChipPile").AddComponent<ChipPileController>();
			pile.SetupStacks(2);

			EngineLoop.RunFrames(10);

			// Base 2, plus 2 for the row: the stack beside the midpoint gets 1 more, the one on it 2 more.
			Assert.Equal(new[] { 5, 6 }, pile.Stacks.Select(stack => stack.Chips.Count).ToArray());
		}

		[Fact]
		public void Stack_active_on_awake_builds_all_its_chips_once_activated_later()
		{
			ChipStack stack = new GameObject("ChipStack").AddComponent<ChipStack>();
			EngineLoop.RunFrames(120);

			stack.Activate(true);
			EngineLoop.RunFrames(600);

			// Enough chips to reach from the stack down to the bottom of the screen, plus one.
			int expected = Mathf.CeilToInt(CameraUtils.GetScaledResolution().y / 2f / 60f) + 1;
			Assert.Equal(expected, stack.transform.childCount);
		}
	}
}
