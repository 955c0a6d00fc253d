/*
 * Runs a remote command over a TCP connection and collects what comes back as stdout, stderr and
 * an error message. StartCommandCore connects, optionally opens a listener whose port goes into
 * the request header, and sends the header. OnStderrAccept turns the first connection on that
 * listener into a StderrConnection. Data from the main connection goes through OnDataReceived into
 * stdoutBuffer, and data from the stderr connection goes through OnStdErrReceived into
 * stderrBuffer. All shared state is changed under the _lxD lock, which the stderr connection also
 * uses, and Close undoes a run.
 */
using System;
using System.IO;
using System.Net;
using Asn1Support;
using System.Net.Sockets;

namespace CertificateTools {
    internal class RcmdClient : AuthConfig {
        /// <summary>
        /// Carries the second connection that the server opens back to the listener. It shares the
        /// owner's lock and input buffer.
        /// </summary>
        private class StderrConnection : TcpClientControl {
            internal RcmdClient owner;

            public override void FireDataIn(byte[] e, bool o) {
                // A connection that has been replaced or dropped by Close is no longer the owner's
                // stderrConnection, so its data is ignored.
                if (owner.stderrConnection == this) {
                    owner.OnStdErrReceived(e, o);
                }
            }

            internal StderrConnection(Socket e, object o, RcmdClient client) : base(null, e, o) {
                owner = client;
                // Both connections fill the same array, which OnStdErrReceived later reads when a
                // chunk ends.
                SetCommandBuffer(client.inputBuffer);
            }
        }


        protected static string NullSeparator = "\0";
        protected static byte[] NullSeparatorBytes = StringUtil._txA(NullSeparator);

        private RcmdClient.StderrConnection stderrConnection;
        private object pendingListener;
        private bool headerReceived;
        private int stderrPort;
        private byte[] inputBuffer;

        /// <summary>
        /// 5001 is raised when no stderr listener port can be bound, and 5002 when a command is
        /// started while connected.
        /// </summary>
        internal const int BaseErrorCode = 5000;
        public const int PortsInUseErrorCode = 5001;
        public const int BusyErrorCode = 5002;

        protected internal string command = "";
        protected internal string localUser = ""; 
        protected internal string remoteUser = "";
        protected internal string stderrText = "";

        /// <summary>
        /// For both limits, -1 means unlimited, 0 means nothing is collected, and any other value
        /// caps the buffered byte count.
        /// </summary>
        protected internal int maxStdOut = -1;
        protected internal int maxStdErr = -1;

        private bool stderrEnabled = true;
        private ByteBuffer2 stderrBuffer = new ByteBuffer2();
        private ByteBuffer2 stdoutBuffer = new ByteBuffer2();

        internal RcmdClient(object e) : base(null, e) {
            inputBuffer = ByteConstants._C4b;
            this.SetCommandBuffer(inputBuffer);
            Handler._88H(true);
        }



        /** @summary Provides access to certain runtime properties by name.
          * This function gets called when certain properties that need an internal
          * look up are requested from the class.  Call the parent's function to
          * find the value of properties that are not handled.
          **/
        protected internal override string GetProperty(PropertyRequest e) {
            // Maps the four property names to cases 0 to 3. When _5We() is true the value is read
            // and returned as text; otherwise it is written and "" is returned. Unknown names go
            // to the base class.
            switch (e._iZd("EnableStderr") ? 0 : (e._iZd("StderrPort") ? 1 : (e._iZd("MaxStdOut") ? 2 : (e._iZd("MaxStdErr") ? 3 : -1)))) {
                case 0:
                    if (e._5We()) {
                        return GetStderrEnabled().ToString();
                    } else {
                        SetStderrEnabled(e._lqH());
                    }

                    break;

                case 1:
                    if (e._5We()) {
                        return GetStderrPort().ToString();
                    } else {
                        SetStderrPort(e._oSg());
                    }

                    break;

                case 2:
                    if (e._5We()) {
                        return GetMaxStdOut().ToString();
                    } else {
                        SetMaxStdOut(e._oSg());
                    }

                    break;

                case 3:
                    if (e._5We()) {
                        return GetMaxStdErr().ToString();
                    } else {
                        SetMaxStdErr(e._oSg());
                    }

                    break;
                default:
                    return base.ApplyOption(e);
            }

            return "";
        }

