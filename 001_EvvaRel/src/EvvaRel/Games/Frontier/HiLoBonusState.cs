/*
 * Holds an in-play hi-lo bonus: the value currently shown plus four parallel lists describing
 * earlier flips. The constructor fills it from a typed DTO and Update refills it from a raw
 * dictionary. Both split each history row by position into shown, actual, decision and payout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Frontier;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Frontier
{
    public sealed class HiLoBonusState : BonusState
    {

        public int CurrentShown { get; private set; }
        public List<int> PastActuals { get; private set; }
        public List<bool> PastDecisions { get; private set; }
        public List<int> PastPays { get; private set; }
        public List<int> PastShown { get; private set; }
        
		

		public HiLoBonusState(HILOGameInPlayDTO hiloGameInPlayDto)
		{
			Type = ConfigManager.Config.GetGameName("Frontier", CommonConfig.CommonGameTypes.HiLoBonus);

			// Unlike the other states, a null DTO returns with no trace, leaving the lists null
			// and CurrentShown at 0.
			if (hiloGameInPlayDto == null) { return; }

			this.CurrentShown = hiloGameInPlayDto.CurrentShown;
			this.PastShown = new List<int>();
			this.PastActuals = new List<int>();
			this.PastDecisions = new List<bool>();
			this.PastPays = new List<int>();

			if (hiloGameInPlayDto.PastShownActualHighPaid != null)
			{
				foreach (var pastShown in hiloGameInPlayDto.PastShownActualHighPaid)
				{
					// The index restarts at zero for each row and walks positions 0 to 3. The
					// payout read uses i without incrementing because it is the last column.
					var i = 0;
					this.PastShown.Add(pastShown[i++]);
					this.PastActuals.Add(pastShown[i++]);
					this.PastDecisions.Add(pastShown[i++] != 0);
					this.PastPays.Add(pastShown[i]);
				}
			}
		}

        public void Update(IDictionary<string, object> dictionary)
        {
            // CurrentShown falls back to -1 when the key is missing, so a value from an earlier
            // update is never carried over.
            this.CurrentShown = -1;

            if (dictionary.ContainsKey("CurrentShown"))
            {
                this.CurrentShown = dictionary.GetInt("CurrentShown");
            }

            var pastShownActualHighPaidArray = dictionary.GetEnumerable("PastShownActualHighPaid")
                .Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();

            // The lists are replaced rather than appended, so after each update they hold only the
            // rows in this dictionary. An empty array leaves them empty.
            this.PastShown = new List<int>();
            this.PastActuals = new List<int>();
            this.PastDecisions = new List<bool>();
            this.PastPays = new List<int>();

            for (var i = 0; i < pastShownActualHighPaidArray.Length; i++)
            {
                this.PastShown.Add(pastShownActualHighPaidArray[i][0]); //shown
                this.PastActuals.Add(pastShownActualHighPaidArray[i][1]); //actual
                this.PastDecisions.Add(pastShownActualHighPaidArray[i][2] != 0); //choice
                this.PastPays.Add(pastShownActualHighPaidArray[i][3]); //payout
            }
        }
        


    }
}
