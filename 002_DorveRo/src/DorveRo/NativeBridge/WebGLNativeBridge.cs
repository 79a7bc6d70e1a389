/*
 * Adds no overrides, so every base fallback value applies here.
 */
using UnityEngine;
using DorveRo.NativeBridge;

namespace DorveRo.NativeBridge 
{
	public class WebGLNativeBridge : NativeBridgeManager
	{
	}
}
