/*
 * Callbacks for an archive run: per-file preparation, before and after compression notices,
 * progress with overall totals, recipient reports, password requests and prompts for an action on
 * one entry.
 */
using System;
namespace App.OfficeEncryption {

public interface ICompressionEvents {
	void FireError(int ErrorCode, string Description);
	/// <summary>
	/// DataSource, LocalPath and Action are arrays, so an implementer can replace the values the
	/// caller passed in.
	/// </summary>
	void FirePrepareFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);
	void FireBeforeCompressFile(string Path, long FileSize, int DataSource);
	void FireAfterCompressFile(string Path, long FileSize, int DataSource);
	void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
	void FireRecipientFound(string RecipientHash, bool CertFound);
	void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
	void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
