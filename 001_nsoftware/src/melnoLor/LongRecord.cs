/*
 * Holds a long in a private field when base L is null, otherwise reads and writes it through L at
 * R + 8.
 */
namespace melnoLor {
    internal sealed class LongRecord : Fxq {
        private long localValue;
        public LongRecord(FxW buffer, int offset) : base(buffer, offset) {
        }
        public LongRecord() {
        }
        public long GetValue() {
            if (base.L == null) {
                return localValue;
            } else {
                return base.L.b(R + 8);
            }
        }
        public void SetValue(long value) {
            if (base.L == null) {
                localValue = value;
            } else {
                base.L.X(R + 8, value);
            }
        }
        public static FxB ToPointer(LongRecord record) {
            return new FxB(((Fxq)record).L, record.R);
        }
        public int Advance(int count) {
            // Steps R 12 per record, e.g. count 2 from R 0 gives 24; a negative count moves back.
            R += count * 12;
            return R;
        }
    }
}
