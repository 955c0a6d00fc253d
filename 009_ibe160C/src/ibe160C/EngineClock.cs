namespace ibe160C {
    // Clock of the engines.
    internal static class EngineClock {
        /// <summary>Current time in milliseconds.</summary>
        public static long F() {
            return System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;
        }
    
        /// <summary>Copies length bytes from source at sourceIndex to target at targetIndex.</summary>
        public static void t(byte[] source, int sourceIndex, byte[] target, int targetIndex, int length) {
            System.Array.Copy(source, sourceIndex, target, targetIndex, length);
        }
    }
}
