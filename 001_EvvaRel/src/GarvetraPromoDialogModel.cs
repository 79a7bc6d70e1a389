/*
 * Holds a promo entry made of one URL per store platform plus a percent, and a model that wraps a
 * single such entry in Info. A group can be built by the JSON constructor, from LiteConfig info
 * data, or from a loose dictionary. The model fills Info from parsed JSON, keeping the first group
 * in the "Info" list, or from LiteConfig dialog data, keeping the last info entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using DorveRo.Network;

/// <summary>
/// One group in the GarvetraPromoDialogModel info
/// </summary>
public class GarvetraPromoDialogGroup
{
    /// <summary>
    /// Leaves every URL null and Percent at 0.
    /// </summary>
    public GarvetraPromoDialogGroup()
    {
    }

    /// <summary>
    /// C'tor to use during deserializing 
    /// </summary>
    /// <param name="iosurl"></param>
    /// <param name="amazonurl"></param>
    /// <param name="androidurl"></param>
    /// <param name="percent"></param>
    [JsonConstructor]
    public GarvetraPromoDialogGroup(string iosurl,
        string amazonurl,
        string androidurl,
        float percent)
    {
        // Percent is stored exactly as deserialized here, with no scaling.
        this.IosURL = iosurl;
        this.AmazonURL = amazonurl;
        this.AndroidURL = androidurl;
        this.Percent = percent;
    }

    public GarvetraPromoDialogGroup(DorveRo.LiteConfig.Info data)
    {
        this.IosURL = data.IosURL;
        this.AmazonURL = data.AmazonURL;
        this.AndroidURL = data.AndroidURL;
        // The LiteConfig percent is converted to float without scaling.
        this.Percent = Convert.ToSingle(data.Percent);
    }

    public GarvetraPromoDialogGroup(IDictionary<string, object> dictionary)
    {
        // Each field is read in its own try block, so a missing or malformed key only logs an
        // error and leaves that one field at its default while the other fields are still read.
        try
        {
            this.IosURL = dictionary.GetString("IosURL");
        }
        catch
        {
            Trace.TraceError("Could not get Ios URL for garvetra promo");
        }

        try
        {
            this.AmazonURL = dictionary.GetString("AmazonURL");
        }
        catch
        {
            Trace.TraceError("Could not get Amazon URL for garvetra promo");
        }

        try
        {
            this.AndroidURL = dictionary.GetString("AndroidURL");
        }
        catch
        {
            Trace.TraceError("Could not get google URL for garvetra promo");
        }

        try
        {
            // Only this dictionary path divides by 100. For example, a Percent of 25 is stored as
            // 0.25.
            this.Percent =
            ((float) dictionary.GetDecimal("Percent"))/100.0f;
        }
        catch
        {
            Trace.TraceError("Could not get percent for garvetra promo");
        }
    }

    public string IosURL { get; private set; }
    public string AmazonURL { get; private set; }
    public string AndroidURL { get; private set; }
    public float Percent { get; private set; }
}

/// <summary>
/// This is the model that contains the information for the current garvetra promo
/// </summary>
public class GarvetraPromoDialogModel
{
    #region Constructors

    public GarvetraPromoDialogModel()
    {
    }

    /// <summary>
    /// C'tor to use during deserializing 
    /// </summary>
    /// <param name="info"></param>
    [JsonConstructor]
    public GarvetraPromoDialogModel(GarvetraPromoDialogGroup info)
    {
        this.Info = info;
    }

    #endregion

    #region Properties

    public GarvetraPromoDialogGroup Info { get; private set; }

    #endregion

    #region Public methods

    #region JSON Methods

    private void FromDictionary(IDictionary<string, object> dictionary)
    {
        // Every entry is converted, but only the first is kept. An empty list makes First throw.
        Info = dictionary.GetEnumerable("Info")
            .Select(x => new GarvetraPromoDialogGroup(x.AsObjectDictionary()))
            .ToArray()
            .First();
    }

    public void FromJson(object parsedJson)
    {
        // Input that is not a string-keyed dictionary becomes null through the as cast.
        FromDictionary(parsedJson as IDictionary<string, object>);
    }

    public void FromData(DorveRo.LiteConfig.CrossPromoDialog data)
    {
        var length = data.InfoLength;
        DorveRo.LiteConfig.Info info = null;
        // Each pass overwrites info, so only the last entry in the dialog data is used.
        for(int i = 0; i < length; ++i)
        {
            info = data.GetInfo(i);
        }

        this.Info = new GarvetraPromoDialogGroup(info);
    }
    #endregion

    #endregion
}
