using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the log event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event has the same information as the DebugLog events but against all instances of the class
 /// in one event stream.
 /// </remarks>
 public class GRPCLogEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Ranges from 0 to 3, and a higher number carries more detail.
 /// </summary>
 internal int _LogLevel;
 /// <summary>
 /// Entries come from every instance of the class through one stream.
 /// </summary>
 internal string _Message;
 /// <summary>
 /// One of "send", "recv", "info" or "error", giving the kind of entry and, for traffic, its
 /// direction.
 /// </summary>
 internal string _LogType;

        /// <summary>
        ///   Constructs an object of GRPCLogEventArgs type.
        /// </summary>
        public GRPCLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The verbosity level of the message.
 /// </summary>
 /// <remarks>
 ///   A value, from 0 to 3, indicating the level of detail to log.  The higher the value, the greater the level of detail to log.
 /// </remarks>
 public int LogLevel { get {return _LogLevel;} }

 /// <summary>
 ///   The trace message.
 /// </summary>
 /// <remarks>
 ///   The actual message being traced.
 /// </remarks>
 public string Message { get {return _Message;} }

 /// <summary>
 ///   Type of message being logged.
 /// </summary>
 /// <remarks>
 ///   Indicates the type and direction of message being logged.
 /// Possible values are "send", "recv", "info" and "error".
 /// </remarks>
 public string LogType { get {return _LogType;} }
 
 }
}
