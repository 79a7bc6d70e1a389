// Does the engine's part of starting the game, and no more: it makes the objects the first scene holds
// (the GameObject with DorveRo.Slots.Bootstrap on it, the "Managers" object with the scene's
// SlotsConfigManager, NativeBridge, the game's managers that override a base manager, and ViewManager wired to its anchors, the "Viewport" with the
// background, views, dialogs, alerts and transitions anchors and the cameras, the main one tagged "MainCamera"), then runs frames
// through the engine stand-in's player loop (UnityEngine.EngineLoop) until the main view is up or the
// frame limit passes. Exit code 0: the main view came up; 1: it did not; 2: Bootstrap is not in the build.
// The game's classes are found by name, so this builds whatever the game build holds yet.
using System;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>What the first scene holds: object path, then the components on it (by type name) and the
	/// scene references set on them (field=object path).</summary>
	static readonly string[][] Scene =
	{
		new[] { "Managers" },
		new[] { "Managers/ConfigManager", "SlotsConfigManager" },
		new[] { "Managers/NativeBridge" },
		// The game's own managers that stand under their base manager's name (Manager.GetInstance<TOverride, TBase>).
		new[] { "Managers/EffectsManager", "SlotsEffectsManager" },
		new[] { "Managers/EventManager", "SlotsEventManager" },
		new[] { "Managers/GameManagerBase", "GameManager" },
		new[] { "Managers/MetaControllers", "SlotsMetaControllers" },
		new[] { "Managers/PersistentPlayerPrefsManager", "SlotsPersistentPlayerPrefsManager" },
		new[] { "Managers/PlayerProgressManager", "SlotsPlayerProgressManager" },
		new[] { "Managers/PromoManager", "SlotsPromoManager" },
		new[] { "Managers/TutorialManager", "SlotsTutorialManager" },
		new[] { "Viewport" },
		new[] { "Viewport/Background" },
		new[] { "Viewport/Views" },
		new[] { "Viewport/Dialogs" },
		new[] { "Viewport/Alerts" },
		new[] { "Viewport/Transitions" },
		new[] { "Managers/ViewManager", "ViewManager", "backgroundAnchor=Viewport/Background", "viewAnchor=Viewport/Views",
			"dialogAnchor=Viewport/Dialogs", "alertAnchor=Viewport/Alerts", "transitionAnchor=Viewport/Transitions" },
		new[] { "Viewport/MainCamera", "UnityEngine.Camera", "tk2dCamera" },
		new[] { "Viewport/BackgroundCamera", "UnityEngine.Camera" },
		new[] { "Viewport/DialogCamera", "UnityEngine.Camera" },
		new[] { "Viewport/UI-DialogCamera", "UnityEngine.Camera" },
		new[] { "Viewport/UICamera", "UnityEngine.Camera" },
		new[] { "Viewport/SubViewCamera", "UnityEngine.Camera" },
		new[] { "Viewport/StripCamera", "UnityEngine.Camera" },
		new[] { "Viewport/StripEffectsCamera", "UnityEngine.Camera" },
		new[] { "Viewport/ProgressiveCamera", "UnityEngine.Camera" },
		new[] { "Bootstrap", "DorveRo.Slots.Bootstrap" },
	};

	static readonly Assembly Game = Assembly.Load("Game");

	/// <summary>Frame limit: the first argument, else PLAYER_MAX_FRAMES, else 3600 (a minute at 60 frames a second).</summary>
	public static int Main(string[] args)
	{
		int maxFrames;
		if (!int.TryParse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLAYER_MAX_FRAMES"), out maxFrames))
			maxFrames = 3600;
		// The client reaches the game server through GAME_SERVER_URL; unset, it points at the stand-in on 127.0.0.1
		// (GAME_SERVER_PORT, else 5080), so no run calls a fixed remote address.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080") + "/mobile/api/");
		if (Find("DorveRo.Slots.Bootstrap") == null)
		{
			Console.WriteLine("[player] DorveRo.Slots.Bootstrap is not in the game build yet (LeftOut.txt)");
			return 2;
		}
		// As a scene loads: every object is in place and wired before the first Awake.
		foreach (var entry in Scene)
			Make(entry);
		Made["Viewport/MainCamera"].tag = "MainCamera";
		foreach (var root in Made.Values)
			if (root.transform.parent == null)
				root.SetActive(true);
		bool up = EngineLoop.RunUntil(MainViewUp, maxFrames);
		Console.WriteLine(up ? "[player] main view is up after " + Time.frameCount + " frames"
			: "[player] startup failed: no main view after " + maxFrames + " frames");
		return up ? 0 : 1;
	}

	static Type Find(string name)
	{
		return Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? Array.Find(Game.GetTypes(), t => t.Name == name);
	}

	static readonly System.Collections.Generic.Dictionary<string, GameObject> Made = new System.Collections.Generic.Dictionary<string, GameObject>();

	static void Make(string[] entry)
	{
		int slash = entry[0].LastIndexOf('/');
		var go = new GameObject(entry[0].Substring(slash + 1));
		if (slash > 0)
			go.transform.parent = Made[entry[0].Substring(0, slash)].transform;
		else
			go.SetActive(false);
		Made[entry[0]] = go;
		Component component = null;
		for (int i = 1; i < entry.Length; i++)
		{
			int eq = entry[i].IndexOf('=');
			if (eq > 0)
			{
				if (component != null)
					component.GetType().GetField(entry[i].Substring(0, eq)).SetValue(component, Made[entry[i].Substring(eq + 1)]);
				continue;
			}
			var type = Find(entry[i]);
			if (type != null)
				component = go.AddComponent(type);
			else
				Console.WriteLine("[player] " + entry[0] + ": " + entry[i] + " is not in the build; left off");
		}
	}

	/// <summary>True once ViewManager's current view is the one registered as "Main" and that view has finished
	/// appearing (its ViewController is active).</summary>
	static bool MainViewUp()
	{
		var viewManager = Find("ViewManager");
		var instance = viewManager == null ? null : viewManager.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as UnityEngine.Object;
		if (instance == null)
			return false;
		var current = viewManager.GetField("currentView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance) as GameObject;
		var main = viewManager.GetMethod("GetViewGameObjectNamed").Invoke(instance, new object[] { "Main" }) as GameObject;
		if (current == null || current != main)
			return false;
		var controller = main.GetComponent(Find("ViewController"));
		return controller != null && (bool)controller.GetType().GetMethod("IsActive").Invoke(controller, null);
	}
}
