/*
 * Declares the callbacks raised while extracting an archive. The methods return void, so answers
 * go back through array parameters: the implementer stores into DataSource, LocalPath, Skip,
 * Cancel, ValidateSig, ValidateChain or Action, and the caller reads the same arrays after the
 * call.
 */
using System;


namespace Collections {
	public interface IArchiveEvents {
		void FireError(int ErrorCode, string Description);
		/// <summary>
		/// The per-file answers (source, destination path, skip) arrive as arrays, while
		/// FireAfterExtractFile gets the data source by value only.
		/// </summary>
		void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, bool[] Skip);
		void FireAfterExtractFile(string Path, long FileSize, int DataSource);
		void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
		void FireRecipientFound(string RecipientHash, bool CertFound);
		void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
		void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
		void FireNotification(string EventID, string EventParam);
	}
}
