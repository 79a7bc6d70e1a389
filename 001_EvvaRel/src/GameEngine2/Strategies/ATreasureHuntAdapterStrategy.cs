/*
 * Declares how the reels talk to a treasure hunt: it reports the current hunt, its multiplier, its
 * activity, the time left and the server time, and it picks where the treasure symbol shows. That
 * choice is kept in TriggeredReel and TriggeredYPos, which only subclasses may set, and a
 * reel-lock validator can veto reels.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;
using GameEngine2;

namespace GameEngine2.Strategies
{
	public abstract class ATreasureHuntAdapterStrategy : AViewStrategy
	{
		public virtual ValidateReelLockStrategy ReelLockValidator { get; set; }
		public GameObject CurrentTreasureSymbol { get; set; }
		public int TriggeredReel { get; protected set; }
		public int TriggeredYPos { get; protected set; }

		public abstract TreasureHunt CurrentTreasureHunt();
		public abstract int CurrentMultiplier();
		public abstract bool CurrentTreasureHuntActive();
		public abstract TimeSpan CurrentTreasureHuntTimeLeft();
		public abstract TimeSpan TreasureHuntServerTime();
		public abstract void ShowInfoDialog();
		public abstract IEnumerator Init();
		public abstract IEnumerator UpdateTreasureHunts();
		public abstract bool IsValidDisplayPosition(int reelIndex, int rowIndex);
		public abstract bool IsTriggered();
	}
}
