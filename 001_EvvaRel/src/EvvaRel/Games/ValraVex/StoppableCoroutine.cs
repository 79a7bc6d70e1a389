using System.Collections;

namespace EvvaRel.Games.ValraVex
{
    /// <summary>
    /// A coroutine that can be told to stop: it runs the wrapped routine, nested routines
    /// included, until Stop is called, after which it ends at its next step.
    /// </summary>
    public class StoppableCoroutine : IEnumerator
    {
        private readonly IEnumerator routine;
        private bool stopped;

        public StoppableCoroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        public object Current
        {
            get { return routine.Current; }
        }

        public bool MoveNext()
        {
            return !stopped && routine.MoveNext();
        }

        public void Reset()
        {
            routine.Reset();
        }

        public void Stop()
        {
            stopped = true;
        }
    }

    public static class StoppableCoroutineExtensions
    {
        public static StoppableCoroutine MakeStoppable(this IEnumerator routine)
        {
            return new StoppableCoroutine(routine);
        }
    }
}
