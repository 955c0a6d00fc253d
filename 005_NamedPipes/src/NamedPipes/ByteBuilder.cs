using System;

namespace NamedPipes {
/// <summary>
/// A byte buffer.
/// </summary>
internal class ByteBuilder {
	/// <summary>
	/// Only the first used bytes are valid; the array may be longer.
	/// </summary>
	private byte[] buffer;

	private bool exactGrowth;

	private int used; // used size

	/// <summary>
	/// The starting size that ResetBuffer shrinks back to; it is not the array's current length.
	/// </summary>
	private int allocated; // allocated size

	private bool collectOnGrow = false;
	private string encodingName = StringHelper.GetDefaultEncoding().WebName;
	public void SetCollectOnGrow(bool a) {
		collectOnGrow = a;
	}
	public void SetExactGrowth(bool a) {
		exactGrowth = a;
	}

	/// <summary>
	/// Creates a new instance of <i>ByteBuilder</i> with default buffer size.
	/// </summary>
	internal ByteBuilder():this(256) {
	}

	/// <summary>
	/// Creates a new instance of <i>ByteBuilder</i> initialized with the contents of the specified string.
	/// </summary>
	internal ByteBuilder(string a):this(StringHelper.EncodeDefault(a)) {
	}

	/// <summary>
	/// Creates a new instance of <i>ByteBuilder</i> initialized with the contents of the specified byte array.
	/// </summary>
	internal ByteBuilder(byte[] a):this(a, 0, a.Length) {
	}

	/// <summary>
	/// Creates a new instance of <i>ByteBuilder</i> initialized with the contents of the specified byte array, offset, and length.
	/// </summary>
	internal ByteBuilder(byte[] a, int b, int c):this(256) {
		SetContent(a, b, c);
	}

	/// <summary>
	/// Creates a new instance of <i>ByteBuilder</i> preallocated to the specified buffer size.
	/// </summary>
	internal ByteBuilder(int a) {
		this.buffer = new byte[a];
		this.allocated = a;
	}

	public ByteBuilder SetEncoding(string a) {
		this.encodingName = a;
		return this;
	}
	
	/// <summary>
	/// Resets this buffer, clearing all existing bytes in preparation for new data.  Invoking this method
	/// also shrinks the size of this buffer back to the originally allocated space.
	/// </summary>
	public void ResetBuffer() {
		this.used = 0;
		if (this.buffer.Length != this.allocated) {
			// Shrink data array back to originally allocated space
			this.buffer = new byte[allocated];
		}
	}

	/// <summary>
	/// Resets this buffer, but does NOT clear the previously allocated array.
	/// </summary>
	public void Clear() {
		this.used = 0;
	}

	/// <summary>
	/// Changes the number of bytes initially allocated to this buffer, and then invokes reset.
	/// </summary>
	public void SetCapacity(int a) {
		this.allocated = a;
		this.ResetBuffer();
	}

	/// <summary>
	/// Sets the contents of this buffer.
	/// </summary>
	public ByteBuilder SetContent(byte[] a, int b, int c) {
		// Copies in place only when the array is strictly longer than the new content; otherwise
		// it puts in an array of exactly c bytes.
		if (this.buffer.Length > c)
			// Avoid unnecessarily reallocating a new array
			System.Array.Copy(a, b, this.buffer, 0, c);
		else
			// Replace existing data array with a new one of the same size
			this.buffer = StringHelper.CopyRange(a, b, c);
		this.used = c;
		return this;
	}

	/// <summary>
	/// Sets the contents of this buffer.
	/// </summary>
	public ByteBuilder SetContentPrefix(byte[] a, int b) {
		return this.SetContent(a, 0, b);
	}

	/// <summary>
	/// Sets the contents of this buffer.
	/// </summary>
	public ByteBuilder SetContentBytes(byte[] a) {
		return this.SetContentPrefix(a, a.Length);
	}

	/// <summary>
	/// Sets the contents of this buffer to the contents of the specified string (using this buffer's character encoding).
	/// </summary>
	/// <param name="a">the contents of this buffer</param>
	public ByteBuilder SetContentText(string a) {
		return SetContentBytes(StringHelper.EncodeString(a, this.encodingName));
	}

	/// <summary>
	/// Replaces the contents of this buffer with the specified byte array.
	/// </summary>
	public ByteBuilder WrapBytes(byte[] a) {
		// Takes the array as is without copying, so later changes through either reference show up
		// in both. allocated is left unchanged.
		this.buffer = a;
		this.used = a == null ? 0 : a.Length;
		return this;
	}

