/*
 * Plain data: a course's par and its number of shot positions.
 */
using UnityEngine;

namespace EvvaRel.Games.CaddyShaq {
	public class CaddyShaqGolfBonusCourseData : MonoBehaviour {
		public int Par;
		public int NumberOfPositions;
	}
}
