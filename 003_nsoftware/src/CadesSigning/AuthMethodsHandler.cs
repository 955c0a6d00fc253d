/*
 * Callback that lets a handler rewrite the AuthMethods string for a UserID through its ref
 * parameter.
 */
namespace CadesSigning
{
public delegate void AuthMethodsHandler(object Sender, string UserID, ref string AuthMethods);
}
