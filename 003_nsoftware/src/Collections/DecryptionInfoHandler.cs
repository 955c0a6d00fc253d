/*
 * Declares a callback that reports key IDs plus two flags; the handler can change nothing.
 */
namespace Collections {
public delegate void DecryptionInfoHandler(object Sender, string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);

}
