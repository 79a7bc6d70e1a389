/*
 * Names the two card faces, Front being the default zero value.
 */
using UnityEngine;

namespace EvvaRel.Games.Melribex
{
	public enum CardSide
	{
		Front, 
		Back
	}
}
