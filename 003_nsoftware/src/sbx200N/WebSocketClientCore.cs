/*
 * Drives a WebSocket client on top of Pl. Connect performs the handshake through cwz, keeps the
 * resulting TElWebSocketClient and TElSocket, and starts a vcv worker over them. Pong, text and
 * binary events from the socket, plus certificate and signing callbacks, are forwarded to the
 * owner set in tp. They are dropped while no vcc owner is attached. The worker doubles as the
 * connection marker: SendText, SendData and Ping check only that it exists, StopWorker clears it,
 * and Disconnect and oh both go through StopWorker.
 */
using System;

using SBHTTPSClient;
using SBWebSocketCommon;
using SBWebSocketClient;

using SBSocket;

namespace sbx200N {
public class WebSocketClientCore : Pl
{
    /// <summary>
    /// Receives every forwarded event; it stays null until tp is called with a vcc.
    /// </summary>
    vcc owner = null;
    
    protected TElWebSocketClient webSocket;
    protected TElSocket socket;
    protected vcv worker = null;

    protected override void a(string e, bool[] h) {
        var o = owner;
        if (o != null) {
            o.FireCertificateValidate(e, h);
        }
    }

    protected override void u(string e, string h, string o, string p, string[] v) {
        var z = owner;
        if (z != null) {
            z.FireExternalSign(e, h, o, p, v);
        }
    }

    protected void HandlePong(object e) {
        var h = owner;
        if (h != null) {
            h.FireKeepAliveResponse();
        }
    }

    protected void HandleTextData(object e, string h, bool o) {
        var p = owner;
        if (p != null) {
            p.FireTextData(h, o);
        }
    }

    protected void HandleBinaryData(object e, byte[] h, bool o) {
        var p = owner;
        if (p != null) {
            p.FireBinaryData(h, o);
        }
    }

    /// <summary>
    /// Hooks pong and data events on the WebSocket client the HTTPS client is about to use, so
    /// incoming frames reach the handlers above.
    /// </summary>
    protected void HandleBeforeWebSocketClientUsed(
        object e, TElWebSocketClient h, TElHTTPSClient o
    ) {
        h.OnPong += new TSBWSPongEvent(HandlePong);
        h.OnTextData += new TSBWSTextDataEvent(HandleTextData);
        h.OnBinaryData += new TSBWSBinaryDataEvent(HandleBinaryData);
    }

    protected override void d(
        object e, string h, ref string o, ref bool p
    )
    {
        // Every redirection is accepted by setting the ref flag to true, whatever the target.
        p = true;
    }
    
    protected void StopWorker() {
        // Terminates and then nulls the worker, so IsConnected turns false and a second call does
        // nothing.
        if (worker != null) {
            worker.Terminate();
            worker = null;
        }
    }
    
    protected override void tp(object e, object h) {
        if (e is vcc) {
            this.owner = (vcc)e;
        }
    }
    
    protected override void pi() {
        WebSocketClientCore e = this;
        e.y(cwz);
        cwz.OnRedirection += new TSBHTTPRedirectionEvent(d);
        cwz.OnBeforeWebSocketClientUsed +=
            new TSBHTTPBeforeWebSocketClientUsedEvent(HandleBeforeWebSocketClientUsed);
    }
    
    /// <summary>
    /// All three must hold: a worker was started, a socket was kept from StartWS, and that socket
    /// is still active.
    /// </summary>
    public bool IsConnected() => worker != null && webSocket != null && webSocket.Active;
    
    protected override string td(string e) {
        string h = base.td(e);
        return h;
    }

    protected override void s(string e, string h) => base.s(e, h);
    
    public WebSocketClientCore(object e, object h) : base(e, h) {
    }
    
    public override void oh() {
        WebSocketClientCore e = this;
        e.StopWorker();
        base.oh();
    }

    public void Connect(string e) {
        WebSocketClientCore aa = this;
        if (Di.N(e)) {
            Di.w(0x100001, "No address specified");
        }
        
        aa.T();

        try {
            aa.O(0, "CWebSocketClient.BeforeConnect.HTTPSClient", cwz);
            var h = cwz.StartWS(e, out webSocket, out socket);
            // 101 is the HTTP Switching Protocols status that completes a WebSocket handshake; any
            // other status is passed to Di.w along with the message.
            if (h != 101) {
                Di.w(h, "Connection failed");
            }
            worker = new vcv(webSocket, socket);
            worker.Resume();
        } catch (DT) {
            aa.StopWorker();
            throw;
        } catch (System.Exception p) {
            aa.StopWorker();
            fQ.S(p, "Connection failed");
        }
    }
    
    public void Disconnect() {
        WebSocketClientCore e = this;
        e.O(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", cwz);
        e.StopWorker();
    }

    public void SendText(string e) {
        if (worker == null) {
            Di.w(0x100003, "The client is not connected");
        }
        try {
            webSocket.SendText(e);
        } catch (System.Exception h) {
            fQ.S(h, "Failed to send data");
        }
    }
    
    public void SendData(byte[] e) {
        if (worker == null) {
            Di.w(0x100003, "The client is not connected");
        }
        try {
            webSocket.SendData(e);
        } catch (System.Exception h) {
            fQ.S(h, "Failed to send data");
        }
    }
    
    public bool Ping() {
        if (worker == null) {
            Di.w(0x100003, "The client is not connected");
        }
        bool e;
        try {
            webSocket.Ping();
            // True means webSocket.Ping returned without throwing, not that a pong arrived;
            // arrival is reported separately through HandlePong.
            e = true;
        } catch (System.Exception h) {
            e = false;
            fQ.S(h, "Failed to send data");
        }
        return e;
    }
    
    public override Dr.Az oB() => MetaClass.Instance;
    
    public class MetaClass : Pl.AP
    {
        internal static readonly MetaClass Instance;
        public MetaClass() { }
        
        public override Type oR() => typeof(WebSocketClientCore);
        
        static MetaClass()
        {
            Instance = new MetaClass();
        }
        public override object C(object e, object h) => new WebSocketClientCore(e, h);
    }
}
}
