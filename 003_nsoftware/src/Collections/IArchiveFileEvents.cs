/*
 * Declares the callbacks raised while building an archive. FirePrepareFile receives DataSource,
 * LocalPath and Action as arrays the implementer can fill. The compress notifications take the
 * data source by value and can change nothing.
 */
using System;

namespace Collections {

public interface IArchiveFileEvents {
	void FireError(int ErrorCode, string Description);
	void FirePrepareFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);
	void FireBeforeCompressFile(string Path, long FileSize, int DataSource);
	void FireAfterCompressFile(string Path, long FileSize, int DataSource);
	void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
	void FireRecipientFound(string RecipientHash, bool CertFound);
	void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
	void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
	void FireNotification(string EventID, string EventParam);
}

}
