using System;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
	// Random source of the crypto facade: a shared generator for the static helpers (the platform CSPRNG)
	// and, per facade, the state of an HMAC-SHA256 DRBG (NIST SP 800-90A update) seeded from the platform
	// generator and a caller's seed string, reseeded by AddEntropy.
	internal class CryptoRandom {
		private static RandomNumberGenerator shared = RandomNumberGenerator.Create();
		private static readonly object sharedLock = new object();

		private byte[] k = new byte[32];
		private byte[] v = new byte[32];

		public static byte[] GetBytes(int count) {
			byte[] b = new byte[count];
			Fill(b, 0, count);
			return b;
		}

		public static void Fill(byte[] buffer, int offset, int count) {
			byte[] b = new byte[count];
			lock (sharedLock) shared.GetBytes(b);
			Buffer.BlockCopy(b, 0, buffer, offset, count);
		}

		public static void ResetShared() {
			lock (sharedLock) { shared.Dispose(); shared = RandomNumberGenerator.Create(); }
		}

		public void Initialize(string source) {
			for (int i = 0; i < 32; i++) { k[i] = 0; v[i] = 1; }
			byte[] seed = GetBytes(48);
			byte[] s = Encoding.UTF8.GetBytes(source ?? "");
			byte[] all = new byte[seed.Length + s.Length];
			Buffer.BlockCopy(seed, 0, all, 0, seed.Length);
			Buffer.BlockCopy(s, 0, all, seed.Length, s.Length);
			Update(all);
		}

		public void AddEntropy(byte[] data, int offset, int count) {
			byte[] d = new byte[count];
			Buffer.BlockCopy(data, offset, d, 0, count);
			Update(d);
		}

		private static byte[] Mac(byte[] key, byte[] data) { using (HMACSHA256 h = new HMACSHA256(key)) return h.ComputeHash(data); }

		private void Update(byte[] data) {
			k = Mac(k, Concat(v, 0, data));
			v = Mac(k, v);
			if (data == null || data.Length == 0) return;
			k = Mac(k, Concat(v, 1, data));
			v = Mac(k, v);
		}

		private static byte[] Concat(byte[] a, byte sep, byte[] b) {
			int bl = b == null ? 0 : b.Length;
			byte[] r = new byte[a.Length + 1 + bl];
			Buffer.BlockCopy(a, 0, r, 0, a.Length);
			r[a.Length] = sep;
			if (bl > 0) Buffer.BlockCopy(b, 0, r, a.Length + 1, bl);
			return r;
		}
	}
}
