/*
 * Names the two faces of a card, with Front as zero and Back as one.
 */
using UnityEngine;

namespace EvvaRel.Games.Frontier
{
	public enum CardSide
	{
		Front, 
		Back
	}
}
