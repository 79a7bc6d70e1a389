using System;
using System.Collections.Generic;
using Dorvero;
using GameEngine2;
using UnityEngine;

namespace Game.Tests.GameEngine2
{
	/// <summary>
	/// Starts a version 2 game as MainController does: the game list (read by GameListController
	/// through the download handler) names it a Version2 game, and GE2GameManager.TransitionToGame
	/// hands in the player's data, the reflection handler and the download handler. No config is
	/// served, so the model never becomes ready; the controllers and the writable model are up.
	/// </summary>
	internal static class GE2TestGame
	{
		public const string Name = "ge2testgame";

		public static readonly TestMetaInfo Player = new TestMetaInfo();

		private static bool started;

		public static void Start()
		{
			if (started)
			{
				return;
			}
			var downloads = new TestDownloads();
			downloads.Texts["gamelist.json"] = "[{\"GameName\":\"" + Name + "\",\"GameEngineVersion\":\"Version2\"}]";
			// CachedDataManager is a global-namespace singleton: it is found on its scene object.
			if (UnityEngine.Object.FindObjectOfType<CachedDataManager>() == null)
			{
				new GameObject("CachedDataManager").AddComponent<CachedDataManager>();
			}
			CachedDataManager.Instance.Init(new ICachedDataController[] { new GameListController(downloads) }, () => { });
			GE2GameManager.GetInstance().TransitionToGame(Name, null, Player, new GE2ReflectionHandler(), downloads);
			started = true;
		}
	}

	/// <summary>The player's level, coins and line bet unlocks, as the app's managers would give them.</summary>
	internal class TestMetaInfo : IMetaInfo
	{
		public int Level;
		public List<MetaInfoUnlock> LineBets = new List<MetaInfoUnlock>();

		public int getPlayerLevel() { return Level; }
		public decimal getPlayerCoins() { return 0; }
		public List<MetaInfoUnlock> getAutoSpinUnlocks() { return null; }
		public List<MetaInfoUnlock> GetLineBetUnlocks() { return LineBets; }
		public bool GetPromoGroupActive(string promoId, string promoGroup) { return false; }
		public IGenericView getGenericView() { return null; }
	}

	/// <summary>Serves text assets by name at once; any other asset is missing (null).</summary>
	internal class TestDownloads : IExternalDownloadHandler
	{
		public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

		public Coroutine downloadAsset<T>(string assetName, string assetBundle, Action<T> assetReturnCallback, bool persistant = false) where T : UnityEngine.Object
		{
			string text;
			assetReturnCallback(Texts.TryGetValue(assetName, out text) ? new TextAsset(text) as T : null);
			return null;
		}
	}
}
