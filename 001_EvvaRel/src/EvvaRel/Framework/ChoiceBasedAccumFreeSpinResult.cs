/*
 * Parses one spin's choice-based free-spin result into a symbol count, an optional instant package
 * and the list of choices offered to the player. Every key is optional, and a missing key leaves
 * its property at its prior or default value. HasTriggered reports freeSpinChoiceActivated, which
 * becomes true only when the triggered list yields at least one choice. setAcculSymbols lets
 * callers overwrite the count after parsing.
 */
namespace EvvaRel.Framework
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using DorveRo.Network;

    public class ChoiceBasedAccumFreeSpinResult : SlotsBonusComponent
    {
        public ChoiceBasedAccumFreeSpinResult()
        {
        }

        [JsonProperty]
        public int AccumulatedSymbols { get; private set; }

        [JsonProperty]
        public List<FreeSpinChoice> freeSpinChoices { get; private set; }
		
        [JsonProperty]
        public bool freeSpinChoiceActivated { get; private set; }

        [JsonProperty]
        public FreeSpinPackage FreeSpinsTriggerInstant { get; private set; }

        public override string GetName()
        {
            return "AccumulatedSymbols";
        }

        public override object GetData()
        {
            return this;
        }

        public override bool HasTriggered()
        {
			return freeSpinChoiceActivated;
        }

        public void setAcculSymbols(int accum)
        {
            AccumulatedSymbols = accum;
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
          if (dictionary.ContainsKey("AccumulatedSymbols"))
          {
            int[] accumulatedSymbols = dictionary.GetEnumerable("AccumulatedSymbols").Select(x => x.AsInt()).ToArray();
            // A single-entry list gives its value, and any other length gives -1.
            // ChoiceBasedAccumFreeSpinModel.ApplyState skips -1 because it only adds counts above
            // zero.
            AccumulatedSymbols = (accumulatedSymbols.Length == 1) ? accumulatedSymbols[0] : -1;
          }

          if (dictionary.ContainsKey("FreeSpinsTriggeredInstant"))
          {
            	FreeSpinPackage[] freeSpinsTriggerInstant =
            	dictionary.GetEnumerable("FreeSpinsTriggeredInstant")
                      .Select(x => new FreeSpinPackage((IDictionary<string, object>)x))
                      .ToArray();
          	FreeSpinsTriggerInstant = (freeSpinsTriggerInstant.Length == 1) ? freeSpinsTriggerInstant[0] : null;
          }

		  if (dictionary.ContainsKey("FreeSpinChoiceTriggered"))
			{
				object[] freeSpinChoice = dictionary.GetEnumerable("FreeSpinChoiceTriggered").ToArray();

				if (freeSpinChoice.Length > 0)
				{
					freeSpinChoices = new List<FreeSpinChoice>();

					// Only the first triggered entry is read, and its Choices list becomes the
					// choice list. An entry with an empty Choices list therefore gives an empty
					// list and leaves the flag false.
					object[] choices =
						freeSpinChoice[0].AsObjectDictionary()
										 .GetEnumerable("Choices").ToArray();
					for (int i = 0; i < choices.Length; ++i)
					{
						freeSpinChoices.Add(
							new FreeSpinChoice(
								choices[i].AsObjectDictionary()
							)
						);
						
						freeSpinChoiceActivated = true;
					}
				}
			}
        }
    }
}
