/*
 * Has the same shape as AcceptHandler; the handler writes its decision into Accept.
 */
namespace CadesSigning
{
    public delegate void AcceptRequestHandler(object Sender, ref bool Accept);
}
