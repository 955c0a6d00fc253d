using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the redirect event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired in responss to a redirect HTTP status code.
 /// </remarks>
 public class GRPCRedirectEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Unsafe portions of this URL are encoded before the redirect request is sent.
 /// </summary>
 internal string _Location;
 /// <summary>
 /// The handler writes this: true follows Location, and false terminates the connection after the
 /// event fires.
 /// </summary>
 internal bool _Accept;

        /// <summary>
        ///   Constructs an object of GRPCRedirectEventArgs type.
        /// </summary>
        public GRPCRedirectEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The new URL to be accessed.
 /// </summary>
 /// <remarks>
 ///   This is the redirected-to URL.  Typically, this property is only returned
 /// in response to a Get or HEAD method.  Portions of the URL that are unsafe are
 /// encoded prior to sending the redirect request.
 /// </remarks>
 public string Location { get {return _Location;} }

 /// <summary>
 ///   Whether the connection will be redirected.
 /// </summary>
 /// <remarks>
 ///   Controls whether, or not, to accept the redirect.  To accept the redirect,
 /// set this to true.  If set to false the connection will be terminated after this event fires.
 /// </remarks>
 public bool Accept { get {return _Accept;} set {_Accept = value;} }
 
 }
}
