/*
 * Sets KeccakHash to 256-bit output, 168-byte rate and strength 128.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class Shake128Hash : KeccakHash {
		public Shake128Hash() {
			HashSizeValue = 256;	
			RateBytes = 168;
			Strength = 128;
		}
	}
}
