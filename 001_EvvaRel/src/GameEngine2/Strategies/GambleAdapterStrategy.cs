/*
 * Connects the gamble meta game to the slots view through three static GambleManager events. On
 * start it locks the view, stops looping sounds, clears win effects and hides the sidebar. On
 * results it plays a large chip-win celebration and then invokes the caller's completion callback.
 * On end it unlocks the view and shows the sidebar again. The win celebration, win cycler and
 * sidebar strategies must be assigned through the properties before a gamble starts, because the
 * handlers call them directly.
 */
using System;
using EvvaRel.Audio;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DorveRo.Meta.Gamble;
using EvvaRel.Framework;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class GambleAdapterStrategy : AGambleAdapterStrategy
	{
		/// <summary>
		/// Text shown with the gamble chip celebration.
		/// </summary>
		protected const string						GAMBLE_CHIP_CELEBRATION_TEXT			= "CONGRATS!";
		
		protected AWinCelebrationStrategy			winCelebrationStrategy;
		protected AWinCyclerStrategy				winCyclerStrategy;
		protected ASidebarCollectionStrategy		sidebarCollectionStrategy;
		/// <summary>
		/// Offset passed to the celebration effect for the chip doober; only its z component is
		/// non-zero.
		/// </summary>
		protected Vector3							GAMBLE_CHIP_DOOBER_EFFECT_OFFSET		= new Vector3(0f, 0f, -500f);
		
		public GambleAdapterStrategy() : base()
		{
		}

		#region IGE2ActionStrategy implementation

		public override AWinCelebrationStrategy WinCelebrationStrategy
		{
			get
			{
				return winCelebrationStrategy;
			}
			set
			{
				winCelebrationStrategy = value;
			}
		}
		
		public override AWinCyclerStrategy WinCyclerStrategy
		{
			get
			{
				return winCyclerStrategy;
			}
			set
			{
				winCyclerStrategy = value;
			}
		}
		
		public override ASidebarCollectionStrategy SidebarCollectionStrategy
		{
			get
			{
				return sidebarCollectionStrategy;
			}
			set
			{
				sidebarCollectionStrategy = value;
			}
		}
		
		public override void Init()
		{
			// These static events are removed before being added again, so calling Init
			// twice does not run a handler twice. They are removed again in OnDestroy.
			GambleManager.GambleGameStart			-= OnGambleGameStart;
			GambleManager.GambleGameResults			-= OnGambleGameResults;
			GambleManager.GambleGameEnd				-= OnGambleGameEnd;
			GambleManager.GambleGameStart			+= OnGambleGameStart;
			GambleManager.GambleGameResults			+= OnGambleGameResults;
			GambleManager.GambleGameEnd				+= OnGambleGameEnd;
		}

		#endregion

		/// <summary>
		/// Unsubscribes the same three handlers as Init; the events are static and would otherwise
		/// keep this object reachable and keep calling it after it is destroyed.
		/// </summary>
		protected void OnDestroy()
		{
			GambleManager.GambleGameStart			-= OnGambleGameStart;
			GambleManager.GambleGameResults			-= OnGambleGameResults;
			GambleManager.GambleGameEnd				-= OnGambleGameEnd;
		}
		
		
		
		protected void OnGambleGameStart()
		{
			EventManager.OnLockView(true);

			SoundManager.GetInstance().StopAllLoopingSoundEffects();
			
			// Clears the last spin's effects and ends the win cycle before the gamble runs; both
			// coroutines run on the GameManager instance.
			winCelebrationStrategy.ClearEffects();
			winCelebrationStrategy.ClearEpicWinEffects();
			GameManager.GetInstance().StartCoroutine(winCyclerStrategy.EndCycleOutcomes());
			GameManager.GetInstance().StartCoroutine(sidebarCollectionStrategy.Hide());
		}
		
		protected void OnGambleGameResults(bool allWagersWon, long totalWinnings, Action completionCallback)
		{
			// The results handler returns at once; the celebration and the callback run later,
			// inside the coroutine.
			StartCoroutine(coOnGamebleGameResults(allWagersWon, totalWinnings, completionCallback));
		}

		protected IEnumerator coOnGamebleGameResults(bool allWagersWon, long totalWinnings, Action completionCallback)
		{
			// Waits for the full celebration, which also adds a chip claim for totalWinnings on
			// the main view, before calling back; a null callback is allowed.
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinHuge(totalWinnings, false, ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings), true, GAMBLE_CHIP_DOOBER_EFFECT_OFFSET, GAMBLE_CHIP_CELEBRATION_TEXT));
			
			if(completionCallback != null)
			{
				completionCallback();
			}
		}
		
		protected void OnGambleGameEnd()
		{
			// Undoes OnGambleGameStart: unlocks the view and brings the sidebar back.
			EventManager.OnUnlockView();
			
			StartCoroutine(sidebarCollectionStrategy.Show());
		}

	}
}
