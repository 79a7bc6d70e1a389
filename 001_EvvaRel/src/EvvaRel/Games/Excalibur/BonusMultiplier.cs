/*
 * Declares bounce directions and a multiplier pick holding icon, text, winner flag and index.
 */
using UnityEngine;


namespace EvvaRel.Games.Excalibur
{
	public enum BounceType
	{
		In,
		Out,
		None
	};
	struct MultiplierPick
	{
		public GameObject icon;
		public GameObject text;
		public bool Winner;
		public int index;
	}
}
