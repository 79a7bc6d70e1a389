/*
 * Turns server-supplied decimal rows into a first-in, first-out queue of pick prizes. Each prize
 * holds a chip amount and a count of extra picks, and entries from pick history also hold a card
 * index. fromFutureData and fromPastData append to the existing queue and return the same
 * instance, so they can be chained straight after the constructor. mocked appends five fixed chip
 * prizes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Views.Games.Mirage.PickBonus
{
    public class MiragePickPrize
    {
        /// <summary>
        /// Index of the card a past pick was made on; it stays 0 for prizes built from future or
        /// mocked data.
        /// </summary>
        public decimal pastIndex;
        public decimal numChips;
        public decimal numPicks;

        public MiragePickPrize()
        {
            
        }
    }

    public class PrizeQueue : Queue<MiragePickPrize>
    {
        public PrizeQueue()
        {

        }

        /// <summary>
        /// Reads each row as [chips, picks], so every row needs at least two entries. An empty
        /// array leaves the queue unchanged.
        /// </summary>
        public PrizeQueue fromFutureData(decimal[][] futureData)
        {
            int i = 0;
            while (i < futureData.Length)
            {
                var prize = new MiragePickPrize();
                prize.numChips = futureData[i][0];
                prize.numPicks = futureData[i][1];
                Enqueue(prize);
                i++;
            }
            return this;
        }

        /// <summary>
        /// Reads each row as [card index, chips, picks], so every row needs at least three entries.
        /// </summary>
        public PrizeQueue fromPastData(decimal[][] pastData)
        {
            int i = 0;
            while (i < pastData.Length)
            {
                var prize = new MiragePickPrize();
                prize.pastIndex = pastData[i][0];
                prize.numChips = pastData[i][1];
                prize.numPicks = pastData[i][2];
                Enqueue(prize);
                i++;
            }
            return this;
        }

        /// <summary>
        /// Appends chips 100, 200, 300, 400 and 500 in that order, none with extra picks.
        /// </summary>
        public PrizeQueue mocked()
        {
            int i = 0;
            while (i < 5)
            {
                var prize = new MiragePickPrize(); 
                prize.numChips = (i + 1) * 100;
                prize.numPicks = 0;
                Enqueue(prize);
                i++;
            }
            return this;
        }

    }

}
