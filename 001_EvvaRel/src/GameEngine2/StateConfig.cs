using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameEngine2
{
	/// <summary>
	/// Deserialized per state; any list or map left out of the JSON stays null, so readers must
	/// check before use.
	/// </summary>
	public class StateConfig {

		// Mapping of state metadata name to a value
		[JsonProperty]
		public Dictionary<String, String> MetaData { get; set; }
		
		// State Enter sequence
		[JsonProperty]
		public List<String> EnterSequence { get; set; }

		// State Exit sequence
		[JsonProperty]
		public List<String> LeaveSequence { get; set; }

		// State transitions based on input - loose mapping - no validation done to ensure valid state name
		[JsonProperty]
        public Dictionary<String, String> Transition { get; set; }
	}
}
