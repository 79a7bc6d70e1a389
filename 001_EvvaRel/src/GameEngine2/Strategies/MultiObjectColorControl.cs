using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Gives one color to several objects at once: setting ColorPicker colors the material of
	/// every renderer under each of ColoredObjects (under this object when none are given).
	/// </summary>
	public class MultiObjectColorControl : MonoBehaviour
	{
		public GameObject[] ColoredObjects;

		protected Color colorPicker = Color.white;

		public Color ColorPicker
		{
			get { return colorPicker; }
			set
			{
				colorPicker = value;
				GameObject[] targets = (ColoredObjects != null && ColoredObjects.Length > 0) ? ColoredObjects : new GameObject[] { gameObject };
				foreach (GameObject target in targets)
				{
					if (target == null)
					{
						continue;
					}
					foreach (Renderer coloredRenderer in target.GetComponentsInChildren<Renderer>(true))
					{
						coloredRenderer.material.color = colorPicker;
					}
				}
			}
		}
	}
}
