namespace ibe160C {
    // SSH client engine: logs on to SSHHost:SSHPort as SSHUser through SSH.NET (password
    // authentication), asks the owner to accept the server's host key unless it is the key set to
    // be accepted, and logs off. SSHAuthMode 2 (password) is the one carried out.
    internal class rf : SshSettings {
        private string user = "";
        private string password = "";
        private int authMode = 2;
        private CertificateObject sshCert;
        private CertificateObject acceptHostKey;
        private rg events;
        protected internal Renci.SshNet.BaseClient ssh;

        public rf(object owner, object context) : base(owner, context) {
            events = owner as rg;
        }

        public string hW() { return user; }
        public void v(string value) { user = value ?? ""; }
        public string ha() { return password; }
        public void d(string value) { password = value ?? ""; }
        public int hz() { return authMode; }
        public void C(int value) { authMode = value; }
        public CertificateObject T() { return sshCert; }
        public void DD(CertificateObject value) { sshCert = value; }
        public CertificateObject hD() { return acceptHostKey; }
        public void o(CertificateObject value) { acceptHostKey = value; }

        /// <summary>Whether logged on.</summary>
        public new bool of() { return ssh != null && ssh.IsConnected; }

        /// <summary>Logs on (true) to SSHHost:SSHPort or logs off (false).</summary>
        public void l(bool value) {
            if (value && !of()) A(q(), e());
            else if (!value && of()) kk();
        }

        /// <summary>The SSH.NET client for the connection (an SFTP engine makes an SFTP client).</summary>
        protected virtual Renci.SshNet.BaseClient MakeClient(Renci.SshNet.ConnectionInfo connection) {
            return new Renci.SshNet.SshClient(connection);
        }

        protected void Status(string message) {
            if (events != null) events.FireSSHStatus(message);
        }

        /// <summary>Logs on to the SSH server.</summary>
        public void A(string host, int port) {
            if (of()) throw new EdiEngineException(1101, "Already logged on.");
            if (Pb.Dp(host)) throw new EdiEngineException(1102, "SSHHost is required.");
            if (authMode != 2) throw new EdiEngineException(1103, "SSHAuthMode " + authMode + " is not supported: only password authentication (2) is.");
            e(host);
            o(port);
            Renci.SshNet.ConnectionInfo connection = new Renci.SshNet.ConnectionInfo(host, port, user, new Renci.SshNet.PasswordAuthenticationMethod(user, password));
            if (GetTimeout() > 0) connection.Timeout = System.TimeSpan.FromSeconds(GetTimeout());
            Allow(connection.Encryptions, v(), "encryption");
            Allow(connection.CompressionAlgorithms, r(), "compression");
            Renci.SshNet.BaseClient client = MakeClient(connection);
            client.HostKeyReceived += (sender, key) => key.CanTrust = Accept(key);
            Status("Connecting to " + host + ":" + port + ".");
            try {
                client.Connect();
            } catch (Renci.SshNet.Common.SshAuthenticationException ex) {
                client.Dispose();
                throw new EdiEngineException(ex, 1104, "SSH authentication failed: " + ex.Message);
            } catch (System.Exception ex) {
                client.Dispose();
                throw new EdiEngineException(ex, 1105, "SSH logon failed: " + ex.Message);
            }
            ssh = client;
            Status("Logged on as " + user + ".");
            k(0, "Connected to " + host + ":" + port + ".");
        }

        private bool Accept(Renci.SshNet.Common.HostKeyEventArgs key) {
            bool[] accept = { acceptHostKey != null && Pb.fx(acceptHostKey.pm(), key.HostKey) };
            Status("Server host key: " + key.HostKeyName + " " + key.FingerPrintSHA256);
            if (events != null) events.FireSSHServerAuthentication(key.HostKey, key.FingerPrintSHA256, key.HostKeyName, "", "", accept[0] ? "The host key is the one set to be accepted." : "The host key is not known.", accept);
            if (!accept[0]) Status("The server's host key was rejected.");
            return accept[0];
        }

        /// <summary>Logs off.</summary>
        public void kk() {
            if (ssh == null) return;
            try { ssh.Disconnect(); } catch (System.Exception) { }
            ssh.Dispose();
            ssh = null;
            Status("Logged off.");
            V(0, "Disconnected.");
        }

        public override void ca() {
            kk();
            base.ca();
        }

        public new void Dispose() {
            kk();
            base.Dispose();
        }
    }
}
