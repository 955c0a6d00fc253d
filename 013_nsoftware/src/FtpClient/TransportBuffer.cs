using System;
using System.IO;

namespace FtpClient {
	/// <summary>
	/// Reads and writes QUIC variable-length integers (RFC 9000 section 16) and transport
	/// parameters (id, length, value) over a byte buffer.
	/// </summary>
	internal sealed class TransportBuffer {
		private MemoryStream data;

		public TransportBuffer() {
			data = new MemoryStream();
		}

		public TransportBuffer(byte[] bytes) {
			data = new MemoryStream(bytes, false);
		}

		public static int VarIntLength(long value) {
			return value < 64 ? 1 : value < 16384 ? 2 : value < 1073741824 ? 4 : 8;
		}

		public void WriteVarInt(long value) {
			int length = VarIntLength(value);
			int prefix = length == 1 ? 0 : length == 2 ? 1 : length == 4 ? 2 : 3;
			for (int i = length - 1; i >= 0; i--) {
				byte b = (byte) (value >> (8 * i));
				if (i == length - 1) b = (byte) ((b & 0x3f) | (prefix << 6));
				data.WriteByte(b);
			}
		}

		public long ReadVarInt() {
			int first = data.ReadByte();
			if (first < 0) throw new EngineException2(-1, "transport parameter data ends inside a variable-length integer");
			int length = 1 << (first >> 6);
			long value = first & 0x3f;
			for (int i = 1; i < length; i++) {
				int b = data.ReadByte();
				if (b < 0) throw new EngineException2(-1, "transport parameter data ends inside a variable-length integer");
				value = (value << 8) | (uint) b;
			}
			return value;
		}

		/// <summary>A parameter: its id, the length of its value, then the value as a varint.</summary>
		public void WriteParameter(long id, long value) {
			WriteVarInt(id);
			WriteVarInt(VarIntLength(value));
			WriteVarInt(value);
		}

		/// <summary>Reads a parameter's length and its varint value.</summary>
		public long ReadParameterValue() {
			long length = ReadVarInt();
			long start = data.Position;
			long value = ReadVarInt();
			if (data.Position - start != length) throw new EngineException2(-1, "transport parameter length does not match its value");
			return value;
		}

		public void WriteBytes(byte[] bytes) {
			data.Write(bytes, 0, bytes.Length);
		}

		public void WriteBytesWithLength(byte[] bytes) {
			WriteVarInt(bytes.Length);
			WriteBytes(bytes);
		}

		public byte[] ReadBytes(int length) {
			byte[] result = new byte[length];
			int read = data.Read(result, 0, length);
			if (read != length) throw new EngineException2(-1, "transport parameter data ends early");
			return result;
		}

		public long Remaining() {
			return data.Length - data.Position;
		}

		public byte[] ToArray() {
			return data.ToArray();
		}
	}

	internal static class TransportEncoder {
		private static readonly Random random = new Random();

		public static int RandomInt(int bound) {
			lock (random) return random.Next(bound);
		}

		public static string ToHex(byte[] data) {
			if (data == null) return "";
			return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
		}
	}

	internal static partial class RandomBytes {
		public static byte[] Generate(int length) {
			byte[] result = new byte[length];
			using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) rng.GetBytes(result);
			return result;
		}
	}
}
