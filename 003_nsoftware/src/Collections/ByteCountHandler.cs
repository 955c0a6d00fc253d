/*
 * Declares a callback whose handler can overwrite both byte totals and the close reason, all
 * passed by ref.
 */
namespace Collections {
public delegate void ByteCountHandler(object Sender, ref long TotalBytesSent, ref long TotalBytesReceived, ref string CloseReason);

}
