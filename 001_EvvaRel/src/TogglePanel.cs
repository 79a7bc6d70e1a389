/*
 * Groups the four filter toggles, initialising and clearing them together and asking the games
 * view to reload when one is chosen. ReloadView clears allowPress, which blocks further toggle
 * presses until Reset is called.
 */
using UnityEngine;

public class TogglePanel : MainViewHUDItem
{
	private GamesView GameView;
	
	public ToggleAllUI All;
	public ToggleFavorateUI Fav;
	public ToggleHotnessUI Hot;
	public ToggleJackpotUI Jac;
	
	[HideInInspector]
	public bool allowPress = true;

	public void Init(GamesView gamesView)
	{
		GameView = gamesView;
		All.Init(this);
		Fav.Init(this);
		Hot.Init(this);
		Jac.Init(this);
	}
	
	public void InvalidateAll()
	{
		All.Invalidate();
		Fav.Invalidate();
		Hot.Invalidate();
		Jac.Invalidate();
	}
	
	public void Reset()
	{
		allowPress = true;
	}
	public void ReloadView()
	{
		allowPress = false;
		GameView.ReloadView();
	}
}
