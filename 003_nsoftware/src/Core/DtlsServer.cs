/*
 * Runs a datagram server on one bound socket. Start creates the client table, the incoming and
 * outgoing packet queues with their locks, and a listener thread and a dispatch thread. Stop,
 * disposal and a failed Start tear all of this down through ReleaseResources2. Each remote peer is
 * a DtlsServerSession stored under a "host|port" key in a sorted, case-insensitive list:
 * IsClientAllowed asks the Accept event about unknown peers, and GetOrAddClient creates their
 * sessions. Sessions report back through the Raise methods, which forward to the owner's
 * ISocketEvents sink when there is one. A removed session is either handed to the caller or parked
 * in a deleted list until ClearDeletedClients disposes it.
 */
using System;
using Core;

namespace Core
{
public class DtlsServer : ProviderSettings
{
    /// <summary>
    /// Set in the constructor only when the owner implements ISocketEvents. When it is null, the
    /// Raise methods do nothing, AcceptClient allows every peer, ValidateClientCertificate answers
    /// false and RaisePskRequest leaves its arguments unchanged.
    /// </summary>
    internal ISocketEvents eventSink;
    internal ExternalCryptoSettings serverSettings;
    /// <summary>
    /// Connection snapshot of the client chosen by SetPinnedClient. PreSharedIdentityHint in
    /// GetConfig/SetConfig, and SendToClient with an id of 0 or less, throw while it is null.
    /// </summary>
    internal ConnectionInfoCore pinnedClient;
    /// <summary>
    /// Handed to the pinned session's CreateConnectionInfo to fill. It is cleared whenever the pin
    /// changes or resources are released.
    /// </summary>
    internal CertificateList2 pendingCertificates;
    /// <summary>
    /// User-configured certificates. Start copies them into FNativeServerCertificates once, when
    /// the server starts.
    /// </summary>
    internal CertificateList2 localCertificates;
    internal SocketSettingsStore networkOptions;
    internal ServerConfigurator protocolOptions;
    /// <summary>
    /// The plain settings from here down are restored by ResetSettings. They are exposed through
    /// GetConfig/SetConfig or through the getters and setters further down.
    /// </summary>
    internal int clientAuthMode;
    internal int datagramSize;
    internal bool dualStack;
    internal String localAddress;
    internal int listenPort;
    internal int portRangeFrom;
    internal int portRangeTo;
    internal int retransmissionInterval;
    internal bool splitLongData;
    internal String serverHostName;
    internal String tlsExtensions;
    internal int srtpMasterKeyLength;
    internal int srtpMasterSaltLength;

    /// <summary>
    /// Maps "host|port" strings to DtlsServerSession objects. It exists only from Start until
    /// ReleaseResources2 and is guarded by FClientsLock.
    /// </summary>
    internal SBStringList.TElStringList           FClients;
    internal SBThreading.TElCriticalSection       FClientsLock;
    /// <summary>
    /// Source of connection ids. NextConnectionId increments it before returning, so after Start
    /// resets it to 0 the first id handed out is 1.
    /// </summary>
    internal long                      connectionCounter;
    internal DispatchThread                      connectionMonitor;
    /// <summary>
    /// Sessions removed with keep set to false wait here until ClearDeletedClients disposes them.
    /// Guarded by FDeletedClientsLock.
    /// </summary>
    internal SBLists.ArrayList                    FDeletedClients;
    internal SBThreading.TElCriticalSection              FDeletedClientsLock;
    /// <summary>
    /// Filled by QueueIncomingPacket and drained by ReceivePacket. RemoveClient also purges a
    /// removed peer's packets from it.
    /// </summary>
    internal PacketQueue               incomingQueue;
    internal SBThreading.TElCriticalSection       FIncomingQueueLock;
    /// <summary>
    /// Accessed only between GetOutgoingQueue and ReleaseOutgoingQueue, which hold
    /// FOutgoingQueueLock for the whole span.
    /// </summary>
    internal PacketQueue               outgoingQueue;
    internal SBThreading.TElCriticalSection       FOutgoingQueueLock;
    /// <summary>
    /// Non-null exactly while the server is active. EnsureActive, IsListening and Start all test
    /// it.
    /// </summary>
    internal SBSocket.TElSocket                   FSocket;
    internal SocketIoThread               listener;
    /// <summary>
    /// Native certificate storage built from localCertificates at Start and disposed by
    /// ReleaseResources2.
    /// </summary>
    protected internal SBCustomCertStorage.TElMemoryCertStorage      FNativeServerCertificates;

    /// <summary>
    /// Releases any running state, then restores every setting to its default. It is called from
    /// the constructor and from ClearState, so serverSettings, networkOptions and protocolOptions
    /// must already exist when it runs.
    /// </summary>
    internal void ResetSettings()
    {
        {
            try
            {
                // Any exception from the release pass is discarded, so the defaults below are
                // always applied.
                ReleaseResources2();
            }
            catch (Exception)
            {
            }
        }

        // localCertificates can be null after SetLocalCertificates(null), so it is recreated
        // before Clear is called on it.
        if (localCertificates == null)
        {
            localCertificates = new CertificateList2();
        }
        localCertificates.Clear();
        // Each option object resets its own defaults first. The protocol values set right after
        // override what ResetToDefaults left.
        serverSettings.ResetDefaults();
        networkOptions.ResetDefaults();
        protocolOptions.ResetToDefaults();
        protocolOptions.Versions = 0x4;
        protocolOptions.SSLOptions = 0x0;
        protocolOptions.InsecureModeAllowedFlag = true;
        clientAuthMode = 0x0;
        // 0x5dc is 1500, the default that GetConfig reports for DatagramSize.
        datagramSize = 0x5dc;
        dualStack = false;
        localAddress = "";
        listenPort = 0x0;
        portRangeFrom = 0x0;
        portRangeTo = 0x0;
        retransmissionInterval = 0x0;
        splitLongData = true;
        serverHostName = "";
        tlsExtensions = "";
        // SRTP defaults are a 16-byte master key and a 14-byte master salt.
        srtpMasterKeyLength = 0x10;
        srtpMasterSaltLength = 0xe;
        // Ids restart from 1 after a reset, the same as after Start.
        connectionCounter = 0x0L;
    }

