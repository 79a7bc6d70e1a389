using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies.FeatureVille
{
	// Inserts a random number (8 to 11) of runs of five wild symbols at random positions in the reel strip.
	class AddWildsReelSpinSubStrategy : AReelSpinSubStrategy
	{
		public override void Init (AReelSpinStrategy baseStrategy)
		{
			base.Init (baseStrategy);

			// The upper bound is exclusive for integers, so the count is 8 to 11.
			int loopCount = UnityEngine.Random.Range(8, 12);
			for (int i=0; i<loopCount; i++)
			{
				// The index may equal neither the strip's length nor be reached by an empty strip:
				// on an empty strip Range(0,0) returns 0 and insertion at 0 still works.
				int index = UnityEngine.Random.Range(0, baseStrategy.ReelStrip.Count);
				baseStrategy.ReelStrip.InsertRange(index, new List<int>{11,11,11,11,11});
			}
		}
	}
}
