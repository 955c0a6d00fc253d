namespace ibe160C {
    // Thread helpers of the components.
    internal static class wx {
        /// <summary>Waits up to ms milliseconds on the locked object, letting others take the lock meanwhile.</summary>
        public static void J(object locked, int ms) {
            System.Threading.Monitor.Wait(locked, ms);
        }
    }
}
