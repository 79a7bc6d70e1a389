/*
 * Builds the Velnonex game-wide metadata from the server's game state DTO. It resolves the game
 * name to launch, wraps the common data in a Velnonex State, registers itself with the GameManager
 * and then runs the bonus-game check. The 3x5 grid size and the 50-line payline table are static,
 * so every instance returns the same config object and the same payline list. Callers read the
 * slots state back by name through GetState and can replace it through SetState.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Galba;

namespace EvvaRel.Games.Velnonex
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        #region Constants

        /// <summary>
        /// Grid size: every payline below has exactly COLUMNS entries, and each entry is a row
        /// index from 0 to ROWS - 1.
        /// </summary>
        public const int ROWS = 3;
        public const int COLUMNS = 5;

        /// <summary>
        /// Lines per display page, passed to PaylineDisplayConfig. It is smaller than the total
        /// line count (30 against 50).
        /// </summary>
        public const int PAYLINE_PER_PAGE = 30;
        /// <summary>
        /// Must equal the number of entries in PAYLINES (50). VelnonexController.NumPayLines
        /// returns the same literal 50, so changing one means changing the others.
        /// </summary>
        public const int NUM_PAYLINES = 50;
        #endregion

        /// <summary>
        /// Created once by the static initializer and shared by every MetaData instance.
        /// GetPaylineDisplayConfig returns this same object.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        /// <summary>
        /// One inner list per payline, holding the row index the line uses on reels 0 to 4. For
        /// example, {0, 1, 2, 1, 0} moves from row 0 down to row 2 at the centre reel and back to
        /// row 0. The first three entries are straight lines across rows 1, 0 and 2.
        /// GetSlotPaylines returns this list by reference, so a caller that edits it changes it for
        /// every instance.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>> {
                                                                           new List<int>{1, 1, 1, 1, 1}, 
                                                                           new List<int>{0, 0, 0, 0, 0}, 
                                                                           new List<int>{2, 2, 2, 2, 2}, 
                                                                           new List<int>{0, 1, 2, 1, 0}, 
                                                                           new List<int>{2, 1, 0, 1, 2}, 
                                                                           new List<int>{0, 0, 1, 2, 2}, 
                                                                           new List<int>{2, 2, 1, 0, 0}, 
                                                                           new List<int>{1, 0, 1, 2, 1}, 
                                                                           new List<int>{1, 2, 1, 0, 1}, 
                                                                           new List<int>{0, 1, 1, 1, 2}, 
                                                                           new List<int>{2, 1, 1, 1, 0}, 
                                                                           new List<int>{1, 0, 0, 1, 2}, 
                                                                           new List<int>{1, 2, 2, 1, 0}, 
                                                                           new List<int>{1, 1, 0, 1, 2}, 
                                                                           new List<int>{1, 1, 2, 1, 0}, 
                                                                           new List<int>{0, 0, 1, 2, 1}, 
                                                                           new List<int>{2, 2, 1, 0, 1}, 
                                                                           new List<int>{0, 1, 0, 1, 2}, 
                                                                           new List<int>{2, 1, 2, 1, 0}, 
                                                                           new List<int>{0, 0, 2, 0, 0}, 
                                                                           new List<int>{2, 2, 0, 2, 2}, 
                                                                           new List<int>{0, 2, 0, 2, 0}, 
                                                                           new List<int>{2, 0, 2, 0, 2}, 
                                                                           new List<int>{0, 2, 2, 2, 0}, 
                                                                           new List<int>{2, 0, 0, 0, 2}, 
                                                                           new List<int>{1, 0, 2, 0, 1}, 
                                                                           new List<int>{1, 2, 0, 2, 1}, 
                                                                           new List<int>{0, 2, 1, 2, 0}, 
                                                                           new List<int>{2, 0, 1, 0, 2}, 
                                                                           new List<int>{1, 0, 0, 0, 1}, 
                                                                           new List<int>{1, 2, 2, 2, 1}, 
                                                                           new List<int>{0, 1, 0, 1, 0}, 
                                                                           new List<int>{2, 1, 2, 1, 2}, 
                                                                           new List<int>{2, 1, 0, 0, 1}, 
                                                                           new List<int>{0, 1, 2, 2, 1}, 
                                                                           new List<int>{1, 0, 1, 0, 1}, 
                                                                           new List<int>{1, 2, 1, 2, 1}, 
                                                                           new List<int>{0, 2, 0, 1, 2}, 
                                                                           new List<int>{2, 0, 2, 1, 0}, 
                                                                           new List<int>{0, 2, 1, 0, 1}, 
                                                                           new List<int>{0, 1, 1, 2, 2}, 
                                                                           new List<int>{2, 1, 1, 0, 0}, 
                                                                           new List<int>{1, 1, 0, 1, 1}, 
                                                                           new List<int>{1, 1, 2, 1, 1}, 
                                                                           new List<int>{0, 0, 1, 0, 0}, 
                                                                           new List<int>{2, 2, 1, 2, 2}, 
                                                                           new List<int>{2, 0, 0, 1, 2}, 
                                                                           new List<int>{0, 2, 2, 1, 0}, 
                                                                           new List<int>{1, 0, 2, 1, 0}, 
                                                                           new List<int>{1, 2, 0, 1, 2}
                                                                       };

        /// <summary>
        /// The steps run in a fixed order: set the game name, build the state, register with the
        /// GameManager, then run the bonus check on the new state.
        /// </summary>
        public MetaData(DorveRo.Network.Models.Games.Galba.GameStateDTO gameStateDto)
        {
            GameToLaunch = ConfigManager.Config.GetGameName("Velnonex", CommonConfig.CommonGameTypes.Slots);

            // A null DTO is logged as a warning and construction stops here. GameToLaunch is
            // already assigned at that point, but Common and SlotsState are not, so SlotsState
            // stays null.
            if (gameStateDto == null)
            {
                PSLog.LogWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DorveRo.Network.Models.Games.Galba.GameStateDTO), GetType()));
                return;
            }

            Common = gameStateDto.Common;
            // The Velnonex State builds from the DTO and attaches the instant free spins and
            // spin-til-win components.
            SlotsState = new State(gameStateDto);
            // Registration comes before the bonus check, so the GameManager already holds this
            // metadata when the check runs.
            GameManager.GetInstance().SetMetaData(this);
            // Hands BonusModelUpdater.ActivateAndInitBonus to the state as the callback for its
            // bonus-game check.
            this.SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        /// <summary>
        /// Assigned only by the constructor and SetState. It is null after construction with a null
        /// DTO.
        /// </summary>
        public State SlotsState { get; private set; }

        /// <summary>
        /// Replaces the slots state only when the argument is a slots-model State. Any other
        /// IGameModelsState is ignored without a warning.
        /// </summary>
        public override void SetState(IGameModelsState newState)
        {
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                SlotsState = (State)newState;
            }
        }

        /// <summary>
        /// The name must match "SlotsState" exactly, including case. Every other name, including
        /// null, returns null.
        /// </summary>
        public override IGameModelsState GetState(string stateName)
        {
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
                default:
                    return null;
            }
        }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {

            return PAYLINES;
        }
    }
}
