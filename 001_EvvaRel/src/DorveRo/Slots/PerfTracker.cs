using System.Collections.Generic;
using System.Diagnostics;

namespace DorveRo.Slots
{
	/// <summary>
	/// Times the steps that report themselves through the trace categories "perf/&lt;step&gt;":
	/// "start" starts the step's clock, "end" stops it and logs how long the step took.
	/// </summary>
	public class PerfTracker
	{
		private static PerfTracker instance;
		private readonly Dictionary<string, Stopwatch> running = new Dictionary<string, Stopwatch>();

		public static PerfTracker Instance
		{
			get { return instance ?? (instance = new PerfTracker()); }
		}

		private PerfTracker()
		{
		}

		/// <summary>
		/// An "end" without a "start" and any other message are ignored.
		/// </summary>
		public void Track(string message, string step)
		{
			if (message == "start")
			{
				running[step] = Stopwatch.StartNew();
			}
			else if (message == "end")
			{
				Stopwatch watch;
				if (running.TryGetValue(step, out watch))
				{
					running.Remove(step);
					PSLog.Log(string.Format("perf {0}: {1} ms", step, watch.ElapsedMilliseconds));
				}
			}
		}
	}
}
