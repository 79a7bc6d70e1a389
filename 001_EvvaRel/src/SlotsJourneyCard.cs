using UnityEngine;

/// <summary>
/// The journey card of the slots lobby's journey view; when launched it flips over and shows
/// its back face ("Backface" child).
/// </summary>
public class SlotsJourneyCard : JourneyCard
{
    public void showBackface()
    {
        Transform backface = transform.Find("Backface");
        if (backface != null)
        {
            backface.gameObject.SetActive(true);
        }
    }
}
