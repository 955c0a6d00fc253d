/*
 * Raw TEA arithmetic on 8-byte blocks, read and written back as two big-endian 32-bit words, with
 * a 128-bit key held as four words. EncryptBlock adds delta to a running sum each round;
 * DecryptBlock starts from the sum the last round reached and undoes the rounds in reverse.
 */
namespace NamedPipes {
	internal class TeaCore: TeaCipher {
		private static uint ReadUInt32(byte[] data, int offset) {
			// Big-endian: bytes 01 02 03 04 give 0x01020304.
			return (((uint) data[offset] << 24) & 0xFF000000) |
				(((uint) data[offset + 1] << 16) & 0x00FF0000) |
				(((uint) data[offset + 2] << 8) & 0x0000FF00) |
				((uint) data[offset + 3] & 0x000000FF);
		}

		private static void WriteUInt32(uint value, byte[] data, int offset) {
			data[offset] = (byte) (value >> 24);
			data[offset + 1] = (byte) (value >> 16);
			data[offset + 2] = (byte) (value >> 8);
			data[offset + 3] = (byte) value;
		}

		internal static void LoadKey(byte[] keyBytes, uint[] key) {
			for (int i = 0; i < 4; i++)
				key[i] = ReadUInt32(keyBytes, i * 4);
		}

		internal static void EncryptBlock(byte[] block, uint[] key, int rounds) {

				uint delta = 0x9e3779b9 ; //2654435769
				uint sum = 0;
				uint y = ReadUInt32(block, 0);
				uint z = ReadUInt32(block, 4);


				for (int i = 0; i < rounds; i++) {
					sum += delta;
					// All arithmetic wraps modulo 2^32; each half is updated from the other, y
					// first, so decryption must undo z before y.
					y += ((z << 4) + key[0]) ^ (z + sum) ^ ((z >> 5) + key[1]);
					z += ((y << 4) + key[2]) ^ (y + sum) ^ ((y >> 5) + key[3]);
				}
			WriteUInt32(y, block, 0);
			WriteUInt32(z, block, 4);
		}

		internal static void DecryptBlock(byte[] block, uint[] key, int rounds) {
			uint delta = 0x9e3779b9 ; //2654435769
			// Both branches give delta × rounds modulo 2^32: for 32 rounds, −957401312 read as
			// uint is 0xC6EF3720, which is 0x9E3779B9 × 32 with the carry dropped.
			uint sum = (uint)((rounds == 32) ? 0 - 957401312 : (int)(delta * rounds));
			uint y = ReadUInt32(block, 0);
			uint z = ReadUInt32(block, 4);
			for (uint i = 0; i < rounds; i++) {
				// + binds tighter than ^, so this is the same three-term XOR as in EncryptBlock.
				z -= (y << 4) + key[2] ^ y + sum ^ (y >> 5) + key[3];
				y -= (z << 4) + key[0] ^ z + sum ^ (z >> 5) + key[1];
				sum -= delta;
			}

			WriteUInt32(y, block, 0);
			WriteUInt32(z, block, 4);
		}
	}
}
