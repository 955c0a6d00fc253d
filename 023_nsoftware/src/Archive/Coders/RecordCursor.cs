/*
 * Reads and writes a long value 8 bytes past the cursor position, falling back to a local field
 * when `_EzA` is null, and advances the position in 12-byte records.
 */
namespace Archive.Coders
{
	internal class RecordCursor : PageCursorBase
	{
		private long detachedValue;
		public long ReadValue()
		{
			if (_EzA == null)
			{
				return this.detachedValue;
			}
			return this._EzA._6pA(this._AG + 8);
		}
		public void WriteValue(long value)
		{
			if (this._EzA == null)
			{
				this.detachedValue = value;
				return;
			}
			this._EzA._pF(this._AG + 8, value);
		}
		public RecordCursor(Page page, int offset) : base(page, offset)
		{
		}
		public RecordCursor()
		{
		}
		public static PageRef ToPageRef(RecordCursor cursor)
		{
			return new PageRef(cursor._EzA, cursor._AG);
		}
		public int Advance(int count)
		{
			// Each record is 12 bytes, so advancing by 2 from 0 returns 24.
			this._AG += count * 12;
			return this._AG;
		}
	}
}
