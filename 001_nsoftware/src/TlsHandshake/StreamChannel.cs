/*
 * Only forwards owner and context to the TcpServer constructor.
 */
using System;
using System.Net.Sockets;

namespace TlsHandshake {
  internal class StreamChannel : TcpServer {

    public StreamChannel(Object owner, Object context) : base(owner, context) {
    }
  }
}
