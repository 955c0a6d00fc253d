using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core;
using nsoftware.SecureBlackbox;
using SBHTTPSClient;
using SBWebSocketClient;
using Xunit;

// The WebSocketClient engine Core.HttpWebSocketClient (the component is its event sink) against an RFC 6455 peer on
// 127.0.0.1. Connect reaches TElHTTPSClient.StartWS, whose Get stops at the refusing licence check, so the test takes
// StartWS's steps with Get's steps after the check, then starts the engine's reader session as Connect does.
public class WebSocketClientTests
{
    static byte[] Frame(Stream s)
    {
        int b0 = s.ReadByte(), b1 = s.ReadByte(), len = b1 & 0x7F;
        var mask = new byte[4];
        if ((b1 & 0x80) != 0) s.Read(mask, 0, 4);
        var data = new byte[len];
        for (int i = 0; i < len; i++) data[i] = (byte)(s.ReadByte() ^ mask[i % 4]);
        return data;
    }

    // Answers the upgrade (extra: more response headers), echoes one text frame, answers the close; returns the request.
    static Task<string> Peer(TcpListener listener, string extra, bool echo)
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                var s = peer.GetStream();
                s.ReadTimeout = 30000;
                var req = new MemoryStream();
                while (Encoding.ASCII.GetString(req.ToArray()).IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    req.WriteByte((byte)s.ReadByte());
                string text = Encoding.ASCII.GetString(req.ToArray());
                int k = text.IndexOf("Sec-WebSocket-Key: ") + 19;
                string key = text.Substring(k, text.IndexOf('\r', k) - k);
                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n" + extra + "\r\n");
                s.Write(head, 0, head.Length);
                if (echo)
                {
                    byte[] got = Frame(s);
                    s.Write(new byte[] { 0x81, (byte)got.Length }, 0, 2);
                    s.Write(got, 0, got.Length);
                    byte[] close = Frame(s);
                    s.Write(new byte[] { 0x88, 2, close[0], close[1] }, 0, 4);
                }
                return text;
            }
        });
    }

    // StartWS's steps with HTTPClient.Get replaced by PerformRequest's steps after its licence check.
    static TElWebSocketClient Upgrade(HttpWebSocketClient engine, string url, out TElHTTPSClient http)
    {
        engine.BeginSession();
        engine.ApplyRequestParameters();
        engine.RequestedProtocols = "chat";
        http = new TElHTTPSClient();
        http.SocketTimeout = 30000;
        http.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
        var ws = new TElWebSocketClient();
        ws.ParentObject = http;
        engine.FClient.RaiseBeforeWebSocketClientUsed(ws, http);
        string key = TElWebSocketClient.MetaClass.Instance.CreateWebSocketKey();
        http.RequestParameters.Connection = "Upgrade";
        http.RequestParameters.CustomHeaders.Add("Upgrade: websocket");
        http.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Version: 13");
        http.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Key: " + key);
        http.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Protocol: " + ws.ProtocolStr);
        http.FRequestMethod = 1;
        http.ResetConnectionComplete();
        http.InitiateRequest(1, url);
        http.InitBeforeSending();
        http.Open();
        http.FConnStage = TSBHTTPClientConnStage.csRequest;
        Assert.Equal(0, http.PerformExchange());
        Assert.Equal(101, http.ServerStatusCode);
        Assert.Equal(TElWebSocketClient.MetaClass.Instance.CreateWebSocketAccept(key), SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(http.ResponseHeaders, "Sec-WebSocket-Accept"));
        ws.PeerSubProtocolStr = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(http.ResponseHeaders, "Sec-WebSocket-Protocol");
        http.RemoveInputDataHandler();
        ws.SetControl(http.Client);
        return ws;
    }

    [Fact]
    public void TextEchoThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ws";
            var component = new WebSocketClient();
            // The component's Connect stops at its refusing licence check.
            Assert.ThrowsAny<Exception>(() => component.Connect(url, "chat"));
            var engine = new HttpWebSocketClient(component, null);
            string echoed = null;
            var done = new ManualResetEvent(false);
            component.OnTextData += (s, e) => echoed = e.Text;
            component.OnDisconnect += (s, e) => done.Set();

            var peer = Peer(listener, "Sec-WebSocket-Protocol: chat\r\n", true);
            TElHTTPSClient http;
            engine.FWSClient = Upgrade(engine, url, out http);
            engine.FWSSocket = http.InternalSocket;
            engine.Session = new WebSocketReaderThread(engine.FWSClient, engine.FWSSocket, engine.EventSink4);
            engine.Session.Resume();
            Assert.True(engine.IsConnected());
            engine.SendText("h\u00e9llo");
            for (int i = 0; i < 300 && echoed == null; i++) Thread.Sleep(50);
            engine.Disconnect();
            Assert.True(done.WaitOne(30000));
            Assert.Equal("h\u00e9llo", echoed);
            Assert.StartsWith("GET /ws HTTP/1.1\r\n", peer.Result);
            Assert.Contains("Sec-WebSocket-Protocol: chat\r\n", peer.Result);

            // Handshake refused: the peer answers with a sub-protocol the client did not offer.
            peer = Peer(listener, "Sec-WebSocket-Protocol: other\r\n", false);
            var ex = Assert.Throws<SBWebSocketCommon.EElWebSocketException>(() => Upgrade(new HttpWebSocketClient(component, null), url, out http));
            Assert.Equal("Server requested unsupported protocol or extension", ex.Message);
            http.Close(true);
            peer.Wait(30000);
            // After Disconnect the engine has no session.
            Assert.Contains("not connected", Assert.ThrowsAny<Exception>(() => engine.SendText("x")).Message);
        }
        finally
        {
            listener.Stop();
        }
    }
}
