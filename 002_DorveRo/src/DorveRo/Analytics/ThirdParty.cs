/*
 * Flags enum of analytics destinations; the mixed-case members alias the capitalized ones, and one
 * member sets two bits, 4 | 128 = 132.
 */
namespace DorveRo.Analytics
{
	using System;
	[Flags]
	public enum ThirdParty
	{
		None = 0,
		ADJUST = 1 << 0,
		KONTAGENT = 1 << 1,
		OTHERLEVELS = (1 << 2) | (1 << 7),
		AdjustEvent = ADJUST,
		Kontagent = KONTAGENT,
		OtherLevels = OTHERLEVELS,
		FACEBOOK = 1 << 3,
		Mixpanel = 1 << 4,
	}
}
