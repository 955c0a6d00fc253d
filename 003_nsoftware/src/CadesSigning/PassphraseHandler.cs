/*
 * The handler supplies a passphrase or sets Skip, both by reference.
 */
namespace CadesSigning
{
    public delegate void PassphraseHandler(object Sender, ref string Passphrase, ref bool Skip);
}
