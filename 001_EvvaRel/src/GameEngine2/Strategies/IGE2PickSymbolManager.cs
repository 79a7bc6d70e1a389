using System;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Owns every pick symbol and looks each one up by display position.
    /// </summary>
    public interface IGE2PickSymbolManager
    {
		/// <summary>
		/// Initialize the pick symbol manager.
		/// </summary>
		void Init();
		
		/// <summary>
		/// Automatically configures the pick symbols, in order, based on the bonus game data.
		/// </summary>
		/// <param name="pickOrder">Array of the pick order.</param>
		/// <param name="displayPositions">Array of display positions.</param>
		void ConfigurePickSymbols(int[] pickOrder, int[] displayPositions);

		/// <summary>
		/// Gets the pick symbol for the display position.
		/// </summary>
		/// <returns>The pick symbol instance object.</returns>
		/// <param name="displayPosition">Display position of the pick symbol.</param>
		AGE2PickSymbol GetPickSymbol(int displayPosition);
		
		/// <summary>
		/// Registers a callback to be notified when the symbol has been selected.
		/// </summary>
		/// <param name="onPickSymbolSelected">Hander method to call when a pick symbol has been selected.</param>
		void RegisterPickSymbolHandler(AGE2PickSymbolManager.PickSymbolSelected onPickSymbolSelected);
		
		/// <summary>
		/// Unregisters a callback to be notified when the symbol has been selected.
		/// </summary>
		/// <param name="onPickSymbolSelected">Hander method to call when a pick symbol has been selected.</param>
		void UnregisterPickSymbolHandler(AGE2PickSymbolManager.PickSymbolSelected onPickSymbolSelected);
	}
}
