using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the connected event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired when a connection completes (successfully or not).
 /// </remarks>
 public class GRPCConnectedEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// These fields are filled inside the assembly before the event fires; the public getters have no
 /// setters, so handlers can only read them.
 /// </summary>
 internal int _StatusCode;
 /// <summary>
 /// This may describe a failed attempt, since the event fires whether or not the connection
 /// succeeded.
 /// </summary>
 internal string _Description;

        /// <summary>
        ///   Constructs an object of GRPCConnectedEventArgs type.
        /// </summary>
        public GRPCConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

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
