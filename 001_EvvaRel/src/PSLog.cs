using System;
using UnityEngine;

/// <summary>
/// The game's log: each call goes to the engine's Debug log, named after the object that logs
/// it when one is given. remote marks a line that is also meant for the server's log;
/// stackTrace appends the current call stack.
/// </summary>
public static class PSLog
{
	public static void Log(string message, bool remote = false, bool stackTrace = false)
	{
		Log(null, message, remote, stackTrace);
	}

	public static void Log(this object context, string message, bool remote = false, bool stackTrace = false)
	{
		Debug.Log(Format(context, message, remote, stackTrace));
	}

	public static void LogWarning(string message, bool remote = false, bool stackTrace = false)
	{
		LogWarning(null, message, remote, stackTrace);
	}

	public static void LogWarning(this object context, string message, bool remote = false, bool stackTrace = false)
	{
		Debug.LogWarning(Format(context, message, remote, stackTrace));
	}

	public static void LogError(string message, bool remote = false, bool stackTrace = false)
	{
		LogError(null, message, remote, stackTrace);
	}

	public static void LogError(this object context, string message, bool remote = false, bool stackTrace = false)
	{
		Debug.LogError(Format(context, message, remote, stackTrace));
	}

	/// <summary>
	/// A Trace line of category "logs/LEVEL": LEVEL (error, warning, anything else as
	/// information) picks the log call.
	/// </summary>
	public static void LogFromTrace(string message, string level)
	{
		LogAtLevel(message, level, false);
	}

	/// <summary>
	/// A Trace line of category "remotelog/LEVEL", logged as remote.
	/// </summary>
	public static void RemoteLogFromTrace(string message, string level)
	{
		LogAtLevel(message, level, true);
	}

	private static void LogAtLevel(string message, string level, bool remote)
	{
		if (string.Equals(level, "error", StringComparison.OrdinalIgnoreCase))
		{
			LogError(message, remote);
		}
		else if (string.Equals(level, "warning", StringComparison.OrdinalIgnoreCase))
		{
			LogWarning(message, remote);
		}
		else
		{
			Log(message, remote);
		}
	}

	private static string Format(object context, string message, bool remote, bool stackTrace)
	{
		string text = message;
		if (context != null)
		{
			text = "[" + context.GetType().Name + "] " + text;
		}
		if (remote)
		{
			text = "[remote] " + text;
		}
		if (stackTrace)
		{
			text += "\n" + Environment.StackTrace;
		}
		return text;
	}
}
