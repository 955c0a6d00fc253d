// The PGPKeyManager engine's event sink (absent from Core in the first commit; the CadesSigning and App.Events units hold
// wider interfaces of this name), written from its callers: Core.KeyManager asks it for key passphrases, the
// nsoftware PGPKeyManager component implements it.
namespace Core
{
	public interface IKeyPassphraseEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
		void FireNotification(string EventID, string EventParam);
	}
}
