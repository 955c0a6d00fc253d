using System;

// An SMTP stand-in on 127.0.0.1 over LoopbackPeer: 220 greeting, 250 to each command, 354 to DATA, then it
// keeps the message lines (in Log) up to the lone "." and answers 250; reject(line) may give a reply of its own.
static class SmtpPeer {
  public static LoopbackPeer Start(Func<string, string> reject = null) {
    bool inData = false;
    return new LoopbackPeer("220 ready\r\n", l => {
      if (inData) { if (l == ".") { inData = false; return "250 queued\r\n"; } return ""; }
      string r = reject == null ? null : reject(l);
      if (r != null) return r;
      if (l == "DATA") { inData = true; return "354 go on\r\n"; }
      return l == "QUIT" ? "221 bye\r\n" : "250 OK\r\n";
    });
  }
}

// An SMPP stand-in on 127.0.0.1 (binary PDUs): answers each request PDU with its response (command id | 0x80000000,
// same sequence, status from status(commandId), 0 by default): message id "m1" to submit_sm, system id "smsc" to a
// bind; it ends after unbind. Commands and Bodies keep each request's command id and body.
class SmppPeer {
  public readonly System.Collections.Generic.List<int> Commands = new System.Collections.Generic.List<int>();
  public readonly System.Collections.Generic.List<byte[]> Bodies = new System.Collections.Generic.List<byte[]>();
  public readonly int Port;
  public SmppPeer(Func<int, int> status = null) {
    var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); l.Start();
    Port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
    new System.Threading.Thread(() => {
      try {
        l.Server.ReceiveTimeout = 10000;
        using (var c = l.AcceptTcpClient()) {
          c.ReceiveTimeout = 10000;
          var s = c.GetStream();
          for (int cmd = 0; cmd != 6; ) {
            byte[] h = Read(s, 16), body = Read(s, Int(h, 0) - 16);
            cmd = Int(h, 4);
            lock (Bodies) { Commands.Add(cmd); Bodies.Add(body); }
            byte[] rb = System.Text.Encoding.ASCII.GetBytes(cmd == 4 ? "m1\0" : cmd <= 2 || cmd == 9 ? "smsc\0" : "");
            byte[] r = new byte[16 + rb.Length];
            Put(r, 0, r.Length); Put(r, 4, cmd | int.MinValue); Put(r, 8, status == null ? 0 : status(cmd)); Array.Copy(h, 12, r, 12, 4);
            Array.Copy(rb, 0, r, 16, rb.Length); s.Write(r, 0, r.Length);
          }
        }
      } catch (Exception) { } finally { l.Stop(); }
    }) { IsBackground = true }.Start();
  }
  static byte[] Read(System.IO.Stream s, int n) {
    byte[] b = new byte[n];
    for (int i = 0, k; i < n; i += k) if ((k = s.Read(b, i, n - i)) <= 0) throw new System.IO.EndOfStreamException();
    return b;
  }
  static int Int(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }
  static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
}
