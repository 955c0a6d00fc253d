/*
 * Runs a TCP listening server that keeps accepted connections in the table ada, indexed from 1,
 * and forwards each connection's callbacks to an optional event sink. OnAccept adds each new
 * socket through AddConnection: it finds a free slot, asks the sink whether to accept, and copies
 * the server's socket settings onto the new ips62dw. Connections report back through b
 * (connected), a (data and disconnected), t and a6. Those methods update the slot table and the
 * adm count, then raise events. Shared state is guarded by lock eq. MaxConnections can be set
 * once, before the first listen or at it, where it defaults to 10000.
 */
namespace nsoftware.core {
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Sockets;
using nsoftware.core.j2cs;

internal class ips62dx : ips62fg, ips62at, ips62cp, ips62ft {

    internal bool adq = false;


    /// <summary>
    /// This is a duplicate certificate context owned by this instance. ba frees it before storing a
    /// replacement, and ca releases it through ba(null).
    /// </summary>
    internal unsafe ips62dq* adv = null;

    internal int z = 0;

    ips62e4                 eventSink = null;
    Socket                  listener = null;
    /// <summary>
    /// Slot 0 is never used. The array length is the maximum connection count plus one, so valid
    /// indexes run from 1 to Length - 1.
    /// </summary>
    internal ips62dw[]    ada = null;

    ips62t                  localHost = ips62t.a("");
    int                     localPort = 0;
    int                     inBufferSize = 2048;
    int                     outBufferSize = 2048;
    int                     maxLineLength = 2048;
    bool                    linger = true;
    bool                    keepAlive = false;
    bool                    noDelay = false;
    int                     backlog = 100;
    /// <summary>
    /// The free-slot search starts here. It is moved to each slot that gets filled, so new
    /// connections do not always reuse the lowest free index.
    /// </summary>
    int                     nextIndex = 1;
    /// <summary>
    /// This counts connections whose connected callback succeeded. It goes up in b and down in
    /// a(index, errorCode, description), only for connections marked e.
    /// </summary>
    internal int                    adm = 0;
    /// <summary>
    /// Copied into each new connection's fl.ag in AddConnection, so a change only affects
    /// connections accepted afterwards.
    /// </summary>
    internal bool                   adn = false;
    private bool                   blocking = false;

    private AsyncCallback    acceptCallback = null;

    internal string adr = "";
    internal string ads = "My";
    internal string adt = "";
    internal int adu = 0;
    internal int adw = 255;
    internal int y = 40;
    internal ips62eu aa = new ips62eu();
    internal string ab = "Microsoft Unified Security Protocol Provider";
    /// <summary>
    /// ac is the configured value. ad is derived from it in b() each time listening starts, and
    /// connected handling compares ad with 1.
    /// </summary>
    internal int ac = 3;
    internal int ad = 3;
    bool clientMode = false;
    bool useDefaultCredentials = false;

    /// <summary>
    /// Events are raised only when the owner implements ips62e4; otherwise every notification is
    /// dropped. The accept callback is built once, so every BeginAccept reuses the same delegate.
    /// </summary>
    internal ips62dx(object owner, object syncRoot)
        : base(syncRoot)
    {

        if (owner is ips62e4) {
            eventSink = (ips62e4)owner;
        }

        acceptCallback = new AsyncCallback(OnAccept);
    }

    public void f(bool value) {
        clientMode = value;
    }

    public virtual bool ao() {
        bool result = clientMode;
        return result;
    }

    public bool ap() {
        bool result = useDefaultCredentials;
        return result;
    }

    public void a(bool value) {
        useDefaultCredentials = value;
    }

    internal void i(int value) {
        lock(eq) {
            // This value cannot change while a listener exists; the attempt throws error 212.
            if (f()) {
                throw new ips62ca(212);
            }


            ac = value;
        }
    }

    internal int o() {
        int result = ac;
        return result;
    }

    internal virtual void b() {
        // A configured 0 is treated as 1. For example, ac = 0 gives ad = 1, and ac = 3 gives ad =
        // 3.
        ad = ac == 0 ? 1 : ac;
    }

    public void a(int index) {
        l(index);
    }

    internal void l(int index) {
        // Connections: can't disconnect a closed index
        CheckIndex(index, true);

        ada[index].c6();
    }

    public virtual void aq(ips62t provider) {
        // A null provider is stored as ips62a5.d, and "*" restores the default provider name.
        ab = ips62t.a(provider == null ? ips62a5.d : provider);
        if(ab.Equals("*")) {
            ab = "Microsoft Unified Security Protocol Provider";
        }
    }

