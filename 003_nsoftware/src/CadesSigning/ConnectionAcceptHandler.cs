/*
 * Has the same shape as AcceptHandler; the handler's decision travels back through the ref Accept
 * flag.
 */
namespace CadesSigning
{
    public delegate void ConnectionAcceptHandler(object Sender, ref bool Accept);
}
