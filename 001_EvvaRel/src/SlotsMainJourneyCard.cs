/// <summary>
/// The journey card on the slots home view; pressing it opens the journey view when the card
/// can launch.
/// </summary>
public class SlotsMainJourneyCard : JourneyCard
{
}
