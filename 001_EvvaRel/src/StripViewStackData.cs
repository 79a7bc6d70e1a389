/*
 * Describes a strip sub-view: type STRIP, init data required, a GAME back transition and a STRIP
 * forward transition, both overridden.
 */
using UnityEngine;

public class StripViewStackData : SubViewStackData 
{
	public StripViewStackData(
		string bundleName,
		string prefabPath
		) : base ( SubViewStackData.Type.STRIP, bundleName, prefabPath, true, ViewTransition.Type.GAME, true, ViewTransition.Type.STRIP, true)
	{
	}
};