    public ips62t ar() {
        ips62t result = ips62t.a(ab);
        return result;
    }

    public bool at() {
        bool result = adq;
        return result;
    }

    public void au(bool value) {
        adq = value;
    }


    public void b(byte[] data, int offset, int count) {
        // Only the count bytes starting at offset are copied, then handled like a whole array in
        // av.
        byte[] copy = new byte[count];
        Array.Copy(data, offset, copy, 0, count);
        av(copy);
    }

    public void av(byte[] data) {
        c(ips62ee.c(data));
    }

    public void c(ips62t subject) {
        ads = ips62t.a(subject == null ? ips62a5.d : subject);
        // After the subject is stored, aa.a gets adr by reference and may replace the stored
        // thumbprint.
        aa.a(this, ips62t.a(ads), ref adr, true);
    }

    public byte[] aw() {
        byte[] result = ips62ee.c(ips62t.a(ads));
        return result;
    }

    public void b(ips62t value) {
        adt = ips62t.a(value);
    }

    public ips62t a9() {
        ips62t result = ips62t.a(adt);
        return result;
    }

    public void b(int value) {
        adu = value;
    }

    public int a8() {
        int result = adu;
        return result;
    }

    public byte[] p() {
        // Wraps the currently held context from bb in a new ips62d6 and returns that object's
        // encoded form.
        ips62d6 certificate = new ips62d6(null, eq);
        certificate.a(bb());
        byte[] result = certificate.aj();
        return result;
    }

    public void a(byte[] encoded) {
        // Decodes the bytes into a certificate object and adopts its context through ba, which
        // duplicates it.
        ips62d6 certificate = new ips62d6(null, eq);
        certificate.c(encoded);
        ba(certificate.f());
    }

    public void a(byte[] data, int offset, int count) {
        a(ips62ee.e(data, offset, count));
    }

    public void ax(ips62t thumbprint) {
        adr = ips62t.a(thumbprint == null ? ips62a5.d : thumbprint);
        aa.a(this, ips62t.a(ads), ref adr, true);
    }

    public ips62t ay() {
        ips62t result = ips62t.a(adr);
        return result;
    }

    public unsafe void ba(object context) {
        // unassign any existing thumbprint of existing cert NOT in store
        adr = "";
        if (adv != null) {
            ips62eu.CertFreeCertificateContext((IntPtr)adv);
        }
        // A duplicate is stored rather than the caller's context, so the caller can release its
        // own context independently of this instance.
        adv = (ips62dq*) (context == null ? null : (void*) ips62eu.CertDuplicateCertificateContext((IntPtr) context));

        if(adv != null) {
            // The buffer holds 1001 chars and its length in chars is passed as its size, so the
            // converted name fits inside the fixed buffer.
            char[] nameBuffer = new char[1001];
            fixed (char* namePointer = &nameBuffer[0]) { 
                if (ips62eu.CertNameToStr(adv->a, ref adv->d->g, 0x20000003u, namePointer, nameBuffer.Length) != 0) {
                    // adr is set only when CertNameToStr returns nonzero; otherwise it stays
                    // empty.
                    adr = new string(namePointer);
                }
            }
        }
    }

    public unsafe object bb() {
        // A null pointer is returned as IntPtr.Zero, not as a null reference.
        object result = (IntPtr)adv;
        return result;
    }

    public void az(int value) {
        y = value;
    }

    public int a0() {
        int result = y;
        return result;
    }

    public void a1(int value) {
        adw = value;
    }

    public int a2() {
        int result = adw;
        return result;
    }

    public void a3(int value) {
        z = value;
    }

    public int a4() {
        int result = z;
        return result;
    }

    /// <summary>
    /// Empty hook for the certificate callback of a connection, which ips62dw forwards here by
    /// index; derived classes can override it.
    /// </summary>
    public virtual void a5(int index, byte[] certificate, ips62t subject, ips62t issuer, ips62t status, bool[] accept) {
    }

    public virtual void a6(int index, ips62t message) {
    }

    internal override void ca(bool value) {

        // After the base work, the held certificate context is released and adr is cleared.
        base.ca(value);

        ba(null);
    }

    // Server Methods

