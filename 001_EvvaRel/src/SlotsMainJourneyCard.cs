using UnityEngine;

/// <summary>
/// The journey card on the slots home view; pressing it opens the journey view when the card
/// can launch, and shows a tooltip while the journey is locked.
/// </summary>
public class SlotsMainJourneyCard : JourneyCard
{
	private const string LOCKED_TOOLTIP_TEXT = "KEEP PLAYING TO UNLOCK";
	private Tooltip tooltip = null;

	protected override void Awake()
	{
		base.Awake();
		// The tooltip arrives asynchronously, as on the strip card.
		Tooltip.Create(gameObject, Vector3.zero, delegate(Tooltip created)
		{
			tooltip = created;
		});
	}

	public void ShowLockedTooltip()
	{
		if (tooltip != null)
		{
			tooltip.Show(LOCKED_TOOLTIP_TEXT, 0, 2.0f);
		}
	}
}
