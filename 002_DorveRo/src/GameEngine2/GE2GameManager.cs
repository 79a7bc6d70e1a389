/*
 * Holds the per-game state of the version-2 engine in a singleton: game name, GameModel, meta
 * info, reflection and download handlers, and a GameController. TransitionToGame fills these in
 * only when GameListController reports Version2 for the game; otherwise the previous state stays.
 * GetInstance lazily creates the shared GameEvents bus. The unlock helpers read level-keyed lists
 * from MetaInfo and look entries up by exact level or by list position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// Components involved
// Controllers
using GameEngine2.ModelStrategies;
using DorveRo;
using DorveRo.CacheDataManager;
using DorveRo.Network;
using Newtonsoft.Json;
using Dorvero;

// Helper stub so we don't loose this list while not setting it up just yet
public class MetaInfoUnlock
{
    public MetaInfoUnlock(int l, long v)
    {
        level = l;
        value = v;
    }
    /// <summary>
    /// The lookups match level by equality only. value is returned as an int for auto-spin unlocks
    /// and as a long for line bets.
    /// </summary>
    public int level;
    public long value;
}

namespace GameEngine2
{
    public class GE2GameManager : Singleton<GE2GameManager, GE2GameManager>
    {
        protected GameController gameController;
		/// <summary>
		/// Set by OnApplicationQuit; WagerController.Destroy reads it to skip unregistering its
		/// events during shutdown.
		/// </summary>
		public static bool isApplicationQuitting = false;

        public GameEvents Events { get; private set; }

        private void InitializeGame(
            string gameName,
            object gameState,
            IMetaInfo metaInfo,
            IReflectionHandler reflectionHandler,
            IExternalDownloadHandler downloadHandler)
        {
            GameName = gameName;
            MetaInfo = metaInfo;
            ReflectionHandler = reflectionHandler;
            DownloadHandler = downloadHandler;

			// Controller
			gameController = new GameController();
			// The controller is initialized with the game state before the model is created and
			// initialized with the game name.
			gameController.Initialize(gameState);
            GameModel = new GameModel();
            GameModel.Initialize(gameName);
        }

        public string GameName { get; private set; }

        public GameModel GameModel { get; private set; }

        public IMetaInfo MetaInfo { get; private set; }

        public IReflectionHandler ReflectionHandler { get; set; }

        public IExternalDownloadHandler DownloadHandler { get; private set; }

        public static GE2GameManager GetInstance()
        {
            // Events is created on first access and then kept, so every caller of GetInstance
            // shares one bus; reading Instance directly beforehand sees null Events.
            if(Instance.Events == null)
            {
                Instance.Events = new GameEvents();
            }

            return Instance;
        }
		
		public void TransitionToGame(
            string gameName,
            object gameState,
            IMetaInfo metaInfo,
            IReflectionHandler reflectionHandler,
            IExternalDownloadHandler downloadHandler)
        {
            GameEngineCommonConfig.GameEngineVersion gameEngineVersion = CachedDataManager.Instance.GetController<GameListController>().getVersionByGameName(gameName);

            if (gameEngineVersion == GameEngineCommonConfig.GameEngineVersion.Version2)
            {
                // For any other engine version nothing is assigned, and the fields keep the
                // previous game's values, or null if no game was set up.
                InitializeGame(gameName, gameState, metaInfo, reflectionHandler, downloadHandler);
            }
        }
        
        public List<MetaInfoUnlock> GetAutoSpinUnlocks()
        {
            // MetaInfo is null until InitializeGame runs, so calling this earlier throws
            // NullReferenceException.
            return GE2GameManager.GetInstance().MetaInfo.getAutoSpinUnlocks();
        }

        public bool IsAutoSpinUnlockedAtLevel(int level)
        {
            var AutoSpinList = GetAutoSpinUnlocks();

            if (AutoSpinList == null)
            {
                return false;
            }

            // Only an exact level match counts. Example: with unlock levels 1 and 5, level 3
            // returns false.
            foreach (var item in AutoSpinList)
            {
                if (item.level == level)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetAutoSpinUnlockedAtLevel(int level)
        {
            var AutoSpinList = GetAutoSpinUnlocks();

            if (AutoSpinList == null)
            {
                return 0;
            }

            foreach (var item in AutoSpinList)
            {
                if (item.level == level)
                {
                    // The long value is narrowed to int; 0 means there is no entry for this level.
                    return (int)item.value;
                }
            }
            return 0;

        }

        // Line Bet
        public List<MetaInfoUnlock> GetLineBetUnlocks()
        {
            return GE2GameManager.GetInstance().MetaInfo.GetLineBetUnlocks();
        }

        public bool IsLineBetUnlockedAtLevel(int level)
        {
            var LineBetList = GetLineBetUnlocks();

            if (LineBetList == null)
            {
                return false;
            }

            foreach (var item in LineBetList)
            {
                if (item.level == level)
                {
                    return true;
                }
            }
            return false;
        }

        public long GetLineBetUnlockedAtLevel(int level)
        {
            var LineBetList = GetLineBetUnlocks();

            if (LineBetList == null)
            {
                return 0;
            }

            foreach (var item in LineBetList)
            {
                if (item.level == level)
                {
                    return item.value;
                }
            }
            return 0;

        }

        /// <summary>
        /// An index of -1 selects the first entry. A null list, an empty list or an index past the
        /// end returns -1. Example: with values [100, 200], index -1 gives 100, index 1 gives 200
        /// and index 2 gives -1.
        /// </summary>
        public long getBetAtIndex(int index)
        {
            int ret = -1;
            var LineBetList = GetLineBetUnlocks();

            if (LineBetList == null)
            {
                return ret;
            }

            if (index == -1)
            {
                if (LineBetList.Count > 0)
                {
                    return LineBetList[0].value;
                }
            }
            else if (LineBetList.Count > index)
            {
                return LineBetList[index].value;
            }

            return ret;

        }


        public void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }
        
        public StageConfig getCurrentStage()
        {
            // Delegates to the controller created in InitializeGame; before that, gameController
            // is null.
            return gameController.getCurrentStage();
        }
        
        public StageConfig getCurrentTransition()
        {
            return gameController.getCurrentTransition();
        }

        public GameController getGameController()
        {
            return gameController;
        }
    }
}
