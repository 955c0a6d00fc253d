/*
 * Reads and writes a long, keeping it in a local field when B is null and otherwise going through
 * B at S plus 8, and steps S in units of 12.
 */
namespace XmlEncryption {
    internal sealed class RecordCursor : RecordBase {
        private long storedValue;
        public RecordCursor(RecordSource source, int index) : base(source, index) {
        }
        public RecordCursor() {
        }
        public long ReadLong() {
            if (B == null) {
                return storedValue;
            } else {
                return B.m(S + 8);
            }
        }
        public void WriteLong(long value) {
            if (B == null) {
                storedValue = value;
            } else {
                B.H(S + 8, value);
            }
        }
        public static RecordSlice CreateSlice(RecordCursor cursor) {
            return new RecordSlice(cursor.B, cursor.S);
        }
        /// <summary>
        /// Adds 12 per count to S and returns the new S; from S 0, count 3 gives 36.
        /// </summary>
        public int Advance(int count) {
            S += count * 12;
            return S;
        }
    }
}
