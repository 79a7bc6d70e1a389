using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2
{
namespace Strategies.ScreaminEagles
{
	/// <summary>
	/// Cheat adapter to lock a reel like Screamin' Eagles.
	/// Assumes in the json file the default outcome for the reel to be locked should be
	/// set to a wild
	/// </summary>
	public class ReelLockCheatAdapterStrategy : CheatAdapterStrategy
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReelLockCheatAdapterStrategy() : base()
		{
		}

		/// <summary>
		/// Init the cheat
		/// </summary>
		public override IEnumerator Init()
		{
			// No setup is needed. The reel lock relies on the reel's default outcome in the game
			// data.
			yield return null;
		}
	}
}
}
