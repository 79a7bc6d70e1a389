/*
 * Singleton that holds the current engine-2 game session. TransitionToGame checks the cached game
 * list and, only for games marked Version2, builds a fresh GameController and GameModel. Most of
 * the level and unlock queries forward to GameManager's singleton; the strip state is read from
 * PlayerProgressManager. The stage accessors need a successful TransitionToGame first, because
 * gameController stays null until then.
 */
using DorveRo.Network.Models.GameEngine;
using DorveRo.Social;
using DorveRo.ZalvaRia.Mobile.Network.DtoExtensions;
using UnityEngine;


namespace GameEngine2
{
	public	class GE2GameManager : Manager
	{
		private static GE2GameManager instance = null;

		/// <summary>
		/// Stays null until InitializeGame runs. Until then, getCurrentStage and
		/// getCurrentTransition throw a NullReferenceException.
		/// </summary>
		protected GameController gameController;

		/// <summary>
		/// Assigned only inside GetInstance, so it is non-null only on an instance obtained through
		/// GetInstance.
		/// </summary>
		public GameEvents Events { get; private set; }

		public string GameName { get; private set; }
		public GameModel GameModel { get; private set; }

		#region Public Methods

		/// <summary>
		/// Static so that teardown code such as WagerController.Destroy can check it without
		/// reaching the singleton, and skip unsubscribing during shutdown.
		/// </summary>
		public static bool isApplicationQuitting = false;

		public GE2GameManager()
		{
		}

		/// <summary>
		/// Each call replaces the previous controller and model. The controller is initialized with
		/// the game state before the model is built for the named game.
		/// </summary>
		private void InitializeGame(string gameName, object gameState)
        {
            PSLog.Log("GAME MANAGER : INITIALIZE", false, false);

			GameName = gameName;

			// setup the Controllers
			gameController = new GameController();
			gameController.Initialize(gameState);

			// Create the models
			GameModel = new GameModel();
			GameModel.Initialize(gameName);
        }
		
		//
		// Get the singleton instance of the controller.
		//
		public static GE2GameManager GetInstance()
		{
			GE2GameManager manager = GetInstance<GE2GameManager>(ref instance);

			// Create the event handler if it doesn't exist.
			if (manager.Events == null)
			{
				// Created at most once per instance, so subscribers survive game transitions that
				// replace the controller and model.
				manager.Events = new GameEvents();
			}

			return manager;
		}


		//
		// This will be the official entry point when transitioning to any new game
		//
		public void TransitionToGame(string gameName, object gameState)
		{
			// Get data from backend if its already cached
			CachedDataManager dm = Singleton<CachedDataManager, CachedDataManager>.Instance;

			GameListController gameListController = dm.GetController<GameListController>();
			CommonConfig.GameEngineVersion version = gameListController.getVersionByGameName(gameName);

			// Any other engine version leaves GameName, GameModel and gameController as they were
			// from the previous game.
			if(version == CommonConfig.GameEngineVersion.Version2)
			{
				InitializeGame(gameName, gameState);
			}
		}

		// Level Up Helpers
        public bool IsAnyUnlockAtLevel(int level)
        {
            return GameManager.GetInstance().IsAnyUnlockAtLevel(level);
        }

		public bool IsGameUnlockedAtLevel(int level)
		{
			return GameManager.GetInstance().IsGameUnlockedAtLevel(level);
		}

		public int GetUnlockLevelForGame(string gameName)
		{
			return GameManager.GetInstance().GetUnlockLevelForGame(gameName);
		}

		public DorveRo.Network.Models.Unlockables.Unlockable<int> GetAutoSpinUnlocks()
        {
            return GameManager.GetInstance().GetAutoSpinUnlocks();
        }

		public bool IsAutoSpinUnlockedAtLevel(int level)
		{
			return GameManager.GetInstance().IsAutoSpinUnlockedAtLevel(level);
		}

		public int GetAutoSpinUnlockedAtLevel(int level)
		{
			// When no auto-spin unlock table exists this returns 0; otherwise it returns the
			// unlock value that applies at the given level.
			DorveRo.Network.Models.Unlockables.Unlockable<int> autoSpins = GetAutoSpinUnlocks();
			if (autoSpins == null)
			{
				return 0;
			}

			return autoSpins.GetUnlockValueAtLevel<int>(level);
		}

		public DorveRo.Network.Models.Unlockables.Unlockable<int> GetLineBetUnlocks()
		{
			return GameManager.GetInstance().GetLineBetUnlocks();
		}        

		public bool IsLineBetUnlockedAtLevel(int level)
		{
			return GameManager.GetInstance().IsLineBetUnlockedAtLevel(level);
		}

		public int GetLineBetUnlockedAtLevel(int level)
		{
			return GameManager.GetInstance().GetLineBetUnlockedAtLevel(level);
		}


        public bool IsStripUnlocked()
		{
			// Reports the player's current strip state rather than a level threshold.
			return PlayerProgressManager.GetInstance().stripIsUnlocked;
		}

		public bool IsStripUnlockedAtLevel(int level)
		{
			return GameManager.GetInstance().IsStripUnlockedAtLevel(level);
		}

		public void OnApplicationQuit()
		{
			isApplicationQuitting = true;
		}

		public StageConfig getCurrentStage()
		{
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

		#endregion
	}
}
