using System;
using System.Buffers.Binary;

namespace TlsHandshake {
	// Absent helper of the two Keccak sponges (TlsHandshake's and CertificateTools'), written from their calls:
	// 64-bit lanes read from and written to a byte array in little-endian order.
	internal static class LittleEndianConverter {
		public static ulong ReadUInt64(byte[] buffer, int offset) {
			return BinaryPrimitives.ReadUInt64LittleEndian(new ReadOnlySpan<byte>(buffer, offset, 8));
		}

		public static void WriteUInt64(ulong value, byte[] buffer, int offset) {
			BinaryPrimitives.WriteUInt64LittleEndian(new Span<byte>(buffer, offset, 8), value);
		}
	}
}
