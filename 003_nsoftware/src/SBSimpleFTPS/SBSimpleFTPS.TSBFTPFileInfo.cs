/*
 * Holds one FTP directory entry's fields. Cleanup passes only the FileName and RawData strings to
 * ReleaseString by reference and leaves the numeric and date fields as they are.
 */
using System;

namespace SBSimpleFTPS {
    public struct TSBFTPFileInfo {
        public string FileName;
        public long FileSize;
        public short FileType;
        public DateTime FileDate;
        public short EntryFormat;
        public string RawData;

        public void Cleanup() {
            SBUtils.__Global.ReleaseString(ref FileName);
            SBUtils.__Global.ReleaseString(ref RawData);
        }
    }

}
