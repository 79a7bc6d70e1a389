using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.UnityTraceListener;
using Xunit;

namespace Game.Tests
{
	/// <summary>Trace.Listeners is process-wide: run alone, so no other test's trace output lands here, and with
	/// only the tracer under test listening (a program run in-process leaves the game's own listener).</summary>
	[CollectionDefinition("Trace listeners", DisableParallelization = true)]
	public class TraceListenersCollection
	{
	}

	[Collection("Trace listeners")]
	public class UnityTracerTests
	{
		[Fact]
		public void TraceGoesToItsCategoryOrSeverityCallbackAndUnmatchedTextToNone()
		{
			var calls = new List<string>();
			var tracer = new UnityTracer
			{
				OnTraceCategory = (category, message) => calls.Add(category + "|" + message),
				OnTraceInformation = message => calls.Add("info|" + message),
				OnTraceWarning = message => calls.Add("warning|" + message),
				OnTraceError = message => calls.Add("error|" + message),
			};
			var others = new TraceListener[Trace.Listeners.Count];
			Trace.Listeners.CopyTo(others, 0);
			Trace.Listeners.Clear();
			Trace.Listeners.Add(tracer);
			try
			{
				Trace.Write("v:5", "analytics/X");
				Assert.Equal(new[] { "analytics/X|v:5" }, calls);

				calls.Clear();
				Trace.TraceInformation("view up");
				Trace.TraceWarning("slow {0}", "bundle");
				Trace.TraceError("lost");
				Assert.Equal(new[] { "info|view up", "warning|slow bundle", "error|lost" }, calls);

				calls.Clear();
				tracer.Write("no colon in this text");
				Assert.Empty(calls);
			}
			finally
			{
				Trace.Listeners.Remove(tracer);
				Trace.Listeners.AddRange(others);
			}
		}
	}
}
