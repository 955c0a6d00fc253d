using System;

// The PGPReader engine's event sink and its event delegates (absent from Core in the first commit; the App.Items and
// App.OfficeEncryption units hold the same interface in their own namespaces), written from their callers
// (Core.PgpReaderComponent, nsoftware PGPReader, which implements the interface).
namespace Core
{
	public interface IDecryptionEvents2
	{
		void FireError(int ErrorCode, string Description);
		void FireEncryptionInfo(string KeyIDs, int EncryptedProtection, bool PassphraseUsed);
		void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);
		void FireFileExtractionFinish(string Filename, string Timestamp);
		void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);
		void FireSigned(string KeyIDs, int SignatureType);
		void FireMultipleFilesFound(string TarFilename, bool[] Proceed);
		void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
		void FireProgress(long Current, long Total, bool[] Cancel);
	}

	public delegate void FileSkipEvent(object Sender, string Filename, string Timestamp, ref bool Skip);

	public delegate void FileTimestampEvent(object Sender, string Filename, string Timestamp);

	public delegate void PassphraseEvent(object Sender, ref string Passphrase, ref bool Skip);

	public delegate void PgpSignatureEvent(object Sender, string KeyIDs, int SignatureType);
}
