/*
 * Byte source over a ByteBuffer that callers fill with AppendBytes or AppendRange; ReadByte
 * returns entries in order. Position -1 means nothing has been read since the last reset. Reaching
 * the end and Close both call b on the buffer and set position back to -1.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
	internal sealed class ReplayByteSource : ByteSourceBase
	{
		private ByteBuffer data = new ByteBuffer();
		private int position = -1;
		public ReplayByteSource()
		{
		}
		public void AppendBytes(byte[] bytes)
		{
			this.data.J(bytes);
		}
		public void AppendRange(byte[] bytes, int offset, int count)
		{
			this.data.v(bytes, offset, count);
		}
		public void DiscardConsumed()
		{
			// Nothing happens before the first read or when the buffer is empty.
			if (this.position >= 0 && this.data.l() > 0)
			{
				this.data.Y(0, this.position);
				this.position = -1;
			}
		}
		public override int ReadByte()
		{
			// Position is pre-incremented, so from -1 the first read is index 0.
			this.position++;
			if (this.position >= 0 && this.position < this.data.l())
			{
				return (int)this.data.H(this.position) & 255;
			}
			this.position = -1;
			this.data.b();
			return -1;
		}
		public override int Available()
		{
			// With position -1, all l() entries are available; otherwise only those after
			// position, so l() of 10 at position 3 gives 10 - 3 - 1 = 6.
			return (this.position >= 0) ? (this.data.l() - this.position - 1) : this.data.l();
		}
		public override void Close()
		{
			this.data.b();
			this.position = -1;
		}
	}
}
