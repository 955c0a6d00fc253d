/*
 * Wraps an IPv4 TCP listening socket. The constructors that take a port bind and listen at once,
 * and asynchronous accepts reach the socket only when euP.X() allows them.
 */
using System.Net;
using System.Net.Sockets;

namespace ipw240P {
    internal sealed class ListenerSocket {
        private int option = 0;
        /// <summary>
        /// Created when the field initialises, so even the parameterless constructor holds a
        /// socket, though an unbound one.
        /// </summary>
        private Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
            ProtocolType.Tcp);

        internal ListenerSocket(int port, int backlog, IPAddress address) {
            // Bind must come before Listen, because Listen on an unbound socket throws.
            socket.Bind(new IPEndPoint(address, port));
            socket.Listen(backlog);
        }

        internal ListenerSocket(int port, int backlog, string address) : this(port, backlog, eaN.s(address)) {
        }

        /// <summary>
        /// The port-only form uses a backlog of 50 and the address from eaN.s().
        /// </summary>
        internal ListenerSocket(int port) : this(port, 50, eaN.s()) {
        }

        internal ListenerSocket() {
        }

        internal void SetOption(int value) {
            option = value;
        }

        internal System.IAsyncResult BeginAccept(System.AsyncCallback callback, object state) {
            if (!euP.X())
                throw new System.NotSupportedException(
                    "BeginAccept is not supported on this operating system.");
            return socket.BeginAccept(callback, state);
        }

        internal Socket EndAccept(System.IAsyncResult result) {
            if (!euP.X())
                throw new System.NotSupportedException(
                    "BeginAccept is not supported on this operating system.");
            return socket.EndAccept(result);
        }

        internal void Close() {
            socket.Close();
        }
    }
}
