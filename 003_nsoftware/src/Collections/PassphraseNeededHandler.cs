/*
 * Adds KeyID, UserID and MainKey context to the ref Passphrase and Skip.
 */
namespace Collections {
public delegate void PassphraseNeededHandler(object Sender, string KeyID, string UserID, bool MainKey, ref string Passphrase, ref bool Skip);

}
