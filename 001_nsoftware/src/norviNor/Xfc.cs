/*
 * Keeps decoded output in kqa with a write cursor (position), a write limit (written) and a read
 * cursor (written_pos). g sets the limit. h appends literal bytes, x copies a back-reference from
 * earlier output, and E copies 16 bytes from a caller's array; each of these returns false when
 * the limit would be passed. P drains the bytes between the read cursor and position into a
 * caller's buffer.
 */
using System;

namespace norviNor {

	internal sealed class Xfc
	{
	private long end = 0;
	private long position = 0;
	private long written = 0;
	private long written_pos = 0;

	internal Xak kqa = new Xak();
	public Xfc()
	{
	   this.end = 0;
	   this.position = 0;
	}

	/// <summary>
	/// The limit is relative to the current write cursor: with position 100, g(50) allows writes up
	/// to index 150.
	/// </summary>
	public void g(long pos)
	{
	   this.written = position + pos;
	}

	  public int R()
	{
	  return (int)(position - written_pos);
	}

	   public int P(byte[] buf, int off, int len)
	{
	   // to_read is an end index, not a count: written_pos 10, len 100 and position 50 give 40
	   // bytes copied.
	   int to_read = (int)(written_pos + len);
	   if (to_read > position)
	   {
		  to_read = (int)position;
	   }

	   byte[] tmp = kqa.WS((int)written_pos, to_read);
	   Array.Copy(tmp, 0, buf, off, tmp.Length);

	   written_pos = written_pos + tmp.Length;
	   return tmp.Length;
	}

	  public bool h(byte[] buf, int off, int len)
	{
	  int to_write = (int)position;
	  long available = written - to_write;
	  if (available < len)
	  {
		return false;
	  }

	  Write(to_write, buf, off, len);
	  position = to_write + len;
	  return true;
	}

	private static void ToByteArray(byte[] input, int inputOffset, byte[] dest, int destOffset, int numBytes)
	{
	  for (int i = 0; i < numBytes; i++)
	  {
		dest[destOffset + i] = input[inputOffset + i];
	  }
	}

	private static void Assert(bool condition)
	{
	  if (!condition)
	  {
		throw new System.Exception("assert error");
	  }
	}

	/// <summary>
	/// Indices at or past kqa.F() go through kqa.Bc, and lower ones overwrite kqa.b() in place.
	/// </summary>
	private void Write(int pos, byte[] src, int off, int len)
	{
	   for (int i = 0; i < len; i++)
	   {
		  byte b = src[off + i];
		  int x = pos + i;
		  if (x >= kqa.F())
		  {
			 kqa.Bc(b);
		  }
		  else
		  {
			kqa.b()[x] = b;
		  }
	   }
	}

	  internal static int C = 5;
	  internal static int n = C * 2;

	public bool x(int distance, int len)
	{
	   int pos = (int)position;
	   long available = written - pos;

	   Assert(pos >= end);
	   long actual_distance = pos - end;

	   // The match must not reach before end: pos 3, end 0 and distance 4 give 3 <= 3, so the copy
	   // is refused.
	   if (actual_distance <= distance - 1)
	   {
		  return false;
	   }
	   // The fast path copies a full 16 bytes in two 8-byte steps even when len is smaller.
	   // available >= 16 keeps the surplus inside the limit, and only len is added to position, so
	   // later writes overwrite the surplus.
	   if (len <= 16 && distance >= 8 && available >= 16)
	   {
		   byte[] tmp = new byte[8];
		   byte[] buf_ = kqa.b();

		   MyArray(buf_, pos - distance, tmp, 0);
		   Write(pos, tmp, 0, tmp.Length);
		   buf_ = kqa.b();
		   MyArray(buf_, pos - distance + 8, tmp, 0);
		   Write(pos + 8, tmp, 0, tmp.Length);
	   }
	   else
	   {
		  byte[] buf2 = kqa.b();

		  int offset = pos + len - kqa.F();
		  if (offset > 0)
		  {
			 kqa.F(new byte[offset]);
			 buf2 = kqa.b();
		  }
		  // Both copies run forward one byte at a time, so an overlapping match repeats its
		  // pattern: distance 2 and len 5 over "ab" yield "ababa".
		  if (available >= len + n)
		  {
			 ToByteArray(buf2, pos - distance, buf2, pos, len);
		  }
		  else
		  {
			 if (available < len)
			 {
				return false;
			 }
			 eH(buf2, pos - distance, buf2, pos, len);
		  }
	   }
	   position = pos + len;
	   return true;
	}

	internal static void eH(byte[] src, int sOfs, byte[] dst, int dOfs, int len)
	{
		Assert(len > 0);
		do
		{
			dst[dOfs++] = src[sOfs++];
		}while (--len > 0);
	}

	public bool E(byte[] src, int sOfs, int dist, int len)
	{
	   int pos = (int)position;
	   long available = written - pos;

	   // Only the 16-byte case is handled here; false leaves position unchanged so the caller can
	   // copy another way.
	   if (len <= 16 && dist >= 16 + C && available >= 16)
	   {
			byte[] tmp = new byte[8];

		   MyArray(src, sOfs, tmp, 0);
		   Write(pos, tmp, 0, tmp.Length);
		   MyArray(src, sOfs + 8, tmp, 0);
		   Write(pos + 8, tmp, 0, tmp.Length);
		   position = pos + len;
		   return true;
	   }
	   return false;
	}

	private static void MyArray(byte[] src, int sOfs, byte[] dst, int dOfs)
	{
	   dst[dOfs + 0] = src[sOfs + 0];
	   dst[dOfs + 1] = src[sOfs + 1];
	   dst[dOfs + 2] = src[sOfs + 2];
	   dst[dOfs + 3] = src[sOfs + 3];
	   dst[dOfs + 4] = src[sOfs + 4];
	   dst[dOfs + 5] = src[sOfs + 5];
	   dst[dOfs + 6] = src[sOfs + 6];
	   dst[dOfs + 7] = src[sOfs + 7];
	}
	}

}
