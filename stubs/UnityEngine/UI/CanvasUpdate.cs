// Stands in for the Unity engine's UnityEngine.UI.CanvasUpdate: the canvas rebuild stages (no canvas is drawn).
namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }
}
