/*
 * Handler supplies Passphrase or sets Skip through ref, given KeyID, UserID and MainKey.
 */
namespace CadesSigning
{
public delegate void KeyPassphraseHandler(object Sender, string KeyID, string UserID, bool MainKey, ref string Passphrase, ref bool Skip);
}
