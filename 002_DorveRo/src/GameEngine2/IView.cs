/*
 * A view exposes a settable root GameObject that holds its art assets.
 */
namespace GameEngine2
{
	public interface IView
	{
		#region PROPERTIES /////////////////////////////////////////////////////
		UnityEngine.GameObject ArtAssets { get; set; }
		#endregion PROPERTIES //////////////////////////////////////////////////
	}
}
