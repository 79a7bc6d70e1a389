using UnityEngine;
using System.Collections.Generic;

/**
	TabButtonGroup is a simple mutual exclusion setup for a group of ToggleButtons (ensures only one can be toggled).
	
	Currently this is intended to be a setup, and then mouse usage, but could easily be extended to do other
	things and programatically change states.
*/

public class TabButtonGroup : MonoBehaviour
{
	/// <summary>
	/// Set once buttons are collected and the initial selection applied.
	/// </summary>
	protected bool m_isGroupSetup = false;

	[SerializeField] private TabButton m_selectedButton;
	private List<TabButton> m_buttons = new List<TabButton>();

	public int Count
	{
		get{return m_buttons.Count;}
	}
	
	/// <summary>
	/// Linear search by GameObject name; returns null when no button matches.
	/// </summary>
	public TabButton this[string name]
	{
		get
		{
			int i;
			for (i = 0; i < m_buttons.Count; ++i)
			{
				if (m_buttons[i].name == name)
					return m_buttons[i];
			}
			return null;
		}
	}
	
	// Use this for initialization
	public virtual void SetupTabButtonGroup()
	{
		TabButton[] buttons = gameObject.GetComponentsInChildren<TabButton>();
		for(int i = 0; i < buttons.Length; ++i)
		{
			//register against the child buttons' toggled events
			buttons[i].ButtonToggledEvent += TabButtonToggledPressed;

            m_buttons.Add(buttons[i]);			
		}

		if (m_selectedButton != null)
		{
			SelectButton(m_selectedButton.name, true);
		}

		m_isGroupSetup = true;
	}

	protected virtual void Start()
	{
		SetupTabButtonGroup();
	}
	
	/// <summary>
	/// Only the matching button may fire its event; the rest are deactivated silently so no extra
	/// toggle events run.
	/// </summary>
	public void SelectButton(string buttonName, bool isFiringEvent)
	{
		bool buttonFound = false;
		for(int i = 0; i < m_buttons.Count; ++i)
		{
			//toggle the matching button
			if (m_buttons[i].name == buttonName)
			{
				m_buttons[i].SetButtonActive(true, isFiringEvent);
				buttonFound = true;
			}
			else
			{
				m_buttons[i].SetButtonActive(false, false);
			}
		}
		
		if (!buttonFound)
		{
			PSLog.Log(this, "TabButtonGroup named " + name + "; passed a name which isn't the same as any buttons!");
		}
	}

	/// <summary>
	/// Keeps one active button: when one turns on, all others turn off without firing events.
	/// </summary>
	private void TabButtonToggledPressed(ToggleButton button)
	{
	    if (button.IsButtonActive)
		{	
			//untoggle all the children
			for (int i = 0; i < m_buttons.Count; ++i)
			{
				if (button != m_buttons[i])
				{
					m_buttons[i].SetButtonActive(false, false);
				}
			}
		}
	}
}
