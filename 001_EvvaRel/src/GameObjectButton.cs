/*
 * Shows one of three visuals to match the button state: up, down or disabled. Visuals come from
 * the serialized fields, or from children named "down", "up" and "disabled" when a field is left
 * unset. Each state override first calls the base method for sound and events, then activates its
 * own visual and hides the other two, skipping any that are null.
 */
using UnityEngine;

public class GameObjectButton : BaseButton 
{
	#region Serialized Variables
	[SerializeField]
	protected		GameObject m_buttonDownVisual;			// The button down visual
	[SerializeField]
	protected		GameObject m_buttonUpVisual;			// The button up visual
	[SerializeField]
	protected		GameObject m_buttonDisabledVisual;		// The button disabled visual
	#endregion

	/// <summary>
	/// Runs from the base Awake before the button counts as awake; fills each unset visual by child
	/// name, then forces the up visual with no sound and no event so exactly one visual shows at
	/// start.
	/// </summary>
	protected override void SetupDerivedButton()
	{
		base.SetupDerivedButton();

		if (null == m_buttonDownVisual)
		{
			m_buttonDownVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "down");
		}

		if (null == m_buttonUpVisual)
		{
			m_buttonUpVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "up");
		}

		if (null == m_buttonDisabledVisual)
		{
			m_buttonDisabledVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "disabled");
		}

		// If both down and up are missing, it logs and returns without calling ButtonUp, so the
		// visuals stay as they were authored; a disabled visual on its own is not enough.
		if (null == m_buttonDownVisual && null == m_buttonUpVisual)
		{
			PSLog.LogError(this, "Button named \"" + name + "\" is lacking both a down and up state and isn't going to function correctly!");
			return;
		}

		// Always have to do an up for the button to become visible
		ButtonUp(false, false);
	}

	/// <summary>
	/// The base call comes first, so Up listeners run before the visuals swap.
	/// </summary>
	protected override void ButtonUp(bool isPlayingSound = true, bool isFiringEvent = true) 
	{
		base.ButtonUp(isPlayingSound, isFiringEvent);

		if (null != m_buttonUpVisual)
		{
			m_buttonUpVisual.SetActive(true);
		}
		if (null != m_buttonDownVisual)
		{
			m_buttonDownVisual.SetActive(false);
		}
		if (null != m_buttonDisabledVisual)
		{
			m_buttonDisabledVisual.SetActive(false);
		}
	}

	protected override void ButtonDown(bool isPlayingSound = true, bool isFiringEvent = true)
	{
		base.ButtonDown(isPlayingSound, isFiringEvent);

		if (null != m_buttonDownVisual)
		{
			m_buttonDownVisual.SetActive(true);
		}
		if (null != m_buttonUpVisual)
		{
			m_buttonUpVisual.SetActive(false);
		}
		if (null != m_buttonDisabledVisual)
		{
			m_buttonDisabledVisual.SetActive(false);
		}
	}

	/// <summary>
	/// The base method stops input and cancels any pending press before the disabled visual is
	/// shown.
	/// </summary>
	protected override void ButtonDisabled()
	{
		base.ButtonDisabled();

		if (null != m_buttonDisabledVisual)
		{
			m_buttonDisabledVisual.SetActive(true);
		}
		if (null != m_buttonUpVisual)
		{
			m_buttonUpVisual.SetActive(false);
		}
		if (null != m_buttonDownVisual)
		{
			m_buttonDownVisual.SetActive(false);
		}
	}
}
