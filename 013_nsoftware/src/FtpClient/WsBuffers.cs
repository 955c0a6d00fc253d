using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FtpClient {
	// The byte buffer of the WebSocket engines and DelimitedReader: append, cut from the front, search.
	internal sealed partial class BodyEncoder {
		public BodyEncoder() { }

		public BodyEncoder(int capacity) {
			data = new MemoryStream(capacity);
		}

		public void K(byte[] bytes) {
			Append(bytes);
		}

		public void q() {
			data.SetLength(0);
		}

		/// <summary>The bytes held (its length is the valid size only together with T()).</summary>
		public byte[] P() {
			return data.GetBuffer();
		}

		/// <summary>The bytes from the offset on.</summary>
		public byte[] sT(int offset) {
			return ByteArrayHelper.u(ToArray(), offset, T() - offset);
		}

		/// <summary>Removes count bytes from the start offset.</summary>
		public void N(int start, int count) {
			byte[] all = ToArray();
			data.SetLength(0);
			data.Write(all, 0, start);
			data.Write(all, start + count, all.Length - start - count);
		}

		/// <summary>The index of the pattern from the offset on, -1 when absent.</summary>
		public int K(byte[] pattern, int offset) {
			return B(ToArray(), pattern, offset);
		}

		/// <summary>The index of the pattern starting before end, -1 when absent.</summary>
		public int N(byte[] pattern, int offset, int end) {
			int index = K(pattern, offset);
			return index < end ? index : -1;
		}

		public static bool P(byte[] a, int aOffset, byte[] b, int bOffset, int count) {
			if (aOffset + count > a.Length || bOffset + count > b.Length) return false;
			for (int k = 0; k < count; k++) if (a[aOffset + k] != b[bOffset + k]) return false;
			return true;
		}

		/// <summary>Whether the data ends with the tail.</summary>
		public static bool T(byte[] data, byte[] tail) {
			return data.Length >= tail.Length && P(data, data.Length - tail.Length, tail, 0, tail.Length);
		}
	}

	// The WebSocket client's send queue: bytes waiting for the socket.
	internal sealed partial class ProxyRequest {
		private MemoryStream queue = new MemoryStream();

		public void F(byte[] bytes) {
			queue.Write(bytes, 0, bytes.Length);
		}

		public int V() {
			return (int) queue.Length;
		}

		public byte[] K() {
			return queue.ToArray();
		}

		public void Y() {
			queue.SetLength(0);
		}

		/// <summary>Keeps only the last count bytes (the part the socket did not take).</summary>
		public void TW(int count) {
			byte[] all = queue.ToArray();
			queue.SetLength(0);
			queue.Write(all, all.Length - count, count);
		}
	}

	internal static partial class RandomBytes {
		public static byte[] j(int length) {
			return Generate(length);
		}
	}

	internal static partial class ByteArrayHelper {
		/// <summary>Writes the number big-endian in count bytes.</summary>
		public static void i(long value, byte[] target, int offset, int count) {
			for (int k = 0; k < count; k++) target[offset + k] = (byte) (value >> (8 * (count - 1 - k)));
		}

		/// <summary>An unsigned big-endian number of count bytes.</summary>
		public static long DK(byte[] data, int offset, int count) {
			long value = 0;
			for (int k = 0; k < count; k++) value = (value << 8) | data[offset + k];
			return value;
		}

		/// <summary>The bytes read as UTF-8 text.</summary>
		public static string DW(byte[] data, int offset, int count) {
			return Encoding.UTF8.GetString(data, offset, count);
		}

		/// <summary>The SHA-1 digest (algorithm 7) of the data.</summary>
		public static byte[] u(int algorithm, byte[] data) {
			using (SHA1 hash = SHA1.Create()) return hash.ComputeHash(data);
		}
	}
}