    /// <summary>
    /// Acquires FOutgoingQueueLock and returns the queue with the lock still held. Every caller
    /// must follow with ReleaseOutgoingQueue in a finally block, as DequeuePacket and
    /// SendQueuedPacket do. Throws code 0x100003 before Start or after Stop.
    /// </summary>
    protected internal PacketQueue GetOutgoingQueue()
    {
        if (outgoingQueue == null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is not active");
        }
        FOutgoingQueueLock.Acquire();
        PacketQueue queue;
        queue = outgoingQueue;
        return queue;
    }

    /// <summary>
    /// Throws code 0x100003 when no socket exists, that is before Start or after Stop. Most public
    /// operations call it before touching the client list.
    /// </summary>
    protected internal void EnsureActive()
    {
        if (FSocket == null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is not active");
        }
    }

    /// <summary>
    /// A peer already in the client list passes at once. An unknown host/port pair goes to the
    /// Accept event through AcceptClient, which allows it when no sink is attached. Returns false
    /// while the server is inactive. This method never adds the peer; GetOrAddClient does that.
    /// </summary>
    protected internal bool IsClientAllowed(String host, int port)
    {
        String key;
        bool result = false;
        if (FClients == null)
        {
            return result;
        }
        // Same key format as GetOrAddClient: host "alpha" and port 4433 give "alpha|4433". The
        // list is case-insensitive, so "ALPHA|4433" finds the same entry.
        key = host + "|" + ValueUtilities.IntToString(port);
        FClientsLock.Acquire();
        try
        {
            result = FClients.IndexOf(key) >= 0;
        }
        finally
        {
            FClientsLock.Release();
        }

        // The client lock is already released here, so the Accept handler runs without holding the
        // list.
        if (result)
        {
            return result;
        }
        result = AcceptClient(host, port);
        return result;
    }

    /// <summary>
    /// The pinned snapshot goes first. Both worker threads are then stopped and waited for before
    /// the queues, locks, socket and client lists are disposed. Every field released here ends up
    /// null. Used by Stop, DisposeManaged, ResetSettings and a failed Start.
    /// </summary>
    protected internal void ReleaseResources2()
    {
        Object disposable;
        disposable = pinnedClient;
        ValueUtilities.DisposeAndNull(ref disposable);
        pinnedClient = (ConnectionInfoCore)disposable;
        // Pending certificates belong to the pinned snapshot, so they are cleared together with
        // it.
        pendingCertificates.Clear();
        if (connectionMonitor != null)
        {
            // StopAndWait runs before disposal, so the thread has finished before its object is
            // released.
            connectionMonitor.StopAndWait();
            disposable = connectionMonitor;
            ValueUtilities.DisposeAndNull(ref disposable);
            connectionMonitor = (DispatchThread)disposable;
        }
        if (listener != null)
        {
            listener.StopAndWait();
            disposable = listener;
            ValueUtilities.DisposeAndNull(ref disposable);
            listener = (SocketIoThread)disposable;
        }
        disposable = outgoingQueue;
        ValueUtilities.DisposeAndNull(ref disposable);
        outgoingQueue = (PacketQueue)disposable;
        disposable = FOutgoingQueueLock;
        ValueUtilities.DisposeAndNull(ref disposable);
        FOutgoingQueueLock = (SBThreading.TElCriticalSection)disposable;
        disposable = incomingQueue;
        ValueUtilities.DisposeAndNull(ref disposable);
        incomingQueue = (PacketQueue)disposable;
        disposable = FIncomingQueueLock;
        ValueUtilities.DisposeAndNull(ref disposable);
        FIncomingQueueLock = (SBThreading.TElCriticalSection)disposable;
        // ClearDeletedClients and ClearClients lock and walk their lists, so they must run before
        // those lists and locks are disposed. Once the lock fields are null, both return
        // immediately.
        CloseSocket();
        ClearDeletedClients();
        disposable = FDeletedClients;
        ValueUtilities.DisposeAndNull(ref disposable);
        FDeletedClients = (SBLists.ArrayList)disposable;
        disposable = FDeletedClientsLock;
        ValueUtilities.DisposeAndNull(ref disposable);
        FDeletedClientsLock = (SBThreading.TElCriticalSection)disposable;
        ClearClients();
        disposable = FClients;
        ValueUtilities.DisposeAndNull(ref disposable);
        FClients = (SBStringList.TElStringList)disposable;
        disposable = FClientsLock;
        ValueUtilities.DisposeAndNull(ref disposable);
        FClientsLock = (SBThreading.TElCriticalSection)disposable;
        disposable = FNativeServerCertificates;
        ValueUtilities.DisposeAndNull(ref disposable);
        FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
    }

    /// <summary>
    /// Finds the session with the given connection id, raises Disconnect, removes it from the list
    /// and purges its queued incoming packets. With keep true the caller receives the session and
    /// owns it. With keep false the session moves to FDeletedClients and null is returned. Null is
    /// also returned when no session has that id.
    /// </summary>
    protected internal DtlsServerSession RemoveClient(long connectionId, bool keep)
    {
        int index;
        DtlsServerSession result;
        // Takes the incoming-queue lock before the client lock. The finally block releases them in
        // reverse order.
        FIncomingQueueLock.Acquire();
        FClientsLock.Acquire();
        try
        {
            result = null;
            int last = FClients.Count - 1;
            index = 0;
            if (index <= last)
            {
                // With 3 clients, last goes from 2 to 3 and index runs 0, 1, 2. The enclosing if
                // skips the loop when the list is empty.
                last++;
                do
                {
                    DtlsServerSession candidate = FClients.GetObject(index) as DtlsServerSession;
                    if (candidate.ConnectionId == connectionId)
                    {
                        result = candidate;
                        // Disconnect fires while both locks are held, before the entry leaves the
                        // list.
                        RaiseDisconnect(result);
                        FClients.RemoveAt(index);
                        break;
                    }
                    index++;
                }
                while (index != last);
            }
            if (result != null)
            {
                // Packets already queued from this host and port are dropped, so ReceivePacket
                // cannot return them after the session is gone.
                incomingQueue.RemoveAll(result.Host, result.Port);
                if (keep)
                {
                    return result;
                }
                FDeletedClientsLock.Acquire();
                try
                {
                    // Disposal is deferred to ClearDeletedClients. The result is then set to null,
                    // so the caller gets nothing to dispose.
                    FDeletedClients.Add(result);
                    result = null;
                }
                finally
                {
                    FDeletedClientsLock.Release();
                }
            }
        }
        finally
        {
            FClientsLock.Release();
            FIncomingQueueLock.Release();
        }
        return result;
    }

