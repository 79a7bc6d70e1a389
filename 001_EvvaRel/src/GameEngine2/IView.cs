/*
 * Contract for a view holding a settable GameObject of art assets.
 */
using UnityEngine;

namespace GameEngine2
{
	public interface IView
	{
		GameObject ArtAssets { get; set; }
	}
}
