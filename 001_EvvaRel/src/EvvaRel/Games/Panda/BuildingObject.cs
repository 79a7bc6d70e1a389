/*
 * Switches a building between its normal and frozen look by activating one of two children found
 * in Start under the names normal and frozen.
 */
using UnityEngine;

namespace EvvaRel.Games.Panda
{
	public class BuildingObject : MonoBehaviour
	{	
		protected GameObject		normal = null;
		protected GameObject		frozen = null;
		
		// Use this for initialization
		void Start ()
		{
			normal = transform.FindChild("normal").gameObject;
			frozen = transform.FindChild("frozen").gameObject;
			normal.SetActive(true);
			frozen.SetActive(false);
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		/// <summary>
		/// Needs Start to have run first, since the child references are null until then.
		/// </summary>
		public void SetFrozen()
		{
			normal.SetActive(false);
			frozen.SetActive(true);
		}
	}
}
