/*
 * Writes messages to the Unity console. Log and LogError format through safeFormat and then add
 * "prefix: " when a prefix is set. safeFormat returns the raw message if the format string is bad.
 * LogWarning formats with string.Format directly and adds no prefix.
 */
using System;

namespace Uniject.Impl
{
	public class UnityLogger : ILogger
	{
		public string prefix { get; set; }

		public void LogWarning(string message, params object[] formatArgs)
		{
			UnityEngine.Debug.LogWarning(string.Format(message, formatArgs));
		}

		public void Log(string message)
		{
			UnityEngine.Debug.Log(formatMessageWithPrefix(message));
		}

		public void Log(string message, object[] args)
		{
			Log(safeFormat(message, args));
		}

		public void LogError(string message, params object[] formatArgs)
		{
			UnityEngine.Debug.LogError(formatMessageWithPrefix(safeFormat(message, formatArgs)));
		}

		/// <summary>
		/// The catch calls Log, whose prefix format "{0}: {1}" is always valid, so logging the
		/// error cannot recurse back here.
		/// </summary>
		private string safeFormat(string message, params object[] formatArgs)
		{
			try
			{
				return string.Format(message, formatArgs);
			}
			catch (FormatException e)
			{
				Log(e.Data.ToString());
			}
			return message;
		}

		private string formatMessageWithPrefix(string message)
		{
			if (prefix == null)
				return message;
			return safeFormat("{0}: {1}", prefix, message);
		}
	}
}
