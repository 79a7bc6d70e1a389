using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameEngine2
{
    public class ReelPaylines
    {

        /// <summary>
        /// Each payline arrives as a comma-separated string, e.g. "0,1,1,1,0" becomes [0,1,1,1,0];
        /// a non-numeric entry makes int.Parse throw during deserialization.
        /// </summary>
        [JsonProperty]
        List<string> Paylines
        {
            // Write-only, so the raw strings are never serialized back; each assignment replaces
            // PaylineList entirely.
            set {
                PaylineList = new List<List<int>>();
                value.ForEach(line => 
                    PaylineList.Add(line.Split(',').Select(str => int.Parse(str)).ToList())
                );
            }
        }

        // Gets and sets the list of Payline metadata Objects configured as part of a stage
        public List<List<int>> PaylineList { get; set; }
    }
}