    /// <summary>
    /// Takes the oldest entry from the incoming queue under its lock. Throws when the server is
    /// inactive.
    /// </summary>
    protected internal OutgoingMessage ReceivePacket()
    {
        if (incomingQueue == null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is not active");
        }
        FIncomingQueueLock.Acquire();
        try
        {
            return incomingQueue.Dequeue();
        }
        finally
        {
            FIncomingQueueLock.Release();
        }
    }

    /// <summary>
    /// Second half of the outgoing pair. After a packet obtained from DequeuePacket has been
    /// handled, this removes it from the queue under the lock, then disposes it and sets the
    /// caller's variable to null through ref.
    /// </summary>
    protected internal void SendQueuedPacket(ref OutgoingMessage message)
    {
        PacketQueue queue = null;
        queue = GetOutgoingQueue();
        try
        {
            queue.Remove(message);
        }
        finally
        {
            ReleaseOutgoingQueue();
        }
        Object disposable;
        disposable = message;
        ValueUtilities.DisposeAndNull(ref disposable);
        message = (OutgoingMessage)disposable;
    }

    /// <summary>
    /// Asks the TLSCertValidate handler whether to accept the client identified by connectionId.
    /// The flag starts false in a one-element array that the handler may set. With no sink the
    /// answer is false.
    /// </summary>
    protected internal bool ValidateClientCertificate(long connectionId)
    {
        bool result = false;
        if (eventSink == null)
        {
            return result;
        }
        bool[] areValid = ValueUtilities.PackBool(result);
        eventSink.FireTLSCertValidate(connectionId, areValid);
        result = ValueUtilities.UnpackBool(areValid);
        return result;
    }

    protected internal void RaiseDataReceived(long connectionId, byte[] data)
    {
        if (eventSink != null)
        {
            eventSink.FireData(connectionId, data);
        }
    }

    protected internal void RaisePlainDataReceived(long connectionId, byte[] data)
    {
        if (eventSink != null)
        {
            eventSink.FirePlainData(connectionId, data);
        }
    }

    protected internal void RaiseError(long connectionId, int errorCode, String description)
    {
        if (eventSink != null)
        {
            // Errors raised through this overload are always reported as fatal and not remote.
            eventSink.FireError(connectionId, errorCode, true, false, description);
        }
    }

    /// <summary>
    /// Same event, but the fatal and remote flags come from the caller and the description is
    /// empty.
    /// </summary>
    protected internal void RaiseErrorWithFlags(long connectionId, int errorCode, bool fatal, bool remote)
    {
        if (eventSink != null)
        {
            eventSink.FireError(connectionId, errorCode, fatal, remote, "");
        }
    }

    /// <summary>
    /// The key bytes and the cipher suite index are turned into strings in one-element arrays that
    /// the TLSPSK handler may replace. They are converted back afterwards, and if either conversion
    /// throws, the key becomes an empty array and the suite becomes 0. With no sink, both ref
    /// arguments stay as they were.
    /// </summary>
    protected internal void RaisePskRequest(long connectionId, byte[] identity, ref byte[] key, ref int cipherSuite)
    {
        if (eventSink == null)
        {
            return;
        }
        // A null key is converted as zero length.
        String[] keyHolder = ValueUtilities.PackString(ValueUtilities.BytesToString(key, 0x0, (key != null) ? key.Length : 0x0));
        String[] cipherSuiteHolder = ValueUtilities.PackString(TlsSettingsApplier.GetCipherSuiteName(cipherSuite));
        // The identity bytes are decoded as UTF-8 before being passed to the handler.
        eventSink.FireTLSPSK(connectionId, SBStrUtils.__Global.UTF8ToStr(identity), keyHolder, cipherSuiteHolder);
        try
        {
            key = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(keyHolder));
            cipherSuite = TlsSettingsApplier.FindCipherSuiteIndex(ValueUtilities.UnpackString(cipherSuiteHolder));
        }
        catch (Exception)
        {
            key = SBUtils.__Global.EmptyArray();
            cipherSuite = 0x0;
        }
    }

    protected internal void RaiseTlsHandshake(long connectionId, String serverName, bool[] abort)
    {
        if (eventSink != null)
        {
            // The handler can set abort[0] to ask the caller to abandon the handshake.
            eventSink.FireTLSHandshake(connectionId, serverName, abort);
        }
    }

    protected internal void RaiseNotification(long connectionId, String eventId, String details)
    {
        if (eventSink != null)
        {
            // The parameter is "<id>|<details>": id 7 with details "ready" gives "7|ready".
            String eventParam = ValueUtilities.LongToString(connectionId) + "|" + details;
            eventSink.FireNotification(eventId, eventParam);
        }
    }

    protected internal void RaiseTlsEstablished(long connectionId)
    {
        if (eventSink != null)
        {
            eventSink.FireTLSEstablished(connectionId);
        }
    }

    /// <summary>
    /// After the event, the session is removed with keep false, so it waits in the deleted list for
    /// ClearDeletedClients.
    /// </summary>
    protected internal void RaiseTlsShutdown(long connectionId)
    {
        if (eventSink != null)
        {
            eventSink.FireTLSShutdown(connectionId);
        }
        RemoveClient(connectionId, false);
    }

    protected internal void RaiseConnect(DtlsServerSession client)
    {
        if (eventSink != null)
        {
            eventSink.FireConnect(client.ConnectionId, client.Host, client.Port);
        }
    }

    protected internal void RaiseDisconnect(DtlsServerSession client)
    {
        if (eventSink != null && client != null)
        {
            eventSink.FireDisconnect(client.ConnectionId);
        }
    }

