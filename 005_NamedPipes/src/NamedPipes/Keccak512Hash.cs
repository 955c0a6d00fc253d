/*
 * Sets KeccakHash to a 512-bit digest, 136-byte rate and strength 256.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class Keccak512Hash : KeccakHash {
		public Keccak512Hash() {
			HashSizeValue = 512;	
			RateBytes = 136;
			Strength = 256;
		}
	}
}
