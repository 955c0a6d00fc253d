/*
 * Adds typed helpers on top of TElCompoundFileVirtualStream. A table stream writes 32-bit values
 * as four little-endian bytes. A directory stream reads and writes whole 128-byte directory
 * entries, converting them with the SBCompoundFileBase serializers.
 */
using SBUtils;

namespace SBCompoundFile {
    public class TElCompoundFileTableStream : TElCompoundFileVirtualStream {
        public int Write(uint Value) {
            int ret;

            byte[] Buf = null;

            SBUtils.__Global.SetLength(ref Buf, 4);
            // The least significant byte goes first, so 0x11223344 is written as 44 33 22 11.
            Buf[0] = (byte)(Value);
            Buf[1] = (byte)(Value >> 8);
            Buf[2] = (byte)(Value >> 16);
            Buf[3] = (byte)(Value >> 24);
            // Returns whatever the byte-level Write reports, which callers can compare with 4 to
            // detect a short write.
            ret = this.Write(Buf, 4);
            return ret;
        }

        public TElCompoundFileTableStream(TElCompoundFileStorage Storage) : base(Storage) {
        }

        public TElCompoundFileTableStream(TElCompoundFileStorage Storage, TElCompoundFileStreamEntry StreamEntry) : base(Storage, StreamEntry) {
        }
    }

    public class TElCompoundFileDirectoryStream : TElCompoundFileVirtualStream {
        public int Read(ref SBCompoundFileBase.TSBCompoundFileDirectoryEntry Value) {
            int ret;

            byte[] Buf = null;

            SBUtils.__Global.SetLength(ref Buf, 128);
            ret = this.Read(Buf, 0, Buf.Length);
            // The entry is decoded only after a full 128 bytes arrive. On a short read, Value
            // keeps its previous contents and the smaller count is returned.
            if (ret == Buf.Length) {
                SBCompoundFileBase.__Global.GetCompoundFileDirectoryEntryFromByteArray(Buf, 0, ref Value);
            }

            SBUtils.__Global.ReleaseArray(ref Buf);
            return ret;
        }

        public int Write(SBCompoundFileBase.TSBCompoundFileDirectoryEntry Value) {
            int ret;

            byte[] Buf = null;
            try {
                SBUtils.__Global.SetLength(ref Buf, 128);
                // Serializes at offset 0 of a buffer that exactly fits one entry, so the
                // serializer's size check passes.
                SBCompoundFileBase.__Global.GetByteArrayFromCompoundFileDirectoryEntry(Value, ref Buf, 0);
                ret = this.Write(Buf, Buf.Length);
            } finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }

            return ret;
        }

        public TElCompoundFileDirectoryStream(TElCompoundFileStorage Storage) : base(Storage) {
        }

        public TElCompoundFileDirectoryStream(TElCompoundFileStorage Storage, TElCompoundFileStreamEntry StreamEntry) : base(Storage, StreamEntry) {
        }
    }
}
