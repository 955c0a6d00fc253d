using System;

namespace ipw240p {
	///<summary>
	/// A ByteArray object
	/// 
	/// A ByteArray is an array of Bytes which can be expanded by Appending.
	///
	/// The Append() functions add bytes to the ByteArray.
	/// The Remove() functions remove bytes from the ByteArray.
	/// The IndexOf() functions find subarrays of bytes in the ByteArray.
	/// </summary>
	internal sealed class ByteArray {
		
		private byte[] buffer;
		private int length;
		private int initialCapacity;
		
		///////////////////////////////////////////////////////////////////
		// Constructors.
		///////////////////////////////////////////////////////////////////
		///<summary>
		///Call this to Instantiate the ByteArray, with a default capacity of 256 bytes.
		/// </summary>
		internal ByteArray() : this(256) {}
		
		///<summary>
		/// Call this to Instantiate the ByteArray as a copy of an array.
		///
		/// The entire array b is copied.
		/// </summary>
		///<param name="b">The array to copy.</param>
		internal ByteArray(byte[] b) : this(b, 0, b.Length) {}
		
		///<summary>
		/// Call this to Instantiate the ByteArray as a copy of an array.
		///
		/// A section of array b,  starting at offset e and containing f bytes is copied.
		/// </summary>
		///<param name="b">The array to copy.</param>
		///<param name="e">The byte offset to start copying from.</param>
		///<param name="f">The number of bytes to copy from the array.</param>
		internal ByteArray(byte[] b, int e, int f) : this(256) {
			// Chaining to the 256-byte constructor first means Set reuses that buffer when f is
			// below 256.
			Set(b, e, f);
		}
		
		///<summary>
		/// size specifies the initial capacity of the ByteArray.
		///
		/// The capacity of the array is increased as needed.
		/// </summary>
		///<param name="b">The initial capacity of the ByteArray.</param>
		internal ByteArray(int b) {
			// The capacity is also kept as the size Clear restores the buffer to.
			this.buffer = new byte[b];
			this.initialCapacity = b;
		}
		
		
		///////////////////////////////////////////////////////////////////
		// Public methods.
		///////////////////////////////////////////////////////////////////
		///<summary>
		/// Sets the character encoding used to convert between
		/// strings and the contents of this ByteArray.
		/// </summary>
		///<param name="b">The name of the encoding to use.</param>
		public ByteArray SetEncoding(string b) {
			this.encodingName = b;
			return this;
		}
		
		///<summary>
		/// Clears the contents of the ByteArray. If the buffer has grown,
		/// it is replaced by one of the initial capacity.
		/// </summary>
		public void Clear() {
			this.length = 0;
			// Reallocation happens only when the capacity differs from the initial capacity, so a
			// buffer that never grew is kept.
			if( !(this.buffer.Length == this.initialCapacity) ) 
				this.buffer = new byte[this.initialCapacity];
		}
		
		///<summary>
		/// Resets the length to zero so that new data overwrites the old data. Does not release the memory.
		/// </summary>
		public void Reset(){
			// The capacity and the old bytes are kept, and only the logical length is reset.
			this.length = 0;
		}
		
		///<summary>
		/// Sets the initial capacity of the ByteArray.
		///
		/// Clears the contents of the array.
		/// </summary>
		///<param name="b">The initial capacity of the ByteArray.</param>
		public void SetCapacity(int b) {
			this.initialCapacity = b;
			// Clear sees the new initial capacity, so the buffer is replaced unless it already has
			// exactly that size.
			this.Clear();
		}
		
		///<summary>
		/// Sets the ByteArray to a copy of an array.
		///
		/// Removes all previous contents of the ByteArray.
		///<br>A section of array b,  starting at offset e and containing f bytes is copied.
		/// </summary>
		///<param name="b">The array to copy.</param>
		///<param name="e">The byte offset to start copying from.</param>
		///<param name="f">The number of bytes to copy.</param>
		public ByteArray Set(byte[] b, int e, int f) {
			// The existing buffer is reused only when it is strictly larger than f. Otherwise, the
			// buffer is replaced by the array that huu.c returns.
			if(this.buffer.Length > f) {
				System.Array.Copy((Array)b, e, (Array)this.buffer, 0, f);
			} else {
				this.buffer = huu.c(b,e,f);
			}                         
			// The length is set, not added to, so any previous contents are discarded.
			this.length = f;
			return this;
		}
		
