using System.Threading;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
 /// <summary>
 ///   The event arguments carry the information about the transfer event of GRPC.
 /// </summary>
 /// <remarks>
 ///   This event is fired while a document transfer is taking place, when one chunk of data has been
 /// transferred.  The application can display the data as it arrives.
 /// </remarks>
 public class GRPCTransferEventArgs : AsyncEventArgs {
 internal string Charset;
 internal int _Direction;
 /// <summary>
 /// A running total of plain-text bytes for the whole transfer, not the size of this chunk.
 /// </summary>
 internal long _BytesTransferred;
 /// <summary>
 /// This stays 0 when the server sends no Content-Length, since the total size is then unknown.
 /// </summary>
 internal int _PercentDone;
 /// <summary>
 /// Holds only the bytes of this chunk and is replaced on each event, so copy it if it must outlive
 /// the handler.
 /// </summary>
 internal byte[] _TextB;

        /// <summary>
        ///   Constructs an object of GRPCTransferEventArgs type.
        /// </summary>
        public GRPCTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

        }

 /// <summary>
 ///   Indicates if data was sent or received.
 /// </summary>
 /// <remarks>
 ///   Indicates if data was sent or received (0-Send, 1-Receive).
 /// </remarks>
 public int Direction { get {return _Direction;} }

 /// <summary>
 ///   The total number of bytes that have been transferred by the control.
 /// </summary>
 /// <remarks>
 ///   The total number of bytes that have been transferred by the control (plain text).
 /// </remarks>
 public long BytesTransferred { get {return _BytesTransferred;} }

 /// <summary>
 ///   The percent of the document that has been transferred.
 /// </summary>
 /// <remarks>
 ///   If a "Content-Length" header is not sent by the server, the control will not be able to determine the percent of the document
 /// that has been transferred, and this value will always be 0.
 /// </remarks>
 public int PercentDone { get {return _PercentDone;} }

 /// <summary>
 ///   The text of the document being transferred.
 /// </summary>
 /// <remarks>
 ///   The text of the document being transferred.  Warning: This string changes with
 /// each event.
 /// </remarks>
 public byte[] TextB { get {return _TextB;} }///<summary>A string representation of TextB</summary>
 /// <summary>
 /// This decodes TextB with Charset on every read instead of storing the result.
 /// </summary>
 public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); }}
 
 }
}
