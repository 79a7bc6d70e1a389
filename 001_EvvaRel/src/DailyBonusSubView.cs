/// <summary>
/// The sub view that holds the daily bonus wheel. MainView leaves the balances in its HUD as they
/// are while this sub view is the current one, so the wheel's win counts up on its own.
/// </summary>
public class DailyBonusSubView : SubViewController
{
}
