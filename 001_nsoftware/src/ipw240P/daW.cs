using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ipw240P {
  internal sealed class daW : day, ICloneable {

    private string forwardHost = "";
    private int forwardPort = 0;
    private od forwardClient = null;

    public daW(dax owner, System.Net.Sockets.Socket socket, object context, string key, string host, int port) : base(owner, socket, context, key) {
      forwardHost = host;
      forwardPort = port;
      forwardClient = new ForwardingTcpClient(this, context);
    }

    public override void jf(int timeout) {
      base.jf(timeout);
      forwardClient.jf(timeout);
    }

    // Shortcut for casting the base client to the ipw240P.dak that it is
    private dak GetServer() {
      return (dak)base.Q;
    }

    public override async Task MO(int code, String reason) {
      await BaseConnectedAsync(code, reason);

      // The forwarding link is shut down only if it is still open, and any error there is ignored
      // so it cannot affect the WebSocket close.
      if (forwardClient.NC()) {
        try {
          await forwardClient.b(false, false);
        }
        catch (Exception) {
        }
      }
    }

    protected internal override async Task EU() {
      try {
        // Next, connect to the destination.
        forwardClient.Mx(forwardHost);
        forwardClient.EB(forwardPort);
        forwardClient.Ej(GetServer().TS());
        forwardClient.jf(GetServer().b());
        await forwardClient.b(true, true);  // connect
        // then start receiving all inbound data, and just pass it on
        await BaseReceiveAsync();
      }
      catch (Exception e) {
        // Error 4201 covers both a failed connect and a failure while receiving, since both run in
        // this try block.
        GetServer().jE(f, 4201, "Unable to establish connection to forwarding host. " + EN(e));
        await h(1011, "", false);  // 1011 : Server Error
      }
    }

    protected internal override void U(String af, String ai, String aj, String[] ap,
        String @as, String at, int[] av, String[] aw) {
      String[] hosts = new String[] { forwardHost };
      int[] ports = new int[] { forwardPort };
      GetServer().h(f, af, ai, aj, ap, @as, at, av, aw, hosts, ports);
      // The server handler may rewrite the destination through the one-element arrays, so the
      // fields are refreshed from them afterwards.
      forwardHost = hosts[0];
      forwardPort = ports[0];
    }

    public override async Task jB(int code, byte[] data, bool isText, bool isLast) {
      // just pass it on
      GetServer().jT(f, data, 0);

      try {
        try {
          // Sending is wrapped in MH(false) and MH(true); the finally block runs the MH(true) call
          // even when the send fails.
          await forwardClient.MH(false);
          await forwardClient.H(data, 1);  // send data to the forwarding host
        }
        catch (Exception e) {
          GetServer().jE(f, 4203, "Send data to forwarding host failed. " + EN(e));
          await h(1011, "", false);  // 1011 : Server Error
        }
      }
      finally {
        await forwardClient.MH(true);
      }
    }

    // Called when the forwarding host sends data; passes it on to the WebSocket client.
    public async Task SendToClientAsync(byte[] data, bool more) {
      GetServer().jT(f, data, 1);

      try {
        try {
          await MH(false);
          await EC(data);
        }
        catch (Exception e) {
          GetServer().jE(f, 4202, "Send data to WebSocket client error. " + EN(e));
          await h(1011, "", false);  // 1011 : Server Error
        }
      }
      finally {
        await MH(true);
      }
    }

    // Called when the forwarding connection is closed.
    public async Task OnForwardClosedAsync(int code, string description) {
      // 1001 is sent only when b() holds, so a WebSocket that is already closing is not closed
      // twice.
      if (b()) {
        await h(1001, "", false);
      }
    }

    protected internal static string EN(System.Exception error) {
      return error.Message;
    }
    // Proxies to base methods
    private Task BaseConnectedAsync(int code, String reason) => base.MO(code, reason);
    private Task BaseReceiveAsync() => base.EU();
  }
}
