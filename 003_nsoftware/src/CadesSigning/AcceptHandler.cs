/*
 * Declares a callback whose handler answers through the ref Accept flag.
 */
namespace CadesSigning
{
    public delegate void AcceptHandler(object Sender, ref bool Accept);
}
