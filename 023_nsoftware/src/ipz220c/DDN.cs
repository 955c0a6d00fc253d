/*
 * Derives key bytes from a password, a salt and an iteration count in the PBKDF2 pattern. t fills
 * its output from 20-byte blocks built by ComputeBlock, which chains r HMAC calls made through
 * XH.V and XORs their results together.
 */
namespace ipz220c {
	internal sealed class DDN {
		internal byte[] C = null;
		internal byte[] eea = null;
		internal int r = 0;
		
		public DDN() {
		}
		
		public DDN(byte[] pass, byte[] salt, int iterationCount) {
			C = pass;
			eea = salt;
			r = iterationCount;
		}
		
		// HMAC-SHA-1
		private byte[] HmacSha1(byte[] key, byte[] data) {
			return XH.V("hmacsha1", key, data);
		}
		
		private byte[] ComputeBlock(byte[] password, byte[] salt, int blockIndex) {
			byte[] atemp = new byte[salt.Length + 4];
			DGV.e(salt, 0, atemp, 0, salt.Length);
			// Only the lowest byte of the 4-byte block index slot is written, so index 1 gives the
			// suffix 00 00 00 01.
			atemp[salt.Length + 3] = (byte)blockIndex;
			byte[] temp = atemp;
			byte[] retvalue = new byte[20];
			
			// With r = 0 the loop never runs and the block comes back all zero.
			for (int j = 1; j <= r; j++) {
				temp = HmacSha1(password, temp);
				for (int k = 0; k < temp.Length; k++) retvalue[k] ^= temp[k];
			}
			return retvalue;
		}
		
		public byte[] t(int iD) {
			int hLen = 20; // Hashed size, using HmacSHA1 normally
			// For iD = 50: ceilRes = 3, extraB = 10 and lastHashSize = 10, so blocks 1 and 2 fill
			// bytes 0-39 and block 3 supplies 10 bytes at offset 40.
			int ceilRes = 1 + (iD - 1) / hLen;
			int extraB = hLen * ceilRes - iD;
			int lastHashSize = hLen - extraB;
			byte[] retvalue = new byte[iD];
			
			for (int i = 0; i < ceilRes; i++) {
				byte[] tempOut = ComputeBlock(C, eea, i + 1);
				int hashSize = hLen;
				if (i + 1 == ceilRes) { // If we are at the last iteration
					hashSize = lastHashSize; // of filling up the output array...
				}
				DGV.e(tempOut, 0, retvalue, 20 * i, hashSize);
			}
			return retvalue;
		}
	}
}
