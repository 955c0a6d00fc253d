using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the messageIn event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event fires when a message is received from the GRPC server.
 /// </remarks>
 public class GRPCMessageInEventArgs : AsyncEventArgs {
 internal string Charset;
 /// <summary>
 /// Mirrors the Compressed flag of the gRPC message prefix, so the payload may still need
 /// decompressing.
 /// </summary>
 internal bool _Compressed;
 /// <summary>
 /// Counts only the message body; the flag and length prefix are not included.
 /// </summary>
 internal int _MessageLength;

        /// <summary>
        ///   Constructs an object of GRPCMessageInEventArgs type.
        /// </summary>
        public GRPCMessageInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   true if the message was compressed; otherwise false.
 /// </summary>
 /// <remarks>
 ///   Reflects the Compressed bit flag of the gRPC Message-Format header.
 /// </remarks>
 public bool Compressed { get {return _Compressed;} }

 /// <summary>
 ///   The length in bytes of the incoming message; does not include headers.
 /// </summary>
 /// <remarks>
 ///   Reports the length of the gRPC message.  This does not include the Message-Type
 /// or Message-Length headers.
 /// </remarks>
 public int MessageLength { get {return _MessageLength;} }
 
 }
}