		///<summary>
		/// Sets the ByteArray to a copy of the start of an array.
		///
		/// Removes all previous contents of the ByteArray.
		/// </summary>
		///<param name="b">The array to copy.</param>
		///<param name="e">The number of bytes to copy.</param>
		public ByteArray Set(byte[] b, int e) {
			return Set(b, 0, e);
		}
		
		///<summary>
		/// Sets the ByteArray to a copy of an array.
		///
		/// Removes all previous contents of the ByteArray.
		///<br>The entire array b is copied.
		/// </summary>
		///<param name="b">The array to copy.</param>
		public ByteArray Set(byte[] b) {
			return Set(b, b.Length);
		}
		
		///<summary>
		/// Sets the ByteArray to a copy of a string.
		///
		/// Removes all previous contents of the ByteArray.
		///<br>The string is encoded using the encoding set on the ByteArray.
		/// </summary>
		///<param name="b">The string to copy.</param>
		public ByteArray Set(string b) {
			return Set(huu.qs(b, encodingName));
		}
		
		///<summary>
		/// Sets the ByteArray to a copy of an array if it is empty,
		/// otherwise appends the array onto the end of the ByteArray.
		/// </summary>
		///<param name="b">The array to write.</param>
		public ByteArray Write(byte[] b) {
			// An empty ByteArray is set rather than appended to, so its buffer may be reused or
			// replaced as Set decides.
			return (this.length == 0) ? Set(b) : Append(b);
		}
		
		///<summary>
		/// Sets the ByteArray to a section of an array if it is empty,
		/// otherwise appends the section onto the end of the ByteArray.
		/// </summary>
		///<param name="b">The array to write.</param>
		///<param name="e">The byte offset to start from.</param>
		///<param name="f">The number of bytes to write.</param>
		public ByteArray Write(byte[] b, int e, int f) {
			return (this.length == 0) ? Set(b, e, f) : Append(b, e, e + f);	
		}
		
		///<summary>
		/// Appends another ByteArray onto the end of this ByteArray.
		///
		/// The capacity of the ByteArray is increased as needed.
		///<br>The entire contents of the ByteArray b are appended to this ByteArray.
		/// </summary>
		///<param name="b">A ByteArray that will be appended to this ByteArray.</param>
		public ByteArray Append(ByteArray b) {
			Append(b.ToArray());
			return this;
		}
		
		///<summary>
		/// Appends a string value onto the end of the ByteArray.
		///
		/// The capacity of the ByteArray is expanded as needed.
		///<br>The string is encoded using the encoding set on the ByteArray.
		/// </summary>
		///<param name="b">The string to append.</param>
		public ByteArray Append(string b) {
			return Append(huu.qs(b, encodingName));
		}
		
		///<summary>
		/// Appends an array onto the end of the ByteArray.
		///
		/// The capacity of the ByteArray is expanded as needed.
		///<br>The entire array b is appended.
		/// </summary>
		///<param name="b">The array to append.</param>
		public ByteArray Append(byte[] b) {
			return Append(b, 0, b.Length);
		}

		///<summary>
		/// Appends an array onto the end of the ByteArray.
		///
		/// The capacity of the ByteArray is expanded as needed.
		///<br>The section of array b from offset e up to (but not including) offset f is appended.
		///<br>Nothing is appended if b is null.
		/// </summary>
		///<param name="b">The array to append.</param>
		///<param name="e">The byte offset to start appending from.</param>
		///<param name="f">The byte offset to stop appending at.</param>
		public ByteArray Append(byte[] b, int e, int f) {
			if( b != null ) {
				// f is an end offset, not a count. For example, e = 2 and f = 5 append 3 bytes.
				int i = f - e;
				// Capacity must be ensured before the copy, since Array.Copy does not grow the
				// destination.
				this.EnsureCapacity(i);
				Array.Copy((Array)b, e, (Array)this.buffer, this.length, i);
				this.length += i;
			}
			return this;
		}
		
