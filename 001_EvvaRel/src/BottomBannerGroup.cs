/*
 * Holds the identifiers, three dynamic texts and button text for one group of a bottom banner. It
 * can be built by Newtonsoft.Json through the attributed constructor, by other code with explicit
 * values, or from a parsed dictionary. Every property has a private setter, so only the
 * constructors assign values.
 */
using System.Collections.Generic;
using GameEngine2;
using Newtonsoft.Json;
using UnityEngine;

public class BottomBannerGroup
{
	/// <summary>
	/// Leaves every property null, unlike the dictionary constructor, which supplies string.Empty
	/// as the default for each key.
	/// </summary>
	public BottomBannerGroup()
	{ }
  
    /// <summary>
    /// Useful for constructing an object in C# code.
    /// </summary>
    [JsonConstructor]
    public BottomBannerGroup(string groupId, string bundleId, string dynText1, string dynText2, string dynText3, string buttonText, string callToActionId)
    {
        GroupId = groupId;
		BundleId = bundleId;
        DynText1 = dynText1; 
        DynText2 = dynText2;
		DynText3 = dynText3;
		ButtonText = buttonText;
		CallToActionId = callToActionId;
    }

	/// <summary>
	/// Reads each property from the dictionary key of the same name, passing string.Empty as the
	/// fallback value for each of the seven keys.
	/// </summary>
	public BottomBannerGroup(IDictionary<string, object> dictionary)
	{
		GroupId    = TypeUtils.DictionaryValueOrDefault("GroupId", dictionary, string.Empty);
		BundleId   = TypeUtils.DictionaryValueOrDefault("BundleId", dictionary, string.Empty);
		DynText1   = TypeUtils.DictionaryValueOrDefault("DynText1", dictionary, string.Empty);
		DynText2   = TypeUtils.DictionaryValueOrDefault("DynText2", dictionary, string.Empty);
		DynText3   = TypeUtils.DictionaryValueOrDefault("DynText3", dictionary, string.Empty);
		ButtonText = TypeUtils.DictionaryValueOrDefault("ButtonText", dictionary, string.Empty);
		CallToActionId = TypeUtils.DictionaryValueOrDefault("CallToActionId", dictionary, string.Empty);
	}

	public string GroupId
	{
		get;
		private set;
	}

	public string BundleId
	{
		get;
		private set;
	}

	public string DynText1
	{
		get;
		private set;
	}

	public string DynText2
	{
		get;
		private set;
	}

	public string DynText3
	{
		get;
		private set;
	}

	public string ButtonText
	{
		get;
		private set;
	}

	public string CallToActionId
	{
		get;
		private set;
	}

}
