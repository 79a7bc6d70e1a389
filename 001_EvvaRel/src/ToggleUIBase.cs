/*
 * Base for filter toggles that keep a 1 or 0 flag in PlayerPrefs under Key and show OnAsset or
 * OffAsset to match. Subclasses set Key before calling base Init, which subscribes to the
 * BaseButton on the same object. Pressing an off toggle while the panel allows presses clears
 * every toggle through the panel, sets this one to 1, and reloads the view.
 */
using UnityEngine;

public class ToggleUIBase : MonoBehaviour
{
	public string Key
	{
		get;
		set;
	}
	
	protected TogglePanel ParentPanel;
	public GameObject OnAsset;
	public GameObject OffAsset;
	protected bool pressed;
	
	public virtual void Init(TogglePanel parentPanel)
	{
		ParentPanel = parentPanel;
		if (parentPanel != null)
		{
			BaseButton btn = GetComponent<BaseButton>();
			if (btn != null)
			{
				btn.ButtonPressedEvent += OnPressed;
			}
			// A first run creates the key as 0, so GetInt below reads a stored value.
			if (PlayerPrefs.HasKey(Key) == false)
			{
				PlayerPrefs.SetInt(Key, 0);
			}
			
			if (PlayerPrefs.GetInt(Key) == 1)
			{
				if (OnAsset != null)
				{
					OnAsset.SetActive(true);
				}
				
				if (OffAsset != null)
				{
					OffAsset.SetActive(false);
				}
			}
			else
			{
				if (OnAsset != null)
				{
					OnAsset.SetActive(false);
				}
				
				if (OffAsset != null)
				{
					OffAsset.SetActive(true);
				}
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		if (ParentPanel != null)
		{
			BaseButton btn = GetComponent<BaseButton>();
			if (btn != null)
			{
				btn.ButtonPressedEvent -= OnPressed;
			}
		}	
	}
	
	public virtual void Invalidate()
	{
		// pressed is true only during this toggle's own OnPressed, so InvalidateAll leaves the
		// toggle being selected alone.
		if (pressed == false)
		{
			PlayerPrefs.SetInt(Key, 0);
			SetAssets();
		}
	}
	
	public virtual void ResetButton()
	{
	}
	
	protected virtual void OnPressed(BaseButton button)
	{
		// Pressing a toggle that is already on does nothing, so one filter always stays selected
		// once chosen.
		if (ParentPanel.allowPress == true && PlayerPrefs.GetInt(Key) == 0)
		{
			pressed = true;
			ParentPanel.InvalidateAll();
			PlayerPrefs.SetInt(Key, 1);
			SetAssets();
			pressed = false;
			
			ParentPanel.ReloadView();
		}
	}
	
	//use this function to toggle the various assets on the panel based on whether this particular toggle is active
	public void SetAssets()
	{
		if (PlayerPrefs.GetInt(Key) == 1)
		{
			if (OnAsset != null)
			{
				OnAsset.SetActive(true);
			}
			
			if (OffAsset != null)
			{
				OffAsset.SetActive(false);
			}
		}
		else
		{
			if (OnAsset != null)
			{
				OnAsset.SetActive(false);
			}
			
			if (OffAsset != null)
			{
				OffAsset.SetActive(true);
			}
		}
	}
}
