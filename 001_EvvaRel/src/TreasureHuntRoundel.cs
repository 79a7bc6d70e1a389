using UnityEngine;
using EvvaRel.Framework;

/// <summary>
/// Holds the sprite renderer for a roundel, assigned in the inspector.
/// </summary>
public class TreasureHuntRoundel : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	// Use this for initialization
	void Start () {
	
	}
	
	
}
