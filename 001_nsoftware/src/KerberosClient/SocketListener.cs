/*
 * Base for a TCP server. SetActive checks the security settings, creates and configures a socket,
 * and binds it, stepping through an optional port range when a bind fails. It then starts
 * AcceptLoop on its own thread and waits until that thread reports it is listening. AcceptLoop
 * passes each accepted socket to the subclass through CanAcceptConnection and HandleAccepted, and
 * closes the socket itself when either refuses. IsListening, listenSocket and ListenerThread are
 * shared between the caller's thread and the accept thread through the _KMD monitor.
 * ShutdownListener clears the flag and closes the socket so the blocked Accept returns, then waits
 * for the thread to clear ListenerThread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using IPWorks.KeyChecks;

namespace KerberosClient {

    internal abstract class SocketListener : EndpointBase {

        /// <summary>
        /// Set by SetActive and cleared by AcceptLoop when it exits; ShutdownListener waits for it
        /// to become null.
        /// </summary>
        public Thread ListenerThread = null;
        private Socket listenSocket = null;
        /// <summary>
        /// 0 means Listen gets 50; SetBacklog turns negative values into 0.
        /// </summary>
        protected internal int Backlog = 0;
        /// <summary>
        /// Turned on only by AcceptLoop once it runs, and off by ShutdownListener; SetActive spins
        /// until it turns on.
        /// </summary>
        protected internal bool IsListening = false;
        protected internal bool UseAnyHost = false;
        /// <summary>
        /// Lets SetActive fall back to the LocalAddressProvider address when no local host is set
        /// and the first socket could not be created.
        /// </summary>
        protected internal bool UseLoopback = false;
        protected internal bool ShareAddress = true;
        private bool runInBackground = false;
        private string portRange = "";
        /// <summary>
        /// -1 means no port from the range has been picked yet, so FindNextPort returns the first
        /// entry's start.
        /// </summary>
        private int currentPort = -1;

        /// <summary>
        /// Called under _KMD for each accepted socket; false makes the loop report "Out of
        /// connection slots." and close the socket.
        /// </summary>
        protected internal abstract bool CanAcceptConnection();
        /// <summary>
        /// Also called under _KMD. Returning true hands ownership of the socket to the subclass;
        /// false makes the loop shut it down and close it.
        /// </summary>
        protected internal abstract bool HandleAccepted(Socket socket);

        internal SocketListener(object parent, object owner) : base(parent, owner){}
        internal SocketListener(object owner) : this(null, owner){}

        /// <summary>
        /// Refused while listening, because the socket is already bound.
        /// </summary>
        public override void SetLocalPort(int value){
            lock (this._KMD) {
                if (this.IsListening) {
                    throw new MailException(0x6a, "Cannot change LocalPort when Listening is true.");
                }
                base.SetLocalPort(value);
            }
        }
        /// <summary>
        /// Same guard as SetLocalPort. The host is stored in _pGD, which GetLocalHost prefers when
        /// not listening, and is also passed on to AddressBinder._HIG.
        /// </summary>
        public override void SetLocalHost(string value){
            lock (this._KMD) {
                if (this.IsListening) {
                    throw new MailException(0x6b, "Cannot change LocalHost when Listening is true.");
                }
                this._pGD = value;
                AddressBinder._HIG(TextUtil._Oab(value));
            }
        }
        /// <summary>
        /// While listening, the port comes from the live socket through PlatformHelper, so it can
        /// differ from the configured port, for example after stepping through a port range.
        /// </summary>
        public override int GetLocalPort(){
            lock (this._KMD) {
                if (this.IsListening) {
                    return PlatformHelper.GetLocalPort(this.listenSocket);
                }
                return base.GetLocalPort();
            }
        }
        /// <summary>
        /// Order of preference: the bound socket's address, then the configured _pGD, then the name
        /// from GetDefaultLocalHost when UseAnyHost is set, else "".
        /// </summary>
        public override string GetLocalHost(){
            lock (this._KMD) {
                if (this.IsListening) {
                    return PlatformHelper.GetLocalAddress(this.listenSocket);
                }
                if ((this._pGD != null) && (this._pGD.Length > 0)) {
                    return this._pGD;
                }
                if (this.UseAnyHost) {
                    return this.GetDefaultLocalHost();
                }
                return "";
            }
        }

        protected internal virtual string GetDefaultLocalHost(){
            return PlatformHelper.GetHostName();
        }

        public void SetBacklog(int value){
            this.Backlog = (value > 0) ? value : 0;
        }
        public int GetBacklog(){
            return this.Backlog;
        }
        public void SetShareAddress(bool value){
            this.ShareAddress = value;
        }
        public bool GetShareAddress(){
            return this.ShareAddress;
        }
        public string GetPortRange(){
            return this.portRange;
        }
        /// <summary>
        /// Resetting currentPort makes the next activation start at the first port of the new
        /// range.
        /// </summary>
        public void SetPortRange(string value){
            this.currentPort = -1;
            this.portRange = (value == null) ? "" : value;
        }
        public int GetCurrentPort(){
            return this.currentPort;
        }
        public void SetCurrentPort(int value){
            this.currentPort = value;
        }

        public bool IsListeningNow(){
            return this.IsListening;
        }

        public virtual void SetActive(bool value) {
            // Activating an instance that is already listening stops it first, so the socket is
            // rebuilt.
            if (value) {
                if (IsListening){
                    StopListening();
                }

                _hjb();

                string locHost;
                int locPort;
                Exception exception;

                // Runs before any socket exists: when _wYD() is 0 or 1, _ktd() must return a
                // certificate or the call throws with code _Qke.
                if (_wYD() == 1 || _wYD() == 0)
                {
                    if (_ktd() == null)
                    {
                        string msg = "A valid certificate is required before the server can be activated.";
                        throw new MailException(_Qke, msg);
                    }
                    else
                    {
                        _S1G();
                        _mvb(_2Db(), _0KF());
                    }
                } //validate any SSL settings in the control  

                IPAddress ip = null;
                locHost = GetLocalHost();
                locPort = GetLocalPort();
                exception = null;
                try {
                    // The default bind address is the any-address of the family chosen by _74e().
                    // A literal host is parsed directly. TryParse leaves ip null when parsing
                    // fails, and the name is then resolved, taking the first address of the
                    // preferred family or else the first address. A name that resolves to nothing
                    // leaves ip null, so creating the socket throws and the error path below
                    // reports it.
                    ip = (_74e()) ? IPAddress.IPv6Any : IPAddress.Any;
                    if (locHost.Length > 0) {
                        IPHostEntry hostEntry = (IPAddress.TryParse(locHost.Trim(), out ip)) ? null : Dns.GetHostEntry(locHost);
                        if (hostEntry != null && hostEntry.AddressList.Length != 0) {
                            ip = hostEntry.AddressList[0];
                            for (int i = 0; i < hostEntry.AddressList.Length; i++) {
                                if (hostEntry.AddressList[i].AddressFamily == ((_74e()) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                                    ip = hostEntry.AddressList[i];
                                    break;
                                }
                            }
                        }
                    }
                    this.listenSocket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                } catch (Exception exc) {
                    this.listenSocket = null;
                    exception = exc;
                }

                try {
                    if (listenSocket == null) {
                        // This second attempt is made only when no local host was configured and
                        // UseLoopback is set.
                        if (((locHost == null) || (locHost.Length == 0)) && (this.UseLoopback)) {
                            ip = LocalAddressProvider._NEB();
                            this.listenSocket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        }
                    }
                } catch (Exception exc) {
                    this.listenSocket = null;
                    exception = exc;
                }

                if (this.listenSocket == null) {
                    string msg = "Could not create server socket";
                    if (exception != null) {
                        msg += ": " + MailException.GetMessage(exception);
                    } else {
                        msg += ".";
                    }
                    // Only a SocketException contributes its error code; any other failure reports
                    // code 0.
                    throw new MailException((exception is SocketException) ? MailException.GetErrorCode(exception) : 0, msg);
                }

                try {
                    try {
                        // When the family is IPv6 and _uud() returns 2, IPv6Only is turned off so
                        // the socket also takes IPv4 clients; any failure here is ignored.
                        if ((ip.AddressFamily == AddressFamily.InterNetworkV6) && (_uud() == 2)) {
                            listenSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                        }
                    } catch (Exception) {
                        
                    }
                    try {
                        if (System.Type.GetType("Mono.Runtime", false) == null) {
                            listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, ShareAddress ? 1 : 0);
                        }
                    } catch (TypeLoadException) {
                        
                    }
                    if ((((int) listenSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress)) == 1) == ShareAddress) {
                        listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, ShareAddress ? 0 : 1);
                    }
                } catch (Exception exc) {
                    this.listenSocket = null;
                    string msg = "Could not configure server socket: " + MailException.GetMessage(exc);
                    throw new MailException((exc is SocketException) ? MailException.GetErrorCode(exc) : 0, msg);
                }

                // With a range, FindNextPort picks the port and the configured LocalPort is
                // ignored. Because currentPort keeps its value after a successful bind, the next
                // activation starts after the port used last.
                if (this.portRange != null && this.portRange.Length > 0) {
                    this.currentPort = FindNextPort(this.portRange, this.currentPort);
                    locPort = this.currentPort;
                }

                // origLocPort is the first port tried, and coming back to it means the whole range
                // has failed. For range 5000-5002 starting from -1, binds on 5000, 5001 and 5002
                // fail in turn, FindNextPort wraps back to 5000, and the loop throws the last bind
                // error.
                int origLocPort = this.currentPort;
                while (true) {
                    try {
                        listenSocket.Bind(new IPEndPoint(ip, locPort));
                        this.listenSocket.Listen((Backlog == 0) ? 50 : Backlog);
                        this.currentPort = locPort;
                    } catch (Exception exc) {
                        int code = MailException.GetErrorCode(exc);
                        string msg = "Could not bind server socket: " + MailException.GetMessage(exc);
                        
                        if (this.portRange != null && this.portRange.Length > 0) {
                            this.currentPort = FindNextPort(this.portRange, this.currentPort);
                        }
                        if ((this.portRange == null) || (this.portRange.Length == 0) || (this.currentPort == -1)) {
                            this.listenSocket = null;
                            throw new MailException(code, msg);
                        }
                        if (this.currentPort == origLocPort) {
                            this.listenSocket = null;
                            throw new MailException(code, msg);
                        }
                        locPort = this.currentPort;
                        // Each failed port is reported through _JYc before the next one is tried
                        // on the same socket.
                        _JYc(code, msg);
                        continue;
                    }
                    break;
                }

                try {
                    // The caller polls with _h7E(1) until AcceptLoop sets IsListening, so
                    // SetActive returns only once the accept thread is running. If starting fails
                    // with a MailException, the listener is stopped before rethrowing.
                    this.ListenerThread = new Thread(new ThreadStart(AcceptLoop));
                    this.ListenerThread.IsBackground = this.runInBackground;
                    this.ListenerThread.Start();
                    while (!IsListening){
                        this._h7E(1);
                    }
                } catch (MailException e) {
                    StopListening();
                    throw e;
                }
            } else if (IsListening) {
                StopListening();
            }
        }

        /// <summary>
        /// Splits the range on ',' and reads a trailing '-' as running to 65535. Entries are
        /// checked in order: a start above currentPort is returned as it is, and a currentPort
        /// below the entry's end gives currentPort+1. Entries that fail to parse are skipped. When
        /// no later port exists, the result wraps to the first parsed start, or -1 if none parsed.
        /// For "3000-3002,4000": -1 gives 3000, 3000 gives 3001, 3002 gives 4000, and 4000 wraps to
        /// 3000.
        /// </summary>
        public static int FindNextPort(string portRange, int currentPort) {
            string[] ports = TextUtil._lCG(portRange, ",", true);
            int firstPort = -1;
            for (int i = 0; i < ports.Length; i++) {
                if (ports[i].Length != 0) {
                    if (ports[i].Trim().EndsWith("-", StringComparison.OrdinalIgnoreCase)) {
                        ports[i] = ports[i] + "65535";
                    }
                    string[] curPorts = TextUtil._lCG(ports[i], "-", true);
                    int firstCurPort = 0;
                    int lastCurPort = 0;
                    try {
                        if (curPorts.Length != 0) {
                            firstCurPort = int.Parse(curPorts[0]);
                            if (firstPort < 0) {
                                firstPort = firstCurPort;
                            }
                            if (firstCurPort > currentPort) {
                                return firstCurPort;
                            }
                        }
                        if (curPorts.Length > 1) {
                            lastCurPort = int.Parse(curPorts[1]);
                            if (currentPort < lastCurPort){
                                return currentPort + 1;
                            }
                        }
                    } catch (Exception) {
                        continue;
                    }
                }
            }
            return firstPort;
        }

        protected internal void StopListening() {
            this.ShutdownListener(true);
        }

        /// <summary>
        /// Returns at once when the instance is neither listening nor running a thread. Closing
        /// listenSocket makes the blocked Accept in AcceptLoop fail, and the cleared flag then ends
        /// that loop. With wait set, the caller keeps calling WaitTimeout(_KMD, 20) until
        /// AcceptLoop has set ListenerThread to null.
        /// </summary>
        protected internal virtual void ShutdownListener(bool wait) {
            lock(this._KMD) {
                if (!IsListening && this.ListenerThread == null) {
                    return;
                }
                IsListening = false;
                if (this.listenSocket != null) {
                    try {
                        this.listenSocket.Close();
                    } catch (System.IO.IOException) {
                        
                    }
                }
                PlatformHelper.PulseAll(_KMD);
                if (wait) {
                    while (this.ListenerThread != null) {
                        PlatformHelper.WaitTimeout(_KMD, 20);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on ListenerThread, and setting IsListening first is what releases SetActive's wait.
        /// The flag is checked under _KMD, but Accept runs without the lock, so ShutdownListener
        /// can take the lock and close the socket in the meantime.
        /// </summary>
        protected internal virtual void AcceptLoop(){
            this.IsListening = true;
            while (IsListening){
                System.Threading.Monitor.Enter(this._KMD);
                try {
                    if (!IsListening){
                        break;
                    } 
                } finally {
                    System.Threading.Monitor.Exit(this._KMD);
                }

                try {
                    Socket socket = this.listenSocket.Accept();
                    System.Threading.Monitor.Enter(this._KMD);
                    try {
                        // The admission check and the hand-off both happen under _KMD, so neither
                        // can interleave with ShutdownListener.
                        if (!this.CanAcceptConnection()) {
                            this._JYc(0, "Out of connection slots.");
                            try {
                                socket.Shutdown(SocketShutdown.Both);
                            } catch (Exception) {
                                
                            }
                            try {
                                socket.Close();
                                continue;
                            } catch (Exception) {
                                continue;
                            }
                        }
                        try {
                            if (!this.HandleAccepted(socket)) {
                                try {
                                    socket.Shutdown(SocketShutdown.Both);
                                } catch (Exception) {
                                    
                                }
                                try {
                                    socket.Close();
                                } catch (Exception) {
                                    
                                }
                            }

                            // If handling the connection stopped the listener, this thread clears
                            // listenSocket and ListenerThread itself, pulses waiters and returns,
                            // skipping the cleanup at the end.
                            if (!IsListening) {
                                listenSocket = null;
                                ListenerThread = null;
                                PlatformHelper.PulseAll(_KMD);
                                return;
                            }
                        } catch (Exception exception) {
                            try {
                                socket.Shutdown(SocketShutdown.Both);
                            } catch (Exception) {
                                    
                            }
                            try {
                                socket.Close();
                            } catch (Exception) {
                                    
                            }
                            string msg = "Listening error: " + MailException.GetMessage(exception);
                            _JYc(0, msg);
                            _KfE(exception);
                        }
                    } finally {
                        System.Threading.Monitor.Exit(this._KMD);
                    }

                    continue;
                        } catch (SocketException) {
                    
                } catch (System.IO.IOException) {
                    
                } catch (Exception exception) {
                    // Other errors from Accept are reported and the loop goes on. Socket and IO
                    // errors, such as those raised by closing the socket during shutdown, are
                    // dropped silently before the flag is checked again.
                    this._JYc(0, MailException.GetMessage(exception));
                    continue;
                }
            }

            // Normal exit: listenSocket is cleared and _KMD pulsed so a waiting ShutdownListener
            // wakes. ListenerThread is cleared last, which ends that wait.
            System.Threading.Monitor.Enter(this._KMD);
            try {
                this.listenSocket = null;
                PlatformHelper.PulseAll(_KMD);
            } finally {
                System.Threading.Monitor.Exit(this._KMD);
            }

            ListenerThread = null;
        }
    }
}
