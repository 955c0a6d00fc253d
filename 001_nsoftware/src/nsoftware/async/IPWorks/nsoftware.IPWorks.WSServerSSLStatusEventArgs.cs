/*
 * Event data for SSLStatus: pairs a connection identifier with a status message, both exposed
 * read-only.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the SSLStatus event.
    /// </summary>
    public class WSServerSSLStatusEventArgs : AsyncEventArgs {
        public WSServerSSLStatusEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal string _Message;
        public string Message { get { return _Message; } }
    
    }

}
