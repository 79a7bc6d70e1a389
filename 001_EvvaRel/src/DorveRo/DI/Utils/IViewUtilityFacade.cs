/*
 * Declares the view-layer services and one facade that hands them out. IViewManager moves between
 * named views and exposes anchors for dialogs and alerts. It also runs menu, game and strip
 * loaders as enumerators that take optional callbacks for the ready, waiting and completion
 * points, plus minimum delays. ISocialManager reports login state and raises login and logout
 * events. IViewUtilityFacade returns the main view, views, analytics, dialogs and social services
 * from one place.
 */
using System;
using System.Collections;
using UnityEngine;
using DorveRo.Analytics;

namespace DorveRo.DI.Utils
{
	public interface IViewManager
	{
		event EventHandler OnMenuLoaded;
		event EventHandler OnStripLoaded;
		event EventHandler OnGameLoaded;

		MainViewBase GetMainView();

		string CurrentGame { get; }

		ViewController GetCurrentViewController();
		TieredController GetMainController();
		string GetTopViewName();

		GameObject GetViewGameObjectNamed(string viewName);
		GameObject GetDialogAnchor();
		GameObject GetAlertAnchor();

		void SnapToView(string viewName);
		void SnapToView(GameObject nextView, string viewName, ViewController.InitializationComplete onViewConstructed = null);

		/// <summary>
		/// Unlike the game and strip loaders, whose delays default to 0, the menu loader defaults
		/// both minimum delays to 0.5 and shows the banner unless told otherwise.
		/// </summary>
		IEnumerator StartMenuLoader(ViewTransition.Type transitionType, Action completionCallback = null, Action readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0.5f, float minWaitDelay = 0.5f,  bool showBanner = true);
		IEnumerator StartGameLoader(string gameName, object gameState, bool gameStateRequired, ViewTransition.Type transitionType, Action completionCallback = null, Action<string, object> readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0, float minWaitDelay = 0);
		IEnumerator StartStripLoader(Action completionCallback = null, Action<string, object> readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0, float minWaitDelay = 0);
		void EndLoader();

		void SetScreenSleepMode(bool canNotSleep);
	}

	public interface ISocialManager
	{
		event EventHandler OnLogin;
		event EventHandler OnLogout;

		bool IsLoggedIntoFacebook { get; }
	}

	public interface IViewUtilityFacade
	{
		IMainView Main { get; }
		IViewManager Views { get; }
		IUniversalAnalyticsManager Analytics { get; }
		IDialogManager Dialogs { get; }
		ISocialManager Social { get; }
	}
}
