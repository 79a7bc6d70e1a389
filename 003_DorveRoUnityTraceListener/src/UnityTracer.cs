/*
 * Routes System.Diagnostics trace output to the Unity console through replaceable callbacks. Event
 * and plain-text writes all end in Write(string), which parses the text: a "Severity : 0 : text"
 * shape picks the information, warning or error callback, and otherwise a leading "name: " prefix
 * goes to the category callback. Fail and object writes skip parsing.
 */
namespace DorveRo.UnityTraceListener {
	using System;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using UnityEngine;
	using Debug = UnityEngine.Debug;

	/// <summary>
	/// Provides configurable tracelistener implementation for Debug.Log used with Trace and TraceSource.
	/// </summary>
	public class UnityTracer : TraceListener {
		/// <summary>
		/// Only event id 0 matches. Singleline lets the captured text span newlines.
		/// </summary>
		private static readonly Regex priorityParser = new Regex(@"(Information|Warning|Error) : 0 : (.+)", RegexOptions.Singleline);
		/// <summary>
		/// Group 1 runs to the first colon; "Warning : 5 : disk" fails the priority pattern and
		/// splits into "Warning " and "5 : disk".
		/// </summary>
		private static readonly Regex categoryParser = new Regex(@"^(^[^:]+): (.*)", RegexOptions.Singleline);

		public Action<string> OnTraceInformation { get; set; }
		public Action<string> OnTraceWarning { get; set; }
		public Action<string> OnTraceError { get; set; }
		public Action<string, string> OnTraceFail { get; set; }
		public Action<string, string> OnTraceCategory { get; set; }
		public Action<string, object> OnTraceObject { get; set; }


		/// <summary>
		/// Each default writes to Unity's Debug log, with the category bolded by rich text.
		/// </summary>
		public UnityTracer() {
			OnTraceInformation = (message) => Debug.Log(message);
			OnTraceWarning = (message) => Debug.LogWarning(message);
			OnTraceError = (message) => Debug.LogError(message);
			OnTraceFail = (message, detailMessage) => Debug.LogErrorFormat("{0}\n{1}", message, detailMessage);
			OnTraceCategory = (category, message) => Debug.LogFormat("<b>{0}</b>:{1}", category, message);
			// A null obj is logged as empty text.
			OnTraceObject = (category, obj) => Debug.LogFormat ("<b>{0}</b>:{1}", category, obj);
		}

		public override void Fail(string message) {
			// A null detail formats as empty text, leaving a trailing newline.
			OnTraceFail (message, null);
		}

		public override void Fail(string message, string detailMessage) {
			OnTraceFail (message, detailMessage);
		}

		public override void WriteLine(string message) {
			// No newline is appended, so the text is parsed as Write parses it.
			Write (message);
		}

		/// <summary>
		/// .NET writes an event's header and its text in two calls; one line keeps the shape that
		/// priorityParser reads.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message) {
			Write (string.Format ("{0} : {1} : {2}", eventType, id, message));
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args) {
			// With null args, braces in format are not treated as placeholders.
			TraceEvent (eventCache, source, eventType, id, args == null ? format : string.Format (format, args));
		}

		public override void Write(object o, string category) {
			OnTraceObject (category, o);
		}

		public override void Write(string message) {
			Match match = priorityParser.Match(message);
			if (match.Success) {
				string severity = match.Groups[1].Value;				
				string data = match.Groups[2].Value;

				switch (severity) {
					case "Information":
						OnTraceInformation(data);
						break;
					case "Warning":
						OnTraceWarning(data);
						break;
					case "Error":
						OnTraceError(data);
						break;
				}
			} else {
				Match categoryMatch = categoryParser.Match(message);
				// Text matching neither pattern reaches no callback.
				if (categoryMatch.Success) {
					OnTraceCategory (categoryMatch.Groups [1].Value, categoryMatch.Groups [2].Value);
				}
			}
		}
	}
}
