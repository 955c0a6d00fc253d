using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CertificateTools;
using Xunit;

// The WSClient engine (WebSocketClient) as the component creates it, against a WebSocket echo peer on 127.0.0.1.
public class WsTests {
  static byte[] ReadFrame(Stream s, out int opcode) {
    int b0 = s.ReadByte(), b1 = s.ReadByte(); opcode = b0 & 15;
    long len = b1 & 127;
    if (len == 126) len = (s.ReadByte() << 8) | s.ReadByte();
    byte[] mask = new byte[4]; if ((b1 & 128) != 0) s.Read(mask, 0, 4);
    byte[] p = new byte[len]; for (int n = 0; n < len; ) n += s.Read(p, n, (int)len - n);
    for (int i = 0; i < p.Length; i++) p[i] ^= mask[i % 4];
    return p;
  }
  static void WriteFrame(Stream s, int opcode, byte[] p) {
    s.WriteByte((byte)(0x80 | opcode)); s.WriteByte((byte)p.Length); s.Write(p, 0, p.Length);
  }
  static int EchoPeer(bool pong = true) {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
    new Thread(() => {
      try {
        using (TcpClient c = l.AcceptTcpClient()) {
          NetworkStream s = c.GetStream(); c.ReceiveTimeout = 10000;
          StringBuilder head = new StringBuilder();
          while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
          string key = head.ToString().Split(new[] { "Sec-WebSocket-Key: " }, StringSplitOptions.None)[1].Split('\r')[0];
          string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
          byte[] r = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
          s.Write(r, 0, r.Length);
          int op;
          while (true) { byte[] p = ReadFrame(s, out op); if (op != 9 || pong) WriteFrame(s, op, p); if (op == 8) break; }
        }
      } catch (IOException) { } finally { l.Stop(); }
    }) { IsBackground = true }.Start();
    return ((IPEndPoint)l.LocalEndpoint).Port;
  }

  class Listener : IWebSocketEventListener {
    public string Text = "";
    public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL) { Text += Encoding.UTF8.GetString(text); }
    public void FireConnected(int statusCode, string description) { }
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
    public void FirePing(byte[] payload, bool response) { }
    public void FireDisconnected(int statusCode, string description) { }
    public void FireError(int errorCode, string description) { }
    public void FireHeader(string field, string value) { }
    public void FireReadyToSend() { }
    public void FireRedirect(string location, bool[] accept) { }
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { }
    public void FireLog(int logLevel, string message, string logType) { }
    public void FireSSLStatus(string message) { }
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
  }

  [Fact]
  public void WebSocketClientEchoesText() {
    Listener ev = new Listener();
    WebSocketClient ws = new WebSocketClient(ev, new object());
    ws.SetTimeout(10);
    ws.ConnectTo("ws://127.0.0.1:" + EchoPeer() + "/chat");
    ws.SendText("hello");
    for (int i = 0; i < 100 && ev.Text == ""; i++) ws.DoEvents();
    ws.Disconnect();
    Assert.Equal("hello", ev.Text);
  }

  [Fact]
  public void WebSocketClientPingWithoutPongTimesOut() {
    WebSocketClient ws = new WebSocketClient(new Listener(), new object());
    ws.SetTimeout(1);
    ws.ConnectTo("ws://127.0.0.1:" + EchoPeer(false) + "/chat");
    Exception error = null;
    Thread t = new Thread(() => { try { ws.PingAndWait(); } catch (Exception e) { error = e; } }) { IsBackground = true };
    t.Start();
    Assert.True(t.Join(5000));
    Assert.IsType<NativeException>(error);
  }

  [Fact]
  public void WebSocketClientRefusedConnection() {
    WebSocketClient ws = new WebSocketClient(new Listener(), new object());
    ws.SetTimeout(5);
    Assert.Throws<NativeException>(() => ws.ConnectTo("ws://127.0.0.1:1/"));
  }
}
