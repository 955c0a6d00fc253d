using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the statusInfo event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired when the connection completes (successfully or not).
 /// </remarks>
 public class GRPCStatusEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Holds the version string the server used, such as "HTTP/1.0" or "HTTP/1.1".
 /// </summary>
 internal string _HTTPVersion;
 /// <summary>
 /// 200 means success, and 300 to 399 means a redirect follows through the Redirect event.
 /// </summary>
 internal int _StatusCode;
 /// <summary>
 /// Describes StatusCode, and none of these values can be changed by a handler.
 /// </summary>
 internal string _Description;

        /// <summary>
        ///   Constructs an object of GRPCStatusEventArgs type.
        /// </summary>
        public GRPCStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The version of HTTP being used by the server.
 /// </summary>
 /// <remarks>
 ///   The version of HTTP used by the server (i.e. "HTTP/1.0" or "HTTP/1.1").
 /// </remarks>
 public string HTTPVersion { get {return _HTTPVersion;} }

 /// <summary>
 ///   The value of the HTTP status code.
 /// </summary>
 /// <remarks>
 ///   This is the HTTP status code for the connection. The connection was successful if the status
 /// code is equal to 200, or the connection is to be redirected if it within the range of
 /// 300-399. See Redirect for more information.
 /// </remarks>
 public int StatusCode { get {return _StatusCode;} }

 /// <summary>
 ///   A description of the HTTP status code.
 /// </summary>
 /// <remarks>
 ///   This is a description of StatusCode.
 /// </remarks>
 public string Description { get {return _Description;} }
 
 }
}
