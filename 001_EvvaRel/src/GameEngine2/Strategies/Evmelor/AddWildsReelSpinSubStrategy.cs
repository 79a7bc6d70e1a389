/*
 * Init runs the base setup first. It then inserts between 8 and 11 runs of five consecutive 11
 * values into the base strategy's reel strip, each at a random index from 0 up to the current
 * count minus one, so the strip grows by 40 to 55 entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies.Evmelor
{
	class AddWildsReelSpinSubStrategy : AReelSpinSubStrategy
	{
		public AddWildsReelSpinSubStrategy() : base()
		{
			
		}

		public override void Init (AReelSpinStrategy baseStrategy)
		{
			base.Init (baseStrategy);
			
			int wildReelstrip = UnityEngine.Random.Range(8, 12);
			for (int i = 0; i < wildReelstrip; i++) {
				
				int randomPostion = UnityEngine.Random.Range(0, baseStrategy.ReelStrip.Count);
				
				baseStrategy.ReelStrip.InsertRange(randomPostion, new List<int>{
					11,
					11,
					11,
					11,
					11,
				});
				
			}
			
		}
	}
}
