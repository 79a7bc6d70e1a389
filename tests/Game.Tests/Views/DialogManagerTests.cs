using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// DialogManager shows one dialog at a time: a new dialog hides the one showing, which comes
	/// back when the new one is dismissed; a dialog waiting for the player's confirmation stays.
	/// </summary>
	[Collection("EngineLoop")]
	public class DialogManagerTests
	{
		/// <summary>The part of the first scene the managers find: the views anchor and the cameras.</summary>
		internal static void MakeViewport()
		{
			if (GameObject.Find("/Viewport") != null)
			{
				return;
			}
			Transform viewport = new GameObject("Viewport").transform;
			new GameObject("Views").transform.parent = viewport;
			foreach (string camera in new[] { "MainCamera", "BackgroundCamera", "DialogCamera", "UI-DialogCamera", "UICamera", "SubViewCamera", "StripCamera", "StripEffectsCamera", "ProgressiveCamera" })
			{
				GameObject go = new GameObject(camera);
				go.transform.parent = viewport;
				go.AddComponent<Camera>();
			}
		}

		private static DialogManager Manager()
		{
			MakeViewport();
			DialogManager manager = DialogManager.GetInstance();
			manager.DismissAllDialogs();
			ViewManager.GetInstance().dialogAnchor = new GameObject("DialogAnchor");
			return manager;
		}

		private static GameObject DialogPrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.AddComponent<Dialog>();
			return prefab;
		}

		[Fact]
		public void A_dialog_shown_over_another_hides_it_until_it_is_dismissed()
		{
			DialogManager manager = Manager();

			Dialog first = manager.ShowDialog(DialogPrefab("First"));
			Dialog second = manager.ShowDialog(DialogPrefab("Second"));

			Assert.Same(second, manager.activeDialog);
			Assert.False(first.gameObject.activeSelf);

			manager.DismissDialog();
			Assert.Same(first, manager.activeDialog);
			Assert.True(first.gameObject.activeSelf);

			manager.DismissDialog();
			Assert.False(manager.IsDialogVisible());
		}

		[Fact]
		public void A_dialog_waiting_for_confirmation_is_not_dismissed()
		{
			DialogManager manager = Manager();

			Dialog confirm = manager.ShowDialog(DialogPrefab("Confirm"), DialogManager.DialogTagEnum.UserConfirm);
			manager.DismissDialog();

			Assert.Same(confirm, manager.activeDialog);

			manager.DismissDialogsWithTag(DialogManager.DialogTagEnum.UserConfirm);
			Assert.False(manager.IsDialogVisible());
		}
	}
}
