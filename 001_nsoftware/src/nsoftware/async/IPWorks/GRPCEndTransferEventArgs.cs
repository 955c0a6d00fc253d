using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the EndTransfer event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired when GRPC has finished transferring the body.
 /// </remarks>
 public class GRPCEndTransferEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// 0 means data was sent and 1 means received, the same encoding StartTransfer and Transfer use.
 /// </summary>
 internal int _Direction;

        /// <summary>
        ///   Constructs an object of GRPCEndTransferEventArgs type.
        /// </summary>
        public GRPCEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   Indicates if data was sent or received.
 /// </summary>
 /// <remarks>
 ///   Indicates if data was sent or received (0-Send, 1-Receive).
 /// </remarks>
 public int Direction { get {return _Direction;} }
 
 }
}
