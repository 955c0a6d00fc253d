/*
 * Declares callbacks for compressing files: preparing each file, before and after compressing it,
 * progress with per-item and overall totals, recipient lookup, and decryption password requests.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface ICompressionEvents
    {

        void FireError(int ErrorCode, string Description);

        /// <summary>
        /// DataSource, LocalPath and Action are arrays so the implementer can replace each value
        /// for the file at Path.
        /// </summary>
        void FirePrepareFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);

        void FireBeforeCompressFile(string Path, long FileSize, int DataSource);

        void FireAfterCompressFile(string Path, long FileSize, int DataSource);

        /// <summary>
        /// Cancel is writable on every progress report.
        /// </summary>
        void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);

        void FireRecipientFound(byte[] RecipientHash, bool CertFound);

        void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);

        void FireNotification(string EventID, string EventParam);
    }

};
