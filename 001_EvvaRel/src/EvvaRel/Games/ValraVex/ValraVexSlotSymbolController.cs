/*
 * Places a slot symbol with the base logic, then sets its local z from its row, so symbols on
 * different rows sit at different depths.
 */
namespace EvvaRel.Games.ValraVex
{
  using EvvaRel.Framework;
  using UnityEngine;

    public class ValraVexSlotSymbolController : SlotSymbolController
    {
        public override void SetSymbol(int symbolIndex, int yPosition, int reelIndex = -1, bool fake = false)
        {
           
            base.SetSymbol(symbolIndex, yPosition, reelIndex, fake);

            // Row -1 gets z 0.05, and other rows get row × 0.01, so row 3 gets 0.03.
            if (yPosition == -1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.05f);
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, yPosition * 0.01f);
            }

        }


    }
}
