/*
 * Component holding a symbol's background sprite and a starting Y value.
 */
using UnityEngine;

namespace EvvaRel.Framework
{
public class SlotSymbol : MonoBehaviour {

	public tk2dSprite backgroundImage;
	public float primeStartY;
}
}
