/*
 * Growable byte buffer: bytes are appended into buffer, length marks the used part, and the array
 * grows by about a quarter when full. Ranges can be removed by shifting the tail left, and
 * patterns can be searched forward or backward. The contents can be copied out or turned into
 * text, with or without the charset set by a(ipw50v). The a(byte[]) and a(byte[], int) calls adopt
 * the caller's array instead of copying it.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipw50bs
	{
		private byte[] buffer;
		private int length;
		private ipw50v charset;
		internal ipw50bs a(ipw50v encoding)
		{
			charset = encoding;
			ipw50bs result = this;
			return result;
		}
		internal void c()
		{
			length = 0;
			if (buffer.Length != 256)
			{
				buffer = new byte[256];
			}
		}
		/// <summary>
		/// The caller's array becomes the buffer, and later appends write into it while it has
		/// room.
		/// </summary>
		internal ipw50bs a(byte[] data, int count)
		{
			buffer = data;
			length = count;
			ipw50bs result = this;
			return result;
		}
		internal ipw50bs a(byte[] data)
		{
			ipw50bs result = a(data, data.Length);
			return result;
		}
		/// <summary>
		/// On an empty buffer the array is adopted as is; otherwise a copy of its bytes is
		/// appended.
		/// </summary>
		internal ipw50bs c(byte[] data)
		{
			ipw50bs result = length == 0 ? a(data) : e(data);
			return result;
		}
		internal ipw50bs a(ipw50bs other)
		{
			e(other.f());
			ipw50bs result = this;
			return result;
		}
		internal ipw50bs e(byte[] data)
		{
			int required;
			if (data != null)
			{
				required = length + data.Length;
				if (buffer.Length < required)
				{
					// Grows to required plus a quarter: 200 used bytes plus 100 new ones in a
					// 256-byte array give a 375-byte array.
					ipw50s.a(buffer, 0, buffer = new byte[required + required / 4], 0, length);
				}
				ipw50s.a(data, 0, buffer, length, data.Length);
				length += data.Length;
			}
			ipw50bs result = this;
			return result;
		}
		/// <summary>
		/// Appends data[start..end); null data is ignored.
		/// </summary>
		internal ipw50bs a(byte[] data, int start, int end)
		{
			int count, required;
			if (data != null)
			{
				count = end - start;
				required = length + count;
				if (buffer.Length < required)
				{
					ipw50s.a(buffer, 0, buffer = new byte[required + required / 4], 0, length);
				}
				ipw50s.a(data, start, buffer, length, count);
				length += count;
			}
			ipw50bs result = this;
			return result;
		}
		internal ipw50bs c(int value)
		{
			ipw50bs result = e(ipw50bm.a(value));
			return result;
		}
		internal ipw50bs a(byte value)
		{
			if (buffer.Length == length)
			{
				// Grows by a quarter plus one, so even a zero-length array grows: 0 becomes 1 and
				// 8 becomes 11.
				ipw50s.a(buffer, 0, buffer = new byte[length + length / 4 + 1], 0, length);
			}
			buffer[length++] = value;
			return this;
		}
		/// <summary>
		/// Removes [start, end) by moving the tail left, so length 10 with (2, 5) leaves 7 bytes.
		/// An invalid or empty range changes nothing.
		/// </summary>
		internal ipw50bs a(int start, int end)
		{
			if (0 <= start && start < end && end <= length)
			{
				ipw50s.a(buffer, end, buffer, start, length - end);
				length -= end - start;
			}
			ipw50bs result = this;
			return result;
		}
		internal ipw50bs a(int start)
		{
			ipw50bs result = a(start, length);
			return result;
		}
		/// <summary>
		/// Forward search in source[start..end). The last candidate index is end - pattern.Length,
		/// e.g. 7 for end 10 and a 3-byte pattern. An empty pattern or one that cannot fit gives
		/// -1.
		/// </summary>
		internal static int b(byte[] source, byte[] pattern, int start, int end)
		{
			int limit = end - pattern.Length + 1;
			if (pattern.Length == 0 || limit < 0)
			{
				return -1;
			}
			byte first = pattern[0];
			for (int index = start; index < limit; index++)
			{
				if (source[index] == first)
				{
					int matched = 1;
					for (; matched < pattern.Length; matched++)
					{
						if (source[index + matched] != pattern[matched])
						{
							break;
						}
					}
					if (matched == pattern.Length)
					{
						return index;
					}
				}
			}
			return -1;
		}
		internal static int b(byte[] source, byte[] pattern)
		{
			int result = b(source, pattern, 0, source.Length);
			return result;
		}
		internal int c(byte[] pattern, int start)
		{
			int result = b(buffer, pattern, start, length);
			return result;
		}
		internal int d(byte[] pattern)
		{
			int result = b(buffer, pattern, 0, length);
			return result;
		}
		/// <summary>
		/// Backward search for a match ending at or before index start, trying start positions down
		/// to stop + 1. With start 9 and a 3-byte pattern, the first candidate is 7.
		/// </summary>
		internal static int a(byte[] source, byte[] pattern, int start, int stop)
		{
			start -= pattern.Length - 1;
			if (start < 0)
			{
				return -1;
			}
			byte first = pattern[0];
			for (int index = start; index > stop; index--)
			{
				if (source[index] == first)
				{
					int matched = 1;
					for (; matched < pattern.Length; matched++)
					{
						if (source[index + matched] != pattern[matched])
						{
							break;
						}
					}
					if (matched == pattern.Length)
					{
						return index;
					}
				}
			}
			return -1;
		}
		internal static int a(byte[] source, byte[] pattern)
		{
			int result = a(source, pattern, source.Length - 1, -1);
			return result;
		}
		internal int b(byte[] pattern, int start)
		{
			int result = a(buffer, pattern, start, -1);
			return result;
		}
		internal int b(byte[] pattern)
		{
			int result = a(buffer, pattern, length - 1, -1);
			return result;
		}
		/// <summary>
		/// Copies only the used bytes.
		/// </summary>
		internal byte[] f()
		{
			byte[] copy = new byte[length];
			ipw50s.a(buffer, 0, copy, 0, length);
			return copy;
		}
		internal byte[] b(int start, int end)
		{
			byte[] copy = new byte[end - start];
			ipw50s.a(buffer, start, copy, 0, end - start);
			return copy;
		}
		internal byte[] b(int start)
		{
			byte[] result = b(start, length);
			return result;
		}
		internal int b()
		{
			int result = length;
			return result;
		}
		/// <summary>
		/// Returns the backing array itself; only its first b() bytes are in use.
		/// </summary>
		internal byte[] e()
		{
			byte[] result = buffer;
			return result;
		}
		public ipw50v d()
		{
			ipw50v result = ipw50bm.b(buffer, 0, length);
			return result;
		}
		public ipw50v a()
		{
			ipw50v result = ipw50bm.a(buffer, 0, length, charset);
			return result;
		}
	}
}
