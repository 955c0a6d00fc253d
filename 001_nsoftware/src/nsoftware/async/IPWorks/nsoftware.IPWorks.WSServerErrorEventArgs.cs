/*
 * Event data for Error: names the affected connection and carries an error code with a
 * description. Every public member is read-only, so handlers can only observe the error.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the Error event.
    /// </summary>
    public class WSServerErrorEventArgs : AsyncEventArgs {
        public WSServerErrorEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal int _ErrorCode;
        public int ErrorCode { get { return _ErrorCode; } }

        internal string _Description;
        public string Description { get { return _Description; } }
        
    }

}
