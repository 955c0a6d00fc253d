/*
 * Reports an authentication attempt with the user ID, the method tried and the remaining methods;
 * nothing flows back.
 */
namespace App.Events
{
    public delegate void AuthAttemptHandler(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);
}
