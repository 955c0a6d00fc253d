/*
 * Event data for Log: one log entry tied to a connection, with an integer level, a message text
 * and a log type string. Each property is a read-only view of an internal field.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
    /// <summary>
    ///   The argument of the Log event.
    /// </summary>
    public class WSServerLogEventArgs : AsyncEventArgs {
        public WSServerLogEventArgs(CancellationToken cancellationToken):base(cancellationToken) {}

        internal string Charset;

        internal string _ConnectionId;
        public string ConnectionId { get { return _ConnectionId; } }

        internal int _LogLevel;
        public int LogLevel { get { return _LogLevel; } }

        internal string _Message;
        public string Message { get { return _Message; } }
    
        internal string _LogType;
        public string LogType { get { return _LogType; } }

    }

}
