/*
 * A callback letting the handler request cancellation by setting the ref Cancel flag.
 */
namespace CadesSigning
{
    public delegate void CancelHandler(object Sender, ref bool Cancel);
}
