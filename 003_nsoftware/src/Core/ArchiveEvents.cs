namespace Core
{
	// Written from their callers (absent from the first commit): the event sink interface the archive reader engine
	// (Core/ArchiveReader2.cs) reports through, as the ArchiveReader component implements it, and the three event delegates
	// the archive engines declare events of (no engine raises them; their parameters follow the matching Fire* methods).
	public interface IArchiveEvents2
	{
		void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
		void FireAfterExtractFile(string Path, long FileSize, int DataSource);
		void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] ExtractionPath, bool[] Skip);
		void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
		void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
		void FireRecipientFound(string PublicKeyHash, bool CertFound);
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
	}

	public delegate void FileDataSourceEvent(object Sender, string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);

	public delegate void FileInfoEvent(object Sender, string Path, long FileSize, int DataSource);

	public delegate void RecipientFoundEvent(object Sender, string RecipientHash, bool CertFound);
}
