using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// A roll-up label eases its shown number to the target over its lerp time; the roll-up-down
	/// kind eases down to a lower target as well.
	/// </summary>
	[Collection("EngineLoop")]
	public class RollUpTextFieldTests
	{
		[Fact]
		public void Roll_down_label_passes_between_values_before_it_reaches_a_lower_target()
		{
			RollUpDownTextField label = new GameObject("RollUpDown").AddComponent<RollUpDownTextField>();
			label.ForceJumpToValue(200);
			// A second's roll, so one frame (a third of a second at most) stays midway.
			label.SetLerpTargetTime(1m);
			EngineLoop.RunFrames(1);

			label.SetRollUpTarget(100);
			EngineLoop.RunFrames(1);
			decimal midway = label.displayedValue;
			EngineLoop.RunUntil(() => label.currentValue == 100m, 600);

			Assert.InRange(midway, 101m, 199m);
			Assert.Equal(100m, label.displayedValue);
			Assert.Equal(100m, label.currentValue);
		}
	}
}
