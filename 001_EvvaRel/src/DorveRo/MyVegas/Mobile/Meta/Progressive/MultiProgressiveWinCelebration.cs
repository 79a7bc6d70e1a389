/*
 * Extends the progressive win celebration to mark which jackpot level was won, using per-level
 * objects and number text colors. It hides every level object, shows the one for the winning
 * level, sets the text color, then runs the base celebration. initilize ensures the object list is
 * never null, so the hiding loop can run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	public class MultiProgressiveWinCelebration : ProgressiveWinCelebration
	{
		public List<GameObject> winLevelGameObjects;

		public List<Color> winLevelTextColor;

		public override void initilize()
		{
			base.initilize();
			if (this.winLevelGameObjects == null)
			{
				this.winLevelGameObjects = new List<GameObject>();
			}
		}

		public void showWinCelebrationWithLevel(long amount, int ProgressiveLevel)
		{
			// Resets any level shown by a previous win.
			foreach (GameObject current in this.winLevelGameObjects)
			{
				current.SetActive(false);
			}
			// Level n uses entry n - 1; level 0 has no entry and shows no level object.
			if (ProgressiveLevel > 0)
			{
				// For example, level 3 activates entry 2 only when the list has at least three
				// entries; a level past the end leaves everything hidden and the color unchanged.
				if (this.winLevelGameObjects.Count > ProgressiveLevel - 1)
				{
					this.winLevelGameObjects[ProgressiveLevel - 1].SetActive(true);
				}
				if (this.winLevelTextColor.Count > ProgressiveLevel - 1)
				{
					tk2dTextMeshUtils.SetColor(this.numberText, this.winLevelTextColor[ProgressiveLevel - 1]);
				}
			}
			this.showWinCelebration(amount, ProgressiveLevel);
		}
	}
}
