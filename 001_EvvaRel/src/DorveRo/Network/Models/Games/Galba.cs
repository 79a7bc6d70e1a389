/*
 * Data-transfer classes for one game's server messages; each has a public parameterless
 * constructor and public get/set properties, with no logic. A paid or free reel spin carries reel
 * positions, symbols by reel, a PLW array and a list of events. An event may trigger spin-til-win
 * packages or instant free-spin packages. GameStateDTO is the game's full state, including any
 * spin-til-win and free-spin states in progress, valid payline wagers, payline data and an
 * int-keyed map of int arrays.
 */
using DorveRo.Network.Models.Games.TypicalDTO;
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Tiberius;
using System;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games;

namespace DorveRo.Network.Models.Games
{
    namespace Galba
    {
        /// <summary>
        /// Has the same five fields that FreeSpinState copies in its ClientFreeSpinState
        /// constructor.
        /// </summary>
        public class ClientFreeSpinState
        {
            public ClientFreeSpinState() { }
            public int[] OriginalTotalFreeSpins { get; set; }
            public int NumRemainingFreeSpins { get; set; }
            public Int64 RequiredWager { get; set; }
            public Int64[] SampleCompliantFreeSpinWagers { get; set; }
            public Int64 AmountWonInBatchSoFar { get; set; }
        }

        /// <summary>
        /// Same fields as SpinTilWinPackageDTO, plus NumSpinsSoFar.
        /// </summary>
        public class SpinTilWinStateDTO
        {
            public SpinTilWinStateDTO() {}
            public int TriggeringReelIndex { get; set; }
            public Int64[] SampleCompliantFreeSpinWagers { get; set; }
            public int NumSpinsSoFar { get; set; }
            public bool FromFreeSpins { get; set; }
        }

       public class SpinTilWinPackageDTO
       {
            public SpinTilWinPackageDTO() { }
            public int TriggeringReelIndex { get; set; }
            public Int64[] SampleCompliantFreeSpinWagers { get; set; }
            public bool FromFreeSpins { get; set; }
       }

       /// <summary>
       /// FreeSpinsTriggeredInstant is the first key InstantFreeSpinsSpinResult tries when parsing.
       /// </summary>
       public class ReelSpinEventDTO
       {
            
            public ReelSpinEventDTO() { }
           public SpinTilWinPackageDTO[] SpinTilWinTriggered { get; set; }
           public FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
       }

        public class ReelSpinDTO_Paid
        {
            public ReelSpinDTO_Paid() { }
            public Common Common { get; set; }
            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public Int64[] PLW { get; set; }
            public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
            public ProgressiveDTO[] Progressive { get; set; }
        }

        /// <summary>
        /// Same fields as ReelSpinDTO_Paid except Progressive.
        /// </summary>
        public class ReelSpinDTO_Free
        {
            public ReelSpinDTO_Free() { }
            public Common Common { get; set; }
            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public Int64[] PLW { get; set; }
            public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
        }

        /// <summary>
        /// Like a free reel spin without events, plus the SpinsEnd flag.
        /// </summary>
        public class SpinTilWinSpinResultDTO
        {
            public SpinTilWinSpinResultDTO() { }
            public Common Common { get; set; }
            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public Int64[] PLW { get; set; }
            public bool SpinsEnd { get; set; }
        }

        /// <summary>
        /// Carries only Common and a single free-spin package under FreeSpinsTriggeredHere.
        /// </summary>
        public class HackedClearGolfGameResponseDTO
        {
            public HackedClearGolfGameResponseDTO() { }
            public Common Common { get; set; }
            public FreeSpinPackageDTO FreeSpinsTriggeredHere { get; set; }
        }

        public class GameStateDTO
        {
            public GameStateDTO() { }
            public Common Common { get; set; }
            public string[] SymbolsAtIndexPosition { get; set; }
            public Int64[] ValidPaylineWagers { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            /// <summary>
            /// Arrays, so the state can hold several spin-til-win or free-spin entries at once.
            /// </summary>
            public SpinTilWinStateDTO[] SpinTilWinState {get;set;}
            public ClientFreeSpinState[] FreeSpinState {get;set;}
            public Dictionary<int,int[]> HoleToParAndLength { get; set; }
            public WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
                
            public UInt64[] PaylinesForm1 { get; set; }
        }
    }
}
