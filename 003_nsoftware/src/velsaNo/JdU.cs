using System;

namespace velsaNo {
  // WebSocket server component.
  public class JdU : oP {

    private void ResetProperties() {
    }

    // Fires the KeepAliveResponse event.
    protected void K(object sender, long connectionId) {
      // The owner is stored as the base type, so the cast to IWebSocketServerEvents is needed to reach the
      // WebSocket-specific event methods.
      if (fbs != null) ((IWebSocketServerEvents) fbs).FireKeepAliveResponse(connectionId);
    }

    // Fires the TextData event.
    protected void U(object sender, long connectionId, string text, bool isLast) {
      if (fbs != null) ((IWebSocketServerEvents) fbs).FireTextData(connectionId, text, isLast);
    }

    // Fires the BinaryData event.
    protected void X(object sender, long connectionId, byte[] data, bool isLast) {
      if (fbs != null) ((IWebSocketServerEvents) fbs).FireBinaryData(connectionId, data, isLast);
    }
    
    // Fires the WebSocketConnect event.
    protected void L(object sender, long connectionId, SBWebSocketServer.TElWebSocketServer server) {
      if (fbs != null) {
        // The notification is sent before the typed event, so a handler of the typed event already
        // sees the Open notification as delivered.
        fbs.FireNotification("Open", "ConnectionId=" + aT.qj(connectionId) + ";QueryString=" + server.PeerQueryString + ";Key=" + server.PeerKeyStr + ";SubProtocol=" + server.PeerSubProtocolStr + ";Extensions=" + server.PeerExtensionsStr);
        ((IWebSocketServerEvents) fbs).FireWebSocketConnect(connectionId, server.PeerQueryString, server.PeerKeyStr, server.PeerSubProtocolStr, server.PeerExtensionsStr);
      }
    }
    
    // Fires the WebSocketDisconnect event.
    protected void W(object sender, long connectionId, bool closedByPeer, int code) {
      if (fbs != null) {
        // The close notification carries only the connection id. The closedByPeer flag and close
        // code are not passed on to either event.
        fbs.FireNotification("Close", "ConnectionId=" + aT.qj(connectionId));
        ((IWebSocketServerEvents) fbs).FireWebSocketDisconnect(connectionId);
      }
    }
    
    protected override SBSSLServer.TElSimpleSSLServer kA() {
      SBSSLServer.TElSimpleSSLServer server = base.kA();
      // WebSocket upgrades are enabled on the server's eri instance after the base setup runs, so
      // the base cannot reset this flag.
      eri.AllowWebSockets = true;
      return server;
    }

    protected override void Em(object owner, object context) {
      // The owner is only stored when it is an IWebSocketServerEvents. Any other owner leaves fbs unset, and every
      // Fire call below is then skipped.
      if (owner is IWebSocketServerEvents) fbs = (IWebSocketServerEvents) owner;
    }

    /// <summary>
    /// Unlike the REST server, this does not call base.kV(). The handlers wired here are the only
    /// ones attached.
    /// </summary>
    protected override void kV() {
      eri.OnWebSocketOpenConnection += L;
      eri.OnWebSocketCloseConnection += W;
      eri.OnWebSocketPong += K;
      eri.OnWebSocketTextData += U;
      eri.OnWebSocketBinaryData += X;
      eri.OnAuthAttempt += E;
      eri.OnRequest += C;
    }

    // Used internally.
    protected override void E(object sender, long connectionId, string method, string uri, string authMethod, string userName, string password, ref bool allow) {
      // The ref flag is wrapped in a one-element array so the event handler can change it. The
      // handler's value is copied back afterwards.
      bool[] allowed = aT.qg(allow);

      if (fbs != null) ((IWebSocketServerEvents) fbs).FireAuthAttempt(connectionId, method, uri, authMethod, userName, password, allowed);
      
      allow = aT.qm(allowed);
    }
    
    protected override void C(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled) {
      bool[] isHandled = aT.qg(handled);
      
      // With no owner attached, nothing sets handled, so the incoming value is returned unchanged.
      if (fbs != null)
        if (request.Method == 0) ((IWebSocketServerEvents) fbs).FireGetRequest(connectionId, request.URL, isHandled);
        else {
          // Any other method is answered with 405 Method Not Allowed and marked handled, so no
          // other handler processes it.
          response.StatusCode = 405;
          isHandled = aT.qg(true);
        }
      
      handled = aT.qm(isHandled);
    }

    /// <summary>
    /// The base lookup's result is returned as is.
    /// </summary>
    protected override string EQ(string name) {
      string result = base.EQ(name);

      return result;
    }

    protected override void S(string name, string value) => base.S(name, value);

    protected override void xN() {
      base.xN();
      ResetProperties();
    }
  
    public JdU(object owner, object context) : base(owner, context) {
      this.ResetProperties();
    }

    public override void xC() => base.xC();

    // Used internally.
    public override void kC() {
      // Start notification hook, raised before the base starts the server.
      U(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", fbq);

      base.kC();
    }

    // Used internally.
    public override void ky() {
      // Stop notification hook, raised before the base stops the server.
      U(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", fbq);
      
      base.ky();
    }

    // Sends a text message over the WebSocket connection.
    public override void Ep(long connectionId, string data) {
      // This check runs before any send, and its failure is not caught by the try block below.
      xZ();
      try {
        eri.SendWSText(connectionId, data);
      } catch (Exception x) {
        zq.Ep(x, "Failed to send data");
      }
    }
    
    // Sends binary data over the WebSocket connection.
    public override void EW(long connectionId, byte[] data) {
      xZ();
      try {
        eri.SendWSData(connectionId, data);
      } catch (Exception x) {
        zq.Ep(x, "Failed to send data");
      }
    }
  
    // Sends a ping request to the given peer.
    public override bool xZ(long connectionId) {
      xZ();
      bool result;
      try {
        eri.SendWSPing(connectionId);
        result = true;
      } catch (Exception x) {
        // Ping failures are reported to zq.Ep and also make the method return false.
        result = false;
        zq.Ep(x, "Failed to send data");
      }
      return result;
    }
  
    public override aN.sd xT() => sP.U;
  
    public new class sP : oP.ea {
      internal static readonly sP U = new sP();
      public sP() {
      }

      public override Type xH() => typeof (JdU);

      public override object p(object owner, object context) => new JdU(owner, context);

      public override void xd() => base.xd();

      public override void xS() => base.xS();
    }
  }
}
