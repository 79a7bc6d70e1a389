/*
 * On Start, sets x scale to (world width + 250) divided by rendered width; y and z scale become 1.
 */
using UnityEngine;
using EvvaRel.Framework;

namespace EvvaRel.Games.Atw
{
	public class AtwHogUI : MonoBehaviour 
	{
		// Use this for initialization
		void Start()
		{
			float adjustedScale = (ScreenUtils.WorldWidth + 250) / this.GetComponent<Renderer>().bounds.size.x;
			this.transform.localScale = new Vector3(adjustedScale, 1, 1);
		}
	}
}
