/*
 * A callback where the handler may rewrite AuthRes and RemainingAuthMethods by reference.
 */
namespace CadesSigning
{
    public delegate void AuthResultHandler(object Sender, string UserID, string AuthMethod, ref int AuthRes, ref string RemainingAuthMethods);
}
