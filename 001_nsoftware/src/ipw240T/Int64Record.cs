/*
 * Wraps a 64-bit value kept in a local field when no handler is set, and otherwise read and
 * written through the handler at offset 8 past recordptr.
 */
using System.Windows.Forms;

namespace ipw240T {
	internal sealed class Int64Record : StructRecord {
		private long value;
		public Int64Record(RecordHandler handler, int i) : base(handler, i) {}

		public Int64Record() {}

		public long GetValue() {
			if (handler == null) {
				return value;
			}
			return handler.GetLARGEINTValue(recordptr + 8);
		}

		public void SetValue(long newValue) {
			if (handler == null) {
				value = newValue;
			}
			else {
				handler.SetLARGEINTValue(recordptr + 8, newValue);
			}
		}

		public static RecordView ToView(Int64Record obj) {
			return new RecordView(obj.handler, obj.recordptr);
		}

		public int Advance(int i) {
			// Moves in steps of 12; for example, recordptr 100 with i 2 gives 124.
			recordptr = recordptr + i * 12;
			return recordptr;
		}
	}
}
