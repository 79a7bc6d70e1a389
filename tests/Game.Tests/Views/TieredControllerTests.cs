using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The main controller's back stack of screens, before any screen has been pushed.
	/// </summary>
	[Collection("EngineLoop")]
	public class TieredControllerTests
	{
		[Fact]
		public void Parent_subview_with_no_screen_pushed_is_none()
		{
			MainController controller = new GameObject("MainControllerTest").AddComponent<MainController>();

			Assert.Null(controller.GetParentSubview());
		}
	}
}
