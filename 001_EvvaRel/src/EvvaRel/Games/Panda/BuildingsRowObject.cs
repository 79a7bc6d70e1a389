using UnityEngine;
using System.Collections.Generic;

namespace EvvaRel.Games.Panda
{
	public class BuildingsRowObject : MonoBehaviour {

		/// <summary>
		/// Filled in the scene; this row only holds the list.
		/// </summary>
		public List<BuildingObject>	buildings = new List<BuildingObject>();
		
		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
