/*
 * Runs a TCP listening socket whose subclasses decide, through OnBeforeConnect and OnConnection,
 * whether each accepted socket is kept. SetActive(true) resolves the local address, then creates,
 * configures, binds and listens, moving along PortRange when a bind fails. It then starts
 * CheckConnections on a new thread and waits until that thread sets isActive. DeActivate clears
 * isActive and closes the socket so a blocked Accept ends. The thread then clears serverSocket and
 * thread under the xtx lock on its way out. The port and host setters refuse changes while
 * listening.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;

using ipw240P;

namespace ipw240P {
    internal abstract class Mrz : Moy {

    /// <summary>
    /// Both are called under the xtx lock for each accepted socket. A false from OnBeforeConnect
    /// rejects the socket with an error event; a false from OnConnection closes it.
    /// </summary>
    protected internal abstract bool OnBeforeConnect();
    protected internal abstract bool OnConnection(Socket connection);

    public Thread thread = null;

    private Socket serverSocket = null;

    protected internal bool ExclusiveAddressUse = true;
    /// <summary>
    /// A Backlog of 0 means Listen gets 50.
    /// </summary>
    protected internal int Backlog = 0;

    protected internal bool isActive = false;
    protected internal bool Reserved = false;
    protected internal bool DynamicPort = false;

    /// <summary>
    /// PortRange is a comma list of single ports or "a-b" ranges. PortStep holds the last port
    /// tried or bound, and -1 means start from the first.
    /// </summary>
    private String PortRange = "";
    private int PortStep = -1;

    private bool useBackgroundThread = false;

    internal Mrz(Object owner, Object agent) : base(owner, agent) {}

    internal Mrz(Object owner) : this((Object)null, owner) {}

    /// <summary>
    /// Handles this listener's keys before deferring to the base. When cfgParser.h() is true, the
    /// current value is returned; otherwise the value is set from cfgParser.J() and "" is returned.
    /// BindExclusively and ShareLocalPort control the same flag with opposite sense.
    /// ServerSocketHandle is answered only on the h() path and gives "" without a live socket.
    /// UseBackgroundThread takes effect on the next listening thread.
    /// </summary>
    protected internal override string WB(euk cfgParser) {
        if (cfgParser.P("BindExclusively")) {
            if (cfgParser.h()) return GetExclusiveAddressUse().ToString();
            SetExclusiveAddressUse(cfgParser.J());
        }
        else if (cfgParser.P("ShareLocalPort")) {
            if (cfgParser.h()) return GetExclusiveAddressUse() ? "false" : "true";
            SetExclusiveAddressUse(!cfgParser.J());
        }
        else if (cfgParser.P("ServerSocketHandle") && cfgParser.h()) {
            return (serverSocket != null && serverSocket.Handle != IntPtr.Zero) ? serverSocket.Handle.ToString() : "";
        }
        else if (cfgParser.P("UseBackgroundThread")) {
            if (cfgParser.h()) return useBackgroundThread.ToString();
            useBackgroundThread = cfgParser.J();
        }
        else {
            return base.WB(cfgParser);
        }
        return "";
    }

    /// <summary>
    /// Checked under xtx; fails with 106 (port) or 107 (host) while isActive.
    /// </summary>
    public override void Oa(int lPort) {
        lock (xtx) {
            if(isActive)
                throw new euS(106,
                    "Cannot change LocalPort when Listening is true.");
            base.Oa(lPort);
        }
    }

    public override void Or(String lHost) {
        lock (xtx) {
            if(isActive)
                throw new euS(107,
                    "Cannot change LocalHost when Listening is true.");
            base.Y = lHost;
            vnv.A(euT.J(lHost));
        }
    }

    /// <summary>
    /// While listening, the port is read from the live socket through euI.aD; otherwise the
    /// configured value is used.
    /// </summary>
    public override int SQ() {
        lock (xtx) {
            return isActive ? euI.aD(serverSocket) : base.SQ();
        }
    }

    /// <summary>
    /// Priority order: the live socket's address while listening, then a configured host, then the
    /// default host only when Reserved is set, else "".
    /// </summary>
    public override String SE() {
	    lock (xtx) {
		    if (isActive) {
                return euI.aC(serverSocket);
            }
            if (base.Y != null && base.Y.Length > 0) {
                return base.Y;
            }
            if (Reserved) {
                return GetDefaultLocalHost();
            }
            return "";
	    }
    }

    protected internal virtual String GetDefaultLocalHost() {
        return euI.V();
    }

    /// <summary>
    /// Values of zero or less are stored as 0.
    /// </summary>
    public void SetBacklog(int backlog) {
        this.Backlog = backlog > 0 ? backlog : 0;
    }

    public int GetBacklog() {
        return Backlog;
    }

    public void SetExclusiveAddressUse(bool ExclusiveAddressUse) {
        this.ExclusiveAddressUse = ExclusiveAddressUse;
    }

    public bool GetExclusiveAddressUse() {
        return ExclusiveAddressUse;
    }

    public String GetPortRange() {
        return PortRange;
    }

    /// <summary>
    /// A new range restarts the walk from its first port.
    /// </summary>
    public void SetPortRange(String PortRange) {
        PortStep = -1;
        this.PortRange = (PortRange == null) ? "" : PortRange;
    }

    public int GetPortStep() {
        return PortStep;
    }

    public void SetPortStep(int PortStep) {
        this.PortStep = PortStep;
    }

    public bool IsActive() {
        return isActive;
    }

    /// <summary>
    /// Reactivating first tears down the old listener. When xy() is 0 or 1, xx() must be non-null
    /// or the call fails with 282, and HL() and Moy.R then run before the socket is built.
    /// </summary>
    public virtual void SetActive(bool active) {
        if (active) {
            if (isActive) DeActivate();

            WT();

            if (xy() == 1 || xy() == 0) {
                if (xx() == null) {
                    String certerr = "A valid certificate is required before the server can be activated.";
                    throw new euS(282, certerr);
                }
                HL();
                Moy.R(((euP)this).V(), xI());
            }

            IPAddress ip = null;
            String host = SE();

            int port = SQ();

            Exception ex = null;

            try {
                // An empty host uses the any-address of the family Ov() selects. A literal IP is
                // used as parsed. Otherwise DNS is queried, and the first address of the wanted
                // family is taken, falling back to the first address.
                ip = Ov() ? IPAddress.IPv6Any : IPAddress.Any;
                if (host.Length > 0) {
                    IPHostEntry ipe = IPAddress.TryParse(host.Trim(), out ip) ? null : Dns.GetHostEntry(host);
                    if (ipe != null && ipe.AddressList.Length > 0) {
                        ip = ipe.AddressList[0];
                        for (int i = 0; i < ipe.AddressList.Length; i++) {
                            if (ipe.AddressList[i].AddressFamily == (Ov() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                                ip = ipe.AddressList[i];
                                break;
                            }
                        }
                    }
                }
                serverSocket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (Exception e) {
                serverSocket = null;
                ex = e;
            }

            try {
                // With no host and DynamicPort set, a failed first attempt is retried on the
                // address eaN.s() returns.
                if (serverSocket == null && (host == null || host.Length == 0) && DynamicPort) {
                    ip = eaN.s();
                    serverSocket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                }
            }
            catch (Exception e) {
                serverSocket = null;
                ex = e;
            }
            // The message carries the last creation error. Its socket code goes through euS.m when
            // it was a SocketException, and 0 is used otherwise.
            if (serverSocket == null) {
                String strerr = "Could not create server socket";
                if (ex != null) {
                    strerr += ": " + euS.R(ex);
                }
                else {
                    strerr += ".";
                }
                throw new euS(ex is SocketException ? euS.m(ex) : 0, strerr);
            }

            try {
                try {
                    // For IPv6 sockets, IPv6Only is turned off when OH() is 2, so the socket also
                    // serves IPv4.
                    if (ip.AddressFamily == AddressFamily.InterNetworkV6 && OH() == 2) {
                        // The IPv6Only option specifies if a socket can use an IPv6 connection only or if it can use multiple
                        // IPv4 and/or IPv6 connections
                        serverSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                    }
                }
                catch (Exception) {
                    // We ignore any errors when setting the IPv6Only option because some platforms don't support the option
                }

                // Exclusive Address Use can only be set if the SocketOptionName.ReuseAddress is not set.
                // Mono runtime doesn't set the SocketOptionName.ExclusiveAddressUse.
                try {
                    // Skipped when the Mono.Runtime type exists.
                    if (Type.GetType("Mono.Runtime", false) == null) {
                        serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, ExclusiveAddressUse ? 1 : 0);
                    }
                }
                catch (TypeLoadException) { }

                // f is true when ReuseAddress is off. The option is changed only on mismatch, so
                // exclusive use leaves ReuseAddress off and shared use turns it on.
                bool f = ((int)serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 1);
                if (f != ExclusiveAddressUse) {
                    serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, ExclusiveAddressUse ? 0 : 1);
                }
            }
            catch (Exception e) {
                serverSocket = null;
                String strerr = "Could not configure server socket: " + euS.R(e);
                throw new euS((e is SocketException) ? euS.m(e) : 0, strerr);
            }

            // With a range, the first port comes from ParsePortRange. PortStep keeps the last
            // bound port, so a later activation without calling SetPortRange starts after it.
            if (PortRange != null && PortRange.Length > 0) {
                PortStep = ParsePortRange(PortRange, PortStep);
                port = PortStep;
            }

            // startPort records where the walk began, so a full wrap stops the retries. Each
            // failed bind fires an error event and tries the next port. It throws when there is no
            // range, when ParsePortRange returns -1, or when the walk is back at startPort. With
            // "5000-5001", 5000 fails, then 5001 fails, then the next port is 5000 again, which
            // equals startPort, so the bind error is thrown.
            int startPort = PortStep;
            while (true) {
                try {
                    serverSocket.Bind(new IPEndPoint(ip, port));
                    // After a successful bind and listen, PortStep records the port.
                    serverSocket.Listen((Backlog == 0) ? 50 : Backlog);
                    PortStep = port;
                } catch (Exception e) {
                    int err = euS.m(e);
                    String strerr = "Could not bind server socket: " + euS.R(e);
                    bool tryPortRange = PortRange != null && PortRange.Length > 0;
                    if (!tryPortRange || (PortStep = ParsePortRange(PortRange, PortStep)) == -1) {
                        serverSocket = null;
                        throw new euS(err, strerr);
                    }
                    else {
                        if (PortStep == startPort) {
                            serverSocket = null;
                            throw new euS(err, strerr);
                        }
                        port = PortStep;
                        FireError(err, strerr);
                    }
                    continue;
                }
                break;
            }

            try {
                // The thread's IsBackground follows UseBackgroundThread. An euS raised while
                // starting or waiting tears the listener down before being rethrown.
                thread = new Thread(new ThreadStart(CheckConnections));
                thread.IsBackground = useBackgroundThread;
                thread.Start();
                while (!isActive) WC(1);
            }
            catch (euS e) {
                this.DeActivate();
                throw e;
            }
        }
        else {
            if (isActive) DeActivate();
        }
    }

	/// <summary>
	/// Returns the port to try after portStep. That is the first entry start above portStep, else
	/// portStep+1 inside a range whose end is above it, else a wrap to the first parsed start. It
	/// returns -1 when no entry parses. A trailing "-" means up to 65535, and entries that fail to
	/// parse are skipped. Trace for "5000-5002,6000": -1 gives 5000, 5000 gives 5001, 5002 gives
	/// 6000, and 6000 gives 5000.
	/// </summary>
	public static int ParsePortRange(String PortRange, int portStep) {
		String[] range = euT.z(PortRange, ",", true);
		int minPort = -1;

		for (int i = 0; i < range.Length; i++) {
			if (range[i].Length == 0) continue;

			if (range[i].Trim().EndsWith("-", StringComparison.Ordinal))
				range[i] += "65535";

			String[] aRange = euT.z(range[i], "-", true);

			int p1 = 0, p2 = 0;

			try {
				if (aRange.Length > 0) {
					p1 = int.Parse(aRange[0]);
					if (minPort < 0)
						minPort = p1;
					if (p1 > portStep)
						// Boundary condition - carry over if beyond the first port.
						return p1;
				}
				if (aRange.Length > 1) {
					p2 = int.Parse(aRange[1]);
					if (portStep < p2)
						// Simply increment port#
						return portStep + 1;
				}
				else if (p1 == portStep)
					// Boundary condition - carry over if on the first port.
					continue;
			}
			catch(Exception) {}
		}

		// End of entry, carry over
		return minPort;
	}

    protected internal void DeActivate() {
        DeActivate(true);
    }

    /// <summary>
    /// Under xtx, returns at once when neither listening nor a thread remains. Otherwise it clears
    /// isActive, closes the socket so that a blocked Accept ends, and calls euI.aj(xtx). With block
    /// true, it repeats euI.V(xtx, 20) until the listening thread has set thread to null.
    /// </summary>
    protected internal virtual void DeActivate(bool block) {
        lock (xtx) {
            if (!isActive && thread == null)
                return;

            isActive = false;

            if (serverSocket != null) {
                try { serverSocket.Close(); }
                catch(IOException) { }
            }
            euI.aj(xtx);

            if (block) {
                while (thread != null) {
                    euI.V(xtx, 20);
                }
            }
        }
    }

    /// <summary>
    /// Runs on the listening thread. Setting isActive first releases SetActive's wait. Each
    /// accepted socket is handled while holding xtx.
    /// </summary>
    protected internal virtual void CheckConnections() {
        isActive = true;
        while (isActive) {
            lock (xtx) {
                if (!isActive)
                    break;
            }
            try {
                // Accept blocks until a client connects. Socket and IO errors from it, such as the
                // one after DeActivate closes the socket, are ignored, and the loop test then
                // decides whether to go on. Other errors are reported through FireError.
                Socket connection = serverSocket.Accept();
                lock (xtx) {
                    // A refused connection is shut down and closed, reported as "Out of connection
                    // slots.", and accepting continues.
                    if (!OnBeforeConnect()) {
                        FireError(0, "Out of connection slots.");
                        try { connection.Shutdown(SocketShutdown.Both); }
                        catch(Exception) { }
                        try { connection.Close(); }
                        catch(Exception) { }
                        continue;
                    }
                    try {
                        if (!OnConnection(connection)) {
                            try { connection.Shutdown(SocketShutdown.Both); }
                            catch(Exception) { }
                            try { connection.Close(); }
                            catch(Exception) { }
                        }
                        // If the handler deactivated the listener, this thread clears its own
                        // state and exits at once.
                        if (!isActive) {
                            serverSocket = null;
                            thread = null;
                            euI.aj(xtx);
                            return;
                        }
                    }
                    catch (Exception e) {
                        // When a handler fails, the connection is closed, an error event fires,
                        // the exception is passed to Sp, and accepting continues.
                        try { connection.Shutdown(SocketShutdown.Both); }
                        catch(Exception) { }
                        try { connection.Close(); }
                        catch(Exception) { }
                        String strerr = "Listening error: " + euS.R(e);
                        FireError(0, strerr);
                        Sp(e);
                    }
                }
            }
            catch (SocketException) {
                // left empty on purpose
            }
            catch (IOException) {
                // left empty on purpose
            }
            catch (Exception e)
            {
                FireError(0, euS.R(e));
            }
        }

        // On loop exit, serverSocket is cleared and euI.aj(xtx) is called under the lock. Clearing
        // thread last is what ends DeActivate's blocking wait.
        lock (xtx) {
            serverSocket = null;
	        euI.aj(xtx);
        }
        thread = null;
    }
    }
}
