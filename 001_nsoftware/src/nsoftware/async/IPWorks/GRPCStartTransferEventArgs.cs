using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the startTransfer event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired when GRPC is about to begin transferring the body.
 /// </remarks>
 public class GRPCStartTransferEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// 0 when data is about to be sent and 1 when it is about to be received, matching EndTransfer.
 /// </summary>
 internal int _Direction;

        /// <summary>
        ///   Constructs an object of GRPCStartTransferEventArgs type.
        /// </summary>
        public GRPCStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   Indicates if data will be sent or received.
 /// </summary>
 /// <remarks>
 ///   Indicates if data will be sent or received (0-Send, 1-Receive).
 /// </remarks>
 public int Direction { get {return _Direction;} }
 
 }
}