		///<summary>
		/// Appends an <i>int</i> value to the ByteArray.
		/// </summary>
		///<param name="b">The <i>int</i> to append.</param>
		public ByteArray AppendInt(int b) {
			return Append(huu.Ah(b));
		}
		
		///<summary>
		/// Appends a long to the ByteArray as 8 bytes.
		/// </summary>
		///<param name="b">The long to append.</param>
		public ByteArray AppendLong(long b) {
			return Append(huu.qF(b, 8));
		}
		
		///<summary>
		/// Appends a single byte to the ByteArray.
		///
		/// The capacity of the ByteArray is expanded as needed.
		/// </summary>
		///<param name="b">The byte to append.</param>
		public ByteArray Append(byte b) {
			this.EnsureCapacity(1);
			// The byte is written at the old length before the length is incremented.
			this.buffer[this.length++] = b;
			return this;
		}
		
		///<summary>
		/// Removes a section from the ByteArray.
		///
		/// Nothing is removed if the range is invalid.
		/// </summary>
		///<param name="b">Specifies the start position of the section to remove.</param>
		///<param name="e">Specifies the end position (first byte not to remove) of the section to remove.</param>
		public ByteArray Remove(int b, int e) {
			// e may equal the length, which removes through the end. An empty or reversed range,
			// or a negative start, leaves the contents unchanged.
			if(0 <= b && b < e && !(e > length)) {
				// Bytes from e to the end slide left onto b. The old bytes past the new length are
				// left in the buffer but are outside the logical length.
				Array.Copy((Array)this.buffer, e, (Array)this.buffer, b, this.length - e);
				this.length -= e - b;
			}
			return this;
		}
		
		///<summary>
		/// Inserts the byte[] b at position e.
		/// </summary>
		///<param name="b">The bytes to insert.</param>
		///<param name="e">The position to insert them at.</param>
		public ByteArray Insert(byte[] b, int e) {
			int old_length = this.length;
			// Appending first grows the buffer by b.Length and leaves the new bytes at the end. If
			// e is outside the range, they simply stay there.
			this.Append(b);
			// With e equal to the old length, the shift moves nothing, and the result is the same
			// as a plain append.
			if(0 <= e && e < this.length) {
				// The old bytes from e onward are moved right by b.Length, overwriting the copy
				// just appended. After that, b is written into the gap.
				System.Array.Copy((Array)this.buffer, e, (Array)this.buffer, e+b.Length, old_length - e);
				System.Array.Copy((Array)b, 0, (Array)this.buffer, e, b.Length);
			}
			return this;
		}
		
		///<summary>
		/// Removes everything from the specified position to the end of the ByteArray.
		///
		/// Nothing is removed if the range is invalid.
		/// </summary>
		///<param name="b">Specifies the start position of the section to remove.</param>
		public ByteArray Remove(int b) {
			return Remove(b, this.length);
		}
		
		///<summary>
		/// Replaces every occurance of a byte sequence, starting at the specified
		/// position of the ByteArray, with another byte sequence.
		///
		/// Note that byte arrays b and e do not need to have the same length.
		/// A section of the array is replaced by another and the remainder
		/// of the data is moved accordingly. The capacity of the array is
		/// adjusted as needed.
		/// </summary>
		///<param name="b">The byte sequence to replace.</param>
		///<param name="e">The byte sequence to replace the old with.</param>
		///<param name="f">The position at which to begin searching.</param>
		public ByteArray Replace(byte[] b, byte[] e, int f) {
			if(0 <= f && f < this.length) {									
				for(;;) {
					int i = IndexOf(b, f);
					// An empty b also ends here, because Find returns -1 for an empty sequence.
					if(i == -1) break;									
					// j is the end of the match and m is where that end moves to. n is the change
					// in length, which is negative when e is shorter than b.
					int j=i+b.Length; int m=i+e.Length; int n=m-j;
					this.EnsureCapacity(n);									
					// The tail is shifted before e is copied in, so bytes after the match are not
					// overwritten when e is longer than b.
					Array.Copy((Array)this.buffer, j, (Array)this.buffer, m, this.length - j);
					Array.Copy((Array)e, 0, (Array)this.buffer, i, e.Length);
					// The search resumes after the inserted bytes, so a replacement that itself
					// contains b is not matched again. This is what keeps the loop from running
					// forever.
					f = i + e.Length;
					length += n;
				}
			}
			return this;
		}

