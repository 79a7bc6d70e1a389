namespace DorveRo
{
    /// <summary>
    /// Number helpers for counters and fades.
    /// </summary>
    public static class NumberUtil
    {
        /// <summary>
        /// value held between min and max.
        /// </summary>
        public static long Clamp(long value, long min, long max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The value a fraction t of the way from start to end: t = 0 gives start, t = 1 gives end.
        /// </summary>
        public static decimal LerpValue(decimal t, decimal start, decimal end)
        {
            return start + (end - start) * t;
        }
    }
}