        internal void Disconnect() {
            // A null command makes StartCommandCore call Close instead of starting anything.
            StartCommand(null);
        }

        internal void RunCommand(string e) {
            StartCommand(e);
        }

        internal void SendInput(byte[] e) {
            SendData(e);
        }

        public int GetMaxStdOut() { //get
            return maxStdOut;
        }

        public void SetMaxStdOut(int e) { //set
            maxStdOut = e;
        }

        public int GetMaxStdErr() { //get
            return maxStdErr;
        }

        public void SetMaxStdErr(int e) { //set
            maxStdErr = e;
        }

        internal void SetStderrEnabled(bool e) {
            stderrEnabled = e;
            // Zeroing the port means the request header then advertises port 0, unless
            // SetStderrPort sets another port later.
            if (!e) {
                stderrPort = 0;
            }
        }

        internal bool GetStderrEnabled() {
            return stderrEnabled;
        }

        internal void SetStderrPort(int e) {
            stderrPort = e;
        }

        internal int GetStderrPort() {
            return stderrPort;
        }

        public byte[] GetStdOut() {
            return stdoutBuffer._abG();
        }

        public byte[] GetStdErr() {
            return stderrBuffer._abG();
        }

        public bool IsIdle() {
            // Idle simply means the main connection is not connected.
            return(IsConnected() ? false : true);
        }

        private BoundSocket CreateListener(int port) {
            string host = this.GetLocalHost();
            // Falls back to the machine's DNS host name when no local host is configured.
            if (host == null || host.Length == 0) {
                host = Dns.GetHostName();
            }
            BoundSocket listener;
            try {
                // If binding with the host and a backlog of 10 fails, a second attempt binds by
                // port alone. An exception from that attempt propagates to OpenStderrListener.
                listener = new BoundSocket(port, 10, host);
            } catch (Exception) {
                listener = new BoundSocket(port);
            }
            try {
                // Accepting starts here with the listener as async state, so OnStderrAccept can
                // tell whether this listener is still the pending one.
                listener._wIC(new AsyncCallback(this.OnStderrAccept), listener);
                listener._L1B(100);
            } catch (Exception ex) {
                // Calls _tlF on the half-set-up listener, as Close does, before the exception is
                // rethrown.
                listener._tlF();
                throw ex;
            }
            return listener;
        }

        private BoundSocket OpenStderrListener() {
            // A port set by the caller is tried once, and any failure becomes error 5001.
            if (this.stderrPort > 0) {
                try {
                    return this.CreateListener(this.stderrPort);
                } catch (Exception) {
                    throw new NativeException(PortsInUseErrorCode, "All address are currently in use.");
                }
            }
            // Otherwise ports are scanned upward from 512 and the first that binds wins, which
            // leaves stderrPort holding that port for the header. For example, if 512 and 513 are
            // taken, stderrPort ends at 514.
            for (this.stderrPort = 512; this.stderrPort < _n5f; this.stderrPort++) {
                try {
                    return this.CreateListener(this.stderrPort);
                } catch (Exception) {
                }
            }
            throw new NativeException(PortsInUseErrorCode, "All address are currently in use.");
        }

