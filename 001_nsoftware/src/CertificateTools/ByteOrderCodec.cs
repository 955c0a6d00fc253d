namespace CertificateTools {
	// Absent helper, written from its caller KeccakSponge: 64-bit lanes read from and written to a byte array in
	// little-endian order.
	internal static class ByteOrderCodec {
		public static ulong ReadUInt64LE(byte[] bytes, int offset) {
			ulong value = 0;
			for (int i = 7; i >= 0; i--) value = (value << 8) | bytes[offset + i];
			return value;
		}

		public static void WriteUInt64LE(ulong value, byte[] bytes, int offset) {
			for (int i = 0; i < 8; i++) bytes[offset + i] = (byte)(value >> (8 * i));
		}
	}
}
