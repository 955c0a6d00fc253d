/*
 * Delegate reporting KeyIDs plus integrity and passphrase flags to a handler.
 */
namespace Core
{
	public delegate void DecryptionInfoEventHandler(object Sender, string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);
}