    public void g(int maxConnections) {
        // Requests above 100000 are capped, for example 250000 becomes 100000.
        if (maxConnections > 100000) {
            maxConnections = 100000;
        }

        lock(eq) {
            if (ada != null) {
                throw new ips62ca(108, ips62t.a("MaxConnections can only be set once for a given instance."));
            }

            // One extra element makes room for the unused slot 0. For example, g(5) allocates 6
            // elements, and indexes 1 to 5 are valid.
            ada = new ips62dw[maxConnections + 1];
        }
    }

    public int c() {
        // Before the table exists this reports 10000, the same size e allocates on its first
        // listen.
        int result = (ada == null) ? 10000 : ada.Length - 1;
        return result;
    }

    /// <summary>
    /// Each named setting follows one pattern. When setting.a() is false, the new value is applied
    /// through its setter and ips62a5.d is returned. Otherwise the current value is appended to
    /// ips62a5.d and returned as text. Names not matched here go to the base class.
    /// </summary>
    protected internal override ips62t b9(ips62e5 setting)
    {

        if (setting.a(ips62t.a("MaxConnections"))) {
            if (!setting.a()) {
                g(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + c());
        }
        if (setting.a(ips62t.a("MaxLineLength"))) {
            if (!setting.a()) {
                h(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + j());
        }
        if (setting.a(ips62t.a("InBufferSize"))) {
            if (!setting.a()) {
                x(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + s());
        }
        if (setting.a(ips62t.a("OutBufferSize"))) {
            if (!setting.a()) {
                e(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + h());
        }
        if(setting.a(ips62t.a("TcpNoDelay"))) {
            if (!setting.a()) {
                d(setting.d());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + e());
        }

        if(setting.a(ips62t.a("SSLProvider"))) {
            if (!setting.a()) {
                aq(setting.c());
                return ips62a5.d;
            }
            return ips62t.a(ips62a5.d, ar());
        }

        if (setting.a(ips62t.a("SSLCipherStrength"))) {
            if (!setting.a()) {
                az(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + a0());
        }
        if(setting.a(ips62t.a("SSLEnabledProtocols"))) {
            if (!setting.a()) {
                a1(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + a2());
        }
        if (setting.a(ips62t.a("SSLSecurityFlags"))) {
            if (!setting.a()) {
                a3(setting.b());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + a4());
        }
        if(setting.a(ips62t.a("SSLClientMode"))) {
            if (!setting.a()) {
                f(setting.d());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + ao());
        }
        if (setting.a(ips62t.a("SynchronousSSLNegotiation"))) {
            if (!setting.a()) { 
                adn = setting.d();
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + adn);
        }
        if(setting.a(ips62t.a("UseDefaultCredentials"))) {
            if (!setting.a()) {
                a(setting.d());
                return ips62a5.d;
            }
            return ips62t.a(ips62t.a(ips62a5.d) + ap());
        }

        if(setting.a(ips62t.a("Blocking"))) {
            if (setting.a()) {
                return ips62t.a(ips62t.a(ips62a5.d) + blocking);
            }
            // Only stored; AddConnection applies it to connections created afterwards.
            blocking = setting.d();
            return ips62a5.d;
        }

        return base.b9(setting);
    }

    internal void q(int index) {
        b(index, false);
    }

    internal void a(int index, ips62t line) {
        CheckIndex(index, true);
        // The line has ips62a5.g appended and is converted through q.h before being sent on the
        // connection.
        ada[index].g(((ips62a5)this).q.h(ips62t.a(line, ips62a5.g)));
    }

    internal override void a7() {

        // The base work and the server shutdown run under one lock, so no accept can be added in
        // between.
        lock(eq) {
            base.a7();
            r();
        }
    }

    /// <summary>
    /// Stops listening, closes every open connection, and resets the counter and search start. The
    /// table itself is kept, so the MaxConnections size stays fixed.
    /// </summary>
    internal void r() {
        int index;

        lock(eq) {
            // Listening
            e(false);

            // Connections
            if(ada != null) {
                for(index = 1; index < ada.Length; index++) {
                    if(ada[index] != null) {
                        ada[index].a(false, false);
                    }
                }
            }
            adm = 0;
            nextIndex = 1;
        }
    }

    internal void b(int index, byte[] data) {
        a(index, data);
    }

    internal void e(bool listen) {
        IPAddress address;
        IPHostEntry hostEntry;
        int entry;


        lock(eq) {
            if(listen) {
                // Listen
                if(listener != null) {
                    // Listening twice without stopping throws error 105.
                    throw new ips62a(105);
                }
                if(ada == null) {
                    g(10000);
                }
                // ad is derived from ac here, so a change made through i takes effect at the next
                // listen.
                b();
                try {
                    listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Socket options are applied to the listening socket before it is bound.
                    b(listener);

                    address = IPAddress.Any;
                    // An empty host or "localhost" keeps IPAddress.Any, so the server binds on
                    // every interface.
                    if (localHost.b() > 0 && !localHost.e("localhost")) {
                        hostEntry = Dns.GetHostByName(ips62t.a(localHost));
                        if (hostEntry.AddressList.Length > 0) {
                            for (entry = 0; entry < hostEntry.AddressList.Length; entry++) {
                                address = hostEntry.AddressList[entry];
                                try {
                                    // Setting entry to 10000 ends the loop at the first entry with
                                    // a positive Address. If no entry qualifies, the last one
                                    // stays selected. For an IPv6 entry, reading Address throws
                                    // SocketException, which is caught so the loop moves on.
                                    if (address.Address > 0) {
                                        entry = 10000;
                                    }
                                    
                                } catch (SocketException) {
                                    // do nothing
                                }
                            }
                        }
                    }

                    listener.Bind(new IPEndPoint(address, localPort));
                    listener.Listen(backlog);
                    listener.BeginAccept(acceptCallback, listener);
                }
                catch(SocketException ex) {
                    // Clearing listener lets f() report not listening, so a later listen can be
                    // tried again. The socket error is rethrown as ips62ep with its code and
                    // message.
                    listener = null;
                    throw new ips62ep(ex.ErrorCode, ips62t.a(ex.Message));
                }
            }
            else {
                // Shutdown
                if(listener != null) {
                    try {
                        listener.Shutdown(SocketShutdown.Both);
                    }
                    catch { }

                    try {
                        listener.Close();
                    }
                    catch { }

                    // With listener null, f() is false, and any accept callback still pending
                    // returns early in OnAccept.
                    listener = null;
                }
            }
        }
    }

    internal bool f() {
        bool result;


        lock(eq) {
            result = listener != null;
        }

        return result;
    }

    internal int i() {
        int result = adm;
        return result;
    }

    internal int n() {
        int result = backlog;
        return result;
    }

    internal void j(int value) {
        // Negative values are stored as 0; the value is passed to Listen at the next listen.
        backlog = value > 0 ? value : 0;
    }

    internal void a(ips62t host) {
        lock(eq) {
            // The local host cannot change while listening; the attempt throws error 107. A null
            // host is stored as empty, which means bind to any address.
            if(listener != null) {
                throw new ips62a(107);
            }

            localHost = host != null ? host : ips62t.a("");
        }
    }

    internal ips62t a() {
        ips62t result;


        lock(eq) {
            // When no host is set, the machine's DNS host name is reported instead of an empty
            // value.
            if(localHost.b() > 0) {
                result = localHost;
            }
            else {
                result = ips62t.a(Dns.GetHostName());
            }
        }

        return result;
    }

    /// <summary>
    /// Called under lock eq from OnAccept. A false return makes the caller shut down and close the
    /// socket.
    /// </summary>
    bool AddConnection(Socket socket) {
        int slot;


        // Find a free index
        slot = nextIndex;
        // The search wraps past the last slot back to 1 and fails once it returns to nextIndex.
        // For example, with Length 4 and nextIndex 3, slots 3 and 1 are checked in order. If slot
        // 1 is free, it is used.
        while(ada[slot] != null) {
            slot++;
            if(slot == ada.Length) {
                slot = 1;
            }

            if(slot == nextIndex) {
                return false;
            }
        }

        bool[] accept = new bool[1];
        // Acceptance defaults to true, so without an event sink every connection is allowed.
        accept[0] = true;
        bool[] allowed = accept;

        a(allowed);
        if(!allowed[0]) {
            return false;
        }

        nextIndex = slot;

        ips62dw connection = new ips62dw(nextIndex, socket, this);
        try {

            connection.c(inBufferSize);
            connection.d(outBufferSize);
            connection.ap(maxLineLength);
            connection.m(linger);
            ((ips62ci)connection).e(keepAlive);
            connection.n(noDelay);
            connection.fl.ag = adn;
            connection.o(blocking);
            // The connection is stored before a(true, true) so that callbacks raised during
            // connection setup can find it by index.
            ada[nextIndex] = connection;
            connection.a(true, true);
        }
        catch(ips62ep) { }

        return true;
    }

    private void CheckIndex(int index, bool mustExist) {
        // Check the validity of the given index
        if(ada == null || index < 1 || index >= ada.Length || (mustExist && (ada[index] == null))) {
            throw new ips62a(126);
        }
    }

    internal void b(int index, bool force) {

        lock(eq) {
            CheckIndex(index, true);

            if(force) {
                throw new ips62a(126);
            }

            // Closes the connection through a(false, false). The slot is cleared later by the
            // disconnected callback, not here.
            ada[index].a(false, false);
        }
    }

    internal bool v(int index) {
        bool result;


        lock(eq) {
            // An empty slot in range is allowed here, and reports false.
            CheckIndex(index, false);
            result = ada[index] != null && ada[index].b3();
        }

        return result;
    }

    internal void d(int index, bool value) {

        lock(eq) {
            CheckIndex(index, true);
            ada[index].f(value);
        }
    }

    internal bool f(int index) {
        bool result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].cv();
        }

        return result;
    }

    internal void a(int index, byte[] data, int offset, int count) {

        lock(eq) {
            CheckIndex(index, true);
            ada[index].c(data, offset, count);
        }
    }

    internal void a(int index, byte[] data) {
        // A null array is passed on with count 0.
        a(index, data, 0, data == null ? 0 : data.Length);
    }

    internal int m(int index) {
        int result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].c5();
        }

        return result;
    }

    internal void b(int index, byte[] data, int offset, int count) {

        lock(eq) {
            CheckIndex(index, true);
            // Only the part of data selected by offset and count goes to the connection.
            byte[] slice = data;
            // A null array, or a full-range request, is passed through without copying.
            if (data != null && (offset != 0 || count != data.Length)) {
                slice = new byte[count];
                Array.Copy(data, offset, slice, 0, count);
            }
            ada[index].k(slice);
        }
    }

    internal void c(int index, byte[] data) {
        b(index, data, 0, data == null ? 0 : data.Length);
    }

    internal byte[] k(int index) {
        byte[] result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].db();
        }

        return result;
    }

