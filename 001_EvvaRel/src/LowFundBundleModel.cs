using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.LiteConfig;

// This model represents the data from the game config for low funds bundle
public class LowFundBundleModel
{
	// --------------------------------------------------------------------------
    //
    /// <summary>
    /// Initializes a new instance of the LowFundBundleModel class.
    /// </summary>
    public LowFundBundleModel()
    {
    }
	// --------------------------------------------------------------------------
    //
    /// <summary>
    /// Initializes a new instance of the LowFundBundleModel class.
    /// </summary>
    [JsonConstructor]
    public LowFundBundleModel(string promoId,
                              LowFundBundleGroup[] groups)
    {
        PromoId = promoId;
        Groups = groups;
    }

    #region Public Properties
    /// <summary>
    /// Set only by the constructor or the From methods, so a default-built model has null values
    /// until filled.
    /// </summary>
    public string PromoId { get; private set; }
    public LowFundBundleGroup[] Groups { get; private set;}
    #endregion Public Properties

    /// <summary>
    /// GetString and GetEnumerable are extension helpers on the dictionary; a null dictionary from
    /// a failed cast is passed straight in.
    /// </summary>
    private void FromDictionary(IDictionary<string, object> dictionary)
    {
        PromoId = dictionary.GetString("PromoId");
        Groups = dictionary.GetEnumerable("Groups").Select(x => new LowFundBundleGroup(x.AsObjectDictionary())).ToArray();
    }

    /// <summary>
    /// Method to fill class with JSON data
    /// </summary>
    /// <param name='parsedJson'>
    /// Parsed json.  This should be a valid <see cref="LowFundBundleModel"/>
    /// </param>
    public void FromJson(object parsedJson)
    {
        // A non-dictionary value becomes null through the as cast instead of throwing here.
        FromDictionary(parsedJson as IDictionary<string, object>);
    }

    /// <summary>
    /// Sets the variables in the class from the given origin.
    /// </summary>
    /// <param name="data">LowFundBundle from LiteConfig.</param>
    public void FromData(LowFundsBundle data)
    {
        // Set the promo id
        PromoId = data.PromoId;

        // Groups are sized from the config count, so zero groups gives an empty array, not null.
        var totalGroups = data.GroupsLength;
        var groups = new LowFundBundleGroup[totalGroups];
        for (var i = 0; i < totalGroups; i++)
        {
            // Get the current group
            var subscription = data.GetGroups(i);

            // Set the values from the group
            groups.SetValue(new LowFundBundleGroup(subscription), i);
        }
        // Set the groups into the member
        Groups = groups;
    }
}

// Our container class for the low funds bundle groups in the standard low fund bundle
public class LowFundBundleGroup
{
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Initializes a new instance of the LowFundBundleGroup class.
    /// </summary>
    public LowFundBundleGroup()
    {
    }
	// --------------------------------------------------------------------------
    //
    /// <summary>
    /// Initializes a new instance of the LowFundBundleGroup class.
    /// </summary>
    [JsonConstructor]
    public LowFundBundleGroup(string groupId,
                              int firstBundleIndex,
                              int secondBundleIndex)
    {
        GroupId = groupId;
        FirstBundleIndex = firstBundleIndex;
        SecondBundleIndex = secondBundleIndex;
    }

	public LowFundBundleGroup(IDictionary<string, object> dictionary)
	{
		GroupId = dictionary.GetString("GroupId");
		// JSON numbers arrive as decimals; the cast drops any fraction, so 2.9 becomes 2.
		FirstBundleIndex = (int)dictionary.GetDecimal("FirstBundleIndex");
		SecondBundleIndex = (int)dictionary.GetDecimal("SecondBundleIndex");
	}
	
	public LowFundBundleGroup(LowFundsBundleGroup groupData)
	{
		GroupId = groupData.GroupId;
		// Goes through float before int, so fractions are dropped; for example 3.0 gives 3.
		FirstBundleIndex = (int)System.Convert.ToSingle(groupData.FirstBundleIndex);
		SecondBundleIndex = (int)System.Convert.ToSingle(groupData.SecondBundleIndex);
	}

    #region Public Properties
    /// <summary>
    /// Values are fixed at construction; all setters are private.
    /// </summary>
    public string GroupId { get; private set; }
    public int FirstBundleIndex { get; private set; }
    public int SecondBundleIndex { get; private set; }
    #endregion Public Properties
}