		///////////////////////////////////////////////////////////////////
		// Private methods.
		///////////////////////////////////////////////////////////////////
		private bool doubleCapacity = false;
		
		/// <summary>
		/// The default encoding name is taken once, when the object is created. SetEncoding
		/// overrides it for string conversions.
		/// </summary>
		private string encodingName = ipw240p.huu.p().WebName;
		
		private bool collectGarbage = false;
		
		///<summary>
		/// Ensures that the capacity of the ByteArray is at least
		/// b bytes greater than the logical length of the ByteArray.
		/// </summary>
		///<remarks>
		/// If the current capacity of the ByteArray is insufficient,
		/// a new buffer of the required size plus 25 percent is
		/// allocated and the previous contents of the ByteArray are
		/// copied into it.
		/// </remarks>
		///<param name="b">The requested number of free bytes.</param>
		private void EnsureCapacity(int b) {
			int c = this.length + b;
			// A zero or negative request never exceeds the current capacity, so shrinking callers
			// such as Replace with a shorter sequence cause no allocation.
			if(this.buffer.Length < c) {
				// Growth keeps 25 percent headroom past the required size. For example, a length
				// of 200 plus a request of 100 needs 300 bytes and allocates 375, so repeated
				// small appends do not reallocate each time.
				int h = c + c / 4;
				if(this.doubleCapacity) {
					// In doubling mode the current capacity is doubled until it covers the need.
					// For example, a 256-byte buffer that must hold 300 bytes grows to 512.
					h=buffer.Length;
					while(h<c) h*=2;
				}
				byte[] e = new byte[h];
				// Only the logical length is copied. Bytes beyond it in the old buffer are not
				// carried over.
				Array.Copy((Array)this.buffer, 0, (Array)e, 0, this.length);
				this.buffer = e;
				if(this.collectGarbage) System.GC.Collect();
			}
		}
		
		///<summary>
		/// Returns true if and only if this ByteArray begins with the byte array passed in.
		/// </summary>
		///<param name="b">The byte[] to compare.</param>
		public bool StartsWith(byte[] b) {
			// A prefix longer than the contents can never match. An empty prefix always matches.
			if(this.length < b.Length) return false;
			
			for(int i=0; i<b.Length; i++) {
				if(this.buffer[i] != b[i]) return false;
			}
			
			return true;
		}

		///<summary>
		/// Returns true if and only if a byte array begins with the specified array of bytes.
		/// </summary>
		///<param name="b">The byte array to look at.</param>
		///<param name="e">The prefix to look for.</param>
		public static bool StartsWith(byte[] b, byte[] e) {
			if(b.Length < e.Length) return false;
			
			for(int i=0; i<e.Length; i++) {
				if(b[i] != e[i]) return false;
			}
			
			return true;
		}

