namespace Neo {
    /// <summary>
    /// The runtime endpoint every CamelCase component joins first. Here it keeps the process-wide
    /// runtime key handed on by the components (RuntimeLicense) and notes that the runtime is up.
    /// </summary>
    public static class NeoOuterLayerEndpoint {
        private static readonly object sync = new object();
        private static bool connected;
        private static string rtk = "";

        public static void ConnectToSupercore() {
            lock (sync) {
                connected = true;
            }
        }

        public static void SetRtk(string value) {
            lock (sync) {
                rtk = value ?? "";
            }
        }

        internal static bool Connected { get { lock (sync) { return connected; } } }
    }
}
