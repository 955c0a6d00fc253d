/*
 * Event data for Disconnected: reports which connection closed, together with a numeric status
 * code and a text description, all exposed read-only over internal fields.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the Disconnected event.
    /// </summary>
    public class WSServerDisconnectedEventArgs : AsyncEventArgs {
        public WSServerDisconnectedEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal int _StatusCode;
        public int StatusCode { get { return _StatusCode; } }

        internal string _Description;
        public string Description { get { return _Description; } }
        
    }

}
