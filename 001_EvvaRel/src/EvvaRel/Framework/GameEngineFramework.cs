using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network;
namespace EvvaRel.Framework
{
	/// <summary>
	/// Values run in the same order as the fields of ReelDataStruct, so a new strip type belongs
	/// before _REEL_TYPES_COUNT to keep that entry equal to the number of real types.
	/// </summary>
	public enum ReelStripType
	{
		MPF_REELS,
		FREESPIN_REELS,
		RESPIN_REELS,
		MPFRESPIN_REELS,
		FSRESPIN_REELS,
		/// <summary>
		/// This entry is a count, not a strip type, and is usable as an array size or loop bound
		/// over the five types above.
		/// </summary>
		_REEL_TYPES_COUNT
	}

	public struct ReelDataStruct
	{
		// Multi-Progressive Reels
		[JsonProperty]
		public ReelsListStruct MPFReels;

		// Free Spin Reels
		[JsonProperty]
		public ReelsListStruct FSReels;

		// Respin Reels
		[JsonProperty]
		public ReelsListStruct RespinReels;

		// MPF + Respin Reels
		[JsonProperty]
		public ReelsListStruct MPFRespinReels;

		// FS + Respin Reels
		[JsonProperty]
		public ReelsListStruct FSRespinReels;

		/// <summary>
		/// Symbol names mapped to other symbol names; stays null when the JSON carries no such
		/// object.
		/// </summary>
		[JsonProperty]
		public Dictionary<string, string> ReplaceSymbols;
	}
	
	public struct ReelsListStruct
	{
		/// <summary>
		/// Outer index is the reel, inner index is the position of a symbol name along that reel's
		/// strip.
		/// </summary>
		[JsonProperty]
		public string[][] Reels;
	}

	public interface IReelStripContainer
	{
		ReelStrip GetStripByName(string stripname);
		void LoadReelStripType(ReelStripType type);
		void Print();
	}

	/// <summary>
	/// Each request method returns a Transaction, and the paired Extract method reads the result
	/// back out of that transaction.
	/// </summary>
	public interface IGameController : ICheatController
	{
		int NumPayLines { get; }

		Transaction GetMetaData();
		IGameModelsMetaData ExtractMetaData(Transaction transaction);

        /// <summary>
        /// Wager is given per line, so the total stake is payLines times wagerPerLine, for example
        /// 20 lines at 50 is 1000.
        /// </summary>
        Transaction SpinReel( int payLines, long wagerPerLine );
		SpinResult ExtractSpinResult(Transaction transaction);

        /// <summary>
        /// Unlike SpinReel, the wager here is not named per line.
        /// </summary>
        Transaction FreeSpin( int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotal );
		ISpinResult ExtractFreeSpinResult(Transaction transaction);
	}

	/// <summary>
	/// Drives one slot view's spin cycle, covering manual spins, autospins, free spins and bonus
	/// presentation.
	/// </summary>
	public interface ISpinController
	{
		float VariableReelStopTime
		{
			get;
			set;
		}
		//Load necessary prefabs, etc
		void Initialize( SlotsSubView subview, State slotsState );

		//Called when View Activated
		void Activate();
		void Enter();
		void Exit();

		//Called by gamemanager when apploses/regains focus (MUTEX state)
		void Suspend();
		void Resume();

		IEnumerator PlayOpeningAnimation();

		void SpinButtonPressed();
		/// <summary>
		/// Returns an IEnumerator so the caller can run it as a coroutine across frames.
		/// </summary>
		IEnumerator SpinResultHelper( ISpinResult spinResult );

		//used to disable presentation of spin button during spin cycle and also called bonus rounds
		void SetSpinning( bool spinEnabled, ISpinResult spinResult = null );
		bool IsSpinning();

		//Autospin Methods
		bool TryStartAutoSpin( int autospins );
		bool IsAutoSpinMode();
		bool WillExitAutoSpinMode();
		/// <summary>
		/// With preserve true, the autospin state can be kept for RestartAutoSpins.
		/// </summary>
		void StopAutoSpin( bool preserve = false );
		void RestartAutoSpins();
		void EndAutoSpins();

		//Free Spins
		void SendFreeSpinRequest();
		IEnumerator BeginFreeSpins( int freespins );
		IEnumerator EndFreeSpins();
		bool IsFreeSpinMode();
		void SetFreeSpinMode( bool isFreeSpinMode );

		IEnumerator HandleSpinResult( ISpinResult spinResult );

		IEnumerator HandleBonusResult( ISpinResult spinResult );

		IEnumerator WaitForReelSpinCompletion();

		void OnViewWillDisappear();
	}

	public interface IPayLine
	{
		int payLineId {
			get;
			set;
		}
		float symbolHeight {
			get;
			set;
		}
		float symbolWidth {
			get;
			set;
		}
		int totalVisibleSymbols {
			get;
			set;
		}

		/* This is the order of visible symbols to watch for. For instance an new triple 7 sitting in the middle of an 5xn machine 
		   will have a payline be(high,high,7,high,high) */
		int[][] reelsBySymbolIndex {
			get;
			set;
		}
		void ShowPayLine();
		void HidePayLine();
		void ClearPayLine(bool clearAnimations = true);

		/* creates a symbol highlight for each visble rect along the lower right and upper right lines for any reelsBySymbolIndex value that is visible */
		void BuildPayLine( float reelsCenterOffsetToScreenCenter, int lineId, int totalVisibleSymbols, float xOffset, Material mat = null,
		                   float xOverflow = 1000, float zPos = -30, bool animateSymbol = false );

		/// <summary>
		/// paylineMask is an int bit mask, so it can hold at most 32 flags.
		/// </summary>
		IEnumerator TracePayline(int paylineMask, Color color, bool showParticles = false, string gameName = "",
			Action<UnityEngine.GameObject, bool, float, float> createBoxParticle = null, long paylineWin = 0, string suit = null);
	}
}
