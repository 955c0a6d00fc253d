/*
 * Connections are kept in table O, keyed by "host:port". A new connection is created only after a
 * size check and an accept callback. Incoming datagrams and per-connection async calls are routed
 * to the matching ddu. Event methods forward their arguments to V when it is non-null. The classes
 * dee and deu pass their events on to f and R, and call EB from Nj, discarding any dxQ. The class
 * der supplies collection factories and field accessors, forwards list events to f, and handles
 * two named properties before deferring to base.H.
 */
using ixdeZo;

using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Threading.Tasks;

namespace ixdeZo {
  /// <summary>
  /// Acts as the dispatcher for many connections: lookups go through i, creation goes through
  /// CreateConnection, and each inbound datagram enters through Q.
  /// </summary>
  internal sealed class dMy : Bu, dHH {
    #region Events
    #pragma warning disable CS0067

    /// <summary>
    /// The new ddu is built with a null first argument, bgm, this dispatcher and the id. It is then
    /// passed with O and the id to MM.g inside a lock on bgm, so this step is serialized with any
    /// other code that locks bgm.
    /// </summary>
    private ddu CreateConnection(string connectionId) {
      var conn = new ddu(null, bgm, this, connectionId);

      lock (bgm) {
        MM.g(O, connectionId, conn);
        LogDebug("New connection is created: " + connectionId);
      }
      return conn;
    }

    #pragma warning restore CS0067
    #endregion

    #region Constructor
    
    #endregion
    #region Utilities
    
    /// <summary>
    /// Messages reach Z at level 3 only when jr() returns 3 or more. Otherwise the method returns
    /// before the string is passed on. Z gets an empty connection id and the tag "DEBUG".
    /// </summary>
    private void LogDebug(String message) {
      if (this.jr() < 3)
        return;
      this.Z("", 3, message, "DEBUG");
    }
      
    /// <summary>
    /// Same gate as LogDebug at level 2. For example, when jr() returns 2, verbose messages are
    /// sent and debug messages are dropped.
    /// </summary>
    private void LogVerbose(String message) {
      if (this.jr() < 2)
        return;
      this.Z("", 2, message, "VERB");
    }

    /// <summary>
    /// This and the forwarding methods below it pass their arguments unchanged to V. When V is null
    /// the event is dropped silently.
    /// </summary>
    public void jS(string ConnectionId, int Direction, string Message) {
      if (V != null) V.jS(ConnectionId, Direction, Message);
    }

    /// <summary>
    /// Accept is a one-element array that V.L may change. Q reads Accept[0] after this call returns
    /// to decide whether to keep the connection.
    /// </summary>
    public void L(string ConnectionId, string RemoteHost, int RemotePort, bool[] Accept) {
      if (V != null) V.L(ConnectionId, RemoteHost, RemotePort, Accept);
    }

    public void jO(string ConnectionId, int Direction, string Message) {
      if (V != null) V.jO(ConnectionId, Direction, Message);
    }

    public void jx(string ConnectionId, int Direction, string Message) {
      if (V != null) V.jx(ConnectionId, Direction, Message);
    }

    public void Z(string ConnectionId, int EventType, string Message, string EventTagName) {
      if (V != null) V.Z(ConnectionId, EventType, Message, EventTagName);
    }

    public void jL(string ConnectionId, long Status) {
      if (V != null) V.jL(ConnectionId, Status);
    }

    public void jZ(string ConnectionId, long Status) {
      if (V != null) V.jZ(ConnectionId, Status);
    }

    public void a(string ConnectionId, long Offset, byte[] Data, int DataOffset, int DataLength) {
      if (V != null) V.a(ConnectionId, Offset, Data, DataOffset, DataLength);
    }
    
    public void MU(string ConnectionId, long Status) {
      if (V != null) V.MU(ConnectionId, Status);
    }

    public void Mj(string ConnectionId, string Message) {
      if (V != null) V.Mj(ConnectionId, Message);
    }

    public void D(string ConnectionId, byte[] CryptoData, string CryptoDataType, string ProtectionType, string RemoteHost, bool[] Accept) {
      if (V != null) V.D(ConnectionId, CryptoData, CryptoDataType, ProtectionType, RemoteHost, Accept);
    }

    #endregion

    #region Async
    public override async System.Threading.Tasks.Task r() {
    }

    internal override async System.Threading.Tasks.Task jr(int PacketLoss) {
      await base.jr(PacketLoss);
    }

    /// <summary>
    /// jcf is set to true only after f(true) completes. If f throws, jcf keeps its previous value.
    /// </summary>
    public async System.Threading.Tasks.Task s() {
      await f(true);
      jcf = true;
    }

    /// <summary>
    /// Mirrors s: jcf becomes false only once f(false) has finished without throwing.
    /// </summary>
    public async System.Threading.Tasks.Task R() {
      await f(false);
      jcf = false;
    }

