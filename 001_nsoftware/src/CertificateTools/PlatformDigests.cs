using System;
using System.IO;
using System.Security.Cryptography;

namespace CertificateTools {
	// The platform hash, HMAC and AES-CMAC engines CryptoFacade picks in platform (and automatic)
	// mode: the framework's own algorithms behind IBlockBuffer / IMessageDigest.

	/// <summary>A hash by name over the framework's HashAlgorithm (MD5, SHA-1, SHA-256/384/512).</summary>
	internal class PlatformHash : IBlockBuffer {
		private HashAlgorithm _algorithm;
		private string _name = "sha1";
		private byte[] _digest = new byte[0];
		// The data of the running message, so that Clone can carry on from it.
		private MemoryStream _written = new MemoryStream();

		/// <summary>The framework name of a CryptoFacade hash name ("sha-256" gives SHA256); null when it has none.</summary>
		private static string FrameworkName(string name) {
			switch (name.ToLowerInvariant().Replace("-", "")) {
				case "md5": return "MD5";
				case "sha1": return "SHA1";
				case "sha256": return "SHA256";
				case "sha384": return "SHA384";
				case "sha512": return "SHA512";
				default: return null;
			}
		}

		public static bool IsSupported(string algorithm) {
			string name = FrameworkName(algorithm);
			if (name == null) return false;
			try {
				using (HashAlgorithm h = HashAlgorithm.Create(name)) return h != null;
			} catch (Exception) {
				return false;
			}
		}

		public void WriteText(string name) {
			string id = FrameworkName(name);
			HashAlgorithm algorithm = id == null ? null : HashAlgorithm.Create(id);
			if (algorithm == null) throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			_algorithm = algorithm;
			_name = name;
			_digest = new byte[0];
			_written = new MemoryStream();
		}

		public void WriteBlock(byte[] data, int offset, int count, bool final) {
			if (final) {
				_algorithm.TransformFinalBlock(data, offset, count);
				_digest = _algorithm.Hash;
				_algorithm.Initialize();
				_written = new MemoryStream();
			} else {
				_algorithm.TransformBlock(data, offset, count, null, 0);
				_written.Write(data, offset, count);
			}
		}

		public void Reset() {
			_digest = new byte[0];
			WriteText(_name);
		}

		public byte[] ReadBlock() {
			return _digest;
		}

		/// <summary>A copy carrying on from the data hashed so far; its digest starts empty.</summary>
		public IBlockBuffer Clone() {
			PlatformHash clone = new PlatformHash();
			clone.WriteText(_name);
			byte[] written = _written.ToArray();
			if (written.Length > 0) clone.WriteBlock(written, 0, written.Length, false);
			return clone;
		}
	}

	/// <summary>An HMAC by name ("hmacsha256", "HMAC-SHA-256") over the framework's HMAC classes.</summary>
	internal class PlatformHmac : IMessageDigest {
		private KeyedHashAlgorithm _algorithm;
		private byte[] _digest = new byte[0];

		private static KeyedHashAlgorithm Create(string algorithm) {
			switch (algorithm.ToLowerInvariant().Replace("-", "")) {
				case "hmacmd5": return new HMACMD5();
				case "hmacsha1": return new HMACSHA1();
				case "hmacsha256": return new HMACSHA256();
				case "hmacsha384": return new HMACSHA384();
				case "hmacsha512": return new HMACSHA512();
				default: return null;
			}
		}

		public static bool IsSupported(string algorithm) {
			try {
				using (KeyedHashAlgorithm h = Create(algorithm)) return h != null;
			} catch (Exception) {
				return false;
			}
		}

		public void Update(string algorithm, byte[] key) {
			_algorithm = Create(algorithm);
			if (_algorithm == null) throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
			_algorithm.Key = key;
			_algorithm.Initialize();
		}

		public void UpdateRange(byte[] data, int offset, int count, bool final) {
			if (final) {
				_algorithm.TransformFinalBlock(data, offset, count);
				_digest = _algorithm.Hash;
			} else {
				_algorithm.TransformBlock(data, offset, count, null, 0);
			}
		}

		/// <summary>Resets the state for another message with the same key.</summary>
		public void CompleteDigest() {
			_algorithm.Initialize();
		}

		public byte[] GetDigest() {
			return _digest;
		}
	}

	/// <summary>AES-CMAC (NIST SP 800-38B) over the framework's AES block encryption.</summary>
	internal class PlatformCmac : IMessageDigest {
		private ICryptoTransform _cipher;
		private byte[] _k1, _k2;
		private byte[] _state = new byte[16];
		private byte[] _pending = new byte[0];
		private byte[] _digest = new byte[0];

		public static bool IsSupported(string algorithm) {
			if (!algorithm.Equals("AESCMAC")) return false;
			try {
				using (Aes aes = Aes.Create()) return aes != null;
			} catch (Exception) {
				return false;
			}
		}

		public void Update(string algorithm, byte[] key) {
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			aes.Key = key;
			_cipher = aes.CreateEncryptor();
			byte[] l = Encrypt(new byte[16]);
			_k1 = Double(l);
			_k2 = Double(_k1);
			CompleteDigest();
		}

		/// <summary>The last (possibly full) block is held back until the final call, which pads and masks it.</summary>
		public void UpdateRange(byte[] data, int offset, int count, bool final) {
			byte[] all = new byte[_pending.Length + count];
			Array.Copy(_pending, all, _pending.Length);
			Array.Copy(data, offset, all, _pending.Length, count);
			int keep = all.Length == 0 ? 0 : ((all.Length - 1) % 16) + 1;
			for (int i = 0; i < all.Length - keep; i += 16) {
				Mix(all, i);
			}
			_pending = new byte[keep];
			Array.Copy(all, all.Length - keep, _pending, 0, keep);
			if (final) {
				byte[] last = new byte[16];
				byte[] mask = _k1;
				Array.Copy(_pending, last, _pending.Length);
				if (_pending.Length < 16) {
					last[_pending.Length] = 0x80;
					mask = _k2;
				}
				for (int i = 0; i < 16; i++) last[i] ^= mask[i];
				Mix(last, 0);
				_digest = (byte[])_state.Clone();
				CompleteDigest();
			}
		}

		/// <summary>Resets the state for another message with the same key.</summary>
		public void CompleteDigest() {
			_state = new byte[16];
			_pending = new byte[0];
		}

		public byte[] GetDigest() {
			return _digest;
		}

		private void Mix(byte[] block, int offset) {
			for (int i = 0; i < 16; i++) _state[i] ^= block[offset + i];
			_state = Encrypt(_state);
		}

		private byte[] Encrypt(byte[] block) {
			byte[] output = new byte[16];
			_cipher.TransformBlock(block, 0, 16, output, 0);
			return output;
		}

		// Doubling in GF(2^128): shift left one bit, xor 0x87 into the last byte when the top bit was set.
		private static byte[] Double(byte[] value) {
			byte[] r = new byte[16];
			for (int i = 0; i < 15; i++) r[i] = (byte)((value[i] << 1) | (value[i + 1] >> 7));
			r[15] = (byte)(value[15] << 1);
			if ((value[0] & 0x80) != 0) r[15] ^= 0x87;
			return r;
		}
	}
}
