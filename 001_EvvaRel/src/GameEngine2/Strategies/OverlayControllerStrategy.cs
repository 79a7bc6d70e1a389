namespace GameEngine2.Strategies
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Represented as an overlay in the scene this controls slot symbol strategies that display over reel strips.
	/// </summary>
	public class OverlayControllerStrategy : AOverlayControllerStrategy
	{
		/// <summary>
		/// Holds every overlay symbol; each symbol reports its own ReelIndex and RowIndex.
		/// </summary>
		protected List<ASlotSymbolStrategy> overlaySymbolStrategies;

		/// <summary>
		/// Gets or sets the overlay symbol strategies.
		/// </summary>
		public override List<ASlotSymbolStrategy> OverlaySymbolStrategies
		{
			get
			{
				return overlaySymbolStrategies;
			}

			set
			{
				overlaySymbolStrategies = value;
			}
		}

		/// <summary>
		/// Load resources used for symbols we know we will use and save calls during runtime
		/// </summary>
		public override void Init()
		{
			//initialize symbol strategies
			foreach (ASlotSymbolStrategy overlayStrategy in this.OverlaySymbolStrategies)
			{
				overlayStrategy.Init(null);
			}

            // One flag per reel and row, sized from the reel set, recording which overlay
            // positions currently show a symbol; it must be built before any ActivateSymbol call.
            SymbolEnabled = new bool[ReelSet.SlotReelStrategies.Count][];
            for (int r = 0; r < ReelSet.SlotReelStrategies.Count; r++)
            {
                SymbolEnabled[r] = new bool[ReelSet.SlotReelStrategies[r].SlotSymbolStrategies.Count];
            }
        }

		/// <summary>
		/// Get the overlay symbol at position 
		/// </summary>
		/// <param name="reel">zero based reel number</param> 
		/// <param name="row">zero based index. starting from top, of symbol</param>
		/// <returns></returns>
		public override ASlotSymbolStrategy GetOverlaySlotSymbol(int reel, int row)
		{
			// Returns null when no overlay symbol has this reel and row.
			return this.overlaySymbolStrategies.Where(x => x.ReelIndex == reel && x.RowIndex == row).ElementAtOrDefault(0);
		}

		/// <summary>
		/// Activates the ASlotSymbolStrategy in the specified reel
		/// </summary>
		/// <remarks>
		/// Can be usefull for displaying wilds or other special symbols instead of displaying base symbols.
		/// </remarks>
		/// <returns>The ASlotSymbolStrategies that were displayed.</returns>
		/// <param name="reel">zero based reel number</param>
		/// <param name="name">name of symbol to display in symbol template</param>
		/// <param name="rows">zero based array of rows to display on specified reel starting from the top, null activates all rows.</param>
		/// <param name="enable">True show symbol, false will remove/clear symbol</param>
		public override ASlotSymbolStrategy[] ActivateSymbols(int reel, string name, int[] rows, bool enable)
		{
			// Sorting by RowIndex lets an array position stand for a row number, so rows[] values
			// index this array directly.
			ASlotSymbolStrategy[] toActivate = this.overlaySymbolStrategies.Where(x => x.ReelIndex == reel).OrderBy(s => s.RowIndex).ToArray();

			if (rows == null)
			{
				// With no rows given, every row is shown or cleared, even rows that already show a
				// symbol.
				for (int i = 0; i < toActivate.Length; i++)
				{
					if (enable)
					{
						toActivate[i].DisplaySymbol(name, reel, i);
                        SymbolEnabled[reel][i] = true;
                    }
					else
                    {
                        toActivate[i].Clear();
                        SymbolEnabled[reel][i] = false;
                    }
                }
			}
			else
			{
				foreach (int el in rows)
				{
					if (enable)
					{
                        // Rows already flagged as showing are skipped, so locking the same row
                        // twice does not redraw it.
                        if (!SymbolEnabled[reel][el])
                        {
                            toActivate[el].DisplaySymbol(name, reel, el);
                            SymbolEnabled[reel][el] = true;
                        }
					}
					else
                    {
                        toActivate[el].Clear();
                        SymbolEnabled[reel][el] = false;
                    }
                }
			}

			// The whole reel is returned, not just the rows that changed, so callers change state
			// on every symbol in the reel.
			return toActivate;
		}

		/// <summary>
		/// Activates the ASlotSymbolStrategy in the specified reel and row
		/// </summary>
		/// <returns>The ASlotSymbolStrategies that were displayed.</returns>
		/// <param name="reelIndex">zero based reel number</param>
		/// <param name="rowIndex">zero based row to display on specified reel</param>
		/// <param name="symbolName">name of symbol to display in symbol template</param>
		/// <param name="enable">True show symbol, false will remove/clear symbol</param>
		public override ASlotSymbolStrategy ActivateSymbol(int reelIndex, int rowIndex, string symbolName, bool enable)
		{
			ASlotSymbolStrategy toActivate = this.GetOverlaySlotSymbol(reelIndex, rowIndex);

			if (toActivate != null)
			{
				if (enable)
                {
                    toActivate.DisplaySymbol(symbolName, reelIndex, rowIndex);
                    SymbolEnabled[reelIndex][rowIndex] = true;
                }
				else
                {
                    toActivate.Clear();
                    SymbolEnabled[reelIndex][rowIndex] = false;
                }
			}

			return toActivate;
		}
	}
}
