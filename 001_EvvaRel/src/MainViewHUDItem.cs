/*
 * Gives one HUD element behaviour chosen by its type field. When the global lock and unlock events
 * fire, it enables or disables buttons. It also reports a fixed layout width and picks an entry
 * animation in Show. Handlers are added in Start and removed in OnDestroy; removing a handler that
 * was never added does nothing, so destruction before Start is harmless. For MAINMENU the target
 * position comes from the MainMenu on a child named MenuUI rather than from visiblePosition.
 */
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;

public class MainViewHUDItem : HUDItem 
{

	public enum Type
	{
		HEADERBAR,
		BACKBUTTON,
		MAINMENU,
		CHIPS,
		LOYALTY,
		LEVEL,
		POPSICLE,
		ACCUMULATOR,
		STRIPBUTTON,
		SPINBUTTON,
		PROMOBANNER,
		HOURLYBONUS,
		VIDEOADBONUS,
		FAVORATES_TOGGLE,
		GENERIC
	}
	
	public Type type = Type.GENERIC;
	public const float BOUNCE_POSITION_INTERVAL = 0.25f;
	public const float BOUNCE_SHAKE_INTERVAL = 0.125f;
	public const float BOUNCE_MAGNITUDE = 20;
	const float BACK_BUTTON_WIDTH = 260;
	const float CHIP_ACCUMULATOR_WIDTH = 620;
	const float LOYALTY_ACCUMULATOR_WIDTH = 440;
	const float LEVEL_ACCUMULATOR_WIDTH = 456;
	const float VIP2_ACCUMULATOR_WIDTH = 100;
	
	public void Start()
	{
		EventManager.LockView += OnLockView;
		EventManager.UnlockView += OnUnlockView;		
	}
	
	private void OnUnlockView()
	{
		// The item's own button, if any, is re-enabled for every type; BACKBUTTON and CHIPS also
		// re-enable a child button.
		BaseButton button = gameObject.GetComponent<BaseButton>();
		if(button != null)
		{
			button.SetButtonEnabled(true);
		}		

		switch(type)
		{
			case Type.BACKBUTTON:
				// Find must return the child, since GetComponent is called on it directly; the
				// null check covers only a missing component.
				button = transform.Find("Button").GetComponent<BaseButton>();
				if(button != null)
				{
					button.SetButtonEnabled(true);
				}
				break;
			case Type.CHIPS:
				button = transform.Find("BuyButton").GetComponent<BaseButton>();
				if(button != null)
				{
					button.SetButtonEnabled(true);
				}
				break;				
		}
	}
	
	private void OnLockView (bool shouldLockBackButton)
	{
		BaseButton button = gameObject.GetComponent<BaseButton>();
		if(button != null)
		{
			button.SetButtonEnabled(false);
		}		
		
		switch(type)
		{
			case Type.BACKBUTTON:
				// The back button's child is locked only when the event asks for it, but unlock
				// always re-enables it.
				if(shouldLockBackButton)
				{
					button = transform.Find("Button").GetComponent<BaseButton>();
					if(button != null)
					{
						button.SetButtonEnabled(false);
					}
				}
				break;
			case Type.CHIPS:
				button = transform.Find("BuyButton").GetComponent<BaseButton>();
				if(button != null)
				{
					button.SetButtonEnabled(false);
				}
				break;
		}
	}
	
	public float GetWidth()
	{
		// Only four types have a width; any other, such as HEADERBAR, returns 0.
		switch(type)
		{
		case Type.BACKBUTTON:
			return BACK_BUTTON_WIDTH;
		case Type.CHIPS:
			return CHIP_ACCUMULATOR_WIDTH;
		case Type.LOYALTY:
			return LOYALTY_ACCUMULATOR_WIDTH;
		case Type.LEVEL:
			return LEVEL_ACCUMULATOR_WIDTH;
		default:
			return 0;
		}

	}
	
	public override void Show(float interval = 0.25f)
	{
		// Promo banners return at once, so their shown flag, position and active state stay as
		// they were.
		if (type == Type.PROMOBANNER)
			return;			
			
		// Every other type first snaps to showingPosition and activates, then animates toward its
		// target.
		shown = true;
		transform.localPosition = showingPosition;
		gameObject.SetActive(true);
		switch(type)
		{
		case Type.HEADERBAR:
			transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(interval), visiblePosition).easeType = GoEaseType.CubicIn;

            break;
		case Type.CHIPS:
		case Type.LOYALTY:
		case Type.LEVEL:
			// Counters bounce with a -20 x offset, the back button with +20 x, and the menu and
			// bonus items with +20 y. Both intervals go through MasterAnimationTuner.
			GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(-BOUNCE_MAGNITUDE, 0, 0), ConfigManager.Config.MasterAnimationTuner(BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL));
            break;
		case Type.BACKBUTTON:
			GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(BOUNCE_MAGNITUDE, 0, 0), ConfigManager.Config.MasterAnimationTuner(BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL));
            break;				
		case Type.MAINMENU:
	        MainMenu menu = GameObjectUtils.GetChildGameObjectByName(gameObject, "MenuUI").GetComponent<MainMenu>();
			Vector3 visiblePos = menu.GetVisiblePosition();
			GoTweenEffects.BounceTransform(transform, visiblePos, new Vector3(0, BOUNCE_MAGNITUDE, 0), ConfigManager.Config.MasterAnimationTuner(BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL));
            break;			
		case Type.POPSICLE:
		case Type.HOURLYBONUS:
		case Type.VIDEOADBONUS:			
			GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(0, BOUNCE_MAGNITUDE, 0), ConfigManager.Config.MasterAnimationTuner(BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL));
            break;
		default:
            // The default case passes the fixed BOUNCE_POSITION_INTERVAL to the base, not the
            // caller's interval.
            base.Show(BOUNCE_POSITION_INTERVAL);
            break;
		}
	}
	
	public override void Hide(System.Action callback = null, float interval = 0.25f)
	{
		base.Hide (callback, interval);

	}
	
	public void OnDestroy()
	{
		EventManager.LockView -= OnLockView;
		EventManager.UnlockView -= OnUnlockView;		
	}	
}