    /// <summary>
    /// This and the next three methods resolve the id through i first. An unknown id raises dxQ
    /// 1008 before anything is called on a connection.
    /// </summary>
    public async System.Threading.Tasks.Task g(string ConnectionId) {
      await i(ConnectionId).Mf();
    }

    public async System.Threading.Tasks.Task h(string ConnectionId) {
      await i(ConnectionId).s();
    }

    public async System.Threading.Tasks.Task i(string ConnectionId, long Length, long Timeout) {
      await i(ConnectionId).X(Length, Timeout);
    }

    public async System.Threading.Tasks.Task k(string ConnectionId, long Offset, byte[] Data, int DataOffset, int DataLength) {
      await i(ConnectionId).n(Offset, Data, DataOffset, DataLength);
    }

    #endregion

    #region Methods

    public override async System.Threading.Tasks.Task Q(byte[] DatagramData, string RemoteHost, int RemotePort) {
      var connectionId = RemoteHost + ":" + RemotePort;
      ddu connBase;
      bool[] Accept = null;
      if (O.ContainsKey(connectionId)) {
        connBase = i(connectionId);
      }
      else {
        // Only first contact is size-checked. A 1199-byte datagram from an unknown peer raises
        // error 1009 and is dropped, while a 1200-byte one goes on to the accept callback.
        if (DatagramData.Length < 1200) {
          //ignore non-quic initial packet
          FireError(1009, "Ignore the QUIC initial packets that length < " + 1200);
          return;
        }
        // The default is true, so a handler that leaves the array untouched accepts the
        // connection.
        Accept = new bool[]{true};//default to accept mode
        L(connectionId, RemoteHost, RemotePort, Accept);
        // After a rejection no connection is created, so the next datagram from the same peer
        // passes through the size check and the callback again.
        if (!Accept[0]) {
          LogVerbose("Incoming connection is rejected by the user: " + RemoteHost + ":" + RemotePort);
          return;
        }
        connBase = CreateConnection(connectionId);
      }
      // The datagram is handled by the ddu found or created above, and it receives the same host
      // and port.
      await connBase.Q(DatagramData, RemoteHost, RemotePort);
    }
    
    #endregion
    
    #region InternalMethods

    /// <summary>
    /// MM.E returning null becomes dxQ 1008, so callers never receive a null connection.
    /// </summary>
    protected internal ddu i(string connectionId) {
        object conn = MM.E(O, connectionId);
        if (conn == null)
            throw new dxQ(1008, "Invalid connectionID.");
        return (ddu)conn;
    }

    /// <summary>
    /// The host and port are set on t before the data call is awaited, so they are in place when
    /// t.jO runs.
    /// </summary>
    public async System.Threading.Tasks.Task F(byte[] DatagramData, string RemoteHost, int RemotePort) {
      t.I(RemoteHost);
      t.tm(RemotePort);
      await t.jO(DatagramData);
    }
    #endregion

  }
  /// <summary>
  /// Passes its events to methods on f under different names. A null f drops them.
  /// </summary>
  internal sealed class dee : ee {
    #region Events
    #pragma warning disable CS0067

    #pragma warning restore CS0067
    #endregion

    #region Constructor
      
    #endregion
    #region Utilities
    
    /// <summary>
    /// Calls EB(512) and swallows any dxQ, so a failure there never reaches whoever awaits Nj.
    /// </summary>
    private void Validate() {
      try { EB(512); } catch (dxQ) {}
    }
      
    #endregion
    #region FireEvents
    public override async System.Threading.Tasks.Task Nj() {
      this.Validate();
    }
    public override async System.Threading.Tasks.Task G(int TimeLeft, string Message) {
      if (f != null) f.O(TimeLeft, Message);
    }
    public override void W(string ConnectionId, int EventType, string Message, string EventTagName) {
      // EventTagName is not passed on; only the id, type and message reach f.U.
      if (f!=null) f.U(ConnectionId, EventType, Message);
    }
    /// <summary>
    /// After the handler runs, bml is reset to an empty string. This happens whether or not f is
    /// set.
    /// </summary>
    public override async System.Threading.Tasks.Task a(int DataLength, string Properties) {
      if (f != null) f.k(DataLength, Properties);
      bml = "";
    }
    public override void D(byte[] RelayData, bool PDU) {
      if (f!=null) f.V(RelayData, PDU);
    }
    /// <summary>
    /// The handler sees the relay data before base.Q processes it.
    /// </summary>
    public override void Q(byte[] RelayData, bool PDU) {
      if (f!=null) f.e(RelayData, PDU);
      base.Q(RelayData, PDU);
    }
    public override void FireError(int ErrorCode, string Description) {
      if (f!=null) f.B(ErrorCode, Description);
    }
    #endregion
    #region Async


    #region Methods
    #endregion

