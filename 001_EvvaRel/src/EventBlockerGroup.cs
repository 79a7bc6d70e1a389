/*
 * Holds one event blocker group's texts, bundle id, call-to-action and recurrence value. It can be
 * built by Newtonsoft.Json through the attributed constructor, by other code with explicit values,
 * or from a parsed dictionary. The dictionary path supplies a single space as the default for each
 * text and parses the call-to-action name case-insensitively, falling back to Store if parsing
 * throws.
 */
using System.Collections.Generic;
using GameEngine2;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo;

public class EventBlockerGroup
{
	/// <summary>
	/// Leaves the strings null, IsLeanplum false and Recurs 0.
	/// </summary>
	public EventBlockerGroup()
	{ }
  
    /// <summary>
    /// Useful for constructing an object in C# code.
    /// </summary>
    [JsonConstructor]
	public EventBlockerGroup(string groupId, string bundleId, string titleText, string subtitleText, string callToActionText,  EventCallToAction callToActionId, double recurs, bool isLeanplum = false)
    {
        GroupId = groupId;
		BundleId = bundleId;
        TitleText = titleText; 
		SubtitleText = subtitleText;
		CallToActionText = callToActionText;
		CallToActionId = callToActionId;
		Recurs = recurs;
		IsLeanplum = isLeanplum;
    }

    /// <summary>
    /// IsLeanplum is never set on this path, so it stays false.
    /// </summary>
    public EventBlockerGroup(IDictionary<string, object> dictionary)
    {
		GroupId    = TypeUtils.DictionaryValueOrDefault("GroupId", dictionary, " ");
		BundleId   = TypeUtils.DictionaryValueOrDefault("BundleId", dictionary, " ");
		TitleText   = TypeUtils.DictionaryValueOrDefault("TitleText", dictionary, " ");
		SubtitleText   = TypeUtils.DictionaryValueOrDefault("SubtitleText", dictionary, " ");
		CallToActionText = TypeUtils.DictionaryValueOrDefault("CallToActionText", dictionary, " ");
		CallToActionString = TypeUtils.DictionaryValueOrDefault("CallToActionString", dictionary, " ");
		string tempAction = dictionary.GetString("CallToActionId");
        try
        {
            // With ignoreCase true, "store" and "STORE" both parse. A null or unknown name throws
            // and lands in the catch below.
            CallToActionId = (EventCallToAction)System.Enum.Parse(typeof(EventCallToAction), tempAction, true);
        }
        catch(System.Exception e)
        {
            System.Diagnostics.Trace.TraceInformation("Failed to Parse CallToActionId: " + e.ToString(), true);
            CallToActionId = EventCallToAction.Store;
        }
        // The value is read as a decimal and narrowed to double.
        Recurs = (double)dictionary.GetDecimal("Recurs");
    }
    public bool IsLeanplum
    {
        get;
        private set;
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

	public string TitleText
	{
		get;
		private set;
	}

	public string SubtitleText
	{
		get;
		private set;
	}

	public string CallToActionText
	{
		get;
		private set;
	}

    /// <summary>
    /// Not a constructor parameter; the attribute lets Json.NET assign it through the private
    /// setter.
    /// </summary>
    [JsonProperty]
    public string CallToActionString
    {
        get;
        private set;
    }

    public EventCallToAction CallToActionId
    {
        get;
        private set;
    }

    public double Recurs
    {
        get;
        private set;
    }
}
