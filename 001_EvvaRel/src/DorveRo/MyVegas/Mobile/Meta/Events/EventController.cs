using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DorveRo.MyVegas.Mobile.Meta.Events
{
	/// <summary>
	/// Named events between the meta features (gifting, social, purchase) that do not know each
	/// other: handlers subscribe by event name and TriggerEvent calls every handler of that name with
	/// the arguments given. The names are the constants of GiftingEvents, SocialEvents and the others.
	/// </summary>
	public static class EventController
	{
		private static readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

		public static void OnEvent(string eventName, Action handler)
		{
			Add(eventName, handler);
		}

		public static void OnEvent<T>(string eventName, Action<T> handler)
		{
			Add(eventName, handler);
		}

		/// <summary>
		/// A handler that answers with a bool (SendGiftDialog's); TriggerEvent does not read the answer.
		/// </summary>
		public static void OnEvent<T>(string eventName, Func<T, bool> handler)
		{
			Add(eventName, handler);
		}

		public static void OnEvent<T1, T2>(string eventName, Action<T1, T2> handler)
		{
			Add(eventName, handler);
		}

		public static void OnEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler)
		{
			Add(eventName, handler);
		}

		/// <summary>
		/// An event nobody subscribed to is dropped. The arguments must match the handler's
		/// parameters in number and type, or the handler throws.
		/// </summary>
		public static void TriggerEvent(string eventName, params object[] args)
		{
			Delegate handler;
			if (!handlers.TryGetValue(eventName, out handler) || handler == null)
			{
				Trace.TraceInformation(string.Format("EventController: no handler for {0}", eventName));
				return;
			}
			foreach (Delegate single in handler.GetInvocationList())
			{
				single.DynamicInvoke(args);
			}
		}

		private static void Add(string eventName, Delegate handler)
		{
			Delegate existing;
			handlers.TryGetValue(eventName, out existing);
			handlers[eventName] = Delegate.Combine(existing, handler);
		}
	}
}