        internal override void Close() {
            lock (this._lxD) {
                base.RaiseInterrupted();
                if (this.stderrConnection != null) {
                    try {
                        // If disconnecting throws, the exception is ignored and stderrConnection
                        // keeps its value.
                        this.stderrConnection.ConnectInternal(false, false);
                        this.stderrConnection = null;
                    } catch (NativeException) {
                    }
                }
                this.command = "";
                this.stderrPort = 0;
                BoundSocket oldListener = this.pendingListener as BoundSocket;
                // The field is cleared before _tlF is called on the old listener, so a late
                // OnStderrAccept for it no longer matches pendingListener and creates no
                // connection.
                this.pendingListener = null;
                if (oldListener != null) {
                    try {
                        oldListener._tlF();
                    } catch (Exception) {
                    }
                }
            }
        }

        public void ExecuteCommand(string e) {
            this.StartCommand(e);
        }

        internal string GetCommand() {
            return this.command;
        }

        internal void StartCommand(string e) {
            this.StartCommandCore(e, false);
        }

        /// <summary>
        /// When o is true, _G0F is called and command is cleared after the header is sent.
        /// </summary>
        internal void StartCommandCore(string e, bool o) {
            lock (this._lxD) {
                if (e == null || e.Length == 0) {
                    this.Close();
                } else {
                    if (this.IsConnected()) {
                        throw new NativeException(BusyErrorCode, "Busy performing other action.");
                    }
                    this.ResetSession4();
                    this.PopThread();
                    this.command = e;
                    this.headerReceived = false;
                    this.stderrText = "";
                    // Keeps the caller's port setting, so a port found by scanning is used only
                    // for this request and is restored in the finally block.
                    int savedPort = this.stderrPort;
                    this.stderrBuffer._3vf();
                    this.stdoutBuffer._3vf();
                    try {
                        this.ConnectInternal(true, true);
                        if (this.stderrEnabled) {
                            this.pendingListener = this.OpenStderrListener();
                        }
                        this.SetInputEnabled(true);
                        // The header is the port followed by local user, remote user and command,
                        // each ended by a NUL. For example, port 514, users "a" and "b" and
                        // command "ls" give "514\0a\0b\0ls\0".
                        this._1TE(this.stderrPort + NullSeparator + this.localUser + NullSeparator + this.remoteUser + NullSeparator + e + NullSeparator);
                        if (o) {
                            this._G0F();
                            this.command = "";
                        }
                    } catch (NativeException ex) {
                        // Connection and listener failures are reported through OnError instead of
                        // being thrown to the caller.
                        this.OnError(ex);
                    } finally {
                        lock (this._lxD) {
                            this.stderrPort = savedPort;
                            if (this._BvD != null) {
                                // When _BvD reports 201 the whole run is closed as well, before
                                // _LMC is called.
                                if (this._BvD._DpE() == 201) {
                                    this.Close();
                                }
                                this._LMC();
                            }
                        }
                    }
                }
            }
        }

        internal string GetLocalUser() {
            return this.localUser;
        }

        internal void SetLocalUser(string e) {
            this.localUser = ((e != null) ? e : "");
        }

        internal string GetRemoteUser() {
            return this.remoteUser;
        }

        internal void SetRemoteUser(string e) {
            this.remoteUser = ((e != null) ? e : "");
        }

        internal void WriteBytes(byte[] e) {
            this.SendData(e);
        }

        internal void SendText(string e) {
            this.SendData(StringUtil._2dF(e, this._gEb()));
        }

        internal void SendData(byte[] e) {
            this.SendBytesInternal(e);
        }

        internal void WriteRange(byte[] e, int o, int length) {
            this.SendData(e, o, length);
        }

        internal string GetStderrText() {
            return this.stderrText;
        }

        internal byte[] GetInputBuffer() {
            return this.inputBuffer;
        }

        internal void SetInput(byte[] e) {
            this.SetInputBuffer(e, 0, (e == null) ? 0 : e.Length);
        }

