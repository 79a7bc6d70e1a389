/*
 * Singleton that keeps the registered GUI widgets sorted by world z. While input is enabled, it
 * lets them poll for input once per frame in that order. The first widget that reports it is
 * handling a press blocks all later widgets that frame; they get NotBeingPressed instead. Widgets
 * added or removed during that pass are queued and applied after it. The list is then re-sorted if
 * any widget's z moved or any widget was added. Input enable and disable changes are also
 * broadcast to registered listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using DorveRo.Network;

public class GuiWidgetManager : Manager
{
	private static    GuiWidgetManager instance = null;
	public  static    GuiWidgetManager GetInstance()
	{
		// Once the manager is destroyed, this returns null, so callers such as widgets removing
		// themselves must check for null.
		if( s_isDestroyed )
		{
			return null;
		}

        return Manager.GetInstance<GuiWidgetManager>(ref instance);
	}

	void Start()
	{
		GetInstance();

        EnableInput(true);
	}

    /// <summary>
    /// Reports whether any touch, a held mouse button, a focused text field or typed keyboard text
    /// is present this frame.
    /// </summary>
    private bool IsDeviceGettingInput()
    {
        // Determine if we are receiving some kind of touch-based input this frame.
        if (Input.multiTouchEnabled)
        {
            if (Input.touchCount > 0)
            {
                return true;
            }
        }
        else
        {
            // The mouse state is carried across frames from button-down to button-up, so a held
            // button keeps counting as input.
            if( Input.GetMouseButtonDown(0))
            {
                m_isMouseButtonPressed = true;
            }
            if(Input.GetMouseButtonUp(0))
            {
                m_isMouseButtonPressed = false;
            }
            if(m_isMouseButtonPressed)
            {
                return true;
            }
        }

        // When using Keyboard input, we don't know if an object should be receiving it unless they
        // implement an interface defining the behavior of receiving keyboard input. For now we will
        // assume that any object receiving keyboard input (non-empty inputString) will be a text field.
        // We will send input to the text field if it has 'focus'.
        foreach(GuiWidgetBase widget in m_widgetList)
        {
            InputTextfield textField = null;
            // A focused text field counts as input even on frames with no keystrokes.
            if (widget is InputTextfield)
            {
                textField = widget as InputTextfield;
                if (textField.HasFocus)
                {
                    return true;
                }
            }
        }

        // No focus, report whether any keyboard input arrived
        return (Input.inputString.Length > 0);
    }

	void Update()
	{
        if (IsInputEnabled())
        {
            m_isInUpdateLoop = true;

            bool isResortNeeded = false;
            bool hasBlockedInput = false;
            foreach (GuiWidgetBase widget in m_widgetList)
            {
                // Destroyed Unity objects compare equal to null, so they are queued for removal
                // rather than updated.
                if (widget == null)
                {
                    m_widgetsToRemove.Add(widget);
                    continue;
                }


                // A widget whose z moved since registration forces a re-sort after the loop.
                if (widget.TrackedZPos != widget.transform.position.z)
                {
                    isResortNeeded = true;
                }

                // Widgets with smaller z get the first chance at input, because the list is sorted
                // in ascending z.
                if (hasBlockedInput)
                {
                    widget.NotBeingPressed();
                }
                else
                {
                    hasBlockedInput = widget.UpdateWidget();
                }
            }

            m_isInUpdateLoop = false;

            // This runs after m_isInUpdateLoop is cleared, so these calls add directly instead of
            // queueing again.
            foreach (GuiWidgetBase widget in m_widgetsToAdd)
            {
                AddGuiWidget(widget);
                isResortNeeded = true;
            }
            m_widgetsToAdd.Clear();

            foreach (GuiWidgetBase widget in m_widgetsToRemove)
            {
                RemoveGuiWidget(widget);
            }
            m_widgetsToRemove.Clear();

            if (isResortNeeded)
            {
                // Re-sorting after the deferred adds places new widgets by z before the next
                // frame.
                m_widgetList.Sort(ZSortWidgets);
            }
        }
	}

	/// <summary>
	/// The static flag makes GetInstance return null from now on.
	/// </summary>
	void OnDestroy()
	{
        EnableInput(false);
        m_widgetList.Clear();
		
        s_isDestroyed = true;
	}

    /// <summary>
    /// Null entries sort before live widgets. Otherwise widgets compare by z, so z = 1 against z =
    /// 5 gives -1 and the first stays ahead.
    /// </summary>
    private static int ZSortWidgets(GuiWidgetBase lhs, GuiWidgetBase rhs)
    {
        if (lhs == null)
        {
            return (rhs == null) ? 0 : -1;
        }
        else if (rhs == null)
        {
            return 1;
        }

        Vector3 v = lhs.transform.position;
        return v.z.CompareTo(rhs.transform.position.z);
    }

    /// <summary>
    /// Listeners are notified on every call, even when the value does not change.
    /// </summary>
    public void EnableInput(bool enable)
    {
        inputEnabled = enable;
      
        foreach (var inputToggledDelegate in _onInputToggledListeners)
        {
            if (inputToggledDelegate != null)
            {
                inputToggledDelegate(enable);
            }
        }
    }
    
    /// <summary>
    /// A listener is stored only once, however often it registers.
    /// </summary>
    public void RegisterListener(System.Action<bool> listenerDelegate)
    {
        if (!_onInputToggledListeners.Contains(listenerDelegate))
        {
            _onInputToggledListeners.Add(listenerDelegate);
        }
    }

    public void UnsubscribeListener(System.Action<bool> listenerDelegate)
    {
        if (_onInputToggledListeners.Contains(listenerDelegate))
        {
            _onInputToggledListeners.Remove(listenerDelegate);
        }
    }

    public bool IsInputEnabled()
    {
        return inputEnabled;
    }
	
	/// <summary>
	/// While the update loop is running, the add is deferred, because changing m_widgetList inside
	/// its foreach would throw. Outside the loop, the list is re-sorted at once.
	/// </summary>
	public void AddGuiWidget( GuiWidgetBase widget )
    {
        widget.TrackedZPos = widget.transform.position.z;

        if ( m_isInUpdateLoop )
        {
            m_widgetsToAdd.Add(widget);
        }
        else
        {
            m_widgetList.Add(widget);
            m_widgetList.Sort(ZSortWidgets);
        }
    }

    /// <summary>
    /// Deferred for the same reason as adding; removal needs no re-sort because it keeps the order.
    /// </summary>
    public void RemoveGuiWidget(GuiWidgetBase widget)
    {
        if (m_isInUpdateLoop)
        {
            m_widgetsToRemove.Add(widget);
        }
        else
        {
            m_widgetList.Remove(widget);
        }
    }

    private readonly List<System.Action<bool>> _onInputToggledListeners = new List<System.Action<bool>>();

    private List<GuiWidgetBase>       m_widgetList        = new List<GuiWidgetBase>();

    private List<GuiWidgetBase>       m_widgetsToAdd      = new List<GuiWidgetBase>();
    private List<GuiWidgetBase>       m_widgetsToRemove   = new List<GuiWidgetBase>();

    private bool inputEnabled = true;
    private static bool s_isDestroyed;
    private bool m_isInUpdateLoop;
    private bool m_isMouseButtonPressed;
}
