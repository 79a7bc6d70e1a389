using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{	
	/// <summary>
	/// A reel stop sound strategy.
	/// </summary>
	public abstract class AReelStopSoundStrategy : AViewStrategy
	{
		/// <summary>
		/// Gets or sets the name of the symbol.
		/// </summary>
		/// <value>The name of the symbol.</value>
		public virtual string SymbolName { get; set; }


		/// <summary>
		/// Gets or sets the sound configurations.
		/// </summary>
		/// <value>The sound configurations.</value>
		public virtual List<ReelStopSoundConfiguration> SoundConfigurations { get; set; }
		

		/// <summary>
		/// Gets or sets the index of the current sound configurations.
		/// </summary>
		/// <value>The index of the current sound configurations.</value>
		public virtual int CurrentSoundConfigurationsIndex { get; set; }


		/// <summary>
		/// Finds the name of the reel stop sound.
		/// </summary>
		/// <returns>The reel stop sound name.</returns>
		public abstract string FindReelStopSoundName(ASlotReelStrategy slotReel);
		

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public abstract void Reset();
	}
}
