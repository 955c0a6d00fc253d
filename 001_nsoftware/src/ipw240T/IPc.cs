/*
 * Holds Snappy decode output in the growable list a. writePosition is the end of written data,
 * limit is the furthest it may reach, and readPosition is how far y has handed bytes out. o(long)
 * sets limit, g appends literals, V is a fast path for short literals, and o(int, int) copies
 * back-references from earlier output. When a check fails, the write methods return false without
 * moving writePosition. mark stays 0, so it is the output start.
 */
using System;
using System.Runtime.ExceptionServices;

namespace ipw240T
{
	/// <exclude/>
	internal sealed class IPc  // snappy buffer
	{
		private long mark = 0;
		private long writePosition;
		private long limit;

		private long readPosition;

		internal IEX a = new IEX();

		public IPc()
		{
			mark = 0;
			writePosition = 0;
		}

		public void o(long size
				)
		{
			// limit counts from the current write end; for example, called at 0 with size 100, it
			// allows 100 bytes.
			limit = writePosition + size;
		}

		public int w()
		{
			return (int)(writePosition - readPosition);
		}

		public int y(byte[] target, int offset, int length) {
			// The copy is clamped to written data, so it returns fewer than length bytes near the
			// end and 0 once everything has been read.
			int lastIndex = (int) (readPosition + length);
			if (lastIndex > writePosition) {
				lastIndex = (int) writePosition;
			}
				
			byte[] out1 = a.o((int) readPosition, lastIndex);
			Array.Copy(out1, 0, target, offset, out1.Length);
			readPosition += out1.Length;
			return out1.Length;
		}

		public bool g(byte[] source, int offset, int length)
		{
			int position = (int)writePosition;
			long room = limit - position;
			if (room < length)
			{
				return false;
			}

			WriteAt(position, source, offset, length);
			writePosition = position + length;
			return true;
		}

		private static void Copy(byte[] src, int srcOffset, byte[] dst, int dstOffset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				dst[dstOffset + i] = src[srcOffset + i];
			}
		}

		private static void Assert(bool cond)
		{
			if (!cond)
			{
				throw new System.Exception("assert error");
			}
		}

		private void WriteAt(int index, byte[] buffer, int off, int len)
		{
			// Positions at or past the end of a are appended, and lower positions are set through
			// a.l(). index must therefore not exceed the current end.
			for (var i = 0; i < len; i++)
			{
				var bt = buffer[off + i];
				var pos = index + i;
				if (pos >= a.A())
				{
					a.V(bt);
					continue;
				}
				a.l()[pos] = bt;
			}
		}

		public bool o(int offset, int length)
		{
			int position = (int)writePosition;
			long available = limit - position;

			Assert(position >= mark);
			long written = position - mark;

			// An offset reaching before the output start is refused. For example, with 10 bytes
			// written, offset 11 returns false.
			if(written <= (offset - 1))//try to start copy process from unallocated data
			{
				return false;
			}

			// Short copies always move 16 bytes in two 8-byte chunks but advance writePosition
			// only by length. available >= 16 keeps the extra bytes within limit. offset >= 8
			// means each source chunk is written before it is read. a.l() is fetched again because
			// the first WriteAt may have grown a.
			if (length <= 16 && offset >= 8 && (available >= 16))
			{
				byte[] tmpArrSrc;
				byte[] tmpArrDst = new byte[8];

				tmpArrSrc = a.l();
				CopyLong(tmpArrSrc, position - offset, tmpArrDst, 0);
				WriteAt(position, tmpArrDst, 0, tmpArrDst.Length);
				tmpArrSrc = a.l();
				CopyLong(tmpArrSrc, position - offset + 8, tmpArrDst, 0);
				WriteAt(position + 8, tmpArrDst, 0, tmpArrDst.Length);
			}
			else
			{
				byte[] tmpArr;

				tmpArr = a.l();
				// a is padded with zeros to position + length, so the byte copies below have room.
				var missing = position + length - a.A();
				if (missing > 0) {
					a.x(new byte[missing]);
					tmpArr = a.l();
				}

				// Both branches copy forward one byte at a time, so overlapping copies repeat
				// earlier output. For example, offset 1 with length 4 repeats the last byte four
				// times.
				if (available >= (length + t))
				{
					Copy(tmpArr, position - offset, tmpArr, position, length);
				}
				else
				{
					if (available < length)
					{
						return false;
					}
					p(tmpArr, position - offset, tmpArr, position, length);
				}
			}
			writePosition = position + length;
			return true;

		}

		internal static void p(byte[] src, int srcOffset, byte[] dst, int dstOffset, int count)
		{
			Assert(count > 0);
			do
			{
				dst[dstOffset++] = src[srcOffset++];
			} while (--count > 0);
		}

		public bool V(byte[] source, int sourceOffset, int sourceRemaining, int length)
		{
			int position = (int)writePosition;
			long room = limit - position;
			// Copies 16 bytes whatever length is, so it needs 16 + W source bytes and 16 of room.
			// Otherwise it returns false and writes nothing.
			if ((length <= 16) && (sourceRemaining >= (16 + W)) && (room >= 16))
			{
				byte[] tmpArrDst = new byte[8];
				CopyLong(source, sourceOffset, tmpArrDst, 0);
				WriteAt(position, tmpArrDst, 0, tmpArrDst.Length);
				CopyLong(source, sourceOffset + 8, tmpArrDst, 0);
				WriteAt(position + 8, tmpArrDst, 0, tmpArrDst.Length);
				writePosition = position + length;
				return true;
			}
			return false;
		}

		private static void CopyLong(byte[] src, int srcOffset, byte[] dst, int dstOffset)
		{
			Array.Copy(src, srcOffset, dst, dstOffset, 8);
		}
		internal static int W = 5;
		internal static int t = 10;
	}
}
