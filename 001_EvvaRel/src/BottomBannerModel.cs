using System.Collections.Generic;
using GameEngine2;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.Network;

/// <summary>
/// A data-model for a Bottom Site banner's data.
/// Parseable from a Startup Promo's entities Data.
/// </summary>
public class BottomBannerModel
{
    /// <summary>
    /// Parameterless constructor leaves every property null until FromJson fills it.
    /// </summary>
    public BottomBannerModel() { }

    /// <summary>
    /// Useful for constructing an object in C# code.
    /// </summary>
    /// <param name="promoId">Promo Unique Identifier (SlotsAPI)</param>
	/// <param name="priority">The priority of this bottom banner, only 1 displayed at a time on site</param>
    [JsonConstructor]
    public BottomBannerModel(string promoId, double priority, BottomBannerGroup[] groups)
    {
        PromoId = promoId;
		Priority = priority;
		Groups = groups;
    }
    
    public string PromoId
    {
        get;
        private set;
    }

	public double Priority
	{
		get;
		private set;
	}

	public BottomBannerGroup[] Groups
	{
		get;
		private set;
	}

	/// <summary>
	/// Missing PromoId becomes an empty string and missing Priority becomes 0; Groups has no
	/// default here.
	/// </summary>
	private void FromDictionary(IDictionary<string, object> dictionary)
    {
		PromoId = TypeUtils.DictionaryValueOrDefault("PromoId", dictionary, string.Empty);
		Priority = TypeUtils.DictionaryValueOrDefault("Priority", dictionary, 0);
		Groups = dictionary.GetEnumerable("Groups").Select(x => new BottomBannerGroup(x.AsObjectDictionary())).ToArray();
    }

    /// <summary>
    /// Given an unknown deserialized JSON object, sets the facts of this object.
    /// </summary>
    /// <param name="parsedJson">
    /// A dictionary expected to contain:
    /// - "PromoId" : Promo unique identifier
    /// - "Priority" : Priority of the banner
    /// - "Groups" : List of banner groups
    /// </param>
    public void FromJson(object parsedJson)
    {
        // A non-dictionary input becomes null through the as cast before FromDictionary reads it.
        FromDictionary(parsedJson as IDictionary<string, object>);
    }
}