		///<summary>
		/// Returns true if and only if a byte array  ends with the specified array of bytes.
		/// </summary>
		///<param name="b">The byte array to look at.</param>
		///<param name="e">The suffix to look for.</param>
		public static bool EndsWith(byte[] b, byte[] e) {
			if(b.Length < e.Length) return false;
			
			// i counts from 1 so that the last elements of both arrays are compared first.
			for(int i=1; i <= e.Length; i++) {
				if(b[b.Length - i] != e[e.Length - i]) return false;
			}
			
			return true;
		}

		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence
		/// in a byte array.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte array to search.</param>
		///<param name="e">The byte sequence to search for.</param>
		///<param name="f">The index at which to begin the search.</param>
		public static int Find(byte[] b, byte[] e, int f) {
			return Find(b, e, f, b.Length);
		}
		
		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence
		/// in a byte array.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte array to search.</param>
		///<param name="e">The byte sequence to search for.</param>
		///<param name="f">The index at which to begin the search.</param>
		///<param name="h">One beyond the last byte index of the array to search.</param>
		public static int Find(byte[] b, byte[] e, int f, int h) {
			// i is one past the last index where a match can start. For example, with h = 10 and a
			// 3-byte sequence, matches may start at 0 to 7, so i = 8.
			int i = h - e.Length + 1;
			// An empty sequence, or one longer than the searched area, is never found.
			if(e.Length == 0 || i < 0) return -1;

			byte j = e[0];
			// Only starts before i are tried, so the inner comparison never reads at or beyond h.
			for(int n = f; n < i; n++) {
				if(b[n] == j) {
					int t = 1;
					for(; t < e.Length; t++) if(b[n+t] != e[t]) break;
					if(t == e.Length) return n;
				}
			}
			
			return -1;
		}

		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence
		/// in the whole byte array.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte array to search.</param>
		///<param name="e">The byte sequence to search for.</param>
		public static int Find(byte[] b, byte[] e) {
			return ByteArray.Find(b, e, 0, b.Length);
		}
		
		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence
		/// in the ByteArray.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte sequence to search for.</param>
		///<param name="e">The index at which to begin the search.</param>
		public int IndexOf(byte[] b, int e) {
			// The search stops at the logical length, because the buffer is usually larger than
			// the data it holds.
			return ByteArray.Find(this.buffer, b, e, this.length);
		}
		
		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence
		/// in the ByteArray.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte sequence to search for.</param>
		///<param name="e">The index at which to begin the search.</param>
		///<param name="f">One beyond the last byte index of the area to search.</param>
		public int IndexOf(byte[] b, int e, int f) {
			return ByteArray.Find(this.buffer, b, e, f);
		}
		
		///<summary>
		/// Locates the index of the first occurrence of the specified byte sequence.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">the byte sequence to search for.</param>
		public int IndexOf(byte[] b) {
			return ByteArray.Find(this.buffer, b, 0, this.length);
		}
		
		///<summary>
		/// Locates the index of the last occurrence of the specified byte sequence
		/// in a byte array.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte array to search.</param>
		///<param name="e">The byte sequence to search for.</param>
		///<param name="f">The index at which to begin search.</param>
		///<param name="h">One before the first byte index at which a match may start.</param>
		public static int FindLast(byte[] b, byte[] e, int f, int h) {
			// f starts as the last index a match may end on and becomes the last index a match may
			// start on. For example, f = 9 with a 3-byte sequence gives 7.
			f -= e.Length - 1;
			if(f < 0) {
				return -1;
			}
			byte i = e[0];

			// h is exclusive, so passing -1 lets a match at index 0 be found. The scan runs
			// backwards, so the first hit is the last occurrence.
			for(int m = f; m > h; m--) {
				if(b[m] == i) {
					int r = 1;
					for(; r < e.Length; r++) if(b[m+r] != e[r]) break;
					if(r == e.Length) return m;
				}
			}
			return -1;
		}
		
		///<summary>
		/// Locates the index of the last occurrence of the specified byte sequence
		/// in a byte array.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte array to search.</param>
		///<param name="e">The byte sequence to search for.</param>
		public static int FindLast(byte[] b, byte[] e) {
			return FindLast(b, e, b.Length - 1, -1);
		}
		
		///<summary>
		/// Locates the index of the last occurrence of the specified byte sequence
		/// in the ByteArray.
		///<br>If this method returns -1, no occurrence was found.
		/// </summary>
		///<param name="b">The byte sequence to search for.</param>
		public int LastIndexOf(byte[] b) {
			// Only the logical length is searched, never stale bytes past it in the buffer.
			return FindLast(this.buffer, b, this.length-1, -1);
		}

		///<summary>
		/// Returns the byte at the specified position in the ByteArray.
		/// </summary>
		///<param name="b">Index of the byte to return.</param>
		public byte ByteAt(int b) {
			// Indices from the length up to the capacity do not throw, and they return stale or
			// zero bytes.
			return this.buffer[b];
		}
		