    internal void h(int value) {
        // Zero or negative lengths are ignored, so the previous value stays.
        if(value <= 0) {
            return;
        }

        maxLineLength = value;
    }

    internal int j() {
        int result = maxLineLength;
        return result;
    }

    internal void b(bool value) {
        linger = value;
    }

    internal bool k() {
        bool result = linger;
        return result;
    }

    internal void c(bool value) {
        keepAlive = value;
    }

    internal bool d() {
        bool result = keepAlive;
        return result;
    }

    internal void x(int value) {
        // Values below 2048 are raised to 2048, for example 1000 becomes 2048. The same minimum
        // applies in e(int).
        inBufferSize = value < 2048 ? 2048 : value;
    }

    internal int s() {
        int result = inBufferSize;
        return result;
    }


    internal void e(int value) {
        outBufferSize = value < 2048 ? 2048 : value;
    }

    internal int h() {
        int result = outBufferSize;
        return result;
    }

    public void d(bool value) {
        noDelay = value;
    }

    public bool e() {
        bool result = noDelay;
        return result;
    }


    internal ips62t w(int index) {
        ips62t result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].dh();
        }

        return result;
    }

    internal void n(int port) {
        lock(eq) {
            if(listener != null) {
                throw new ips62a(106);
            }

            localPort = port;
        }
    }

    internal int m() {
        int result;


        lock(eq) {
            // While listening this returns the port actually bound, which differs from localPort
            // when localPort is 0 and the system picks one.
            result = listener != null ? ((IPEndPoint)listener.LocalEndPoint).Port : localPort;
        }

        return result;
    }

    internal ips62t o(int index) {
        ips62t result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].al();
        }

        return result;
    }

    internal int s(int index) {
        int result;


        lock(eq) {
            CheckIndex(index, true);
            result = ada[index].b5();
        }

        return result;
    }

    internal bool u(int index) {
        CheckIndex(index, true);
        bool result = ada[index].cy();
        return result;
    }

    internal void c(int index, bool value) {
        CheckIndex(index, true);
        ada[index].l(value);
    }

    /// <summary>
    /// Accept hook. Without an event sink, accept[0] keeps its incoming value.
    /// </summary>
    internal virtual void a(bool[] accept) {
        if (eventSink != null) {
            eventSink.a(accept);
        }
    }

    /// <summary>
    /// Connected callback from a connection. With a nonzero errorCode, the slot is freed without an
    /// event. If the server has stopped listening, the slot is freed and the connection closed,
    /// also without an event. Otherwise the event is raised with the final error code.
    /// </summary>
    internal virtual void b(int index, int errorCode, ips62t description) {
        ips62dw connection = ada[index];
        if(errorCode != 0) {
            ada[index] = null;
        }
        else if(!f()) {
            try {
               ada[index] = null;
               connection.a(false, false);
          
            } catch(ips62ep) {
            }
        }
        else {
            try {
                // With a provider name set and ad equal to 1, c6 runs on connect. If it fails, its
                // error replaces errorCode and description, and the connection is dropped.
                if (errorCode == 0 && ar().b() > 0 && ad == 1) {
                    connection.c6();
                }
            }
            catch(ips62ep ex) {
                errorCode = ex.b();
                description = ex.cc();
                ada[index] = null;

                try {
                    connection.a(false, false);
                } catch(ips62ep) {
                }
            }

            if (errorCode == 0) {
                // Marking e ties this connection to the adm count, so the disconnected callback
                // knows to decrement it.
                connection.e = true;
                adm++;
            }

            if (eventSink != null) {
                eventSink.a(index, errorCode, description);
            }
        }
        ips62f.a(eq);
    }

    internal virtual void a(int index, byte[] data, bool endOfLine)
    {
        if (eventSink != null) {
            eventSink.a(index, data, endOfLine);
        }
    }

    /// <summary>
    /// Disconnected callback. A slot already freed, for example after a failed connect, makes this
    /// a no-op, so adm is never decremented twice.
    /// </summary>
    internal virtual void a(int index, int errorCode, ips62t description) {
        ips62dw connection = ada[index];
        if(connection != null) {
            if(connection.e) {
                adm--;
            }

            if (eventSink != null) {
                eventSink.b(index, errorCode, description);
            }

            ada[index] = null;

            ips62f.a(eq);
        }
    }

    internal virtual void t(int index)
    {
        if (eventSink != null) {
            eventSink.a(index);
        }
    }

    internal virtual void a(int index, ips62ep error) {
        if(eventSink != null) {
            if(error != null) {
                // The error text gets a space and the connection index appended. A null error is
                // reported as code 0 with "OK " and the index.
                eventSink.a(error.b(), ips62t.a(ips62t.a(ips62t.a(error.cc(), ips62t.a(" "))) + index));
            }
            else {
                eventSink.a(0, ips62t.a("OK " + index));
            }
        }
    }

    void OnAccept(IAsyncResult result) {
        Socket accepted = null;

        // Ignore accepts that do not belong to the current listening socket
        if(!f() || result.AsyncState != listener) {
            return;
        }

        try {
            // If EndAccept fails, accepted stays null and nothing is added.
            accepted = listener.EndAccept(result);
        }
        catch { }

        if(f()) {
            // The next accept is queued before this socket is processed, so the server keeps
            // accepting while AddConnection runs under the lock.
            listener.BeginAccept(acceptCallback, listener);
        }

        lock(eq) {
            if(accepted != null && !AddConnection(accepted)) {
                try {
                    accepted.Shutdown(SocketShutdown.Both);
                }
                catch { }

                try {
                    accepted.Close();
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Each option is set separately, and a failure never stops the rest. When setting an option
    /// fails, its current value is read back into the field, so the getters show what the socket
    /// actually uses.
    /// </summary>
    internal void b(Socket socket) {
        try {
            socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
        }
        catch { }

        try {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, keepAlive ? 1 : 0);
        }
        catch {
            try {
                keepAlive = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive);
            }
            catch { }
        }
        try {
            // Buffer sizes are set only above the 2048 minimum, leaving the system default
            // otherwise.
            if(inBufferSize > 2048) {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
            }
        }
        catch {
            try {
                inBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
            }
            catch { }
        }
        try {
            if(outBufferSize > 2048) {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
            }
        }
        catch {
            try {
                outBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
            }
            catch { }
        }


        if(noDelay) { // SO_NODELAY
            try {
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
            }
            catch {
                try {
                    noDelay = (bool)socket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay);
                }
                catch { }
            }
        }

        if(keepAlive) { // SO_KEEPALIVE
            try {
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.KeepAlive, true);
            }
            catch {
                try {
                    keepAlive = (bool)socket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.KeepAlive);
                }
                catch { }
            }
        }

        try {
            // Linger is always enabled. The timeout is 100 seconds when linger is true and 0 when
            // it is false.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, linger ? 100 : 0));
        }
        catch {
            try {
                linger = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger);
            }
            catch { }
        }
    }
}
}
