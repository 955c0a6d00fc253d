using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities;

namespace CertificateTools {
	// The managed hash classes HashFunction picks by name and the PKCS#1 signer tells apart by type, each a
	// HashAlgorithm over a BouncyCastle digest.
	internal abstract class DigestHashAlgorithm : HashAlgorithm {
		protected IDigest Digest;
		protected DigestHashAlgorithm(IDigest digest) { SetDigest(digest); }
		protected void SetDigest(IDigest digest) { Digest = digest; HashSizeValue = digest.GetDigestSize() * 8; }
		public override void Initialize() { Digest.Reset(); }
		protected override void HashCore(byte[] data, int offset, int count) { Digest.BlockUpdate(data, offset, count); }
		protected override byte[] HashFinal() {
			byte[] output = new byte[HashSizeValue / 8];
			Digest.DoFinal(output, 0);
			return output;
		}
		// A copy that carries on from the data hashed so far.
		protected object CopyState() {
			DigestHashAlgorithm copy = (DigestHashAlgorithm)MemberwiseClone();
			copy.Digest = (IDigest)((IMemoable)Digest).Copy();
			return copy;
		}
	}

	internal class DefaultHashAlgorithm : DigestHashAlgorithm {
		public DefaultHashAlgorithm() : base(new Sha1Digest()) { }
		public object _uxA() { return CopyState(); }
	}
	internal class Md2Hash : DigestHashAlgorithm { public Md2Hash() : base(new MD2Digest()) { } }
	internal class Md4Digest2 : DigestHashAlgorithm { public Md4Digest2() : base(new MD4Digest()) { } }
	internal class Md5Hash : DigestHashAlgorithm {
		public Md5Hash() : base(new MD5Digest()) { }
		public object _OEC() { return CopyState(); }
	}
	internal class Sha224Hash : DigestHashAlgorithm { public Sha224Hash() : base(new Sha224Digest()) { } }
	internal class Sha256Hash : DigestHashAlgorithm {
		public Sha256Hash() : base(new Sha256Digest()) { }
		public object _mhf() { return CopyState(); }
	}
	internal class Sha384Hash : DigestHashAlgorithm { public Sha384Hash() : base(new Sha384Digest()) { } }
	internal class Sha512Hash : DigestHashAlgorithm {
		public Sha512Hash() : base(new Sha512Digest()) { }
		public object _3FF() { return CopyState(); }
	}
	internal class Sha512_224Digest2 : DigestHashAlgorithm { public Sha512_224Digest2() : base(new Sha512tDigest(224)) { } }
	internal class Sha512_256Digest : DigestHashAlgorithm { public Sha512_256Digest() : base(new Sha512tDigest(256)) { } }
	internal class Ripemd160Hash : DigestHashAlgorithm {
		public Ripemd160Hash() : base(new RipeMD160Digest()) { }
		public object _E1G() { return CopyState(); }
	}

	// MD5 and SHA-1 of the same data side by side (36 bytes), as the TLS 1.0/1.1 RSA signature takes.
	internal class Md5Sha1Hash : DigestHashAlgorithm {
		private readonly IDigest _sha1 = new Sha1Digest();
		public Md5Sha1Hash() : base(new MD5Digest()) { HashSizeValue = 36 * 8; }
		public override void Initialize() { base.Initialize(); _sha1.Reset(); }
		protected override void HashCore(byte[] data, int offset, int count) {
			base.HashCore(data, offset, count);
			_sha1.BlockUpdate(data, offset, count);
		}
		protected override byte[] HashFinal() {
			byte[] output = new byte[36];
			Digest.DoFinal(output, 0);
			_sha1.DoFinal(output, 16);
			return output;
		}
	}

	// SHA-3 of one size; _WeE(true) turns it into the original Keccak padding of the same size.
	internal abstract class Sha3Family : DigestHashAlgorithm {
		private readonly int _bits;
		protected Sha3Family(int bits) : base(new Sha3Digest(bits)) { _bits = bits; }
		public void _WeE(bool keccak) { SetDigest(keccak ? new Org.BouncyCastle.Crypto.Digests.KeccakDigest(_bits) : new Sha3Digest(_bits)); }
		public object _b9G() { return CopyState(); }
	}
	internal class Sha3_224Digest : Sha3Family { public Sha3_224Digest() : base(224) { } }
	internal class Sha3_256Digest : Sha3Family { public Sha3_256Digest() : base(256) { } }
	internal class Sha3_384Digest : Sha3Family { public Sha3_384Digest() : base(384) { } }
	internal class Sha3_512Digest2 : Sha3Family { public Sha3_512Digest2() : base(512) { } }

	// SHAKE128 with twice its security level as output (256 bits), as ShakeHash does for SHAKE256.
	internal class Shake128Digest2 : DigestHashAlgorithm {
		public Shake128Digest2() : base(new ShakeDigest(128)) { HashSizeValue = 256; }
		protected override byte[] HashFinal() {
			byte[] output = new byte[HashSizeValue / 8];
			((IXof)Digest).OutputFinal(output, 0, output.Length);
			return output;
		}
	}

	// BLAKE2b/BLAKE2s, optionally keyed, output length in bytes; _h9f sets a new output length (Argon2).
	internal class Blake2bHasher : DigestHashAlgorithm {
		private readonly byte[] _key;
		public Blake2bHasher() : this(null, 64) { }
		public Blake2bHasher(byte[] key, int outputLength) : base(new Blake2bDigest(Arrays.Clone(key), outputLength, null, null)) { _key = key; }
		public void _h9f(int outputLength) { SetDigest(new Blake2bDigest(Arrays.Clone(_key), outputLength, null, null)); }
	}
	internal class Blake2sDigest : DigestHashAlgorithm {
		public Blake2sDigest() : this(null, 32) { }
		public Blake2sDigest(byte[] key, int outputLength) : base(new Org.BouncyCastle.Crypto.Digests.Blake2sDigest(Arrays.Clone(key), outputLength, null, null)) { }
	}
}
