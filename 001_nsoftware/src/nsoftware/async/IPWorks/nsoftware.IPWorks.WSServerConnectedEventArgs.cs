/*
 * Event data for ServerConnected: identifies the connection that was just established, with the
 * value held in an internal field and exposed through a read-only property.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the ServerConnected event.
    /// </summary>
    public class WSServerConnectedEventArgs : AsyncEventArgs {
        public WSServerConnectedEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }
        
    }

}
