/*
 * Holds the pick bonus: the picks already made, the picks still to come, the values of the four
 * item letters, and the money left. The initial DTO goes through JSON into a dictionary, so the
 * constructor and BonusModelUpdater both use the same Update. Update can be called again and
 * again, and each call rebuilds AllPicks from Past and Future.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.ReelChef;
using JsonParse = DorveRo.Network.JsonParsingExtensions;

namespace EvvaRel.Games.ReelChef
{
    public sealed class PickBonusState : BonusState
    {
        public PickEntry[] AllPicks { get; private set; }
        public PickEntry[] Future { get; private set; }
        public ItemToChipValue[] ITCs { get; private set; }
        public decimal MoneyLeft;
        public PreviousPickEntry[] Past { get; private set; }
        public PickEntry[] PostReveals { get; private set; }


        public PickBonusState(PickGameEntryDTO pickGameEntryDto)
        {
            // Type is set even when there is no DTO. BonusModelUpdater copies it into
            // GameToLaunch.
            Type = ConfigManager.Config.GetGameName("Reelchef", CommonConfig.CommonGameTypes.PickBonus);

            if (pickGameEntryDto == null)
            {
                return;
            }
            // The DTO is serialized with Newtonsoft and parsed back with JsonFx into a plain
            // dictionary, so startup data and later bonus payloads are read by the same key-based
            // code.
            Update(JSONWrapper.Deserialize(JsonConvert.SerializeObject(pickGameEntryDto), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>);
        }

        /// <summary>
        /// A missing optional key leaves the matching array as it was, so a partial payload only
        /// changes what it carries. "MoneyLeft" is read without a check, and the key must be
        /// present.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey("FuturePicks"))
            {
                Future = JsonParse.GetEnumerable(dictionary, "FuturePicks")
                    .Select(x => new PickEntry(x.AsString())).ToArray();
            }
            if (dictionary.ContainsKey("PriorPicks"))
            {
                Past = JsonParse.GetEnumerable(dictionary, "PriorPicks")
                    .Select(x => new PreviousPickEntry(x.AsObjectDictionary())).ToArray();
            }
            if (dictionary.ContainsKey("PostReveals"))
            {
                PostReveals = JsonParse.GetEnumerable(dictionary, "PostReveals")
                    .Select(x => new PickEntry(x.AsString())).ToArray();
            }
            if (dictionary.ContainsKey("ItemToChipValue"))
            {
                parseITC(dictionary);
            }

			this.MoneyLeft = Convert.ToDecimal(dictionary[ "MoneyLeft" ]);
			
			// AllPicks is built in order, past picks first and then future ones. For example, 2
			// prior and 3 future picks give 5 entries: indices 0–1 come from Past and 2–4 from
			// Future. Both arrays must be non-null at this point, either from this payload or from
			// an earlier one. PostReveals is not included.
			this.AllPicks = new PickEntry[Future.Count()+Past.Count()];
			for( int i = 0; i < Past.Count(); i++ ) {
				this.AllPicks[i] = this.Past[i];
			}
			for( int i = 0; i < Future.Count(); i++ ) {
				this.AllPicks[i+Past.Count()] = this.Future[i];
			}
            }
        
        /// <summary>
        /// The table always holds exactly four entries, in the fixed order A, B, C, D. Other keys
        /// in the ItemToChipValue object are ignored.
        /// </summary>
        public void parseITC(IDictionary<string, object> dictionary)
        {
            var itc = JsonParse.GetObjectDictionary(dictionary, "ItemToChipValue");
            ITCs = new ItemToChipValue[4]
			{	
				new ItemToChipValue("A", JsonParse.GetInt(itc,"A")),
				new ItemToChipValue("B", JsonParse.GetInt(itc,"B")),
				new ItemToChipValue("C", JsonParse.GetInt(itc,"C")),
				new ItemToChipValue("D", JsonParse.GetInt(itc,"D"))
			};
        }

        public class PickEntry
        {
            public string EntryID;

            public PickEntry()
            {
            }

            public PickEntry(string value)
            {
                EntryID = value;
            }
        }
        

        public class PreviousPickEntry : PickEntry
        {
            public int EntryIndex;

            /// <summary>
            /// Server key "I" holds the entry id and "P" holds the position it was picked at.
            /// </summary>
            public PreviousPickEntry(IDictionary<string, object> dictionary)
            {
                EntryID = JsonParse.GetString(dictionary, "I");
                EntryIndex = JsonParse.GetInt(dictionary, "P");
            }
        }

        public sealed class ItemToChipValue
        {
            public string EntryID;
            public int value;

            public ItemToChipValue(string id, int val )
            {
                EntryID = id;
                value = val;
            }
        }
    }
}