        internal void SetInputBuffer(byte[] e, int o, int length) {
            lock (this._lxD) {
                if (e == null) {
                    // A null array selects ByteConstants._yQc rather than copying anything.
                    this.inputBuffer = ByteConstants._yQc;
                } else {
                    this.inputBuffer = new byte[length];
                    ArrayUtil._V1e(e, o, this.inputBuffer, 0, length);
                }
                if (this.stderrConnection != null) {
                    // The new array is also given to a live stderr connection, so both connections
                    // keep sharing one buffer.
                    this.stderrConnection.SetCommandBuffer(this.inputBuffer);
                }
            }
        }

        public override void OnDataReceived(byte[] e, bool o) {
            // The first chunk starts with one status byte, which is stripped. If that byte is
            // nonzero, the rest of the chunk is also kept as stderrText. For example, bytes
            // {1,'e','r','r'} set stderrText to "err", and "err" is still passed on and buffered.
            // An empty first chunk still counts as the header.
            if (!this.headerReceived) {
                this.headerReceived = true;
                int length = e.Length;
                if (length > 0) {
                    byte[] array = e;
                    e = new byte[length - 1];
                    ArrayUtil._V1e(array, 1, e, 0, length - 1);
                    if (array[0] != 0) {
                        this.stderrText = StringUtil._JH(e);
                    }
                }
            }
            base.OnDataReceived(e, o);
            if (this.maxStdOut != 0) {
                int num = e.Length;
                if (this.maxStdOut != -1) {
                    // Appends only what fits under the limit. For example, with maxStdOut 10, 8
                    // bytes already buffered and a 5-byte chunk, 2 bytes are appended.
                    num = Math.Min(e.Length, this.maxStdOut - this.stdoutBuffer._a7F());
                }
                this.stdoutBuffer._fBg(e, 0, num);
                // When o is true, the contents of the command buffer are appended too, under the
                // same limit.
                if (o) {
                    byte[] array2 = this.GetCommandBuffer();
                    num = array2.Length;
                    if (this.maxStdOut != -1) {
                        num = Math.Min(array2.Length, this.maxStdOut - this.stdoutBuffer._a7F());
                    }
                    this.stdoutBuffer._fBg(array2, 0, num);
                }
            }
            this.OnDataProcessed(e, o);
            // Re-enables input after each chunk so that the next chunk is delivered.
            this.SetInputEnabled(true);
        }

        public virtual void OnStdErrReceived(byte[] e, bool o) {
            // Uses the same limit rules as stdout, with maxStdErr and the shared inputBuffer.
            if (this.maxStdErr != 0) {
                int count = e.Length;
                if (this.maxStdErr != -1) {
                    count = Math.Min(e.Length, this.maxStdErr - this.stderrBuffer._a7F());
                }
                this.stderrBuffer._fBg(e, 0, count);
                if (o) {
                    count = this.inputBuffer.Length;
                    if (this.maxStdErr != -1) {
                        count = Math.Min(this.inputBuffer.Length, this.maxStdErr - this.stderrBuffer._a7F());
                    }
                    this.stderrBuffer._fBg(this.inputBuffer, 0, count);
                }
            }
        }

        public virtual void OnDataProcessed(byte[] e, bool o) {
        }

        private void OnStderrAccept(IAsyncResult e) {
            try {
                BoundSocket listener = (BoundSocket)e.AsyncState;
                Socket socket = listener._h6e(e);
                lock (this._lxD) {
                    // Only the listener still pending for the current run may create the stderr
                    // connection. An accept on a listener replaced or closed by Close is dropped.
                    if (this.pendingListener == e.AsyncState) {
                        this.stderrConnection = new RcmdClient.StderrConnection(socket, this._lxD, this);
                        try {
                            this.stderrConnection.SetConnected(true);
                        } catch (NativeException) {
                        }
                    }
                }
                // Calls _tlF on the listener after the first accept, whether or not that accept
                // was used.
                listener._tlF();
            } catch (IOException) {
            } catch (ObjectDisposedException) {
            }
        }
    }
}
