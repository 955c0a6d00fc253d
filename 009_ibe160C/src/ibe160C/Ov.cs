namespace ibe160C {
    // Clock of the engines.
    internal static class Ov {
        /// <summary>Current time in milliseconds.</summary>
        public static long F() {
            return System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;
        }
    }
}
