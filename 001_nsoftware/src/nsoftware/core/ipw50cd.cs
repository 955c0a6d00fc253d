/*
 * Wraps a UDP socket. Settings such as local and remote host and port, packet size, buffer sizes,
 * TTL, type of service, routing and multicast options are kept in fields and, while a socket is
 * open, also applied to it. Opening resolves the local host, binds the socket, reapplies stored
 * options and starts an asynchronous receive loop that hands each datagram, with its sender
 * address and port, to the optional ipw50ad listener. Sends go to an end point built from the
 * remote address and port, where the remote host is either parsed as an address or resolved
 * through Dns.BeginResolve. State is guarded by the inherited lock object ho, and settings that
 * shape the socket or its buffer are rejected while it is open.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    internal class ipw50cd : ipw50al
    {
        /// <summary>
        /// Receives datagrams, errors and the m() notice; stays null when the owner is not an
        /// ipw50ad.
        /// </summary>
        private ipw50ad listener;
        private Socket socket;
        private string remoteHost = "";
        private int remotePort = 0;
        private string localHost = "";
        private int localPort = 0;
        private IPAddress remoteAddress;
        /// <summary>
        /// Built from remoteAddress and remotePort on the first send and reset whenever the remote
        /// host or port changes.
        /// </summary>
        private EndPoint remoteEndPoint;
        /// <summary>
        /// Filled by each receive with the sender's address and port.
        /// </summary>
        private EndPoint senderEndPoint;
        private int receiveBufferSize = 0x800;
        private int sendBufferSize = 0x800;
        private AsyncCallback resolveCallback;
        private AsyncCallback receiveCallback;
        private bool acceptData = true;
        private bool connected = false;
        private bool dontRoute = false;
        private int maxPacketSize = 0x1000;
        /// <summary>
        /// Replaced with a buffer of maxPacketSize bytes each time the socket is opened.
        /// </summary>
        private byte[] receiveBuffer = new byte[0x1000];
        private int timeToLive = 0;
        private int typeOfService = 0;
        private bool reuseAddress = false;
        private bool multicastLoopback = false;
        private string multicastInterface = "";
        private string outgoingInterface = "";
        private string multicastGroup = "";
        /// <summary>
        /// Incremented on each remote-host change so that a DNS callback from an earlier request
        /// can be recognised and ignored.
        /// </summary>
        private int resolveRequest = 0;

        internal ipw50cd(object owner, object syncRoot) : base(syncRoot)
        {
            if (owner is ipw50ad)
            {
                this.listener = (ipw50ad) owner;
            }
            // The callbacks are created once and reused for every lookup and every receive.
            this.resolveCallback = new AsyncCallback(this.b);
            this.receiveCallback = new AsyncCallback(this.OnReceived);
            this.s(10);
        }

        /// <summary>
        /// Adopts an existing Socket object and closes any socket held before; no receive is
        /// started and no stored options are applied here.
        /// </summary>
        internal void a(object value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.CloseSocket();
                }
                this.socket = (Socket) value;
            }
        }

        internal object d()
        {
            return this.socket;
        }

        internal void b(byte[] data)
        {
            this.a(data);
        }

        /// <summary>
        /// While open, refreshes the cached value from the socket's IpTimeToLive option; while
        /// closed, returns the stored value.
        /// </summary>
        internal int w()
        {
            if (this.socket != null)
            {
                this.timeToLive = (int) this.socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
            }
            return this.timeToLive;
        }

        /// <summary>
        /// Stores ttl and, on an open socket, applies it as the multicast TTL. A ttl of 0 is only
        /// stored, so OpenSocket also leaves the socket's default in place for it.
        /// </summary>
        internal void c(int ttl)
        {
            this.timeToLive = ttl;
            if ((this.socket != null) && (ttl != 0))
            {
                this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl);
            }
        }

        /// <summary>
        /// Reads the multicast loopback flag back from an open socket and treats any non-zero
        /// option value as true.
        /// </summary>
        internal bool f()
        {
            if (this.socket != null)
            {
                this.multicastLoopback = ((int) this.socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback)) != 0;
            }
            return this.multicastLoopback;
        }

        /// <summary>
        /// Applies the flag to an open socket before storing it, so a failed option call leaves the
        /// stored value unchanged.
        /// </summary>
        internal void d(bool value)
        {
            if (this.socket != null)
            {
                this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, value);
            }
            this.multicastLoopback = value;
        }

        internal int v()
        {
            if (this.socket != null)
            {
                this.typeOfService = (int) this.socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService);
            }
            return this.typeOfService;
        }

        /// <summary>
        /// Stores the value first, so the field changes even if the socket call then throws.
        /// </summary>
        internal void b(int value)
        {
            this.typeOfService = value;
            if (this.socket != null)
            {
                this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, value);
            }
        }

        /// <summary>
        /// true opens the socket and fails if one is already open; false closes any open socket and
        /// does nothing when none is open.
        /// </summary>
        internal void b(bool active)
        {
            lock (this.ho)
            {
                if (active)
                {
                    if (this.socket != null)
                    {
                        throw new ipw50ax(0x838);
                    }
                    this.OpenSocket();
                }
                else if (this.socket != null)
                {
                    this.CloseSocket();
                }
            }
        }

        internal bool p()
        {
            lock (this.ho)
            {
                return (this.socket != null);
            }
        }

        /// <summary>
        /// Binds a UDP socket to the first address of the local host and the stored local port,
        /// reapplies stored options, then starts receiving. Any IOException or SocketException
        /// closes the socket and is rethrown as ipw50ax.
        /// </summary>
        private void OpenSocket()
        {
            try
            {
                if (this.socket == null)
                {
                    if (this.localHost.Length == 0)
                    {
                        // An empty local host means the machine's own name, and the field keeps
                        // that name afterwards.
                        this.localHost = Dns.GetHostName();
                    }
                    // Only the first address returned for the host is used; with local port 0 the
                    // system picks a free port, which s() reports later.
                    IPEndPoint localEP = new IPEndPoint(Dns.GetHostByName(this.localHost).AddressList[0], this.localPort);
                    this.socket = new Socket(localEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                    // ReuseAddress has to be set before Bind for it to apply to the bind.
                    if (this.reuseAddress)
                    {
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    }
                    this.socket.Bind(localEP);
                    // Broadcast is enabled only when the remote host is exactly this string at
                    // open time; setting that host later does not turn broadcast on.
                    if (this.remoteHost.Equals("255.255.255.255"))
                    {
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    }
                    // Each stored option is applied in its own try, so one that the platform
                    // rejects stops neither the others nor the open.
                    try
                    {
                        this.e(this.sendBufferSize);
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.g(this.receiveBufferSize);
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.c(this.timeToLive);
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.b(this.typeOfService);
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.a(this.dontRoute);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // When a socket is already present, nothing is bound or reapplied; only its
                    // remote end point is taken over.
                    this.remoteEndPoint = this.socket.RemoteEndPoint;
                }
                this.senderEndPoint = null;
                // The receive buffer is sized here from maxPacketSize, which is why that size
                // cannot change while the socket is open.
                this.receiveBuffer = new byte[this.maxPacketSize];
                this.StartReceive();
            }
            catch (IOException exception)
            {
                this.CloseSocket();
                throw new ipw50ax(exception);
            }
            catch (SocketException exception)
            {
                this.CloseSocket();
                throw new ipw50ax(exception);
            }
        }

        /// <summary>
        /// Swallows any error from Close and always clears the field; a receive still pending on
        /// the old socket then finds that AsyncState no longer equals socket, and it stops.
        /// </summary>
        private void CloseSocket()
        {
            if (this.socket != null)
            {
                try
                {
                    this.socket.Close();
                }
                catch
                {
                }
            }
            this.socket = null;
        }

        /// <summary>
        /// The connected flag can change only while closed; when it is set and the socket is open,
        /// remote host and port changes are refused.
        /// </summary>
        internal void f(bool value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    throw new ipw50ax(0x75);
                }
                this.connected = value;
            }
        }

        internal bool t()
        {
            return this.connected;
        }

        /// <summary>
        /// Packet size can change only while closed, because the receive buffer is allocated from
        /// it at open.
        /// </summary>
        internal void f(int value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    throw new ipw50ax(0xc28);
                }
                this.maxPacketSize = value;
            }
        }

        internal int l()
        {
            return this.maxPacketSize;
        }

        /// <summary>
        /// With the socket open, the text is parsed and applied as the multicast interface before
        /// it is stored. With the socket closed, the text is stored unchecked, and OpenSocket does
        /// not apply it.
        /// </summary>
        internal void a(string value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse(value).GetAddressBytes());
                }
                this.multicastInterface = value;
            }
        }

        /// <summary>
        /// While open, rebuilds the address text from the integer option value, using
        /// BitConverter's byte order.
        /// </summary>
        internal string u()
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.multicastInterface = new IPAddress(BitConverter.GetBytes((int) this.socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface))).ToString();
                }
                return this.multicastInterface;
            }
        }

        /// <summary>
        /// Sets the same MulticastInterface socket option as a(string), but keeps its own field.
        /// </summary>
        internal void c(string value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse(value).GetAddressBytes());
                }
                this.outgoingInterface = value;
            }
        }

        internal string r()
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.outgoingInterface = new IPAddress(BitConverter.GetBytes((int) this.socket.GetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface))).ToString();
                }
                return this.outgoingInterface;
            }
        }

        /// <summary>
        /// Sends count bytes starting at offset to the remote end point. A null buffer is ignored,
        /// a closed socket throws ipw50ax, and the socket is switched to non-blocking before each
        /// send.
        /// </summary>
        internal void a(byte[] data, int offset, int count)
        {
            lock (this.ho)
            {
                if (data != null)
                {
                    if (this.socket != null)
                    {
                        try
                        {
                            this.socket.Blocking = false;
                            // The end point is built once and reused until d(string) or d(int)
                            // clears it; with no resolved address or a port of 0, the send fails.
                            if (this.remoteEndPoint == null)
                            {
                                if (this.remoteAddress == null)
                                {
                                    throw new ipw50ax(0x66);
                                }
                                if (this.remotePort == 0)
                                {
                                    throw new ipw50ax(0x66);
                                }
                                this.remoteEndPoint = new IPEndPoint(this.remoteAddress, this.remotePort);
                            }
                            this.socket.SendTo(data, offset, count, SocketFlags.None, this.remoteEndPoint);
                        }
                        catch (IOException exception)
                        {
                            throw new ipw50ax(exception);
                        }
                    }
                    else
                    {
                        throw new ipw50ax(0xc25);
                    }
                }
            }
        }

        internal void a(byte[] data)
        {
            this.a(data, 0, data.Length);
        }

        internal void a(bool value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, value);
                }
                this.dontRoute = value;
            }
        }

        internal bool k()
        {
            if (this.socket != null)
            {
                this.dontRoute = ((int) this.socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute)) != 0;
            }
            return this.dontRoute;
        }

        internal virtual bool o()
        {
            return this.reuseAddress;
        }

        /// <summary>
        /// Only stored here; it takes effect at the next open, before Bind.
        /// </summary>
        internal virtual void c(bool value)
        {
            this.reuseAddress = value;
        }

        /// <summary>
        /// Applied to an open socket with any SocketException wrapped, and stored only if that
        /// succeeds; at open it is reapplied with failures ignored.
        /// </summary>
        internal void g(int value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    try
                    {
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                    }
                    catch (SocketException exception)
                    {
                        throw new ipw50ax(exception);
                    }
                }
                this.receiveBufferSize = value;
            }
        }

        internal int h()
        {
            return this.receiveBufferSize;
        }

        /// <summary>
        /// Stored only after an open socket accepts the value; a SocketException propagates without
        /// being wrapped.
        /// </summary>
        internal void e(int value)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    try
                    {
                        // The send buffer is set at the Socket option level, like the receive buffer
                        // above.
                        this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
                    }
                    catch (SocketException exception)
                    {
                        throw exception;
                    }
                }
                this.sendBufferSize = value;
            }
        }

        /// <summary>
        /// Joins or leaves a multicast group on the open socket. When group.b(0) is '-',
        /// DropMembership is used; when it is '+' or anything else, AddMembership is used. In both
        /// signed cases startIndex 1 skips the sign, so the stored group is the text from that
        /// index on.
        /// </summary>
        internal void a(j2cs.ipw50v group)
        {
            lock (this.ho)
            {
                // A null group, or one whose d() is 0, only clears the stored group, even while
                // the socket is closed.
                if ((group == null) || (group.d() == 0))
                {
                    this.multicastGroup = "";
                }
                else
                {
                    if (this.socket == null)
                    {
                        throw new ipw50ax(0xc25);
                    }
                    int startIndex = 0;
                    int num = 1;
                    if (group.b(0) == '-')
                    {
                        startIndex = 1;
                        num = 2;
                    }
                    else if (group.b(0) == '+')
                    {
                        startIndex = 1;
                    }
                    // The address is parsed outside the try, and only IOException is wrapped, so
                    // parse errors and SocketException reach the caller as they are.
                    IPAddress address = IPAddress.Parse(group.a(startIndex));
                    try
                    {
                        if (num == 1)
                        {
                            this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(address));
                        }
                        else
                        {
                            this.socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, new MulticastOption(address));
                        }
                    }
                    catch (IOException exception)
                    {
                        throw new ipw50ax(exception);
                    }
                    // After a drop, the stored group still names the group just left.
                    this.multicastGroup = group.a(startIndex);
                }
            }
        }

        internal string j()
        {
            return this.multicastGroup;
        }

        internal int q()
        {
            return this.sendBufferSize;
        }

        /// <summary>
        /// Refused while open. The field is assigned before the emptiness check, so null or empty
        /// text both throws and leaves localHost empty, which OpenSocket later replaces with the
        /// machine name.
        /// </summary>
        internal void b(string host)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    throw new ipw50ax(0x847);
                }
                this.localHost = (host != null) ? host : "";
                if (this.localHost.Length == 0)
                {
                    throw new ipw50ax(0x45e);
                }
            }
        }

        /// <summary>
        /// While open, this reports the machine name from Dns.GetHostName instead of the stored
        /// value or the bound address.
        /// </summary>
        internal string g()
        {
            lock (this.ho)
            {
                return ((this.socket != null) ? Dns.GetHostName() : this.localHost);
            }
        }

        internal void a(int port)
        {
            lock (this.ho)
            {
                if (this.socket != null)
                {
                    throw new ipw50ax(0xc22);
                }
                this.localPort = port;
            }
        }

        /// <summary>
        /// While open, this returns the port actually bound, which is the system-chosen port when 0
        /// was stored.
        /// </summary>
        internal int s()
        {
            lock (this.ho)
            {
                return ((this.socket != null) ? ((IPEndPoint) this.socket.LocalEndPoint).Port : this.localPort);
            }
        }

        /// <summary>
        /// Sets the remote host and is refused only when the socket is open and connected. Each
        /// call starts a new request number and clears the cached address and end point. It then
        /// either leaves no remote (empty text), parses an address literal, or starts a DNS lookup.
        /// </summary>
        internal void d(string host)
        {
            lock (this.ho)
            {
                if ((this.socket != null) && this.connected)
                {
                    throw new ipw50ax(0x72);
                }
                // A callback whose async state differs from the new number is ignored; for
                // example, if request 3 is still resolving when this makes 4, the answer for 3 is
                // discarded.
                this.resolveRequest++;
                this.remoteAddress = null;
                this.remoteEndPoint = null;
                this.remoteHost = (host != null) ? host : "";
                if (this.remoteHost.Length == 0)
                {
                    return;
                }
                try
                {
                    // An address literal needs no lookup; a FormatException means the text is a
                    // name.
                    this.remoteAddress = IPAddress.Parse(this.remoteHost);
                    return;
                }
                catch (FormatException)
                {
                }
                // hp is cleared so that the wait below reacts only to a failure that this lookup's
                // callback stores in hp.
                this.hp = null;
                Dns.BeginResolve(this.remoteHost, this.resolveCallback, this.resolveRequest);
                // When base.d is positive, the call stays in the loop until the callback has set
                // remoteAddress or hp. Otherwise it returns with the lookup still running, and
                // sends fail until the lookup finishes.
                if (base.d > 0)
                {
                    for (long num = DateTime.Now.Ticks / 0x2710L; (this.remoteAddress == null) && (this.hp == null); base.b(num))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// DNS completion for d(string). It takes the first address and replaces remoteHost with
        /// its text, so n() then returns an address rather than the name given. Any failure is
        /// stored in hp instead of being thrown.
        /// </summary>
        internal void b(IAsyncResult result)
        {
            lock (this.ho)
            {
                if (this.resolveRequest.Equals(result.AsyncState))
                {
                    try
                    {
                        this.remoteAddress = Dns.EndResolve(result).AddressList[0];
                        this.remoteHost = this.remoteAddress.ToString();
                    }
                    catch (Exception exception)
                    {
                        this.hp = new ipw50ax(exception);
                    }
                    ipw50b.a(this.ho);
                }
            }
        }

        internal string n()
        {
            return this.remoteHost;
        }

        /// <summary>
        /// Changing the port clears the cached end point, so the next send rebuilds it.
        /// </summary>
        internal void d(int port)
        {
            lock (this.ho)
            {
                if ((this.socket != null) && this.connected)
                {
                    throw new ipw50ax(0x72);
                }
                this.remoteEndPoint = null;
                this.remotePort = port;
            }
        }

        internal int i()
        {
            return this.remotePort;
        }

        /// <summary>
        /// These three forward events to the listener and do nothing when it is null; being
        /// virtual, they can be overridden by a subclass.
        /// </summary>
        public virtual void a(byte[] data, j2cs.ipw50v address, int port)
        {
            if (this.listener != null)
            {
                this.listener.a(data, address, port);
            }
        }

        public virtual void a(ipw50ax error)
        {
            if (this.listener != null)
            {
                this.listener.a(error.b(), j2cs.ipw50v.a(error.Message));
            }
        }

        public virtual void m()
        {
            if (this.listener != null)
            {
                this.listener.a();
            }
        }

        /// <summary>
        /// While false, OnReceived holds each received datagram instead of delivering it.
        /// </summary>
        internal void e(bool value)
        {
            lock (this.ho)
            {
                this.acceptData = value;
                ipw50b.a(this.ho);
            }
        }

        internal bool e()
        {
            return this.acceptData;
        }

        /// <summary>
        /// senderEndPoint is reset to Any:0 as the target that EndReceiveFrom fills. The current
        /// socket is passed as async state so that OnReceived can detect a socket that has since
        /// been closed or replaced. An IOException is reported to the listener instead of being
        /// thrown.
        /// </summary>
        private void StartReceive()
        {
            try
            {
                this.senderEndPoint = new IPEndPoint(IPAddress.Any, 0);
                this.socket.BeginReceiveFrom(this.receiveBuffer, 0, this.maxPacketSize, SocketFlags.None, ref this.senderEndPoint, this.receiveCallback, this.socket);
            }
            catch (IOException exception)
            {
                this.a(new ipw50ax(exception));
            }
        }

        private void OnReceived(IAsyncResult result)
        {
            lock (this.ho)
            {
                // A completion from a closed or replaced socket neither ends the receive nor
                // restarts receiving.
                if (result.AsyncState != this.socket)
                {
                    return;
                }
                try
                {
                    int count = this.socket.EndReceiveFrom(result, ref this.senderEndPoint);
                    // While acceptData is false, the datagram is held here, and after each ab(100)
                    // call the code checks again whether the socket was replaced.
                    while (!this.acceptData)
                    {
                        this.ab(100);
                        if (result.AsyncState != this.socket)
                        {
                            return;
                        }
                    }
                    // Exactly count bytes are copied because receiveBuffer is reused by the next
                    // receive.
                    byte[] buffer = new byte[count];
                    Array.Copy(this.receiveBuffer, 0, buffer, 0, count);
                    this.a(buffer, j2cs.ipw50v.a(((IPEndPoint) this.senderEndPoint).Address.ToString()), ((IPEndPoint) this.senderEndPoint).Port);
                    // The listener may have closed or replaced the socket during delivery; in that
                    // case the loop ends here.
                    if (result.AsyncState != this.socket)
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                }
                // A SocketException from the receive is dropped and the next receive still starts,
                // so one failed datagram does not end the loop.
                this.StartReceive();
            }
        }
    }
}
