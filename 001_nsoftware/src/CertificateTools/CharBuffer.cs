using System;

using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Utilities for memory management. Used instead of StringBuilders.
	/// </summary>
	internal class CharBuffer {
		/// <summary>the number of characters
		/// in the buffer.</summary>
		public int Length {
			get { return _count; }
		}

		/// <summary>resets this object. thus setting the count back
		/// to zero. And allows it to be reused again.</summary>
		public void Clear() {
			_count = 0;
		}

		private void Grow() {
			_capacity *= 2;
			// Doubling past Int32.MaxValue wraps to a negative number. Example: 2^30 * 2
			// overflows, so capacity is clamped to Int32.MaxValue.
			if (_capacity < 0) // integer overflow
				_capacity = Int32.MaxValue;
			char[] grown = new char[_capacity];
			ArrayUtil.Copy(_chars, 0, grown, 0, _count);
			_chars = grown;		}

		private char[] _chars;
		private int _count;
		private int _capacity;

		public CharBuffer():this(16) {
		}

		public CharBuffer(int capacity) {
			_chars = new char[capacity];
			_capacity = capacity;
		}

		/// <summary>appends a char to the buffer.</summary>
		public void Append(char c) {
			// Appends first, then grows when full, so a free slot always exists before the next
			// append.
			_chars[_count++] = c;
			if (_count == _capacity) Grow();
		}

		/// <summary>converts the buffer into a string.</summary>
		public override string ToString() {
			return new string(_chars, 0, _count);
		}

		/// <summary>
		/// Clamps from to 0 and to to Length; to is exclusive. Example: on "abcd", Substring(-3, 2)
		/// gives "ab". An empty range returns "".
		/// </summary>
		public string Substring(int from, int to) {
			if (from < 0) {
				from = 0;
			}
			if (to > _count) {
				to = _count;
			}
			if (to <= from) {
				return "";
			}
			return new string(_chars, from, to-from); //amount = to-from
		}
	}
}
