using System;
using System.Net;
using System.Net.Sockets;

namespace CertificateTools {
  // Absent listening socket, written from its caller (RcmdClient's stderr listener): the constructors
  // bind and listen at once, so a port in use fails there; then one asynchronous accept at a time.
  internal class BoundSocket {
    private readonly Socket socket;

    public BoundSocket(int port) : this(port, 0, null) {}

    // An empty host listens on every IPv4 address; a name binds to its first IPv4 address.
    public BoundSocket(int port, int backlog, string host) {
      IPAddress address = IPAddress.Any;
      if (host != null && host.Length > 0 && !IPAddress.TryParse(host, out address)) {
        address = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
        if (address == null) throw new NativeException(102, "The LocalHost address is invalid.");
      }
      socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      try {
        socket.Bind(new IPEndPoint(address, port));
        socket.Listen(backlog > 0 ? backlog : 50);
      } catch (Exception) {
        socket.Close();
        throw;
      }
    }

    public IAsyncResult _wIC(AsyncCallback callback, object state) { return socket.BeginAccept(callback, state); }

    // The receive timeout in milliseconds.
    public void _L1B(int milliseconds) { socket.ReceiveTimeout = milliseconds; }

    public Socket _h6e(IAsyncResult result) { return socket.EndAccept(result); }

    public void _tlF() { socket.Close(); }
  }
}
