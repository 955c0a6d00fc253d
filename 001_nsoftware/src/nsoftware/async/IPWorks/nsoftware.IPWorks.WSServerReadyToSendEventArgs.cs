/*
 * Event data for ReadyToSend: only identifies the connection concerned, through a read-only
 * ConnectionId.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the ReadyToSend event.
    /// </summary>
    public class WSServerReadyToSendEventArgs : AsyncEventArgs {
        public WSServerReadyToSendEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

    }

}
