/*
 * Event data for ConnectionRequest: carries the remote address and port of an incoming connection.
 * Accept is the one writable value, so a handler can set it to allow or refuse the connection.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the ConnectionRequest event.
    /// </summary>
    public class WSServerConnectionRequestEventArgs : AsyncEventArgs {
        public WSServerConnectionRequestEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _Address;
        public string Address { get { return _Address; } }

        internal int _Port;
        public int Port { get { return _Port; } }

        internal bool _Accept;
        /// <summary>
        /// The only settable property here; the value a handler assigns stays in _Accept for code
        /// inside the assembly to read.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }

    }

}
