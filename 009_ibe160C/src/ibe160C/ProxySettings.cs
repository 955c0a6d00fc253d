namespace ibe160C {
    // Proxy settings of an HTTP engine: how to reach the server through a proxy.
    internal sealed class ProxySettings {
        /// <summary>0 basic, 1 digest, 2 proprietary, 3 none, 4 NTLM.</summary>
        public int AuthScheme;
        public bool AutoDetect;
        public string Password = "";
        public int Port = 80;
        public string Server = "";
        /// <summary>0 automatic, 1 always (tunnel), 2 never, 3 tunnel.</summary>
        public int SSL;
        public string User = "";
    }
}
