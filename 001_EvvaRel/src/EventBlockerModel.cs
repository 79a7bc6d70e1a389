using System.Collections.Generic;
using GameEngine2;
using Newtonsoft.Json;
using System.Linq;
using DorveRo.Network;
using DorveRo;
using DorveRo.Segmentation;

/// <summary>
/// A data-model for an Event Blocker banner's data.
/// Parseable from a Startup Promo's entities Data.
/// </summary>
public class EventBlockerModel
{
    /// <summary>
    /// Parameterless constructor leaves every property null until FromJson or FromLeanplumData
    /// fills it.
    /// </summary>
    public EventBlockerModel() { }

	/// <summary>
	/// Useful for constructing an object in C# code.
	/// </summary>
	/// <param name="promoId">Promo Unique Identifier (SlotsAPI)</param>
	/// <param name="priority">The priority of this EventBlocker, only the highest priority Event Blocker is displayed at a time in site</param>
	[JsonConstructor]
	public EventBlockerModel(string promoId, EventBlockerGroup[] groups, double priority)
	{
		PromoId = promoId;
		Groups = groups;
		Priority = priority;
	}

	public string PromoId {	get; private set;	}

	public EventBlockerGroup[] Groups {	get; private set; }

	public double Priority { get; private set; }

	/// <summary>
	/// Unlike the banner model, PromoId has no default here; Priority falls back to 0.
	/// </summary>
	private void FromDictionary(IDictionary<string, object> dictionary)
	{
		PromoId = dictionary.GetString("PromoId");
		Priority = TypeUtils.DictionaryValueOrDefault("Priority", dictionary, 0);
		Groups = dictionary.GetEnumerable("Groups").Select(x => new EventBlockerGroup(x.AsObjectDictionary())).ToArray();
	}

    /// <summary>
    /// Given an unknown deserialized JSON object, sets the facts of this object.
    /// </summary>
    /// <param name="parsedJson">
    /// A dictionary expected to contain:
    /// - "PromoId" : Promo unique identifier
    /// - "Priority" : Priority of the event blocker
    /// - "Groups" : List of event blocker groups
    /// </param>
    public void FromJson(object parsedJson)
    {
        // A non-dictionary input becomes null through the as cast before FromDictionary reads it.
        FromDictionary(parsedJson as IDictionary<string, object>);
    }

	/// <summary>
	/// Builds one group from the Leanplum data, using the blocker id as both promo id and group id.
	/// </summary>
	public void FromLeanplumData(LeanplumPromoBlockerData data)
	{
		PromoId = data.blockerId;
		Priority = data.blockerPriority;
		EventCallToAction action = EventCallToAction.Dismiss;
		// Matching is exact and case-sensitive; any other action text, e.g. "store", becomes
		// Dismiss.
		switch(data.acceptButtonAction)
		{
			case "Store":
				action = EventCallToAction.Store;
				break;
			case "Game":
				action = EventCallToAction.Game;
				break;
			case "Journey":
				action = EventCallToAction.Journey;
				break;
			case "Download":
				action = EventCallToAction.Download;
				break;
			case "Rewards":
				action = EventCallToAction.Rewards;
				break;
			default:
				action = EventCallToAction.Dismiss;
				break;

		}

		// The background image fills BundleId, the subtitle is empty, the button action text
		// becomes the title, recurs is fixed at 10000, and isLeanplum is passed as false.
		EventBlockerGroup group = new EventBlockerGroup(data.blockerId, data.backgroundImage, string.Empty, data.acceptButtonAction, data.acceptButtonData, action, 10000, false);
		Groups = new EventBlockerGroup[] { group };
	}
}
