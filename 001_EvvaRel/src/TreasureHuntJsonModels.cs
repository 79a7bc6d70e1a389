/*
 * Json.NET target whose private setters are filled through JsonProperty.
 */
using Newtonsoft.Json;

public class TreasureHuntJsonModels
{
    [JsonProperty]
    public bool FTUE { get; private set; }

    [JsonProperty]
    public int Multiplier { get; private set; }
}
