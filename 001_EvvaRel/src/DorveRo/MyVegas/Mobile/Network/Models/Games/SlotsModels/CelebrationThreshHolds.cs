using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Tiberius;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	/// <summary>
	/// Win Celebration thresh hold class.
	/// </summary>
	public class CelebrationThreshHolds : IJsonParser
	{
		/// <summary>
		/// Name of the level threshold.
		/// Notable names are: Small, Big, Mega, Epic, Ultra, Jackpot.
		/// However, this may changed in in future and should not be relied on.
		/// </summary>
		public String level;

		/// <summary>
		/// Amount required to reach threshold.
		/// </summary>
		public Int64 threshHold;

		/// <summary>
		/// A null entry only logs a warning and leaves level null and threshHold 0.
		/// </summary>
		public CelebrationThreshHolds(WinCelebrationThresholdData.Entry entry)
		{
			if (entry == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(WinCelebrationThresholdData.Entry), GetType()));
				return;
			}

			this.level = entry.Level;
			// The entry's Max becomes the amount needed to reach this level.
			this.threshHold = entry.Max;
		}

		public CelebrationThreshHolds(IDictionary<string, object> dictionary)
		{
			this.FromDictionary(dictionary);
		}

		#region Internal Json helper

		/// <summary>
		/// parsedJson must be a Dictionary&lt;string, object&gt;, or the cast throws
		/// InvalidCastException.
		/// </summary>
		public void FromJson(object parsedJson)
		{
			FromDictionary((Dictionary<string, object>)parsedJson);
		}

		/// <summary>
		/// Sets properties from dictionary.
		/// </summary>
		/// <remarks>
		/// parse from
		/// [{"Max":20,"Level":"Small"},{"Max":100,"Level":"Big"},
		/// {"Max":200,"Level":"Mega"},{"Max":400,"Level":"Epic"},{"Max":1000,"Level":"Ultra"},{"Max":3000,"Level":"Jackpot"}]
		/// </remarks>
		public virtual void FromDictionary(IDictionary<string, object> dictionary)
		{
			// Uses the same keys as the remark above; for example {"Max":20,"Level":"Small"} gives
			// threshHold 20 and level "Small".
			this.threshHold = dictionary.GetLong("Max");
			this.level = dictionary.GetString("Level");
		}

		#endregion
	}
}
