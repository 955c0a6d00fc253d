/*
 * Accepts TCP connections on an IPv4 endpoint and stores each accepted socket as an ipw50ce in a
 * fixed table of 1000 slots, where the slot index is the connection id. Host and port must be set
 * before SetListening(true) calls StartListening; once listening, their setters throw. OnAccept
 * runs under the ho lock, places the socket with AddConnection and then starts the next accept.
 * The per-connection accessors look up the slot under the same lock and throw code 127 when the
 * slot is empty. The Fire methods pass events to the owner and do nothing when there is no owner.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class DaemonListener : ipw50al {

    private const int      MaxConnections    = 1000;
    private ipw50b5        owner             = null;
    private Socket         listenSocket      = null;
    private int            localPort         = 0;
    private int            backlog           = 0;
    /// <summary>
    /// Starting point for the next free-slot search; it is updated only after a connection is
    /// accepted.
    /// </summary>
    private int            lastConnectionId  = 0;    // last connection slot used
    internal int           connectionCount   = 0;
    /// <summary>
    /// Fixed size, so no more than MaxConnections connections can be held at once.
    /// </summary>
    internal ipw50ce[]     connections       = new ipw50ce[MaxConnections];
    private ipw50v         localHost         = ipw50v.a("");
    /// <summary>
    /// The buffer, line and data settings are copied into each connection by AddConnection, so
    /// changing them affects only connections accepted later.
    /// </summary>
    private int            inBufferSize      = 2048;
    private int            outBufferSize     = 2048;
    private int            maxLineLength     = 2048;
    private bool           acceptData        = true;
    private bool           singleLineMode    = false;


    internal DaemonListener(object ownerComponent, object parent)
    : base(parent) {
      // Any other object type leaves owner null, and every Fire method then returns without
      // raising an event.
      if (ownerComponent is ipw50b5) {
        this.owner = (ipw50b5) ownerComponent;
      }
    }

    internal Object GetListenSocket() {
      return listenSocket;
    }

    // Listener connection methods

    internal Object GetConnectionHandle(int connectionId) {
      object result;
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        result = connections[connectionId].h();
      }
      return result;
    }

    internal void Disconnect(int connectionId) {
      // Passes false, which is the only value SetConnected accepts.
      SetConnected(connectionId, false);
    }

    internal void Send(int connectionId, byte[] data) {
      Write(connectionId, data);
    }

    internal void SetListening(bool listening) {
      lock(ho) {
      if (listening) {
        // Starting a second listen while one is active is rejected with code 105.
        if (listenSocket != null) {
          throw new ipw50ax(105);
        }
        try {
          StartListening();
        } 
        catch (SocketException e) {
          // Clearing the socket keeps IsListening false after a failed bind or listen, so a later
          // call can try again.
          listenSocket = null;
          // The SocketException error code and message are carried into the ipw50ax.
          throw new ipw50ax(e.ErrorCode, ipw50v.a(e.Message));
        }
      }
      else {
        if (listenSocket != null) {
          try {
            // Shutdown and Close errors are ignored, so stopping always completes.
            listenSocket.Shutdown(SocketShutdown.Both);
          } catch (Exception){}
          try {
            listenSocket.Close();
          } catch (Exception) {}
          // Nulling the field makes any accept callback still pending for the old socket see a
          // mismatch in OnAccept and return.
          listenSocket = null;
        }
      }
      }
    }

    internal int GetConnectionCount() {
      return connectionCount;
    }

    internal int GetBacklog() {
      return backlog;
    }

    internal void SetBacklog(int value) {
      // Negative values are stored as 0.
      backlog =  value > 0 ? value : 0;
    }

    internal void SetLocalHost(ipw50v host) {
      lock(ho) {
        if (listenSocket != null) {
          throw new ipw50ax(107);
        }
        // A null host is stored as ipw50v.a(""), not as null.
        localHost = host == null ? ipw50v.a("") : host;
      }
    }

    internal ipw50v GetLocalHost() {
      lock(ho) {
        if (localHost.d() > 0) {
          return localHost; 
        }    
        // Falls back to the machine's host name when localHost.d() is not positive.
        return ipw50v.a(Dns.GetHostName()); 
      }
    }


    internal bool IsListening() {
      return !(listenSocket == null);
    }
        
    private bool AddConnection(Socket socket) {
      // Searches with wraparound, starting at the last used slot. Example: lastConnectionId 999 is
      // taken, so slot becomes 1000, wraps to 0, and 0 is used if it is free.
      int slot = lastConnectionId;
      while (connections[slot] != null) {
        slot++;
        if (slot == MaxConnections) {
          slot = 0;
        }
        // Coming back to the starting slot means all 1000 slots are taken, and the socket is
        // refused.
        if (slot == lastConnectionId) {
          return false;
        }
      }
      bool accept = true;
      // The owner is asked only after a free slot is found, and it may set accept to false.
      this.FireConnectionRequest(ref accept);
      if (!accept) {
        return false;
      }

      lastConnectionId = slot;
      ipw50ce connection = new ipw50bq(lastConnectionId, socket, this);
      try {
        connection.b(inBufferSize);
        connection.e(outBufferSize);
        connection.c(maxLineLength);
        connection.a(acceptData);
        connection.c(singleLineMode);
        // The connection goes into the table before b(true) is called on it. An ipw50ax thrown
        // during setup is caught, and the method still returns true.
        connections[lastConnectionId] = connection;
        connection.b(true);
      } catch (ipw50ax) {}
      return true;
    }

    internal void SetConnected(int connectionId, bool connected) {
      lock(ho) {
        if (connected) {
          // Only disconnecting is supported; asking to connect throws code 127.
          throw new ipw50ax(127);
      }
        if (connections[connectionId] != null) {
          connections[connectionId].b(connected);
        }
      }
    }

    internal bool IsConnected(int connectionId) {
      bool result;
      lock(ho) {
        // An empty slot reads as not connected instead of throwing.
        result = connections[connectionId] != null && connections[connectionId].m();
      }
      return result;
    }

    internal void SetConnectionOption(int connectionId, bool value) {
      lock(ho) {
      if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        connections[connectionId].d(value);
      }
    }

    internal bool GetConnectionOption(int connectionId) {
      bool result;
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        result = connections[connectionId].c();
      }
      return result;
    }

    internal void Write(int connectionId, byte[] data, int offset, int length) {
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        connections[connectionId].a(data, offset, length);
      }
    }

    internal void Write(int connectionId, byte[] data) {
      // A null array is passed on with length 0.
      this.Write(connectionId, data, 0, data == null ? 0 : data.Length);
    }

    internal int GetBytesPending(int connectionId) {
      int result;
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        result = connections[connectionId].n();
      }
      return result;
    }

    internal void SetConnectionBytes(int connectionId, byte[] data, int offset, int length) {
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        byte[] range = data;
        // A sub-array is copied only when the range is not the whole array. Example: 10 bytes with
        // offset 2 and length 5 become a new 5-byte array holding data[2] through data[6]. A null
        // array is passed on unchanged.
        if (data != null && (offset != 0 || length != data.Length)) {
          range = new byte[length];
          Array.Copy(data, offset, range, 0, length);
        }
        connections[connectionId].b(range);
      }
    }

    internal void SetConnectionBytes(int connectionId, byte[] data) {
      this.SetConnectionBytes(connectionId, data, 0, data == null ? 0 : data.Length);
    }

    internal byte[] GetConnectionBytes(int connectionId) {
      byte[] result;
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        result = connections[connectionId].l();
      }
      return result;
    }

    internal void SetMaxLineLength(int value) {
      if (value <= 0) {       // use default
      }
      else {
        maxLineLength = value;
      }
    }

    internal int GetMaxLineLength() {
      return maxLineLength;
    }

    internal void SetAcceptData(bool value) {
      acceptData = value;
    }

    internal bool GetAcceptData() {
      return acceptData;
    }


    internal void SetSingleLineMode(bool value) {
      singleLineMode = value;
    }

    internal bool GetSingleLineMode() {
      bool result = false;
      
      return result;
    }

    internal void SetInBufferSize(int value) {
      // Values below 2048 are raised to 2048. Example: 512 becomes 2048, while 4096 is kept.
      inBufferSize = value < 2048 ? 2048 : value;
    }

    internal int GetInBufferSize() {
      return inBufferSize;
    }

    internal void SetOutBufferSize(int value) {
      outBufferSize = value < 2048 ? 2048 : value;
    }

    internal int GetOutBufferSize() {
      return outBufferSize;
    }

    internal ipw50v GetRemoteHost(int connectionId) {
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        return ipw50v.a(connections[connectionId].e());
      }
    }

    internal void SetLocalPort(int port) {
      lock(ho) {
        if (listenSocket != null) {
          throw new ipw50ax(107);
        }
        localPort = port;
    }
    }

    internal int GetLocalPort() {
      int result;
      lock(ho) {
        // While listening, the port comes from the bound socket, so a configured port of 0 reports
        // the port the operating system assigned.
        result = listenSocket != null ? ((IPEndPoint)listenSocket.LocalEndPoint).Port : localPort;
      }
      return result;
    }

    internal ipw50v GetConnectionText(int connectionId) {
      lock(ho) {
       if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        return connections[connectionId].p();
      }
    }

    internal int GetRemotePort(int connectionId) {
      lock(ho) {
        if (connections[connectionId] == null) {
          throw new ipw50ax(127);
        }
        return connections[connectionId].v();
      }
    }

    internal void FireConnectionRequest(ref bool accept) {
      if (owner != null) {
        // The ref flag is wrapped in a one-element array so the owner's callback can change it and
        // the result can be copied back.
        bool[] acceptFlag = new bool[1];
        acceptFlag[0] = accept;
        owner.a(acceptFlag);
        accept = acceptFlag[0];
      }
      return;
    }
    internal void FireConnected(int connectionId, ipw50ax error) {
      if (owner != null) {
        if (error != null) {
          owner.a(connectionId, error.b(), error.c());
        }
        else {
          // A null error is reported as code 0 with the message "OK".
          owner.a(connectionId, 0, ipw50v.a("OK"));
        }
      }
    }

    internal void FireDataIn(int connectionId, byte[] data, bool endOfLine) {
      if (owner != null) {
        owner.a(connectionId, data, endOfLine);
      }
    }

    internal void FireDisconnected(int connectionId, ipw50ax error) {
      if (owner != null) {
        if (error != null) {
          owner.b(connectionId, error.b(), error.c());
          }
          else {
          owner.b(connectionId, 0, ipw50v.a("OK"));
        }
      }
    }

    internal void FireReadyToSend(int connectionId) {
      if (owner != null) {
        owner.a(connectionId);
      }
    }

    internal void FireError(int connectionId, ipw50ax error) {
      if (owner != null) {
        if (error != null) {
          // The message is the error text, a space and the connection id.
          owner.a(error.b(), ipw50v.a(ipw50v.a(ipw50v.a(error.c(), ipw50v.a(" "))) + connectionId)); 
        }
        else {
          // With no error, code 0 is reported with "OK" followed by the connection id.
          owner.a(0, ipw50v.a("OK " + connectionId));
        }
      }
    }

    private void StartListening() {
      // Only IPv4 is used, so the first address resolved for localHost must be an IPv4 address for
      // Bind to succeed.
      this.listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      // With no local host set, the socket binds to every interface.
      IPAddress address = IPAddress.Any;
      if (localHost.d() > 0) {
        IPHostEntry hostEntry = Dns.GetHostByName(ipw50v.a(localHost));
        if (hostEntry.AddressList.Length > 0) {
          address = hostEntry.AddressList[0];
        }
      }
      listenSocket.Bind(new IPEndPoint(address, localPort));
      listenSocket.Listen(backlog);
      AsyncCallback callback = new AsyncCallback(this.OnAccept);
      // The socket itself is passed as the async state so OnAccept can tell whether this callback
      // belongs to the current listen.
      listenSocket.BeginAccept(callback, listenSocket);
    }
    
    private void OnAccept(IAsyncResult result) {
      if (result.AsyncState != listenSocket) {// no longer listening. bail
        return;
      }
      Socket socket = null;
      try {
        // A failed EndAccept leaves socket null; only the next accept is started.
        socket = listenSocket.EndAccept(result);
      } catch {
      }
      lock(ho) {
        if (socket != null) {
          if (!AddConnection(socket)) {
            // discard the connection and wait until next attempt
            try {
              socket.Close();
            } catch {}
            ipw50b.b(ho);
          }
        }
        // The next accept is started only while this same socket is still listening. On success
        // the loop breaks; on failure it calls ipw50b.b(ho) and tries again.
        while (result.AsyncState == listenSocket && IsListening()) {
          // listen for new connect again
          try {
            AsyncCallback callback = new AsyncCallback(this.OnAccept);
            listenSocket.BeginAccept(callback, listenSocket);
            break;
          } catch {
            ipw50b.b(ho);
          }
        }
      }
    }
  }
}
