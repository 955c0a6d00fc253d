/*
 * Names the password target; the handler may set ref Cancel.
 */
namespace CadesSigning
{
    public delegate void PasswordNeededHandler(object Sender, string PasswordTarget, ref bool Cancel);
}
