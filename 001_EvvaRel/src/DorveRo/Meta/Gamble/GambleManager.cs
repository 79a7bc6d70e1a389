using UnityEngine;
using System;
using System.Linq;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Network.Models.Gamble;

namespace DorveRo.Meta.Gamble
{
	/// <summary>
	/// Keeps the gamble offer that came with the last spin, shows the gamble button at the anchor the
	/// win celebration gives, starts the gamble game when the button is pressed, and tells the
	/// listeners when a gamble game starts, shows its results and ends.
	/// </summary>
	public class GambleManager : Manager
	{
		public delegate void GambleGameResultsDelegate(bool allWagersWon, long totalWinnings, Action completionCallback);

		public static event Action GambleGameStart;
		public static event GambleGameResultsDelegate GambleGameResults;
		public static event Action GambleGameEnd;
		public static event Action GambleButtonFirst;
		public static event Action GambleButtonShown;

		private static GambleManager instance;

		public static GambleManager GetInstance()
		{
			return GetInstance<GambleManager>(ref instance);
		}

		public GambleButton gambleButton;

		private GambleTrigger gambleTrigger;
		private GambleButtonAnchor gambleButtonAnchor;
		private GambleGame gambleGame;
		private bool gambleDisabled;

		public static void OnGambleGameStart()
		{
			if (GambleGameStart != null) {
				GambleGameStart();
			}
		}

		public static void OnGambleGameEnd()
		{
			if (GambleGameEnd != null) {
				GambleGameEnd();
			}
		}

		/// <summary>
		/// True when any game card gives a gamble unlock level the player has reached (-1 means the
		/// game has no gamble).
		/// </summary>
		public bool IsGambleUnlockedForAnyHostGame()
		{
			int level = PlayerProgressManager.GetInstance().currentLevel;
			return LiteConfigAdapter.Instance.DataModel.GameCards().Any(card => card.GambleUnlockLevel >= 0 && level >= card.GambleUnlockLevel);
		}

		/// <summary>
		/// Keeps the offer until the win celebration asks for it; a later offer replaces it.
		/// </summary>
		public void SetGambleTrigger(GambleTrigger trigger)
		{
			gambleTrigger = trigger;
		}

		public void SetGambleButtonAnchor(Transform parent, Vector3 offset, int layerIndex)
		{
			gambleButtonAnchor = new GambleButtonAnchor(parent, offset, layerIndex);
		}

		public void tempDisableGameble(bool disable)
		{
			gambleDisabled = disable;
		}

		/// <summary>
		/// The gamble game's assets come from the bundle the offer names, else from the bundle named
		/// after the gamble game.
		/// </summary>
		public string GetBundleForGambleGame(string gambleGameName)
		{
			if (gambleTrigger != null && gambleTrigger.GambleGameName == gambleGameName && !string.IsNullOrEmpty(gambleTrigger.GambleGameBundle)) {
				return gambleTrigger.GambleGameBundle;
			}
			return gambleGameName;
		}

		/// <summary>
		/// Shows the gamble button when an offer is held for this game (an offer that names no host
		/// game is for any game). Returns whether it was shown; the offer is used up either way. The
		/// offer handed to the gamble game names this host game and the gamble game's bundle.
		/// </summary>
		public bool CheckGambleTrigger(string gameName)
		{
			GambleTrigger trigger = gambleTrigger;
			gambleTrigger = null;
			if (trigger == null || gambleDisabled || gambleButtonAnchor == null) {
				return false;
			}
			if (trigger.HostGameName != null && trigger.HostGameName != gameName) {
				return false;
			}

			string bundle = GetBundleForGambleGame(trigger.GambleGameName);
			trigger.HostGameName = gameName;
			trigger.GambleGameBundle = bundle;
			if (gambleButton == null) {
				GameObject prefab = Resources.Load<GameObject>("Prefabs/" + trigger.GambleGameName + "_GambleButton");
				if (prefab == null) {
					return false;
				}
				gambleButton = Instantiate(prefab).GetComponent<GambleButton>();
				if (gambleButton == null) {
					return false;
				}
			}
			gambleButton.gameObject.layer = gambleButtonAnchor.layerIndex;
			gambleButton.ShowGambleButton(bundle, () => StartGambleGame(trigger), gambleButtonAnchor);

			if (GambleButtonFirst != null) {
				GambleButtonFirst();
			}
			if (GambleButtonShown != null) {
				GambleButtonShown();
			}
			return true;
		}

		public void HideGambleButton()
		{
			if (gambleButton != null) {
				gambleButton.HideGambleButton();
				gambleButton = null;
			}
		}

		/// <summary>
		/// The game class is named after the gamble game: DorveRo.Meta.Gamble.X.X_Game.
		/// </summary>
		private void StartGambleGame(GambleTrigger trigger)
		{
			HideGambleButton();
			string name = trigger.GambleGameName;
			Type gameType = Type.GetType("DorveRo.Meta.Gamble." + name + "." + name + "_Game");
			if (gameType == null || gambleGame != null) {
				return;
			}
			gambleGame = (GambleGame)new GameObject(name + "GambleGame").AddComponent(gameType);
			gambleGame.StartCoroutine(gambleGame.coStartGambleGame(trigger));
		}

		public bool IsGambleGameInProgress()
		{
			return gambleGame != null;
		}

		public void ShowGambleGameResults(bool allWagersWon, long totalWinnings, Action completionCallback)
		{
			if (GambleGameResults != null) {
				GambleGameResults(allWagersWon, totalWinnings, completionCallback);
			} else if (completionCallback != null) {
				completionCallback();
			}
		}

		public void EndGambleGame()
		{
			if (gambleGame != null) {
				GambleGame game = gambleGame;
				gambleGame = null;
				game.StartCoroutine(game.coEndGambleGame());
			}
		}
	}
}
