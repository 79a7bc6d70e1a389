/*
 * Data shapes that Newtonsoft.Json fills from a game definition: reel strips grouped into two
 * lists of named reels, each holding integer symbols.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SingleReel
{
    /// <summary>
    /// JsonProperty lets the deserializer use these private setters.
    /// </summary>
    [JsonProperty]
    public string Name { get; private set; }
        
    [JsonProperty]
    public List<int> Symbols { get; private set; }
}

public class ReelStripDefinitions
{
    [JsonProperty]
    public List<SingleReel> MPFReels { get; private set; }

    [JsonProperty]
    public List<SingleReel> FSReels { get; private set; }

}

public class ReelStripData
{
    [JsonProperty]
    public ReelStripDefinitions reeldata { get; private set; }
    
}
public class GameDefinition
{
    [JsonProperty]
    public ReelStripData ReelStrips { get; private set;}
    
}
