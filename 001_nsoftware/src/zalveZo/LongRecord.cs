/*
 * Keeps a long in a private field when base.x is null, and otherwise reads and writes it through
 * base.x at this record's offset.
 */
using zalveZo;

namespace zalveZo {
	internal sealed class LongRecord : ChX {
		private long value;

		public LongRecord(ChK buffer, int offset) : base(buffer, offset) { }

		public LongRecord() {
		}

		public long GetValue() {
			if (base.x == null)
			{
				return value;
			}
			else
			{
				// The long sits 8 bytes past the record's start W, so with W = 32 it is read at
				// 40.
				return base.x.R(this.W + 8);
			}
		}

		public void SetValue(long newValue) {
			if (base.x == null)
			{
				value = newValue;
			}
			else
			{
				base.x.y(this.W + 8, newValue);
			}
		}

		public static ChJ ToReference(LongRecord record) {
			return new ChJ(((ChX)record).x, record.W);
		}

		public int Advance(int count) {
			// Steps by whole 16-byte records, so a count of 2 adds 32.
			this.W += count * 16;
			return this.W;
		}
	}
}
