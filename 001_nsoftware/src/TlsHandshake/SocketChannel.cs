/*
 * Only passes owner, context and an optional existing socket through to the ProxyTunnel
 * constructors.
 */
using System;
using System.Net.Sockets;

namespace TlsHandshake {
  internal class SocketChannel : ProxyTunnel, ISslEvents {

    public SocketChannel(Object owner, Object context) : base(owner, context) {
    }

    public SocketChannel(Object owner, Socket socket, Object context) : base(owner, socket, context) {
    }
  }
}
