/*
 * A callback passing authentication details; the handler writes its verdict as a string into
 * Valid.
 */
namespace CadesSigning
{
    public delegate void AuthValidationHandler(object Sender, string UserID, string AuthMethod, string AuthToken, string AuthMethodData, ref string Valid);
}
