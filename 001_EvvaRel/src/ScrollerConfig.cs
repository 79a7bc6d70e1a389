/*
 * Holds a scroller's card offset and scroll duration, with a constructor that copies both.
 */
using System;

[Serializable]
public class ScrollerConfig : CustomUIBase
{
	public float CardOffset = 1840f;
	public float ScrollDuration = 3f;

	public ScrollerConfig()
	{

	}

	public ScrollerConfig(ScrollerConfig config)
	{
		CardOffset = config.CardOffset;
		ScrollDuration = config.ScrollDuration;
	}
}
