/*
 * Moves message bytes through a pair of endpoints that share a local port: a server hqV that
 * accepts connections and a client hqB that dials out. It also rebuilds whole messages from the
 * bytes that arrive. Activation through n starts the server from the owner's settings. x then
 * sends on an accepted connection that matches the owner's remote host and port, or else points
 * the client there. Both endpoints call back into the public handler methods, which pass incoming
 * bytes through To and relay connection, SSL and error notices to the hxi sink.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace ipw240p {
  sealed class hqM {

    private hqx owner = null;
    private hqV server = null;
    private hqB client = null;
    private bool active = false;
    /// <summary>
    /// Holds partial incoming data per key "id:port", as To builds it, between callbacks until a
    /// whole message is parsed. n empties it on every activation change.
    /// </summary>
    private Hashtable buffers = new Hashtable();
    /// <summary>
    /// Null when the constructor's first argument is not an hxi; each Fire* wrapper below then does
    /// nothing.
    /// </summary>
    private hxi events = null;
    /// <summary>
    /// Reused by s for every outgoing message and cleared before each one is built.
    /// </summary>
    private huT sendBuffer = new huT();
    
    public hqM(object pobj, object trafficMonitor, hqx tfl) {
      owner = tfl;
      if (pobj is hxi) {
    	  events = (hxi)pobj;
      }

      // Both endpoints get this instance for both callback arguments, so their events come back
      // into the handler methods below.
      client = new hqB(this, trafficMonitor, this);
      server = new hqV(this, trafficMonitor, this);
      hyf.g<string>(server.q("ShareLocalPort=true"));
      hyf.g<string>(server.q("UseBackgroundThread=true"));
      hyf.g<string>(client.q("ShareLocalPort=true"));
    }

    public void O(bool P) {
      client.P(P);
      server.P(P);
    }
    public bool c() {
      return client.fT();
    }
    /// <summary>
    /// Applied to client and server together so they stay in step. It is a no-op when the value is
    /// unchanged, but a change while active throws error 104.
    /// </summary>
    public void H(bool Q) {
      if (c() == Q) return;
      if (r()) {
        throw new hua(104, "Control is already Active.");
      }
      client.qA(Q);
      server.qA(Q);
    }

    public re k() {
      return server.fG();
    }
    public void E(re M) {
      client.iT(M);
      server.iT(M);
    }
    public re n() {
      return server.fz();
    }
    public bool w() {
      return server.JL();
    }
    public void B(bool X) {
      server.Xm(X);
    }
    public re E() {
      return client.fm();
    }
    public void U(re M) {
      client.ik(M);
    }

    public bool r() {
      return active;
    }

    public async Task n(bool pbActive) {
      if (r() && pbActive) {
        throw new hua(104, "Control is already Active.");
      }
      if (pbActive) {
        server.XP(owner.qx());
        server.Xb(owner.qB());
        await server.CN(true);
        // A zero from owner.qB() is replaced by the value the started server reports through Jm.
        if (owner.qB() == 0) {
          owner.qi(server.Jm());
        }
        if (huu.oS(owner.qx())) {
          owner.A(server.JW());
        }
      } else {
        // Deactivation stops the server first and then disconnects the client through M.
        await server.CN(false);
        await M(false);
      }

      active = pbActive;
      // Clearing drops any half-received message so its bytes cannot prefix data from a later
      // session.
      buffers.Clear();
    }

    /// <summary>
    /// Modes 1 to 4 append a terminator after the payload: an hZ constant, or one zero byte for
    /// mode 4. Any other mode, including zero and negatives, prefixes the decimal length and a
    /// space, so a 5-byte payload goes out as "5 " followed by the payload. These are the two forms
    /// To accepts.
    /// </summary>
    public async Task s(byte[] pR, int pFramingMode) {
      if (pR.Length == 0)
        return;
      if (pFramingMode > 0 && pFramingMode <= 4) {
        sendBuffer.D();
        sendBuffer.k(pR);
        if (pFramingMode == 1) sendBuffer.k(hZ.bmg);
        else if (pFramingMode == 2) sendBuffer.k(hZ.X);
        else if (pFramingMode == 3) sendBuffer.k(hZ.J);
        else if (pFramingMode == 4) sendBuffer.k(new byte[1]);
      } else {
        sendBuffer.D();
        sendBuffer.k(huu.AR(pR.Length.ToString() + " "));
        sendBuffer.k(pR);
      }
      await x(sendBuffer.x(), sendBuffer.k());
    }

    public async Task x(byte[] pData, int pLength) {
      if (pData == null || pLength == 0)
        return;
      // Accepted connections take priority. The first one whose hK() and hS() match the owner's
      // remote port and host carries the data, and the client is left untouched.
      string remoteHost = owner.qN();
      int remotePort = owner.qi();
      System.Collections.Concurrent.ConcurrentDictionary<object, object> connections = 
    		  server.Rl();
      foreach (object key in connections.Keys) {
        Vf connection = (Vf)connections[key];
        if (connection != null && connection.hK() == remotePort && connection.hS().Equals(remoteHost)) {
          await connection.P(pData, 0, pLength);
          return;
        }
      }
      
      // Otherwise the client is used. It reconnects only when its current target differs, and an
      // unconnected client first gets the same owner settings the server gets in n.
      if (client.JS()) {
        if (!client.hS().Equals(remoteHost) || client.hK() != remotePort) {
          await M(false);
            
          client.Xe(remoteHost);
          client.iU(remotePort);
          await M(true);
        }
      } else {
        client.XP(owner.qx());
        client.Xb(owner.qB());
        client.Xe(remoteHost);
        client.iU(remotePort);
        await M(true);
      }

      await client.P(pData, 0, pLength);
    }

    /// <summary>
    /// With UseIPv6 the setting also reaches the server unless pConfig.y() is true. Every other
    /// setting goes to the client alone, and the client's reply is returned.
    /// </summary>
    public async Task<string> y(hus pConfig) {
      if (pConfig.l("UseIPv6")) {
        if (pConfig.y()) {
          return await client.q(pConfig);
        } else {
          await server.q(pConfig);
          return await client.q(pConfig);
        }
      } else {
        return await client.q(pConfig);
      }
    }

    public async Task x(int pnPort) {
      await client.TG(pnPort);
    }

    /// <summary>
    /// Connects (true) or disconnects (false) the client with To set to 60 for the call, then
    /// restores the owner's XG value.
    /// </summary>
    private async Task M(bool pIsClient) {
      client.To(60);
      await client.Xd(pIsClient);
      client.To(owner.XG());
    }

    /// <summary>
    /// Appends the chunk to the buffer for this key and hands each complete message to owner.W. A
    /// message starting with 1 to 9 is length-prefixed: for "11 hello world", count is 11, pos is 3
    /// after the space, and the next 11 bytes are delivered. If only "11 hello" has arrived, 5 is
    /// less than 11 and parsing waits. Any other start is a line ended by LF, CR or NUL.
    /// </summary>
    private async Task To(byte[] pLogData, string pConnectionId, int pLocalPort) {
      string bufferKey = pConnectionId + ":" + pLocalPort.ToString();
      huT buffer = null;
      if (!buffers.ContainsKey(bufferKey)) {
        buffer = new huT();
        buffers[bufferKey] = buffer;
      } else {
        buffer = (huT)buffers[bufferKey];
      }
      
      buffer.k(pLogData);
      byte[] data = buffer.x();
      int length = buffer.k();
      int start = 0;
      while (start < length) {
        if (data[start] >= '1' && data[start] <= '9') {  // message starts with its length
          int count = 0;
          int pos;
          for (pos = start; pos < length && data[pos] >= '0' && data[pos] <= '9'; pos++) {
            int digit = data[pos] - '0';
            // Checked before multiplying so a long run of digits cannot overflow count. On failure
            // the error is reported, buffer.l() is called and nothing more is parsed in this call.
            if (count > (int.MaxValue - digit) / 10) {
              r(-1, "Received invalid log message '" + huu.pp(data, 0, length) + "', ignore it.");
              buffer.l();
              return;
            }
            count = count * 10 + digit;
          }
          
          // The digits must be followed by a space, so a delimited line that begins with a nonzero
          // digit, such as "5abc", is rejected here. Digits that reach the end of the data wait
          // for a later chunk.
          if (pos < length) {
            if (data[pos] != ' ') {
              r(-1, "Received invalid log message '" + huu.pp(data, 0, length) + "', ignore it.");
              buffer.l();
              return;
            }
            pos++;
          }

          if (pos >= length || (length - pos) < count) {  // message not complete yet
            break;
          }

          await owner.W(huu.c(data, pos, count), pConnectionId, pLocalPort);
          start = pos + count;
        } else {
          int end = 0;
          for (end = start; end < length && data[end] != 10 && data[end] != 13 && data[end] != 0; end++)
            ;
          // An empty line (a terminator at start) is not delivered; its terminator is skipped
          // and parsing continues with the next byte.
          if (end < length && end - start > 0) {
            await owner.W(huu.c(data, start, end - start), pConnectionId, pLocalPort);
            
            // A CR that ends the data leaves its LF for the next chunk, where the LF counts as an
            // empty line and is skipped.
            if (data[end] == '\r' && end + 1 < length && data[end + 1] == '\n') {
              end++;
            }
            
            start = end + 1;
          } else if (end < length) {
            start = end + 1;
          } else {
            break;
          }
        }
      }
      
      // Only the consumed range 0..start goes to ha, so an incomplete tail stays buffered for the
      // next chunk on the same key.
      if (start > 0) 
        buffer.ha(0, start);
    }

    /// <summary>
    /// The handlers from here to O are the endpoints' callbacks. Ta, Tz, s(object, ...) and O look
    /// up the Vf by id or sender and skip the event when none is found.
    /// </summary>
    public void Ta(string pConnectionId, int pCommand, string pMessage) {
      Vf connection = server.dd(pConnectionId);
      if (connection != null) {
        c(connection.hY(), connection.hK(), pCommand, pMessage);
      }
    }

    public void TR(string pConnectionId, int pStatusCode, bool[] pCancel) {

    }

    public async Task TN(string pConnectionId, byte[] pData, bool pEOR) {
      Vf connection = server.dd(pConnectionId);
      // Buffered under the connection's hS() and hK() values, the same pair that x matches
      // against.
      await To(pData, connection.hS(), connection.hK());
    }

    public void Tz(string pConnectionId, int pStatusCode, string pDescription) {
      Vf connection = server.dd(pConnectionId);
      if (connection != null) {
        p(connection.hY(), connection.hK(), pStatusCode, pDescription);
      }
    }

    public void Xu(string pConnectionId, int pErrorCode, string pDescription) {
      // Prefixes the connection id so errors from different accepted connections can be told
      // apart.
      r(pErrorCode, "Connection[" + pConnectionId + "]: " + pDescription);
    }

    public void s(string pConnectionId) {

    }

    public void B(int pStatusCode, string pDescription) {
      c(client.hY(), client.hK(), pStatusCode, pDescription);
    }

    public void XT(string pHost, int pPort, string pMessage) {
      XX(pHost, pPort, pMessage);
    }

    public async Task D(byte[] pData, bool pEOR) {
      // Client data goes through the same To, keyed by the client's hS() and hK(). An accepted
      // connection reporting the same pair therefore shares its buffer.
      await To(pData, client.hS(), client.hK());
    }

    public void H(int pStatusCode, string pDescription) {
      p(client.hY(), client.hK(), pStatusCode, pDescription);
    }

    public void p(int pStatusCode, string pDescription) {
      r(pStatusCode, pDescription);
    }

    public void s() {

    }

    public void r(string pLogLine) {
      XJ(client.hY(), client.hK(), pLogLine);
    }

    public void b(object pSender, string pResource, string pDescription, int[] pAllowedOps, string[] pAcceptableTransferModes, string[] pAuthentication, string[] pEncryption) {

    }

    public void g(byte[] pAuthParams, string pAllowedTypes, string pCertStore, string pCertSubject, bool[] pAccept) {
      I(client.hS(), client.hK(), pAuthParams, pAllowedTypes, pCertStore, pCertSubject, pAccept);
    }

    public void s(object pSender, byte[] pAuthParams, string pAllowedTypes, string pCertStore, string pCertSubject, bool[] pAccept) {
      Vf connection = server.dd(pSender);
      if (connection != null) {
        h(connection.hY(), connection.hK(), pAuthParams, pAllowedTypes, pCertStore, pCertSubject, pAccept);
      }
    }

    public void O(object pSender, string pLogData) {
      Vf connection = server.dd(pSender);
      if (connection != null) {
        XJ(connection.hY(), connection.hK(), pLogData);
      }
    }
    
    public void c(string pHost, int pPort, int pStatusCode, string pDescription) {
      if (events != null) {
        events.FireConnected(pHost, pPort, pStatusCode, pDescription);
      }
    }

    public void p(string pHost, int pPort, int pStatusCode, string pDescription) {
      if (events != null) {
        events.FireDisconnected(pHost, pPort, pStatusCode, pDescription);
      }
    }

    public void XX(string pHost, int pPort, string pMessage) {
      if (events != null) {
        events.FireConnectionStatus(pHost, pPort, pMessage);
      }
    }

    public void h(string pHost, int pPort, byte[] pAuthParams, string pAllowedTypes, string pCertStore, string pCertSubject, bool[] pAccept) {
      if (events != null) {
        events.FireSSLClientAuthentication(pHost, pPort, pAuthParams, pAllowedTypes, pCertStore, pCertSubject, pAccept);
      }
    }

    public void I(string pHost, int pPort, byte[] pAuthParams, string pAllowedTypes, string pCertStore, string pCertSubject, bool[] pAccept) {
      if (events != null) {
        events.FireSSLServerAuthentication(pHost, pPort, pAuthParams, pAllowedTypes, pCertStore, pCertSubject, pAccept);
      }
    }

    public void XJ(string pHost, int pPort, string pMessage) {
      if (events != null) {
        events.FireSSLStatus(pHost, pPort, pMessage);
      }
    }

    public void r(int pErrorCode, string pDescription) {
      if (events != null) {
        events.FireError(pErrorCode, pDescription);
      }
    }
  }
}
