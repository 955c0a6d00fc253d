/*
 * Both AuthMethodPars and AuthMethodData are ref, so the raiser sees any values the handler
 * writes.
 */
namespace App.Events
{
    public delegate void AuthMethodParamsHandler(object Sender, string UserID, string AuthMethod, ref string AuthMethodPars, ref string AuthMethodData);
}
