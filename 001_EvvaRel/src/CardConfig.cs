/*
 * Holds the settings for one card as read-only values: a bundle name and asset path, a button
 * handler with its tag, and two flags. Every value comes from the constructor, whose parameters
 * all default to null or false, so callers name only the fields they need.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class CardConfig
{
	private string m_bundleName;
	private string m_assetPath;
	
	private BaseButton.ButtonHandlerDelegate m_buttonCallback;
	private object m_buttonTag;
	private bool m_menuCardAdvertising;
	private bool m_small;
	
	
	public CardConfig(string bundleName = null, string assetPath = null, BaseButton.ButtonHandlerDelegate buttonCallback = null, object buttonTag = null, bool menuCardAdvertising = false, bool small = false)
	{
		this.m_bundleName = bundleName;
		this.m_assetPath = assetPath;
		this.m_buttonCallback = buttonCallback;
		this.m_buttonTag = buttonTag;
		this.m_menuCardAdvertising = menuCardAdvertising;
		this.m_small = small;
	}
	
	public string BundleName
	{
		get
		{
			return m_bundleName;
		}
	}
	
	public string AssetPath
	{
		get
		{
			return m_assetPath;
		}
	}
	
	public BaseButton.ButtonHandlerDelegate ButtonCallback
	{
		get
		{
			return m_buttonCallback;
		}
	}
	
	public object ButtonTag
	{
		get
		{
			return m_buttonTag;
		}
	}
	
	/// <summary>
	/// Returns the flag passed to the constructor as menuCardAdvertising.
	/// </summary>
	public bool MenuAdvertisingCardConfig
	{
		get
		{
			return m_menuCardAdvertising;
		}
	}

	public bool Small
	{
		get
		{
			return m_small;
		}
	}

	/// <summary>
	/// Only the bundle name and asset path appear; a null value shows as nothing between its
	/// brackets.
	/// </summary>
	public override string ToString()
	{ 
		return "CardConfig: BundleName[" + BundleName + "] AssetPath[" + AssetPath + "]";
	}
}
