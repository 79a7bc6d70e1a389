/*
 * Holds where a gamble button attaches: a parent transform, a local offset and a layer index.
 */
using UnityEngine;

namespace DorveRo.Meta.Gamble
{
	public class GambleButtonAnchor
	{
		public Transform parent;
		public Vector3 offset;
		public int layerIndex;

		public GambleButtonAnchor(Transform parent, Vector3 offset = default(Vector3), int layerIndex = 0)
		{
			this.parent = parent;
			this.offset = offset;
			this.layerIndex = layerIndex;
		}
	}
}
