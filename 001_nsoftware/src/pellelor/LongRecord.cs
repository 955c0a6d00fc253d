/*
 * Holds a long either in a private field, when no memory block is attached, or inside the block
 * eight bytes past the view's offset; GetValue and SetValue choose the store by checking whether
 * block is null.
 */
namespace pellelor {
    internal sealed class LongRecord : MemoryView {
        private long value;

        public LongRecord(MemoryBlock block, int offset) : base(block, offset) {
        }

        public LongRecord() {
        }

        public long GetValue() {
            if (block == null) {
                return this.value;
            } else {
                return block.ReadInt64(base.Offset + 8);
            }
        }

        public void SetValue(long newValue) {
            if (block == null) {
                this.value = newValue;
            } else {
                block.WriteInt64(base.Offset + 8, newValue);
            }
        }

        public static MemoryPointer ToPointer(LongRecord record) {
            return new MemoryPointer(record.block, record.Offset);
        }

        public int Advance(int count) {
            // Steps the offset by 12 bytes per count, so Advance(2) from offset 10 moves it to 34
            // and returns 34.
            base.Offset = base.Offset + count * 12;
            return base.Offset;
        }
    }
}
