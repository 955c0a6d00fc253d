/*
 * Key callbacks; the Passphrase, Skip, Cancel and SignedData arrays carry replies back. Unlike
 * IFileTransferEvents2.FireProgress, Current precedes Total here.
 */
namespace Core
{
	public interface IKeyPassphraseEvents2
	{
		void FireError(int ErrorCode, string Description);
		void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
		void FireProgress(long Current, long Total, bool[] Cancel);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
	}
}
