/*
 * Callback whose handler can supply AuthMethodPars and AuthMethodData through ref parameters,
 * given a UserID and AuthMethod.
 */
namespace CadesSigning
{
public delegate void AuthMethodDataHandler(object Sender, string UserID, string AuthMethod, ref string AuthMethodPars, ref string AuthMethodData);
}
