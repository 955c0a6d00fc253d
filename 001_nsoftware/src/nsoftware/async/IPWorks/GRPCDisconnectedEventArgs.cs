using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the disconnected event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired when closing the HTTP connection.  The StatusCode and Description
 /// parameters provide information about of the closing of the connection.  When the control
 /// is closing, the StatusCode is zero.
 /// </remarks>
 public class GRPCDisconnectedEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// This is zero when the control itself is closing; otherwise it holds the code received from the
 /// server.
 /// </summary>
 internal int _StatusCode;
 /// <summary>
 /// Both values are set within the assembly before the event fires and are read-only to handlers.
 /// </summary>
 internal string _Description;

        /// <summary>
        ///   Constructs an object of GRPCDisconnectedEventArgs type.
        /// </summary>
        public GRPCDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The HTTP status code received from the server.
 /// </summary>
 /// <remarks>
 ///   The HTTP status code received from the server.
 /// </remarks>
 public int StatusCode { get {return _StatusCode;} }

 /// <summary>
 ///   The HTTP description received from the server.
 /// </summary>
 /// <remarks>
 ///   The HTTP description received from the server.
 /// </remarks>
 public string Description { get {return _Description;} }
 
 }
}
