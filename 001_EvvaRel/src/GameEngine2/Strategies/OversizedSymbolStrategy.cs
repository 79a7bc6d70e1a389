/*
 * Pushes landed symbols that are on the named list back by 200 on the local z axis, and records
 * them so Reset can undo the shift.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public class OversizedSymbolStrategy : AReelLandingStrategy
	{
		protected List<string> symbolNames = new List<string>();

		private List<GameObject> SymbolsMovedUp = new List<GameObject>();

		public OversizedSymbolStrategy()
		{
		}
		
		/// <summary>
		/// Gets or sets the symbol names.
		/// </summary>
		/// <value>The symbol names.</value>
		public override List<string> SymbolNames
		{
			get
			{
				return symbolNames;
			}
			set
			{
				symbolNames = value;
			}
		}


		public override void OnLand (ASlotReelStrategy slotReel)
		{
			foreach(ASlotSymbolStrategy symbol in slotReel.VisibleSymbols())
			{
				if (symbolNames.Contains(symbol.CurrentSymbolName))
				{
					// A symbol already pushed to -200 fails this test, so landing again does not
					// push it twice.
					if(symbol.SlotSymbolObject.transform.localPosition.z > -100)
					{
						SymbolsMovedUp.Add(symbol.SlotSymbolObject);
						symbol.SlotSymbolObject.transform.localPosition += new Vector3(0,0,-200);
					}
				}
			}
		}

		/// <summary>
		/// Adds 200 back to every recorded object and empties the record, so the next landing
		/// starts fresh.
		/// </summary>
		public override void Reset ()
		{
			foreach(GameObject go in SymbolsMovedUp)
			{
				go.transform.localPosition -= new Vector3(0,0,-200);
			}

			SymbolsMovedUp.Clear();
		}
	}
}
