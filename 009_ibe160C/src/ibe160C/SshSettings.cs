namespace ibe160C {
    // SSH transport settings of the SSH engines: server host and port, and the encryption and
    // compression algorithms allowed (comma-separated SSH names).
    internal class SshSettings : TcpClientEngineBase {
        private string sshHost = "";
        private int sshPort = 22;
        private string encryptionAlgorithms = "";
        private string compressionAlgorithms = "";

        public SshSettings(object owner, object context) : base(owner, context) {
        }

        public string q() { return sshHost; }
        public void e(string value) { sshHost = value ?? ""; }
        public int e() { return sshPort; }
        public void o(int value) { sshPort = value; }
        public string v() { return encryptionAlgorithms; }
        public void w(string value) { encryptionAlgorithms = value ?? ""; }
        public string r() { return compressionAlgorithms; }
        public void U(string value) { compressionAlgorithms = value ?? ""; }

        /// <summary>Keeps only the algorithms the list allows; none left is an error.</summary>
        protected static void Allow<T>(System.Collections.Generic.IDictionary<string, T> algorithms, string allowed, string kind) {
            if (Pb.Dp(allowed)) return;
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (string name in allowed.Split(',')) names.Add(name.Trim());
            foreach (string name in new System.Collections.Generic.List<string>(algorithms.Keys)) if (!names.Contains(name)) algorithms.Remove(name);
            if (algorithms.Count == 0) throw new EdiEngineException(1001, "None of the " + kind + " algorithms allowed is supported: " + allowed);
        }
    }
}
