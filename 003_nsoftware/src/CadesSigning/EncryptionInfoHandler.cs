/*
 * A notification reporting key ids and two flags for integrity protection and passphrase use.
 */
namespace CadesSigning
{
    public delegate void EncryptionInfoHandler(object Sender, string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);
}
