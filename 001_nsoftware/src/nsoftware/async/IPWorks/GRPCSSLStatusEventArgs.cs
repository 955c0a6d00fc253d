using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the SSLStatus event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is used to provide information about the progress of the TLS negotiation
 /// and after the connection is established, to notify when a renegotiation occurs.
 /// </remarks>
 public class GRPCSSLStatusEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// This is free-form text about negotiation progress and, once connected, about renegotiation, so
 /// it suits logging rather than parsing.
 /// </summary>
 internal string _Message;

        /// <summary>
        ///   Constructs an object of GRPCSSLStatusEventArgs type.
        /// </summary>
        public GRPCSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The message string sent by the server.
 /// </summary>
 /// <remarks>
 ///   The parameter is a free-format string describing the process and status of the secure
 /// connection. Use it to display to a log where the implementation can be tracked.
 /// </remarks>
 public string Message { get {return _Message;} }
 
 }
}