    #endregion
  }
  /// <summary>
  /// Same shape as dee, but it forwards to R and calls EB with 514. Unlike dee, its a method leaves
  /// bml untouched.
  /// </summary>
  internal sealed class deu : ee {
    #region Events
    #pragma warning disable CS0067

    #pragma warning restore CS0067
    #endregion

    #region Constructor
      
    #endregion
    #region Utilities
    
    private void Validate() {
      try { EB(514); } catch (dxQ) {}
    }
      
    #endregion
    #region FireEvents
    public override async System.Threading.Tasks.Task Nj() {
      this.Validate();
    }
    public override async System.Threading.Tasks.Task G(int TimeLeft, string Message) {
      if (R != null) R.g(TimeLeft, Message);
    }
    public override void W(string ConnectionId, int EventType, string Message, string EventTagName) {
      // As in dee, EventTagName is dropped before the event reaches R.h.
      if (R!=null) R.h(ConnectionId, EventType, Message);
    }
    public override async System.Threading.Tasks.Task a(int DataLength, string Properties) {
      if (R != null) R.h(DataLength, Properties);
    }
    public override void D(byte[] RelayData, bool PDU) {
      if (R!=null) R.D(RelayData, PDU);
    }
    /// <summary>
    /// R.i runs before base.Q, which matches the order used in dee.
    /// </summary>
    public override void Q(byte[] RelayData, bool PDU) {
      if (R!=null) R.i(RelayData, PDU);
      base.Q(RelayData, PDU);
    }
    public override void FireError(int ErrorCode, string Description) {
      if (R!=null) R.C(ErrorCode, Description);
    }
    #endregion
    #region Async
    

    #region Methods
    #endregion

    #endregion
  }
  /// <summary>
  /// pC, pT and pW return a new instance on every call, while pS, pO and px return the existing
  /// fields t, n and G.
  /// </summary>
  internal sealed class der : dey<dex, dez, dVJ> {
    #region Collections
    #region http
    protected internal override dex pC() {
      return new dex();
    }
    #endregion

    #region httpheader
    protected internal override dez pT() {
      return new dez();
    }
    #endregion

    #region object_list
    protected internal override dVJ pW() {
      return new dVJ();
    }
    #endregion

    #region Remaining_properties
    protected internal override dSJ pS() {
      return t;
    }
    protected internal override dSJ pO() {
      return n;
    }
    protected internal override dSJ px() {
      return G;
    }
    #endregion

    #endregion

    #region Events
    #pragma warning disable CS0067

    #pragma warning restore CS0067
    #endregion

    #region Constructor
    #endregion

    #region Utilities
    #endregion

    #region FireEvents

    public override void jU(string ProjectId, string NextPageToken, string BucketName, string TimeCreated) {

      if (f!=null) f.FireBucketList(ProjectId, NextPageToken, BucketName, TimeCreated);
    }
    /// <summary>
    /// LastFragment is a writable array, so f's handler can change its element for the caller after
    /// the event fires.
    /// </summary>
    public override void jr(int Length, int BytesWritten, bool[] LastFragment) {

      if (f!=null) f.FireFragmentComplete(Length, BytesWritten, LastFragment);
    }
    public override void MN(string VersioningKey, string MetadataChangeKey) {

      if (f!=null) f.FireMetadataList(VersioningKey, MetadataChangeKey);
    }

    public override void U(string NextPageToken, string Prefix, string Name, long Size, string TimeCreated, string Updated, string StorageClass, string Key, string ContentType, bool IsPrefix, bool IsCompose) {

      if (f!=null) f.FireObjectList(NextPageToken, Prefix, Name, Size, TimeCreated, Updated, StorageClass, Key, ContentType, IsPrefix, IsCompose);
    }
    public override void B(int PartNumber, string StartTime, string EndTime, long Size, string Integrity, string ResultBucket, string ResultObject) {

      if (f!=null) f.FirePartList(PartNumber, StartTime, EndTime, Size, Integrity, ResultBucket, ResultObject);
    }

    public override void My(string NextPageToken, string Value) {

      if (f!=null) f.FirePrefixList(NextPageToken, Value);
    }

    #endregion

    #region Async
    
    /// <summary>
    /// Two property names are handled here. When propVal.Dj() is true, the value from QJ or Bx is
    /// returned. Otherwise propVal.DN() is passed to LK or Ba, and an empty string is returned.
    /// Every other name is delegated to base.H.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> H(dxV propVal) {
      string retVal;

      if (propVal.u("GoogleProjectId")) {
        if (propVal.Dj()) {
          retVal = QJ();
          return retVal;
        }
        LK(propVal.DN());
      }
      else if (propVal.u("OAuthAuthorization")) {
        if (propVal.Dj()) {
          retVal = Bx();
          return retVal;
        }
        Ba(propVal.DN());
      }
      else {
        retVal = await base.H(propVal);
        return retVal;
      }
      retVal = "";
      return retVal;
    }

    #region Methods
    #endregion

    #endregion
  }
}
