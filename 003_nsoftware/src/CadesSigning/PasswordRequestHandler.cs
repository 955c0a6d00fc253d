/*
 * The handler returns Password for NeededFor, or sets Cancel, via ref parameters.
 */
namespace CadesSigning
{
    public delegate void PasswordRequestHandler(object Sender, string NeededFor, ref string Password, ref bool Cancel);
}
