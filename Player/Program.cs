// Does the engine's part of starting the game, and no more: it makes the objects the first scene holds
// (the GameObject with DorveRo.Slots.Bootstrap on it, the "Managers" object with the scene's
// SlotsConfigManager and NativeBridge, the "Viewport" with its views anchor and cameras), then runs frames
// through the engine stand-in's player loop (UnityEngine.EngineLoop) until the main view is up or the
// frame limit passes. Exit code 0: the main view came up; 1: it did not; 2: Bootstrap is not in the build.
// The game's classes are found by name, so this builds whatever the game build holds yet.
using System;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>What the first scene holds: object path, then the components on it (by type name).</summary>
	static readonly string[][] Scene =
	{
		new[] { "Managers" },
		new[] { "Managers/ConfigManager", "SlotsConfigManager" },
		new[] { "Managers/NativeBridge" },
		new[] { "Viewport" },
		new[] { "Viewport/Views" },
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
		if (Find("DorveRo.Slots.Bootstrap") == null)
		{
			Console.WriteLine("[player] DorveRo.Slots.Bootstrap is not in the game build yet (LeftOut.txt)");
			return 2;
		}
		foreach (var entry in Scene)
			Make(entry);
		bool up = EngineLoop.RunUntil(MainViewUp, maxFrames);
		Console.WriteLine(up ? "[player] main view is up after " + Time.frameCount + " frames"
			: "[player] startup failed: no main view after " + maxFrames + " frames");
		return up ? 0 : 1;
	}

	static Type Find(string name)
	{
		return Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
	}

	static void Make(string[] entry)
	{
		int slash = entry[0].LastIndexOf('/');
		var go = new GameObject(entry[0].Substring(slash + 1));
		if (slash > 0)
			go.transform.parent = GameObject.Find("/" + entry[0].Substring(0, slash)).transform;
		for (int i = 1; i < entry.Length; i++)
		{
			var type = Find(entry[i]);
			if (type != null)
				go.AddComponent(type);
			else
				Console.WriteLine("[player] " + entry[0] + ": " + entry[i] + " is not in the build; left off");
		}
	}

	/// <summary>True once ViewManager exists and its current view is the one registered as "Main".</summary>
	static bool MainViewUp()
	{
		var viewManager = Find("ViewManager");
		var instance = viewManager == null ? null : viewManager.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as UnityEngine.Object;
		if (instance == null)
			return false;
		var current = viewManager.GetField("currentView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance) as GameObject;
		var main = viewManager.GetMethod("GetViewGameObjectNamed").Invoke(instance, new object[] { "Main" }) as GameObject;
		return current != null && current == main;
	}
}