	/// <summary>
	/// Sets the contents of this buffer if this buffer is empty, otherwise appends them.
	/// </summary>
	public ByteBuilder SetOrAppend(byte[] a) {
		if (this.used != 0) {
			return Append(a);
		}
		return SetContentBytes(a);
	}

	/// <summary>
	/// Sets the contents of this buffer if this buffer is empty, otherwise appends them.
	/// </summary>
	public ByteBuilder SetOrAppendRange(byte[] a, int b, int c) {
		if (this.used != 0) {
			return AppendRange(a, b, b + c);
		}
		return SetContent(a, b, c);
	}

	/// <summary>
	/// Appends the contents of buffer <i>a</i> to this buffer.
	/// </summary>
	public ByteBuilder AppendBuilder(ByteBuilder a) {
		Append(a.ToArray());
		return this;
	}

	/// <summary>
	/// Appends the contents of the specified string (using this buffer's character encoding) to this buffer.
	/// </summary>
	public ByteBuilder AppendText(string a) {
		return Append(StringHelper.EncodeString(a, this.encodingName));
	}

	/// <summary>
	/// Appends the contents of the specified byte array to this buffer.
	/// </summary>
	public ByteBuilder Append(byte[] a) {
		return this.AppendRange(a, 0, a.Length);
	}

	/// <summary>
	/// Appends the contents of the specified byte array, from the start offset up to the end offset, to this buffer.
	/// </summary>
	public ByteBuilder AppendRange(byte[] a, int b, int c) {
		if (a != null) {
			// c is the end offset, not a length.
			var d = c - b;
			this.EnsureCapacity(d);
			System.Array.Copy(a, b, this.buffer, this.used, d);
			this.used += d;
		}
		return this;
	}

	/// <summary>
	/// Appends the contents of the specified integer to this buffer.
	/// </summary>
	public ByteBuilder AppendInt32(int a) {
		return this.Append(StringHelper.Int32ToBytes(a));
	}

	/// <summary>
	/// Appends the contents of the specified integer of the specified size (2, or 4 byter) to this buffer.
	/// </summary>
	public ByteBuilder AppendIntPair(int a, int b) {
		return this.Append(StringHelper.IntToBytes(a, b));
	}

	/// <summary>
	/// Appends the contents of the specified long integer to this buffer.
	/// </summary>
	public ByteBuilder AppendInt64(long a) {
		return this.Append(StringHelper.LongToBytes(a, 8));
	}

	/// <summary>
	/// Appends the contents of the specified byte to this buffer.
	/// </summary>
	public ByteBuilder AppendByte(byte a) {
		this.EnsureCapacity(1);
		this.buffer[this.used++] = a;
		return this;
	}

	/// <summary>
	/// Removes the contents of the buffer from the specified offsets.
	/// </summary>
	public ByteBuilder RemoveRange(int a, int b) {
		if (0 <= a && a < b && b <= this.used) {
			System.Array.Copy(this.buffer, b, this.buffer, a, this.used - b);
			this.used -= (int) b - (int) a;
		}
		return this;
	}

	/// <summary>
	/// Inserts the contents of the specified byte array at the specified offset.
	/// </summary>
	public ByteBuilder InsertBytes(byte[] a, int b) {
		var c = this.used;
		this.Append(a);
		// The new bytes are first added at the end to grow the array. If b is inside the old data,
		// the tail is moved up and a is copied in at b; otherwise the append is the insert.
		if (0 <= b && b < this.used) {
			System.Array.Copy(this.buffer, b, this.buffer, b + a.Length, c - b);
			System.Array.Copy(a, 0, this.buffer, b, a.Length);
		}
		return this;
	}

	/// <summary>
	/// Trims this buffer's data array to the specified length.  This changes the 'used' bytes property of
	/// the buffer.
	/// </summary>
	public ByteBuilder RemoveFrom(int a) {
		return this.RemoveRange(a, this.used);
	}

	/// <summary>
	/// Replaces all occurances of the original string with the specified target string, from the supplied offset to
	/// the end of the data contained within this buffer.
	/// </summary>
	public ByteBuilder ReplaceAllFrom(byte[] a, byte[] b, int c) {
		int i = 0;
		// An offset at or past used does nothing.
		if (0 <= c && c < this.used) {
			for (; ;) {
				if ((i = this.IndexOf(a, c)) == -1)
					break;
				// Moves the tail by the difference in length, then overwrites the gap with b. The
				// search goes on after the replacement, so a b that holds a is never matched
				// again.
				var d = i + a.Length;
				var e = i + b.Length;
				var f = e - d;
				this.EnsureCapacity(f);
				System.Array.Copy(this.buffer, d, this.buffer, e, this.used - d);
				System.Array.Copy(b, 0, this.buffer, i, b.Length);
				c = i + b.Length;
				this.used += f;
			}
		}
		return this;
	}

