/*
 * The byte totals and CloseReason are ref, so the handler may change them before the raiser reads
 * them.
 */
namespace App.Events
{
    public delegate void ConnectionClosedHandler(object Sender, ref long TotalBytesSent, ref long TotalBytesReceived, ref string CloseReason);
}
