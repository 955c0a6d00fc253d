/*
 * Represents one connection accepted by the listening server in ips62dx. It records the peer's
 * address and port from the accepted socket. Each callback it overrides is forwarded to the owning
 * server, tagged with this connection's slot index so the server can find the matching entry in
 * its connection table. The constructor passes the server's eq to the base class as its lock.
 */
namespace nsoftware.core {
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Sockets;
using nsoftware.core.j2cs;

internal class ips62dw : ips62ci, ips62fb, ips62fn {

    private ips62dx owner;
    private int     index;
    private string  remoteHost;
    private int     remotePort;
    /// <summary>
    /// The owner sets this only after the connected callback succeeds and the connection is counted
    /// in adm. On disconnect the owner decrements adm only when this is true, so a failed
    /// connection never lowers the count.
    /// </summary>
    internal bool  e = false;


    internal ips62dw(int connectionIndex, Socket socket, ips62dx server)
        : base(new ips62fg(server.eq), socket, server.eq)
    {

        owner = server;
        index = connectionIndex;
        // The peer endpoint is read once, at construction. After that, al and b5 return the stored
        // copies and never touch the socket.
        remoteHost = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        remotePort = ((IPEndPoint)socket.RemoteEndPoint).Port;

        a((ips62at)server);
    }

    public ips62t al() {
        ips62t result = ips62t.a(remoteHost);
        return result;
    }

    public int b5() {
        int result = remotePort;
        return result;
    }

    public override void b8() {
        owner.t(index);
    }

    /// <summary>
    /// Received data is forwarded with endOfLine unchanged, so the owner's event sink sees the same
    /// line framing the connection reported.
    /// </summary>
    public override void b5(byte[] data, bool endOfLine) {
        owner.a(index, data, endOfLine);
    }

    public override void b6(int errorCode, ips62t description) {
        owner.b(index, errorCode, description);
    }

    public override void b7(int errorCode, ips62t description) {
        owner.a(index, errorCode, description);
    }

    public override void ci(ips62ep error) {
        owner.a(index, error);
    }

    public override void am(byte[] certificate, ips62t subject, ips62t issuer, ips62t status, bool[] accept) {
        owner.a5(index, certificate, subject, issuer, status, accept);
    }

    public override void an(ips62t message)
    {
        owner.a6(index, message);
    }
}
}