    /// <summary>
    /// Wraps host, port and the count bytes of data starting at offset in one packet and appends it
    /// under the incoming-queue lock. Throws when the server is inactive.
    /// </summary>
    protected internal void QueueIncomingPacket(String host, int port, byte[] data, int offset, int count)
    {
        if (incomingQueue == null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is not active");
        }
        OutgoingMessage packet = new OutgoingMessage(host, port, data, offset, count);
        FIncomingQueueLock.Acquire();
        try
        {
            incomingQueue.Enqueue(packet);
        }
        finally
        {
            FIncomingQueueLock.Release();
        }
    }

    /// <summary>
    /// Pre-increments the counter. After Start sets it to 0, successive calls return 1, 2, 3 and so
    /// on.
    /// </summary>
    protected internal long NextConnectionId()
    {
        connectionCounter++;
        long id = connectionCounter;
        return id;
    }

    /// <summary>
    /// Returns the session for this host and port. If none exists, it creates one, stores it under
    /// the "host|port" key and raises Connect. Returns null while the server is inactive.
    /// </summary>
    protected internal DtlsServerSession GetOrAddClient(String host, int port)
    {
        int index;
        String key;
        DtlsServerSession result = null;
        if (FClients == null)
        {
            return result;
        }
        key = host + "|" + ValueUtilities.IntToString(port);
        FClientsLock.Acquire();
        try
        {
            // IndexOf on the case-insensitive list treats host names differing only in case as the
            // same peer.
            index = FClients.IndexOf(key);
            if (index >= 0)
            {
                result = FClients.GetObject(index) as DtlsServerSession;
            }
            else
            {
                result = new DtlsServerSession(this, host, port);
                FClients.AddObject(key, result);
                // Connect fires under the client lock, after the new entry is already in the list.
                RaiseConnect(result);
            }
        }
        finally
        {
            FClientsLock.Release();
        }
        return result;
    }

    /// <summary>
    /// Linear search by connection id under the client lock. When no session matches it throws
    /// "Cannot find a connection with the specified connectionID" instead of returning null, so
    /// callers do not check for null.
    /// </summary>
    protected internal DtlsServerSession FindClient(long connectionId)
    {
        int index;
        DtlsServerSession result = null;
        FClientsLock.Acquire();
        try
        {
            int last = FClients.Count - 1;
            for (index = 0; index <= last; index++)
            {
                result = FClients.GetObject(index) as DtlsServerSession;
                if (result.ConnectionId == connectionId)
                {
                    return result;
                }
            }
        }
        finally
        {
            FClientsLock.Release();
        }
        ValueUtilities.ThrowError("Cannot find a connection with the specified connectionID");
        return result;
    }

    /// <summary>
    /// True only when the protocol options report a TLSMode of 4.
    /// </summary>
    protected internal bool IsProtocolEstablished()
    {
        bool result = protocolOptions.TLSMode == 4;
        return result;
    }

    /// <summary>
    /// Returns the head of the outgoing queue without removing it. The lock is held only during the
    /// peek, and SendQueuedPacket removes the packet later.
    /// </summary>
    protected internal OutgoingMessage DequeuePacket()
    {
        PacketQueue queue = null;
        queue = GetOutgoingQueue();
        try
        {
            return queue.Peek();
        }
        finally
        {
            ReleaseOutgoingQueue();
        }
    }

    /// <summary>
    /// Disposes every parked session and empties the list. Returns at once when the lock is gone
    /// after release.
    /// </summary>
    protected internal void ClearDeletedClients()
    {
        if (FDeletedClientsLock == null)
        {
            return;
        }
        FDeletedClientsLock.Acquire();
        try
        {
            int index;
            DtlsServerSession client;
            int last = FDeletedClients.Count - 1;
            for (index = 0; index <= last; index++)
            {
                client = FDeletedClients[index] as DtlsServerSession;
                // The slot is cleared before its session is disposed, and Clear then drops all the
                // slots.
                FDeletedClients[index] = null;
                Object disposable;
                disposable = client;
                ValueUtilities.DisposeAndNull(ref disposable);
                client = (DtlsServerSession)disposable;
            }
            FDeletedClients.Clear();
        }
        finally
        {
            FDeletedClientsLock.Release();
        }
    }

    /// <summary>
    /// Releases the lock taken by GetOutgoingQueue. Throws code 0x100003 instead when the queue is
    /// already gone.
    /// </summary>
    protected internal void ReleaseOutgoingQueue()
    {
        if (outgoingQueue == null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is not active");
        }
        FOutgoingQueueLock.Release();
    }

