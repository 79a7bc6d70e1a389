using System;
using UnityEngine;
using GameEngine2.ModelStrategies;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Raised with the symbol's name, tag and display position.
	/// </summary>
	public delegate void GE2PickSymbolSelected(string name, string tag, int displayPosition);

	/// <summary>
	/// A single selectable symbol in a pick game.
	/// </summary>
	public interface IGE2PickSymbol
	{
		/// <summary>
		/// Initialize the <see cref="GameEngine2.Strategies.AGE2PickSymbol"/> object.
		/// </summary>
		void Init();

		/// <summary>
		/// Sets the value of the symbol.
		/// </summary>
		/// <param name="pickValues">Array of GameEngine2.ModelStrategies.PickValue objects.</param>
		void SetValue(PickValue[] pickValues);
		
		/// <summary>
		/// Enables the pick symbol.
		/// </summary>
		/// <param name="enable"><c>true</c> to enable the pick symbol.</param>
		void Enable(bool enable);
		
		/// <summary>
		/// Reset the pick symbol back to the initial state.
		/// </summary>
		void Reset();
		
		/// <summary>
		/// Shows or hides the pick symbol.
		/// </summary>
		/// <param name="show"><c>true</c> to show the pick symbol.</param>
		void ShowSymbol(bool show);

		/// <summary>
		/// Shows or hides the value of the pick symbol.
		/// </summary>
		/// <param name="show"><c>true</c> to show the symbol's value.</param>
		void ShowValue(bool show);
		
		/// <summary>
		/// Registers a callback to be notified when the symbol has been selected.
		/// </summary>
		/// <param name="onPickSymbolSelected">Hander method to call when the pick symbol has been selected.</param>
		void RegisterPickSymbolHandler(GE2PickSymbolSelected onPickSymbolSelected);
		
		/// <summary>
		/// Unregisters a callback to be notified when the symbol has been selected.
		/// </summary>
		/// <param name="onPickSymbolSelected">Hander method to call when the pick symbol has been selected.</param>
		void UnregisterPickSymbolHandler(GE2PickSymbolSelected onPickSymbolSelected);
	}
}
