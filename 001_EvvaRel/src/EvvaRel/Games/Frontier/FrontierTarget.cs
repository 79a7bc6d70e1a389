/*
 * Empty MonoBehaviour that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace EvvaRel.Games.Frontier
{
	public class FrontierTarget : MonoBehaviour
	{
	}
}
