using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the error event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired in case of exceptions or errors.
 /// </remarks>
 public class GRPCErrorEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// The code is passed by the system, so its values are not HTTP status codes.
 /// </summary>
 internal int _ErrorCode;
 /// <summary>
 /// Describes the same failure as ErrorCode; neither can be changed by a handler.
 /// </summary>
 internal string _Description;

        /// <summary>
        ///   Constructs an object of GRPCErrorEventArgs type.
        /// </summary>
        public GRPCErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The error code.
 /// </summary>
 /// <remarks>
 ///   The error code passed by the system.
 /// </remarks>
 public int ErrorCode { get {return _ErrorCode;} }

 /// <summary>
 ///   A description of the error.
 /// </summary>
 /// <remarks>
 ///   This is a description of the error passed by the system.
 /// </remarks>
 public string Description { get {return _Description;} }
 
 }
}
