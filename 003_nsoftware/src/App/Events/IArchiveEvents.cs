/*
 * Callback contract for extracting archive entries: the raiser announces files before and after
 * extraction, reports progress, and reports the recipients and signatures it finds. Because writes
 * to an array's elements are visible to the caller, the array parameters serve as return slots.
 */
namespace App.Events
{
    public interface IArchiveEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// DataSource, LocalPath and Skip are arrays that the implementer can write into, handing
        /// values for this entry back to the caller.
        /// </summary>
        void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, bool[] Skip);
        void FireAfterExtractFile(string Path, long FileSize, int DataSource);
        void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
        void FireRecipientFound(byte[] RecipientHash, bool CertFound);
        void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
        void FireNotification(string EventID, string EventParam);
    }
}
