using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ibe160C {
    // Base of the TCP client engines: connection settings, connecting, sending, reading what
    // arrives (DoEvents) and the connection events.
    internal class TcpClientEngineBase : Jt {
        protected object owner;
        private bool keepAlive = false;
        private bool useIPv6;
        private string localHost = "";
        private int localPort = 0;
        private string remoteHost = "";
        private int remotePort = 0;
        private bool sslEnabled = false;
        private FirewallSettings firewall = null;
        private CertificateObject sslAcceptServerCert = null;
        private CertificateObject sslCert = null;
        private CertificateObject sslServerCert = null;
        private TcpClient client = null;
        private System.IO.Stream stream = null;
        private bool interrupted = false;
        private long lastCheck = 0;

        public TcpClientEngineBase(object owner, object context) : base(context) {
            this.owner = owner;
        }

        /// <summary>UseIPv6 setting (kept and reported; connections resolve the host as the system does).</summary>
        public void Tx(bool value) { useIPv6 = value; }
        public bool vo() { return useIPv6; }
        public bool GetKeepAlive() { return keepAlive; }
        public void SetKeepAlive(bool value) { keepAlive = value; }
        public string GetLocalHost() { return localHost; }
        public void SetLocalHost(string value) { localHost = value; }
        public int GetLocalPort() { return localPort; }
        public void SetLocalPort(int value) { localPort = value; }
        public string GetRemoteHost() { return remoteHost; }
        public void BQ(string value) { remoteHost = value; }
        public int GetRemotePort() { return remotePort; }
        public void SetRemotePort(int value) {
            if (value < 0 || value > 65535) throw new EdiEngineException(1001, "Invalid port: " + value);
            remotePort = value;
        }
        public bool GetSSLEnabled() { return sslEnabled; }
        public void SetSSLEnabled(bool value) { sslEnabled = value; }
        public FirewallSettings oo() { return firewall; }
        public void Bx(FirewallSettings value) { firewall = value; }
        public CertificateObject vm() { return sslAcceptServerCert; }
        public void Tm(CertificateObject value) { sslAcceptServerCert = value; }
        public CertificateObject cW() { return sslCert; }
        public void cR(CertificateObject value) { sslCert = value; }
        public CertificateObject vQ() { return sslServerCert; }

        /// <summary>The object sends and events synchronize on.</summary>
        public object adf() { return base.adf; }
        public void SetSyncRoot(object value) { base.adf = value; }

        /// <summary>The local end of the connection (the address a data connection is offered on).</summary>
        public System.Net.EndPoint Ez() {
            return client.Client.LocalEndPoint;
        }

        /// <summary>Whether connected.</summary>
        public bool of() {
            return client != null && client.Connected;
        }

        /// <summary>Connects (true) to RemoteHost:RemotePort or disconnects (false).</summary>
        public void BC(bool value) {
            if (value) K(remoteHost, remotePort); else ov();
        }

        /// <summary>Connects to host:port.</summary>
        public void K(string host, int port) {
            if (of()) throw new EdiEngineException(1106, "Already connected.");
            remoteHost = host;
            remotePort = port;
            try {
                client = localHost.Length > 0 || localPort > 0
                    ? new TcpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(localHost.Length > 0 ? localHost : "0.0.0.0"), localPort))
                    : new TcpClient();
                IAsyncResult pending = client.BeginConnect(host, port, null, null);
                if (GetTimeout() > 0 && !pending.AsyncWaitHandle.WaitOne(GetTimeout() * 1000)) {
                    client.Close();
                    throw new EdiEngineException(1107, "Timeout while connecting to " + host + ":" + port + ".");
                }
                client.EndConnect(pending);
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, keepAlive);
                stream = client.GetStream();
                if (sslEnabled) {
                    SslStream ssl = new SslStream(stream, false, AcceptServerCert);
                    ssl.AuthenticateAsClient(host);
                    stream = ssl;
                }
            } catch (EdiEngineException) {
                client = null;
                throw;
            } catch (Exception ex) {
                client = null;
                O("Connection failed", 1108, ex.Message, "");
                throw new EdiEngineException(ex, 1108, "Could not connect to " + host + ":" + port + ": " + ex.Message);
            }
            lastCheck = EngineClock.F();
            O("Connected", 0, "Connected to " + host + ":" + port + ".", "");
            k(0, "OK");
        }

        private bool AcceptServerCert(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
            sslServerCert = new CertificateObject(cert.GetRawCertData());
            if (errors == SslPolicyErrors.None) return true;
            return sslAcceptServerCert != null && sslAcceptServerCert.R() == sslServerCert.R();
        }

        /// <summary>Disconnects.</summary>
        public void ov() {
            if (client == null) return;
            try { client.Close(); } catch (Exception) { }
            client = null;
            stream = null;
            V(0, "Disconnected.");
        }

        /// <summary>Processes what has arrived so far without waiting.</summary>
        public void DoEvents() {
            Read(0);
        }

        /// <summary>Waits briefly for data and processes it.</summary>
        public void fp() {
            if (interrupted) {
                interrupted = false;
                throw new EdiEngineException(1118, "Operation interrupted.");
            }
            Read(GetTimeout() > 0 ? System.Math.Min(GetTimeout() * 1000, 100) : 100);
        }

        /// <summary>Processes data already waiting before a send starts.</summary>
        public void ff() {
            interrupted = false;
            Read(0);
        }

        /// <summary>Interrupts a wait in progress.</summary>
        public void cI() {
            interrupted = true;
        }

        private void Read(int waitMs) {
            if (!of()) return;
            long now = EngineClock.F();
            ch((int)(now - lastCheck));
            lastCheck = now;
            Socket socket = client.Client;
            if (!(stream is SslStream) && !socket.Poll(waitMs * 1000, SelectMode.SelectRead)) return;
            byte[] buffer = new byte[8192];
            int count;
            try {
                count = stream.Read(buffer, 0, buffer.Length);
            } catch (Exception ex) {
                count = 0;
                FireError(1120, ex.Message);
            }
            if (count <= 0) {
                ov();
                return;
            }
            Q(Pb.o(buffer, 0, count), false);
        }

        /// <summary>Sends bytes.</summary>
        public void Bh(byte[] data) {
            if (!of()) throw new EdiEngineException(1117, "Action impossible while not connected.");
            try {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            } catch (Exception ex) {
                throw new EdiEngineException(ex, 1120, "Could not send: " + ex.Message);
            }
        }

        /// <summary>Sends bytes (replies such as acknowledgements).</summary>
        public void BU(byte[] data) {
            Bh(data);
        }

        /// <summary>Sends what the stream holds, to its end.</summary>
        public void Bg(EngineStream source) {
            byte[] buffer = new byte[8192];
            int count;
            while ((count = source.k(buffer, 0, buffer.Length)) > 0) Bh(Pb.o(buffer, 0, count));
        }

        /// <summary>Sends the content of a file.</summary>
        public void Bp(string path) {
            Bh(System.IO.File.ReadAllBytes(path));
        }

        /// <summary>Reports an error met while handling an event.</summary>
        public void z(Exception ex) {
            FireError(ex is EdiEngineException ? ((EdiEngineException)ex).U() : -1, ex.Message);
        }

        /// <summary>Resets: disconnects and restores the settings' defaults.</summary>
        public virtual void ca() {
            ov();
            keepAlive = false;
            localHost = "";
            localPort = 0;
            remoteHost = "";
            remotePort = 0;
            sslEnabled = false;
            SetTimeout(60);
            firewall = null;
            sslAcceptServerCert = null;
            sslCert = null;
            sslServerCert = null;
        }

        public void Dispose() {
            ov();
        }

        public virtual void k(int code, string description) {
        }

        public virtual void V(int code, string description) {
        }

        public virtual void O(string connectionEvent, int statusCode, string description, string bundleName) {
        }

        /// <summary>Data received from the peer.</summary>
        public virtual void Q(byte[] data, bool last) {
        }

        /// <summary>Ends the connection.</summary>
        internal override void cY() {
            ov();
        }

        /// <summary>Periodic check while connected (milliseconds since the last one).</summary>
        internal virtual void ch(int elapsed) {
        }
    }
}