	/// <summary>
	/// Replaces all occurances of the original string with the specified target string.
	/// </summary>
	public ByteBuilder ReplaceAll(byte[] a, byte[] b) {
		return this.ReplaceAllFrom(a, b, 0);
	}

	/// <summary>
	/// Re-allocates the internal byte buffer to handle the requested size.
	/// </summary>
	private void EnsureCapacity(int a) {
		var b = this.used + a;
		if (this.buffer.Length < b) {
			// Grows by a quarter beyond the need, e.g. 256 needed gives 320. With exact growth it
			// keeps doubling from the current length, or from 1 when the array is empty.
			var c = b + b / 4;
			if (exactGrowth) {
				c = Math.Max(this.buffer.Length, 1);
				for (; c < b; c *= 2) {
					;
				}
			}
			var d = new byte[c];
			System.Array.Copy(this.buffer, 0, d, 0, this.used);
			this.buffer = d;
			if (collectOnGrow) {
				GC.Collect();
			}
		}
	}

	/// <summary>
	/// Determines if this buffer starts with the specified data.
	/// </summary>
	public bool StartsWith(byte[] a) {
		int i;
		if (this.used < a.Length)
			return false;
		for (i = 0; i < a.Length; i++) {
			if (this.buffer[i] != a[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Utility method to determine if the specified byte array contains the other specified byte array, starting at the beginning.
	/// </summary>
	public static bool HasPrefix(byte[] a, byte[] b) {
		int i;
		if (a.Length < b.Length)
			return false;
		for (i = 0; i < b.Length; i++) {
			if (a[i] != b[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Utility method to determine if the specified byte array contains the other specified byte array, starting at the end.
	/// </summary>
	public static bool HasSuffix(byte[] a, byte[] b) {
		int i;
		if (a.Length < b.Length)
			return false;
		for (i = 1; i <= b.Length; i++) {
			if (a[a.Length - i] != b[b.Length - i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Utility method to locate the first index of the specified byte array object in the supplied array, starting at the supplied offset.
	/// </summary>
	public static int FindFirst(byte[] a, byte[] b, int c) {
		return FindIndex(a, b, c, a.Length);
	}

	/// <summary>
	/// Utility method to locate the first index of the specified byte array object in the supplied array, starting at the supplied offset.
	/// </summary>
	public static int FindIndex(byte[] a, byte[] b, int c, int d) {
		int i;

		// e is one past the last start that still fits the whole pattern; an empty pattern or a
		// range shorter than it gives -1.
		var e = d - b.Length + 1;
		if (b.Length == 0 || e < 0) {
			return -1;
		}
		byte f = b[0]; // this value will be compared repeatedly inside loop

		for (int g = c; g < e; g++) {
			if (a[g] == f) {
				int j;

				for (j = 1; j < b.Length; j++) {
					if (a[g + j] != b[j])
						break;
				}
				if (j == b.Length)
					return g;
			}
		}
		return -1;
	}

	/// <summary>
	/// Utility method to locate the first index of the specified byte array object in the supplied array.
	/// </summary>
	public static int IndexOfBytes(byte[] a, byte[] b) {
		return FindIndex(a, b, 0, a.Length);
	}

	/// <summary>
	/// Locates the index of the specified bytes within this buffer's data array, using the specified start offset, or
	/// -1 if they cannot be located.
	/// </summary>
	public int IndexOf(byte[] a, int b) {
		return FindIndex(this.buffer, a, b, this.used);
	}

	/// <summary>
	/// Locates the index of the specified bytes within this buffer's data array, using the specified start/end offset,
	/// or -1 if they cannot be located.
	/// </summary>
	public int IndexOfRange(byte[] a, int b, int c) {
		return FindIndex(this.buffer, a, b, c);
	}

	/// <summary>
	/// Locates the index of the specified bytes within this buffer's data array, starting at the beginning, or
	/// -1 if they cannot be located.
	/// </summary>
	public int IndexOfInBuffer(byte[] a) {
		return FindIndex(this.buffer, a, 0, this.used);
	}

	/// <summary>
	/// Searches backward from c down to, but not counting, d, for the last match that lies fully at
	/// or before c.
	/// </summary>
	public static int FindLastIndex(byte[] a, byte[] b, int c, int d) {
		c = c - b.Length + 1;
		if (c < 0) {
			// searching backwards will overflow
			return -1;
		}
		// The pattern must not be empty, since its first byte is read without a check.
		byte e = b[0]; // this value will be compared repeatedly inside loop
		for (int f = c; f > d; f--)
		{
			if (a[f] == e) {
				int g;

				for (g = 1; g < b.Length; g++) {
					if (a[f + g] != b[g])
						break;
				}
				if (g == b.Length) {
					return f;
				}
			}
		}
		return -1;
	}

	public static int LastIndexOfBytes(byte[] a, byte[] b) {
		return FindLastIndex(a, b, a.Length - 1, -1);
	}

	public int LastIndexOfFrom(byte[] a, int b) {
		return FindLastIndex(this.buffer, a, b, -1);
	}

	public int LastIndexOfBuffer(byte[] a) {
		return FindLastIndex(this.buffer, a, this.used - 1, -1);
	}

	/// <summary>
	/// Writes the integer at the supplied index within this buffer.
	/// </summary>
	public void WriteInt32(int a, int b) {
		// Writes big-endian: the high byte goes at a. There is no bounds check against used.
		this.buffer[a + 3] = (byte) (b & 0xff);
		this.buffer[a + 2] = (byte) ((b >> 8) & 0xff);
		this.buffer[a + 1] = (byte) ((b >> 16) & 0xff);
		this.buffer[a] = (byte) ((b >> 24) & 0xff);
	}

	/// <summary>
	/// Locates and returns the integer at the supplied index within this buffer.
	/// </summary>
	public int ReadInt32(int a) {
		return (int) ((((this.buffer[a] & 0xff) << 8 | this.buffer[a + 1] & 0xff) << 8 | this.buffer[a + 2] & 0xff) << 8 | this.buffer[a + 3] & 0xff);
	}

	/// <summary>
	/// Locates and returns the byte at the supplied index within this buffer.
	/// </summary>
	public byte GetByte(int a) {
		return this.buffer[a];
	}

	/// <summary>
	/// Returns a byte array of the exact length as all 'used' bytes within this buffer.<P>
	/// IMPORTANT: doesn't affect this buffer.
	/// </summary>
	public byte[] ToArray() {
		var a = new byte[this.used];
		System.Array.Copy(this.buffer, 0, a, 0, this.used);
		return a;
	}

	/// <summary>
	/// Returns a byte array containing the supplied subsection of bytes within this buffer.<P>
	/// IMPORTANT: doesn't affect this buffer.
	/// </summary>
	public byte[] GetRange(int a, int b) {
		var c = new byte[b - a];
		System.Array.Copy(this.buffer, a, c, 0, (int) b - (int) a);
		return c;
	}

	/// <summary>
	/// Returns a byte array containing the supplied subsection of bytes within this buffer.<P>
	/// IMPORTANT: doesn't affect this buffer.
	/// </summary>
	public byte[] GetTail(int a) {
		return GetRange(a, used);
	}

	/// <summary>
	/// Returns the number of bytes actively being used within this buffer's data array.
	/// </summary>
	public int GetLength() {
		return used;
	}

	/// <summary>
	/// Returns this buffer's contents as a byte array.<P>
	/// IMPORTANT: You MUST use <i>GetLength</i>, not the array's length, to determine how many bytes
	/// are actively being used within this buffer!
	/// </summary>
	public byte[] GetBuffer() {
		return this.buffer;
	}

	/// <summary>
	/// Determines array equality.
	/// </summary>
	public static bool BytesEqual(byte[] a, byte[] b) {
		int i;
		if (a == null || b == null || a.Length != b.Length)
			return false;
		for (i = 0; i < a.Length; i++) {
			if (a[i] != b[i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Determines subsection equality.
	/// </summary>
	public static bool RangeEquals(byte[] a, int b, byte[] c, int d, int e) {
		int i;

		if (a == null || c == null) {
			return false;
		}

		if (b < 0) {
			b = 0;
		}
		if (d < 0) {
			d = 0;
		}

		// A length that runs past either array counts as not equal, not as an exception.
		if (a.Length - b < e || c.Length - d < e) {
			return false;
		}

		for (i = 0; i < e; i++) {
			if (a[b + i] != c[d + i])
				return false;
		}
		return true;
	}

	/// <summary>
	/// Attempts to locate the passed in byte array from within the array of byte arrays.
	/// </summary>
	public static int IndexOfAny(byte[] a, byte[][] b) {
		int i;
		for (i = 0; i < b.Length; i++) {
			if (BytesEqual(a, b[i]))
				return i;
		}
		return -1;
	}

	public string ToDefaultString() {
		return StringHelper.DecodeDefaultRange(this.buffer, 0, this.used);
	}

	public string GetStringRange(int a, int b) {
		// b is an end offset; it is turned into a length for the decoder.
		return StringHelper.DecodeStringRange(this.buffer, a, b - a, this.encodingName);
	}

	public string GetString() {
		return StringHelper.DecodeStringRange(this.buffer, 0, this.used, this.encodingName);
	}
}

}
