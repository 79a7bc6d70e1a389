/*
 * Tile flag bits sit at positions 24 to 26 (0x1000000, 0x2000000, 0x4000000), so this enum never
 * uses bits 0 to 23.
 */
using UnityEngine;

[System.FlagsAttribute]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26,
}
