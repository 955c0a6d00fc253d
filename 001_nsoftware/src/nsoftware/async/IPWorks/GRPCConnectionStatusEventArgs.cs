using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the ConnectionStatus event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired to indicate changes in the connection state.
 /// </remarks>
 public class GRPCConnectionStatusEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Holds one of the listed event names as text, spaces included (such as "Start Transfer"), so
 /// comparisons must use those exact strings.
 /// </summary>
 internal string _ConnectionEvent;
 /// <summary>
 /// A code from 300 to 399 marks a redirect event rather than an ordinary status.
 /// </summary>
 internal int _StatusCode;
 /// <summary>
 /// Describes StatusCode for this same event, and is read-only to handlers like the other fields.
 /// </summary>
 internal string _Description;

        /// <summary>
        ///   Constructs an object of GRPCConnectionStatusEventArgs type.
        /// </summary>
        public GRPCConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   The connection event being reported.
 /// </summary>
 /// <remarks>
 ///   eventType can take on the following values:

 ///   Connected            Connection established.                       
 ///   Disconnected         Connection closed.                            
 ///   End Transfer         End transfer of a file/directory/list.        
 ///   Header               Received a header.                            
 ///   SSL Status           Secure (SSL) status messages.                 
 ///   Start Transfer       Start transfer of a file/directory/list.      
 ///   Status               Received a status.                            
 /// </remarks>
 public string ConnectionEvent { get {return _ConnectionEvent;} }

 /// <summary>
 ///   The value of the status code.
 /// </summary>
 /// <remarks>
 ///   This is the HTTP status code for the event being reported. Values between
 /// 300 and 399 represent redirect events.
 /// </remarks>
 public int StatusCode { get {return _StatusCode;} }

 /// <summary>
 ///   The status message.
 /// </summary>
 /// <remarks>
 ///   This is a description of the StatusCode.
 /// </remarks>
 public string Description { get {return _Description;} }
 
 }
}
