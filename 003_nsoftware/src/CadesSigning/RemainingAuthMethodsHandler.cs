/*
 * Unlike AuthMethodsHandler, every string here is passed by value, so nothing returns to the
 * invoker.
 */
namespace CadesSigning
{
public delegate void RemainingAuthMethodsHandler(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);
}
