using System;
using System.Diagnostics;
using System.Threading;

namespace DorveRo.ResourceHandling
{
    /// <summary>
    /// Runs work off the main thread. The work must not touch engine objects, which belong to
    /// the main thread; an exception it throws is logged, not rethrown.
    /// </summary>
    public static class ThreadManager
    {
        public static void RunAsync(Action work)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Trace.TraceError(string.Format("ThreadManager: background work failed: {0}", e));
                }
            });
        }
    }
}