		///<summary>
		/// Returns a copy of the ByteArray as an array of bytes.
		/// </summary>
		public byte[] ToArray() {
			// A new array of exactly the logical length is returned, so changes to it do not
			// affect this ByteArray.
			byte[] b = new byte[this.length];
			System.Array.Copy((Array)this.buffer, 0, (Array)b, 0, this.length);
			return b;
		}
		
		///<summary>
		/// Returns a copy of part of the ByteArray as an array of bytes.
		///<br>End represents one element past the last element to be included
		/// in the copy.
		/// </summary>
		///<param name="b">The byte index on which to start.</param>
		///<param name="e">the byte index on which to stop.</param>
		public byte[] ToArray(int b, int e) {
			// e is exclusive. For example, b = 2 and e = 6 return 4 bytes.
			byte[] f = new byte[e - b];
			System.Array.Copy((Array)this.buffer, b, (Array)f, 0, e - b);
			return f;
		}
		
		///<summary>
		/// Returns a copy of part of the ByteArray as an array of bytes,
		/// from the specified index to the end.
		/// </summary>
		///<param name="b">the byte index on which to start.</param>
		public byte[] ToArray(int b) {
			return ToArray(b, this.length);
		}

		///<summary>
		/// Returns the current length of the ByteArray.
		///
		/// The length may be less than the capacity.
		/// The capacity of the ByteArray may be set in one
		/// of the constructors.
		/// </summary>
		public int GetLength() {
			return this.length;
		}

		///<summary>
		/// returns the internal byte array
		/// </summary>
		public byte[] GetBuffer() {
			// This returns the live internal array, not a copy. Its length is the capacity, so
			// callers must use GetLength to know how many bytes are valid. The array is replaced
			// whenever the buffer grows.
			return this.buffer;
		}
		
		///<summary>
		/// Returns true if and only if the byte contents of two byte arrays
		/// are identical.
		/// </summary>
		///<param name="b">The byte array to compare.</param>
		///<param name="e">The byte array being compared to.</param>
		public static bool AreEqual(byte[] b, byte[] e) {
			// Two nulls compare as unequal, as does one null, and so do arrays of different
			// lengths.
			if(!(b != null && e != null && b.Length == e.Length)) 
				return false;
			
			for(int i=0; i<b.Length; i++) {
				if(b[i] != e[i]) return false;
			}

			return true;
		}
		
		///<summary>
		/// Returns true if and only if the byte contents of two areas of byte arrays
		/// are identical.
		/// </summary>
		///<param name="b">The byte array to compare.</param>
		///<param name="e">The starting index of area to compare in the byte array to compare.</param>
		///<param name="f">The byte array being compared to.</param>
		///<param name="h">The starting index of area to compare in the byte array compared to.</param>
		///<param name="i">The length of the area to compare both arrays.</param>
		public static bool RegionEquals(byte[] b, int e, byte[] f, int h, int i) {
			if(b ==null || f == null) {
				return false;
			}
			// Negative start offsets are clamped to 0 instead of being rejected.
			if (e < 0) {
				e = 0;
			}
			if (h < 0) {
				h = 0;
			}
			// If either area would run past the end of its array, the regions are reported unequal
			// rather than compared partially.
			if (b.Length - e < i || f.Length - h < i) { 
				return false;
			}
			
			for(int t = 0; t < i; t++) {
				if(b[e + t] != f[h + t]) {
					return false;
				}
			}

			return true;
		}
		
		///<summary>
		/// Converts the contents of the array to a String,
		/// using the default character encoding.
		///</summary>
		public string GetString() {
			// Only the logical length is converted, using the default encoding and not
			// encodingName.
			return huu.Q(this.buffer, 0, this.length);
		}

		///<summary>
		/// Converts the contents of the array to a String,
		/// using the encoding set on the ByteArray.
		/// </summary>
		public string GetEncodedString() {
			// Only the logical length is converted, using the encoding name set on this ByteArray.
			return huu.O(this.buffer, 0, this.length, encodingName);
		}
	}
}