    /// <summary>
    /// Matches names case-insensitively and passes unknown names to the base class. MaxDataSize
    /// always reads as 0. BoundPort and BoundAddress throw unless the server is started.
    /// PreSharedIdentityHint is read from the pinned client's live session.
    /// </summary>
    protected internal override String GetConfig(String name)
    {
        String result;
        if (ValueUtilities.EqualsIgnoreCase(name, "ClientAuth"))
        {
            result = GetConverter().FormatLong(clientAuthMode);
        }
        else
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "DualStack"))
            {
                result = GetConverter().FormatBool(dualStack);
            }
            else
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "DatagramSize"))
                {
                    result = GetConverter().FormatLong(datagramSize);
                }
                else
                {
                    if (ValueUtilities.EqualsIgnoreCase(name, "MaxDataSize"))
                    {
                        result = GetConverter().FormatLong(0L);
                    }
                    else
                    {
                        if (ValueUtilities.EqualsIgnoreCase(name, "SplitLongData"))
                        {
                            result = GetConverter().FormatBool(splitLongData);
                        }
                        else
                        {
                            if (ValueUtilities.EqualsIgnoreCase(name, "RetransmissionInterval"))
                            {
                                result = GetConverter().FormatLong(retransmissionInterval);
                            }
                            else
                            {
                                if (ValueUtilities.EqualsIgnoreCase(name, "PreSharedIdentityHint"))
                                {
                                    // Throws unless a client is pinned. FindClient then throws if
                                    // that session has been removed since it was pinned.
                                    if (pinnedClient == null)
                                    {
                                        ValueUtilities.ThrowWithCode(0x100003, "This operation requires a client entry to be pinned");
                                    }
                                    FClientsLock.Acquire();
                                    try
                                    {
                                        result = GetConverter().FormatString(FindClient(pinnedClient.GetId()).PskIdentityHint);
                                    }
                                    finally
                                    {
                                        FClientsLock.Release();
                                    }
                                }
                                else
                                {
                                    if (ValueUtilities.EqualsIgnoreCase(name, "BoundPort"))
                                    {
                                        result = GetConverter().FormatLong(GetBoundPort());
                                    }
                                    else
                                    {
                                        if (ValueUtilities.EqualsIgnoreCase(name, "BoundAddress"))
                                        {
                                            result = GetConverter().FormatString(GetBoundAddress());
                                        }
                                        else
                                        {
                                            if (ValueUtilities.EqualsIgnoreCase(name, "TLSExtensions"))
                                            {
                                                result = GetConverter().FormatString(tlsExtensions);
                                            }
                                            else
                                            {
                                                if (ValueUtilities.EqualsIgnoreCase(name, "SrtpMasterKeyLen"))
                                                {
                                                    result = GetConverter().FormatLong(srtpMasterKeyLength);
                                                }
                                                else
                                                {
                                                    if (ValueUtilities.EqualsIgnoreCase(name, "SrtpMasterSaltLen"))
                                                    {
                                                        result = GetConverter().FormatLong(srtpMasterSaltLength);
                                                    }
                                                    else
                                                    {
                                                        result = base.GetConfig(name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Mirrors GetConfig, except that MaxDataSize, BoundPort and BoundAddress have no branch here
    /// and go to base.SetConfig. Integers and booleans are parsed by the converter from
    /// GetConverter.
    /// </summary>
    protected internal override void SetConfig(String name, String value)
    {
        if (ValueUtilities.EqualsIgnoreCase(name, "ClientAuth"))
        {
            clientAuthMode = GetConverter().ParseIntValue(value);
        }
        else
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "DualStack"))
            {
                dualStack = GetConverter().ParseBoolValue(value);
            }
            else
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "DatagramSize"))
                {
                    datagramSize = GetConverter().ParseIntValue(value);
                }
                else
                {
                    if (ValueUtilities.EqualsIgnoreCase(name, "SplitLongData"))
                    {
                        splitLongData = GetConverter().ParseBoolValue(value);
                    }
                    else
                    {
                        if (ValueUtilities.EqualsIgnoreCase(name, "RetransmissionInterval"))
                        {
                            retransmissionInterval = GetConverter().ParseIntValue(value);
                        }
                        else
                        {
                            if (ValueUtilities.EqualsIgnoreCase(name, "PreSharedIdentityHint"))
                            {
                                if (pinnedClient == null)
                                {
                                    ValueUtilities.ThrowWithCode(0x100003, "This operation requires a client entry to be pinned");
                                }
                                FClientsLock.Acquire();
                                try
                                {
                                    // The hint is stored on the pinned client's session, not as a
                                    // server-wide setting.
                                    FindClient(pinnedClient.GetId()).PskIdentityHint = GetConverter().FormatRaw(value);
                                }
                                finally
                                {
                                    FClientsLock.Release();
                                }
                            }
                            else
                            {
                                if (ValueUtilities.EqualsIgnoreCase(name, "TLSExtensions"))
                                {
                                    tlsExtensions = GetConverter().FormatRaw(value);
                                }
                                else
                                {
                                    if (ValueUtilities.EqualsIgnoreCase(name, "SrtpMasterKeyLen"))
                                    {
                                        srtpMasterKeyLength = GetConverter().ParseIntValue(value);
                                    }
                                    else
                                    {
                                        if (ValueUtilities.EqualsIgnoreCase(name, "SrtpMasterSaltLen"))
                                        {
                                            srtpMasterSaltLength = GetConverter().ParseIntValue(value);
                                        }
                                        else
                                        {
                                            base.SetConfig(name, value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    protected internal override void ClearState()
    {
        base.ClearState();
        // The base state is cleared first, then ResetSettings releases runtime state and restores
        // this class's defaults.
        ResetSettings();
    }

    /// <summary>
    /// Read-only access to the datagram settings from inside the assembly.
    /// </summary>
    protected internal int DatagramSizeValue
    {
        get
        {
            return datagramSize;
        }
    }

    protected internal int RetransmissionIntervalValue
    {
        get
        {
            return retransmissionInterval;
        }
    }

    protected internal bool SplitLongDataValue
    {
        get
        {
            return splitLongData;
        }
    }

    /// <summary>
    /// The settings objects are created before ResetSettings, which resets them. The worker-state
    /// fields start null, so the release pass inside ResetSettings has no threads or sockets to
    /// stop.
    /// </summary>
    public DtlsServer(Object owner, Object parent)                                    : base(owner, parent)
    {
        if (owner is ISocketEvents)
        {
            eventSink = (ISocketEvents)owner;
        }
        pendingCertificates = new CertificateList2();
        localCertificates = new CertificateList2();
        serverSettings = new ExternalCryptoSettings();
        protocolOptions = new ServerConfigurator();
        networkOptions = new SocketSettingsStore();
        pinnedClient = null;
        connectionMonitor = null;
        incomingQueue = null;
        FIncomingQueueLock = null;
        outgoingQueue = null;
        FOutgoingQueueLock = null;
        FNativeServerCertificates = null;
        FSocket = null;
        listener = null;
        ResetSettings();
        RetrieverRegistrar.GetInstance().EnsureInitialized();
    }

    /// <summary>
    /// Runtime state is released first, then the option and certificate objects, then the base
    /// class.
    /// </summary>
    public override void DisposeManaged()
    {
        ReleaseResources2();
        Object disposable;
        disposable = protocolOptions;
        ValueUtilities.DisposeAndNull(ref disposable);
        protocolOptions = (ServerConfigurator)disposable;
        disposable = networkOptions;
        ValueUtilities.DisposeAndNull(ref disposable);
        networkOptions = (SocketSettingsStore)disposable;
        disposable = localCertificates;
        ValueUtilities.DisposeAndNull(ref disposable);
        localCertificates = (CertificateList2)disposable;
        disposable = pinnedClient;
        ValueUtilities.DisposeAndNull(ref disposable);
        pinnedClient = (ConnectionInfoCore)disposable;
        disposable = pendingCertificates;
        ValueUtilities.DisposeAndNull(ref disposable);
        pendingCertificates = (CertificateList2)disposable;
        disposable = serverSettings;
        ValueUtilities.DisposeAndNull(ref disposable);
        serverSettings = (ExternalCryptoSettings)disposable;
        base.DisposeManaged();
    }

    /// <summary>
    /// Factory and value converter for DtlsServer. The single Instance18 is what GetConverter
    /// returns and what RegisterDefaultOptions and UnregisterDefaultOptions pass along.
    /// </summary>
    public class DtlsServerDescriptor : Core.ProviderSettings.ProviderFactory
    {
        public static readonly DtlsServer.DtlsServerDescriptor Instance18;

        protected internal DtlsServerDescriptor()
        {
        }

        /// <summary>
        /// The static constructor creates the singleton once, before Instance18 is first used.
        /// </summary>
        static DtlsServerDescriptor()
        {
            Instance18 = new DtlsServer.DtlsServerDescriptor();
        }
        public override Type GetComponentType()
        {
            return typeof(Core.DtlsServer);
        }

        public override object CreateComponent(Object owner, Object parent)
        {
            return new DtlsServer(owner, parent);
        }

        /// <summary>
        /// Open2 and Close2 call back into the static RegisterOptions and UnregisterOptions, which
        /// act on ProviderSettings.ProviderFactory.Instance.
        /// </summary>
        public override void Open2()
        {
            DtlsServer.RegisterOptions(this);
        }

        public override void Close2()
        {
            DtlsServer.UnregisterOptions(this);
        }

    }

    public static void RegisterDefaultOptions()
    {
        RegisterOptions(DtlsServer.DtlsServerDescriptor.Instance18);
    }

    public static void UnregisterDefaultOptions()
    {
        UnregisterOptions(DtlsServer.DtlsServerDescriptor.Instance18);
    }

    /// <summary>
    /// Removes the session with keep true, so this method owns it, then closes it with the forced
    /// flag and disposes it. Returns false without raising an error for an unknown id. Throws when
    /// the server is inactive.
    /// </summary>
    public bool CloseConnection(long connectionId, bool forced)
    {
        DtlsServerSession client = null;
        EnsureActive();
        client = RemoveClient(connectionId, true);
        bool removed = client != null;
        if (removed)
        {
            client.CloseConnection(forced);
            Object disposable;
            disposable = client;
            ValueUtilities.DisposeAndNull(ref disposable);
            client = (DtlsServerSession)disposable;
        }
        return removed;
    }

    /// <summary>
    /// Builds one line per session, "&lt;id&gt;|&lt;host&gt;|&lt;port&gt;" ended by CR LF, for
    /// example "3|alpha|4433\r\n". Returns an empty string when there are no clients.
    /// </summary>
    public String ListClients()
    {
        int index;
        DtlsServerSession client;
        EnsureActive();
        String result = ValueUtilities.Empty();
        FClientsLock.Acquire();
        try
        {
            int last = FClients.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    client = FClients.GetObject(index) as DtlsServerSession;
                    result = result + ValueUtilities.LongToString(client.ConnectionId) + "|" + client.Host + "|" + ValueUtilities.IntToString(client.Port) + "\r\n";
                    index++;
                }
                while (index != last);
            }
        }
        finally
        {
            FClientsLock.Release();
        }
        return result;
    }

    /// <summary>
    /// The old pin is disposed and the pending certificates cleared before the lookup. If
    /// FindClient throws, no client stays pinned. The new snapshot is built by the session and
    /// fills pendingCertificates.
    /// </summary>
    public void SetPinnedClient(long connectionId)
    {
        DtlsServerSession client = null;
        EnsureActive();
        Object disposable;
        disposable = pinnedClient;
        ValueUtilities.DisposeAndNull(ref disposable);
        pinnedClient = (ConnectionInfoCore)disposable;
        pendingCertificates.Clear();
        FClientsLock.Acquire();
        try
        {
            client = FindClient(connectionId);
            pinnedClient = client.CreateConnectionInfo(pendingCertificates);
        }
        finally
        {
            FClientsLock.Release();
        }
    }

    /// <summary>
    /// The text is converted with BytesOfString and then follows the same path as SendData.
    /// </summary>
    public void SendText(long connectionId, String text)
    {
        DtlsServerSession client = null;
        EnsureActive();
        byte[] data = SBUtils.__Global.BytesOfString(text);
        client = FindClient(connectionId);
        client.SendData(data);
    }

    public void SendData(long connectionId, byte[] data)
    {
        DtlsServerSession client = null;
        EnsureActive();
        client = FindClient(connectionId);
        client.SendData(data);
    }

    /// <summary>
    /// Gives the bytes to the session's QueueOutgoing rather than its SendData.
    /// </summary>
    public void SendRawData(long connectionId, byte[] data)
    {
        DtlsServerSession client = null;
        EnsureActive();
        client = FindClient(connectionId);
        client.QueueOutgoing(data);
    }

    /// <summary>
    /// A connectionId of 0 or less means the pinned client, and throws if none is pinned. The bytes
    /// are fed to the session's ProcessInput while the client lock is held.
    /// </summary>
    public void SendToClient(long connectionId, byte[] data)
    {
        DtlsServerSession client = null;
        long targetId;
        if (connectionId <= 0)
        {
            if (pinnedClient == null)
            {
                ValueUtilities.ThrowWithCode(0x100003, "This operation requires a client entry to be pinned");
            }
            targetId = pinnedClient.GetId();
        }
        else
        {
            targetId = connectionId;
        }
        FClientsLock.Acquire();
        try
        {
            client = FindClient(targetId);
            client.ProcessInput(data);
        }
        finally
        {
            FClientsLock.Release();
        }
    }

    /// <summary>
    /// The result is the session's KeepAlive answer. An unknown id throws instead of returning
    /// false.
    /// </summary>
    public bool IsClientConnected(long connectionId)
    {
        DtlsServerSession client = null;
        EnsureActive();
        client = FindClient(connectionId);
        bool result = client.KeepAlive();
        return result;
    }

    /// <summary>
    /// Sends the data to every session whose id differs from connectionId. The client lock is held
    /// for the whole loop, so no session is added or removed while the data is being sent.
    /// </summary>
    public void BroadcastDataExcept(long connectionId, byte[] data)
    {
        int index;
        DtlsServerSession client;
        EnsureActive();
        FClientsLock.Acquire();
        try
        {
            int last = FClients.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    client = FClients.GetObject(index) as DtlsServerSession;
                    if (client.ConnectionId != connectionId)
                    {
                        client.SendData(data);
                    }
                    index++;
                }
                while (index != last);
            }
        }
        finally
        {
            FClientsLock.Release();
        }
    }

    /// <summary>
    /// Converts the text once with BytesOfString, then loops exactly as BroadcastDataExcept does.
    /// </summary>
    public void BroadcastTextExcept(long connectionId, String text)
    {
        int index;
        DtlsServerSession client;
        EnsureActive();
        byte[] data = SBUtils.__Global.BytesOfString(text);
        FClientsLock.Acquire();
        try
        {
            int last = FClients.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    client = FClients.GetObject(index) as DtlsServerSession;
                    if (client.ConnectionId != connectionId)
                    {
                        client.SendData(data);
                    }
                    index++;
                }
                while (index != last);
            }
        }
        finally
        {
            FClientsLock.Release();
        }
    }

    /// <summary>
    /// Delegates to the session identified by connectionId. An unknown id throws.
    /// </summary>
    public byte[] ExportKeyingMaterial(long connectionId, String label, byte[] context, int length)
    {
        DtlsServerSession client = null;
        EnsureActive();
        client = FindClient(connectionId);
        byte[] result = client.ExportKeyingMaterial(label, context, length);
        return result;
    }

    /// <summary>
    /// Throws if the server is already active. The objects are built in order: native certificates,
    /// client and deleted lists, the bound socket, the queues with their locks, and only then the
    /// two threads that receive this server. Any failure releases everything built so far and
    /// rethrows, leaving the server inactive.
    /// </summary>
    public void Start()
    {
        if (FSocket != null)
        {
            ValueUtilities.ThrowWithCode(0x100003, "The server is already in active state");
        }
        connectionCounter = 0x0L;
        try
        {
            FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
            // The copy is taken now, so certificates added to localCertificates later do not reach
            // this storage until the next Start.
            StorageCopier.CopyCertificates(localCertificates, (SBCustomCertStorage.TElCustomCertStorage)FNativeServerCertificates, true);
            FClientsLock = new SBThreading.TElCriticalSection();
            FClients = new SBStringList.TElStringList();
            // The case-insensitive, sorted list gives the key matching that IsClientAllowed and
            // GetOrAddClient rely on.
            FClients.CaseSensitive = false;
            FClients.Sorted = true;
            FDeletedClientsLock = new SBThreading.TElCriticalSection();
            FDeletedClients = new SBLists.ArrayList();
            // If binding fails, CreateSocket disposes the socket and the exception reaches the
            // catch below.
            CreateSocket();
            FIncomingQueueLock = new SBThreading.TElCriticalSection();
            incomingQueue = new PacketQueue();
            FOutgoingQueueLock = new SBThreading.TElCriticalSection();
            outgoingQueue = new PacketQueue();
            listener = new SocketIoThread(this, FSocket);
            listener.Signal();
            connectionMonitor = new DispatchThread(this);
            connectionMonitor.Signal();
            if (eventSink != null)
            {
                // The parameter is "<bound address>:<bound port>", read from the socket after
                // binding.
                eventSink.FireNotification("ListeningStarted", FSocket.BoundAddress + ":" + ValueUtilities.IntToString(FSocket.BoundPort));
            }
        }
        catch (Exception)
        {
            ReleaseResources2();
            throw;
        }
    }

    /// <summary>
    /// The endpoint is captured first because ReleaseResources2 disposes the socket. Calling Stop
    /// while inactive throws from EnsureActive before anything is released. ListeningStopped is
    /// raised only after release.
    /// </summary>
    public void Stop()
    {
        String boundEndpoint;
        if (FSocket != null)
        {
            boundEndpoint = FSocket.BoundAddress + ":" + ValueUtilities.IntToString(FSocket.BoundPort);
        }
        else
        {
            boundEndpoint = "";
        }
        EnsureActive();
        ReleaseResources2();
        if (eventSink != null)
        {
            eventSink.FireNotification("ListeningStopped", boundEndpoint);
        }
    }

    public void ReservedHook()
    {
    }

    public bool IsListening()
    {
        // Uses the same socket test as EnsureActive.
        bool result = FSocket != null;
        return result;
    }

    public int GetBoundPort()
    {
        EnsureActive();
        int result = FSocket.BoundPort;
        return result;
    }

    public String GetBoundAddress()
    {
        EnsureActive();
        String result = FSocket.BoundAddress;
        return result;
    }

    public ExternalCryptoSettings GetServerSettings()
    {
        ExternalCryptoSettings result = serverSettings;
        return result;
    }

    public String GetLocalAddress()
    {
        String result = localAddress;
        return result;
    }

    public ConnectionInfoCore GetPinnedClient()
    {
        ConnectionInfoCore result = pinnedClient;
        return result;
    }

    public CertificateList2 GetPendingCertificates()
    {
        CertificateList2 result = pendingCertificates;
        return result;
    }

    public int GetListenPort()
    {
        int result = listenPort;
        return result;
    }

    public int GetPortRangeFrom()
    {
        int result = portRangeFrom;
        return result;
    }

    public int GetPortRangeTo()
    {
        int result = portRangeTo;
        return result;
    }

    public CertificateList2 GetLocalCertificates()
    {
        CertificateList2 result = localCertificates;
        return result;
    }

    public SocketSettingsStore GetNetworkOptions()
    {
        SocketSettingsStore result = networkOptions;
        return result;
    }

    public TlsSettingsData GetProtocolOptions()
    {
        TlsSettingsData result = protocolOptions;
        return result;
    }

    public String GetServerHostName()
    {
        String result = serverHostName;
        return result;
    }

    public void SetLocalAddress(String value)
    {
        localAddress = value;
    }

    /// <summary>
    /// Accepts 0 through 65535 and throws code 0x100004 for anything else. The value is read only
    /// when Start creates the socket.
    /// </summary>
    public void SetListenPort(int value)
    {
        if (value < 0 || value > 0xffff)
        {
            ValueUtilities.ThrowWithCode(0x100004, "Invalid port");
        }
        listenPort = value;
    }

    public void SetPortRangeFrom(int value)
    {
        if (value < 0 || value > 0xffff)
        {
            ValueUtilities.ThrowWithCode(0x100004, "Invalid port");
        }
        portRangeFrom = value;
    }

    public void SetPortRangeTo(int value)
    {
        if (value < 0 || value > 0xffff)
        {
            ValueUtilities.ThrowWithCode(0x100004, "Invalid port");
        }
        portRangeTo = value;
    }

    /// <summary>
    /// Passing the current list does nothing. Passing null disposes the list, and ResetSettings
    /// recreates it later. Otherwise the contents are copied into the existing list, which is
    /// created if needed, so the argument object itself is never stored.
    /// </summary>
    public void SetLocalCertificates(CertificateList2 certificates)
    {
        if ((Object)certificates == (Object)localCertificates)
        {
            return;
        }
        if (certificates == null)
        {
            Object disposable;
            disposable = localCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            localCertificates = (CertificateList2)disposable;
        }
        else
        {
            if (localCertificates == null)
            {
                localCertificates = new CertificateList2();
            }
            localCertificates.CopyFrom((Core.ObjectCollection)certificates);
        }
    }

    public void SetServerHostName(String value)
    {
        serverHostName = value;
    }

    public bool DualStack
    {
        get
        {
            return dualStack;
        }
    }

    public SocketSettingsStore NetworkOptions
    {
        get
        {
            return GetNetworkOptions();
        }
    }

    public TlsSettingsData ProtocolOptions
    {
        get
        {
            return GetProtocolOptions();
        }
    }

    public int ClientAuthMode
    {
        get
        {
            return clientAuthMode;
        }
        set
        {
            clientAuthMode = value;
        }
    }

    public String TlsExtensions
    {
        get
        {
            return tlsExtensions;
        }
    }

    public int SrtpMasterKeyLength
    {
        get
        {
            return srtpMasterKeyLength;
        }
    }

    public int SrtpMasterSaltLength
    {
        get
        {
            return srtpMasterSaltLength;
        }
    }

    /// <summary>
    /// Every GetConfig/SetConfig conversion goes through the descriptor singleton.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter()
    {
        return DtlsServer.DtlsServerDescriptor.Instance18;
    }

    public static void RegisterOptions(ComponentBase.ValueConverter converter)
    {
        ProviderSettings.ProviderFactory.Instance.Open2();
    }

    public static void UnregisterOptions(ComponentBase.ValueConverter converter)
    {
        ProviderSettings.ProviderFactory.Instance.Close2();
    }

    /// <summary>
    /// Allows by default. With a sink attached, the Accept handler can clear accept[0] to reject
    /// this host and port.
    /// </summary>
    internal bool AcceptClient(String host, int port)
    {
        bool[] accept;
        bool result = true;
        if (eventSink == null)
        {
            return result;
        }
        accept = ValueUtilities.PackBool(result);
        eventSink.FireAccept(host, port, accept);
        result = ValueUtilities.UnpackBool(accept);
        return result;
    }

    internal void CloseSocket()
    {
        if (FSocket == null)
        {
            return;
        }
        try
        {
            // Errors from Close are ignored, so the socket is still disposed and FSocket still
            // ends up null.
            FSocket.Close(true);
        }
        catch (Exception)
        {
        }
        Object disposable;
        disposable = FSocket;
        ValueUtilities.DisposeAndNull(ref disposable);
        FSocket = (SBSocket.TElSocket)disposable;
    }

    /// <summary>
    /// For each session it raises Disconnect, clears its slot and disposes it, then empties the
    /// list. Returns at once when FClientsLock is null.
    /// </summary>
    internal void ClearClients()
    {
        int index;
        DtlsServerSession client;
        if (FClientsLock == null)
        {
            return;
        }
        FClientsLock.Acquire();
        try
        {
            int last = FClients.Count - 1;
            index = 0;
            if (index <= last)
            {
                // Same bound handling as in RemoveClient: with 2 clients, index runs 0 and 1.
                last++;
                do
                {
                    client = FClients.GetObject(index) as DtlsServerSession;
                    RaiseDisconnect(client);
                    FClients.SetObject(index, null);
                    Object disposable;
                    disposable = client;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    client = (DtlsServerSession)disposable;
                    index++;
                }
                while (index != last);
            }
            FClients.Clear();
        }
        finally
        {
            FClientsLock.Release();
        }
    }

    /// <summary>
    /// Copies dual-stack mode, local address, port and port range into the listen binding, takes
    /// UseIPv6 from the network options, and then binds.
    /// </summary>
    internal void CreateSocket()
    {
        FSocket = new SBSocket.TElSocket();
        FSocket.SocketType = 1;
        FSocket.ListenBinding.DualStack = DualStack;
        FSocket.ListenBinding.LocalIntfAddress = GetLocalAddress();
        FSocket.ListenBinding.Port = GetListenPort();
        FSocket.ListenBinding.PortRangeFrom = GetPortRangeFrom();
        FSocket.ListenBinding.PortRangeTo = GetPortRangeTo();
        FSocket.UseIPv6 = networkOptions.UseIPv6;
        try
        {
            int errorCode = FSocket.Bind(false);
            // A nonzero result from Bind becomes an exception whose message carries that code.
            if (errorCode != 0)
            {
                ValueUtilities.ThrowFormatted("Socket binding failed with error code {0}", (Object)errorCode);
            }
        }
        catch (Exception ex)
        {
            // On any bind failure the socket is disposed, so FSocket is null again and IsListening
            // stays false. Errors of type SecureBlackboxErrorBase are rethrown unchanged; all
            // others go through StreamUtils.RethrowIfError.
            Object disposable;
            disposable = FSocket;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSocket = (SBSocket.TElSocket)disposable;
            if (ex is SecureBlackboxErrorBase)
            {
                throw;
            }
            StreamUtils.RethrowIfError(ex);
        }
    }

}

} // namespace Core
