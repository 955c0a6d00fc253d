/*
 * Implements ML-DSA key generation, signing and verification over polynomials with 256
 * coefficients mod 8380417. MlDsaParameterSet picks the sizes for variant 44, 65 or 87, and
 * MlDsaEngine drives the work through MlDsaKeyPairData and SignatureComponents. Key material is
 * kept in RingVector and RingMatrix objects, and RingArithmetic works on them in place or into new
 * vectors. Hashing goes through Shake2562 over a Keccak sponge. Vectors move between the normal
 * domain and the transform domain with ForwardNtt and InverseNtt, and every product needs both
 * operands in the transform domain.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
namespace TlsHandshake {
	internal class MlDsaParameterSet {
		// Shared Dilithium constants.
		public const int PolynomialDegree = 256;
		public const int ModulusQ = 8380417;
		/// <summary>
		/// (ModulusQ - 1) / 2, the boundary between residues read as positive and those read as
		/// negative in the norm and low-bits code.
		/// </summary>
		public const int HalfModulusQ = 4190208;
		/// <summary>
		/// Power2Round splits each coefficient of t into a high part and these 13 low bits, and
		/// ShiftLeftVector puts them back.
		/// </summary>
		public const int DroppedBits = 13;
		public const int SeedSize = 32;
		public const int ChallengeSeedSize = 32;
		public const int PublicSeedSize = 32;
		public const int TrSize = 64;
		public const int KeySeedSize = 32;
		public const int MuSize = 64;
		public const int PrivateRandomSize = 64;
		public const int CommitmentHashSize = 64;
		public const int Gamma1Small = 131072;
		public const int Gamma1Large = 524288;
		public const int Gamma2Large = 261888;
		/// <summary>
		/// The engine tests Gamma2 against this exact value to choose the 192-bytes-per-row w1
		/// encoding and the 44-bucket HighBits path. Any other value gets the 128-byte, 16-bucket
		/// path.
		/// </summary>
		public const int Gamma2Small = 95232;

		public readonly int VariantId;
		public readonly int ChallengeWeight;
		public readonly int SecurityBits;
		public readonly int Gamma1;
		public readonly int Gamma2;
		public readonly int RowCount;
		public readonly int ColumnCount;
		public readonly int Eta;
		public readonly int Beta;
		public readonly int Omega;
		public readonly int PrivateKeyLength;
		public readonly int PublicKeyLength;
		public readonly int SignatureLength;

		/// <summary>
		/// Private, so instances can only come from ForVariant. They are immutable, so one instance
		/// can be shared by any number of engines and key objects.
		/// </summary>
		private MlDsaParameterSet(
			int variantId,
			int challengeWeight, int securityBits, int gamma1, int gamma2, int rowCount, int columnCount, int eta, int beta, int omega, int privateKeyLength, int publicKeyLength, int signatureLength) {
			this.VariantId = variantId;
			this.ChallengeWeight = challengeWeight;
			this.SecurityBits = securityBits;
			this.Gamma1 = gamma1;
			this.Gamma2 = gamma2;
			this.RowCount = rowCount;
			this.ColumnCount = columnCount;
			this.Eta = eta;
			this.Beta = beta;
			this.Omega = omega;
			this.PrivateKeyLength = privateKeyLength;
			this.PublicKeyLength = publicKeyLength;
			this.SignatureLength = signatureLength;
		}

		/// <summary>
		/// Only 44, 65 and 87 are accepted and anything else throws. Variant 87 passes
		/// PolynomialDegree (256) as its SecurityBits, which gives a 64-byte challenge hash.
		/// </summary>
		public static MlDsaParameterSet ForVariant(int variant) {
			if(variant == 44) {
				return new MlDsaParameterSet(variant, 39, 128, Gamma1Small, Gamma2Small, 4, 4, 2, 78, 80, 2560, 1312, 2420);
			}

			if(variant == 65) {
				return new MlDsaParameterSet(variant, 49, 192, Gamma1Large, Gamma2Large, 6, 5, 4, 196, 55, 4032, 1952, 3309);
			}

			if(variant == 87) {
				return new MlDsaParameterSet(variant, 60, PolynomialDegree, Gamma1Large, Gamma2Large, 8, 7, 2, 120, 75, 4896, 2592, 4627);
			}

			throw new CryptographicException("Unsupported ML-DSA variant: " + variant);
		}

		/// <summary>
		/// Maps an encoded private-key length back to its variant, so a caller can size the engine
		/// from the key alone. An unknown length throws.
		/// </summary>
		public static MlDsaParameterSet FromPrivateKeyLength(int length) {
			switch(length) {
			case 2560:
				return ForVariant(44);
			case 4032:
				return ForVariant(65);
			case 4896:
				return ForVariant(87);
			default:
				throw new CryptographicException("Invalid ML-DSA private key length.");
			}
		}

		/// <summary>
		/// Same mapping for encoded public-key lengths.
		/// </summary>
		public static MlDsaParameterSet FromPublicKeyLength(int length) {
			switch(length) {
			case 1312:
				return ForVariant(44);
			case 1952:
				return ForVariant(65);
			case 2592:
				return ForVariant(87);
			default:
				throw new CryptographicException("Invalid ML-DSA public key length.");
			}
		}
	}

	/// <summary>
	/// Holds no state besides the parameter set, so one engine can serve many keys. Every call
	/// rebuilds its key material from bytes.
	/// </summary>
	internal class MlDsaEngine {
		private readonly MlDsaParameterSet _parameters;

		public MlDsaEngine(MlDsaParameterSet parameters) {
			this._parameters = parameters;
		}

		/// <summary>
		/// Deterministic: the same 32-byte seed always yields the same pair, returned as [private,
		/// public].
		/// </summary>
		public byte[][] GenerateKeyPair(byte[] seed) {
			if(seed == null || seed.Length != 32) {
				throw new CryptographicException("Invalid ML-DSA seed length.");
			}

			MlDsaKeyPairData keyData = GenerateFromSeed(seed);
			return new byte[][] { keyData.PrivateKeyBytes, keyData.PublicKeyBytes };
		}

		/// <summary>
		/// A null message or context becomes empty before use. The context must fit in the single
		/// length byte written by FormatMessage. The private key is fully re-derived and checked
		/// against its stored digest before any signing work begins.
		/// </summary>
		public byte[] Sign(byte[] privateKey, byte[] message, byte[] context, string preHash, byte[] random) {
			if(privateKey == null || privateKey.Length != this._parameters.PrivateKeyLength) {
				throw new CryptographicException("Invalid ML-DSA private key length.");
			}
			if(message == null) {
				message = new byte[0];
			}
			if(context == null) {
				context = new byte[0];
			}
			if(context.Length > 255) {
				throw new CryptographicException("Invalid ML-DSA context length.");
			}
			if(random == null || random.Length != 32) {
				throw new CryptographicException("Invalid ML-DSA random length.");
			}

			MlDsaKeyPairData keyData = LoadPrivateKey(privateKey);
			byte[] mu = ComputeMu(keyData.TrDigest, FormatMessage(message, context, preHash));
			return SignInternal(keyData, mu, random);
		}

		/// <summary>
		/// A wrong key length throws, but a wrong signature length only returns false. A bad
		/// signature therefore never raises an exception from here or from VerifyInternal's decode
		/// step.
		/// </summary>
		public bool Verify(byte[] publicKey, byte[] message, byte[] context, string preHash, byte[] signature) {
			if(publicKey == null || publicKey.Length != this._parameters.PublicKeyLength) {
				throw new CryptographicException("Invalid ML-DSA public key length.");
			}
			if(signature == null || signature.Length != this._parameters.SignatureLength) {
				return false;
			}
			if(message == null) {
				message = new byte[0];
			}
			if(context == null) {
				context = new byte[0];
			}
			if(context.Length > 255) {
				throw new CryptographicException("Invalid ML-DSA context length.");
			}

			MlDsaKeyPairData keyData = LoadPublicKey(publicKey);
			byte[] mu = ComputeMu(keyData.TrDigest, FormatMessage(message, context, preHash));
			return VerifyInternal(keyData, mu, signature);
		}

		/// <summary>
		/// Appends the row and column counts to the 32-byte seed to form 34 bytes, then expands
		/// them to 128 bytes. Bytes 0–31 become Rho, 32–95 become the secret-sampling seed and
		/// 96–127 become SigningKeyK. The private key is encoded last because it embeds TrDigest,
		/// which needs the encoded public key.
		/// </summary>
		private MlDsaKeyPairData GenerateFromSeed(byte[] seed) {
			byte[] seedInput = new byte[34];
			byte[] expanded = new byte[128];

			Array.Copy(seed, 0, seedInput, 0, seed.Length);
			seedInput[32] = (byte)this._parameters.RowCount;
			seedInput[33] = (byte)this._parameters.ColumnCount;
			Shake2562.Shake256Hash(expanded, 0, expanded.Length, seedInput, 0, seedInput.Length);

			MlDsaKeyPairData keyData = new MlDsaKeyPairData(this._parameters);
			Array.Copy(expanded, 0, keyData.Rho, 0, 32);
			byte[] rhoPrime = new byte[64];
			Array.Copy(expanded, 32, rhoPrime, 0, rhoPrime.Length);
			Array.Copy(expanded, 96, keyData.SigningKeyK, 0, 32);

			DsaSampler.ExpandSecretVectors(this._parameters, rhoPrime, keyData.SecretS1, keyData.SecretS2);
			this.ComputePublicT(keyData);
			keyData.PublicKeyBytes = DsaKeyEncoder.EncodePublicKey(keyData);
			Shake2562.Shake256Hash(keyData.TrDigest, 0, keyData.TrDigest.Length, keyData.PublicKeyBytes, 0, keyData.PublicKeyBytes.Length);
			keyData.PrivateKeyBytes = DsaKeyEncoder.EncodePrivateKey(keyData);
			return keyData;
		}

		/// <summary>
		/// Computes A·s1 + s2 and splits the result into HighBitsT and LowBitsT. s1 is cloned so
		/// the stored SecretS1 stays in the normal domain. The matrix is already in the transform
		/// domain, so only s1 is transformed before multiplying.
		/// </summary>
		private void ComputePublicT(MlDsaKeyPairData keyData) {
			RingMatrix matrix = DsaSampler.ExpandMatrix(this._parameters, keyData.Rho);
			RingVector s1Hat = keyData.SecretS1.Clone();
			RingVector product = new RingVector(this._parameters.RowCount);

			s1Hat.ForwardNtt();
			RingArithmetic.MultiplyMatrixVector(matrix, s1Hat, product);
			product.InverseNtt();
			product.Add(keyData.SecretS2);
			RingArithmetic.Power2Round(product, keyData.HighBitsT, keyData.LowBitsT);
		}

		/// <summary>
		/// TrDigest is recomputed here from the raw key bytes. It is never read from the key.
		/// </summary>
		private MlDsaKeyPairData LoadPublicKey(byte[] publicKey) {
			MlDsaKeyPairData keyData = new MlDsaKeyPairData(this._parameters);
			DsaKeyEncoder.DecodePublicKey(keyData, publicKey);
			keyData.PublicKeyBytes = ByteArrayUtil.CloneBytes(publicKey);
			Shake2562.Shake256Hash(keyData.TrDigest, 0, keyData.TrDigest.Length, publicKey, 0, publicKey.Length);
			return keyData;
		}

		/// <summary>
		/// Recomputes t and the public key from s1 and s2, then hashes that key and compares the
		/// result in constant time with the digest stored in the private key. A key whose parts do
		/// not match therefore throws instead of signing.
		/// </summary>
		private MlDsaKeyPairData LoadPrivateKey(byte[] privateKey) {
			MlDsaKeyPairData keyData = new MlDsaKeyPairData(this._parameters);
			byte[] storedTr = DsaKeyEncoder.DecodePrivateKey(keyData, privateKey);

			this.ComputePublicT(keyData);
			keyData.PublicKeyBytes = DsaKeyEncoder.EncodePublicKey(keyData);
			Shake2562.Shake256Hash(keyData.TrDigest, 0, keyData.TrDigest.Length, keyData.PublicKeyBytes, 0, keyData.PublicKeyBytes.Length);
			if(!KemCore.ConstantTimeEquals(storedTr, keyData.TrDigest)) {
				throw new CryptographicException("Invalid ML-DSA private key.");
			}
			keyData.PrivateKeyBytes = ByteArrayUtil.CloneBytes(privateKey);
			return keyData;
		}

		/// <summary>
		/// Layout is [mode byte, context length, context, OID, message], with mode 0 for pure
		/// signing and 1 for pre-hash. Example: a 3-byte context with no pre-hash and a 10-byte
		/// message gives 15 bytes, starting 0, 3. In pre-hash mode the message must already be a
		/// digest of the named hash's size.
		/// </summary>
		private byte[] FormatMessage(byte[] message, byte[] context, string preHash) {
			byte[] oid = this.GetPreHashOid(preHash);

			if(oid.Length != 0) {
				int expectedLength = this.GetPreHashLength(preHash);
				if(message.Length != expectedLength) {
					throw new CryptographicException("Invalid ML-DSA pre-hash length.");
				}
			}

			byte[] formatted = new byte[2 + context.Length + oid.Length + message.Length];
			formatted[0] = (byte)(oid.Length == 0 ? 0 : 1);
			formatted[1] = (byte)context.Length;
			Array.Copy(context, 0, formatted, 2, context.Length);
			Array.Copy(oid, 0, formatted, 2 + context.Length, oid.Length);
			Array.Copy(message, 0, formatted, 2 + context.Length + oid.Length, message.Length);
			return formatted;
		}

		/// <summary>
		/// An empty or null name means pure mode and yields an empty array. Matching ignores case
		/// through the invariant culture, and any other name throws.
		/// </summary>
		private byte[] GetPreHashOid(string preHash) {
			if(preHash == null || preHash.Length == 0) {
				return new byte[0];
			}
			string name = preHash.ToUpper(CultureInfo.InvariantCulture);
			if(name.Equals("SHA256")) {
				return Sha256Oid;
			}
			if(name.Equals("SHA384")) {
				return Sha384Oid;
			}
			if(name.Equals("SHA512")) {
				return Sha512Oid;
			}
			throw new CryptographicException("Unsupported ML-DSA pre-hash algorithm.");
		}

		/// <summary>
		/// Only reached when GetPreHashOid returned a non-empty array, so preHash is non-null and
		/// one of the three names here.
		/// </summary>
		private int GetPreHashLength(string preHash) {
			string name = preHash.ToUpper(CultureInfo.InvariantCulture);
			if(name.Equals("SHA256")) {
				return 32;
			}
			if(name.Equals("SHA384")) {
				return 48;
			}
			if(name.Equals("SHA512")) {
				return 64;
			}
			throw new CryptographicException("Unsupported ML-DSA pre-hash algorithm.");
		}

		/// <summary>
		/// mu is SHAKE256 over TrDigest followed by the formatted message, squeezed to 64 bytes.
		/// Signing and verifying must build it identically or no signature will ever match.
		/// </summary>
		private byte[] ComputeMu(byte[] tr, byte[] formattedMessage) {
			byte[] mu = new byte[64];
			Shake2562.Shake256HashPair(mu, 0, mu.Length, tr, formattedMessage);
			return mu;
		}

		/// <summary>
		/// Rejection-sampling loop. Each attempt derives a fresh mask from the 64-byte rhoPrime,
		/// itself a hash of K, the caller's random bytes and mu. The loop only exits when every
		/// bound check passes.
		/// </summary>
		private byte[] SignInternal(MlDsaKeyPairData keyData, byte[] mu, byte[] random) {
			RingMatrix matrix = DsaSampler.ExpandMatrix(this._parameters, keyData.Rho);
			byte[] rhoPrime = new byte[64];

			Shake2562.Shake256HashTriple(rhoPrime, 0, rhoPrime.Length, keyData.SigningKeyK, random, mu);
			RingVector s1Hat = keyData.SecretS1.Clone();
			RingVector s2Hat = keyData.SecretS2.Clone();
			RingVector t0Hat = keyData.LowBitsT.Clone();
			s1Hat.ForwardNtt();
			s2Hat.ForwardNtt();
			t0Hat.ForwardNtt();

			// Each row of w1 packs 256 high-bit values at 6 bits (small Gamma2, 192 bytes) or 4
			// bits (128 bytes). Example: variant 44 has 4 rows × 192 = 768 bytes.
			int w1Length = this._parameters.RowCount * (this._parameters.Gamma2 == 95232 ? 192 : 128);
			// SecurityBits / 4 bytes: 32, 48 or 64 for variants 44, 65 and 87.
			byte[] challengeHash = new byte[this._parameters.SecurityBits >> 2];
			byte[] w1Encoded = new byte[w1Length];
			SignatureComponents signature = new SignatureComponents(this._parameters);
			// kappa advances by ColumnCount so each attempt samples a mask with fresh indices. The
			// loop has no exit condition of its own.
			for(int kappa = 0; ; kappa += this._parameters.ColumnCount) {
				RingVector y = DsaSampler.ExpandMaskVector(this._parameters, rhoPrime, kappa);
				RingVector yHat = y.Clone();
				yHat.ForwardNtt();

				RingVector w = new RingVector(this._parameters.RowCount);
				RingArithmetic.MultiplyMatrixVector(matrix, yHat, w);
				w.InverseNtt();
				DsaKeyEncoder.EncodeW1Vector(RingArithmetic.HighBitsVector(w, this._parameters.Gamma2), this._parameters.Gamma2, w1Encoded);
				Shake2562.Shake256HashPair(challengeHash, 0, challengeHash.Length, mu, w1Encoded);

				RingElement challenge = DsaSampler.SampleInBall(challengeHash, this._parameters.ChallengeWeight);
				// Puts the challenge into the same domain as s1Hat, s2Hat and t0Hat via the _eQg
				// call that ForwardNtt uses, so ScaleVector can multiply them.
				NumberTheoreticTransform._eQg(challenge);
				RingVector cs1 = RingArithmetic.ScaleVector(s1Hat, challenge);
				cs1.InverseNtt();
				RingVector cs2 = RingArithmetic.ScaleVector(s2Hat, challenge);
				cs2.InverseNtt();
				signature.ResponseZ = y.Clone();
				signature.ResponseZ.Add(cs1);
				// r0 is the low part of w − c·s2, computed in centered signed form, so it is
				// measured with MaxAbsCoefficient rather than InfinityNorm.
				RingVector r0 = w.Clone();
				r0.Subtract(cs2);
				r0 = RingArithmetic.LowBitsVector(r0, this._parameters.Gamma2);

				// A z or r0 too close to its bound would leak information about s1 or s2, so that
				// attempt is thrown away and the next kappa is tried.
				if(signature.ResponseZ.InfinityNorm() >= this._parameters.Gamma1 - this._parameters.Beta
					|| r0.MaxAbsCoefficient() >= this._parameters.Gamma2 - this._parameters.Beta) {
					continue;
				}

				RingVector ct0 = RingArithmetic.ScaleVector(t0Hat, challenge);
				ct0.InverseNtt();
				// The hint needs ct0 and cs2 in the normal domain. Both were inverse-transformed
				// above.
				signature.HintH = RingArithmetic.MakeHint(ct0, cs2, w, this._parameters.Gamma2);
				// SumCoefficients counts the 1s in the hint, because MakeHint only writes 0 or 1.
				// More than Omega ones cannot be encoded.
				if(ct0.InfinityNorm() >= this._parameters.Gamma2 || signature.HintH.SumCoefficients() > this._parameters.Omega) {
					continue;
				}

				signature.ChallengeHash = ByteArrayUtil.CloneBytes(challengeHash);
				return DsaKeyEncoder.EncodeSignature(signature, this._parameters);
			}
		}

		/// <summary>
		/// Recomputes w1 as A·z − c·t1·2^13 corrected by the hint, then re-hashes it with mu. The
		/// signature is valid only if that hash equals the signed challenge hash and z is within
		/// bound.
		/// </summary>
		private bool VerifyInternal(MlDsaKeyPairData keyData, byte[] mu, byte[] signatureBytes) {
			SignatureComponents signature;
			try {
				signature = DsaKeyEncoder.DecodeSignature(signatureBytes, this._parameters);
			} catch(CryptographicException) {
				return false;
			}

			RingMatrix matrix = DsaSampler.ExpandMatrix(this._parameters, keyData.Rho);
			RingElement challenge = DsaSampler.SampleInBall(signature.ChallengeHash, this._parameters.ChallengeWeight);
			NumberTheoreticTransform._eQg(challenge);
			RingVector ct1 = keyData.HighBitsT.Clone();
			RingArithmetic.ShiftLeftVector(ct1);
			ct1.ForwardNtt();
			ct1 = RingArithmetic.ScaleVector(ct1, challenge);

			// The norm must be taken before ForwardNtt, which rewrites ResponseZ in place.
			int zNorm = signature.ResponseZ.InfinityNorm();
			signature.ResponseZ.ForwardNtt();
			RingVector wApprox = new RingVector(this._parameters.RowCount);
			RingArithmetic.MultiplyMatrixVector(matrix, signature.ResponseZ, wApprox);
			wApprox.Subtract(ct1);
			wApprox.InverseNtt();

			RingVector w1 = RingArithmetic.UseHint(signature.HintH, wApprox, this._parameters.Gamma2);
			int w1Length = this._parameters.RowCount * (this._parameters.Gamma2 == 95232 ? 192 : 128);
			byte[] w1Encoded = new byte[w1Length];
			DsaKeyEncoder.EncodeW1Vector(w1, this._parameters.Gamma2, w1Encoded);

			byte[] challengeHash = new byte[this._parameters.SecurityBits >> 2];
			Shake2562.Shake256HashPair(challengeHash, 0, challengeHash.Length, mu, w1Encoded);

			// The norm test sits after the hash work but still gates the final comparison.
			if(zNorm >= this._parameters.Gamma1 - this._parameters.Beta) {
				return false;
			}
			return KemCore.ConstantTimeEquals(challengeHash, signature.ChallengeHash);
		}

		/// <summary>
		/// These prefixes are written verbatim into the formatted message in pre-hash mode, chosen
		/// by hash name.
		/// </summary>
		private static byte[] Sha256Oid = new byte[] {
			6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1
		};
		private static byte[] Sha384Oid = new byte[] {
			6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2
		};
		private static byte[] Sha512Oid = new byte[] {
			6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3
		};
	}

	/// <summary>
	/// Shared carrier for one key. Sign and keygen fill every field, while LoadPublicKey fills only
	/// what the public key holds. The Rho, TrDigest and SigningKeyK arrays are 32, 64 and 32 bytes.
	/// </summary>
	internal class MlDsaKeyPairData {
		public readonly MlDsaParameterSet Parameters;
		public readonly RingVector HighBitsT;
		public readonly RingVector LowBitsT;
		public readonly RingVector SecretS1;
		public readonly RingVector SecretS2;
		public readonly byte[] Rho = new byte[32];
		public readonly byte[] TrDigest = new byte[64];
		public readonly byte[] SigningKeyK = new byte[32];
		public byte[] PublicKeyBytes;
		public byte[] PrivateKeyBytes;

		public MlDsaKeyPairData(MlDsaParameterSet parameters) {
			this.Parameters = parameters;
			this.HighBitsT = new RingVector(parameters.RowCount);
			this.LowBitsT = new RingVector(parameters.RowCount);
			this.SecretS1 = new RingVector(parameters.ColumnCount);
			this.SecretS2 = new RingVector(parameters.RowCount);
		}
	}

	/// <summary>
	/// ResponseZ has ColumnCount polynomials and HintH has RowCount, matching z and h in the
	/// encoded signature.
	/// </summary>
	internal class SignatureComponents {
		public byte[] ChallengeHash;
		public RingVector ResponseZ;
		public RingVector HintH;

		public SignatureComponents(MlDsaParameterSet parameters) {
			this.ChallengeHash = new byte[parameters.SecurityBits >> 2];
			this.ResponseZ = new RingVector(parameters.ColumnCount);
			this.HintH = new RingVector(parameters.RowCount);
		}
	}

	/// <summary>
	/// One polynomial with 256 int coefficients. Most arithmetic here expects them as residues in
	/// [0, ModulusQ).
	/// </summary>
	internal class RingElement {
		public readonly int[] Coefficients = new int[256];

		public RingElement Clone() {
			RingElement copy = new RingElement();
			Array.Copy(this.Coefficients, 0, copy.Coefficients, 0, this.Coefficients.Length);
			return copy;
		}

		public void Clear() {
			for(int i = 0; i < this.Coefficients.Length; ++i) {
				this.Coefficients[i] = 0;
			}
		}
	}

	internal class RingVector {
		public readonly RingElement[] Polynomials;

		public RingVector(int length) {
			this.Polynomials = new RingElement[length];
			for(int i = 0; i < length; ++i) {
				this.Polynomials[i] = new RingElement();
			}
		}

		/// <summary>
		/// Deep copy. Callers clone before transforming so the original vector keeps its domain.
		/// </summary>
		public RingVector Clone() {
			RingVector copy = new RingVector(this.Polynomials.Length);
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				copy.Polynomials[i] = this.Polynomials[i].Clone();
			}
			return copy;
		}

		public void ForwardNtt() {
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				NumberTheoreticTransform._eQg(this.Polynomials[i]);
			}
		}

		public void InverseNtt() {
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				NumberTheoreticTransform._aPd(this.Polynomials[i]);
			}
		}

		public void Add(RingVector other) {
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				RingArithmetic.AddPolynomial(this.Polynomials[i], other.Polynomials[i], this.Polynomials[i]);
			}
		}

		public void Subtract(RingVector other) {
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				RingArithmetic.SubtractPolynomial(this.Polynomials[i], other.Polynomials[i], this.Polynomials[i]);
			}
		}

		/// <summary>
		/// Reads coefficients as residues: values above HalfModulusQ count as ModulusQ − value.
		/// Example: 8380416 has magnitude 1.
		/// </summary>
		public int InfinityNorm() {
			int max = 0;
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					int value = this.Polynomials[i].Coefficients[j];
					int magnitude = value <= MlDsaParameterSet.HalfModulusQ ? value : MlDsaParameterSet.ModulusQ - value;
					if(magnitude > max) {
						max = magnitude;
					}
				}
			}
			return max;
		}

		/// <summary>
		/// Unlike InfinityNorm, expects signed coefficients such as those from LowBitsVector.
		/// </summary>
		public int MaxAbsCoefficient() {
			int max = 0;
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					int value = this.Polynomials[i].Coefficients[j];
					int magnitude = value < 0 ? -value : value;
					if(magnitude > max) {
						max = magnitude;
					}
				}
			}
			return max;
		}

		/// <summary>
		/// Plain integer sum. It equals the number of set positions only for 0/1 vectors like
		/// hints.
		/// </summary>
		public int SumCoefficients() {
			int sum = 0;
			for(int i = 0; i < this.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					sum += this.Polynomials[i].Coefficients[j];
				}
			}
			return sum;
		}
	}

	/// <summary>
	/// Row-major flat storage: the entry at (row, column) lives at row × Columns + column.
	/// </summary>
	internal class RingMatrix {
		public readonly RingElement[] Entries;
		public readonly int Rows;
		public readonly int Columns;

		public RingMatrix(int rows, int columns) {
			this.Rows = rows;
			this.Columns = columns;
			this.Entries = new RingElement[rows * columns];
			for(int i = 0; i < this.Entries.Length; ++i) {
				this.Entries[i] = new RingElement();
			}
		}

		public RingElement GetEntry(int row, int column) {
			return this.Entries[row * this.Columns + column];
		}
	}

	internal class Shake2562 {
		private Shake2562() {
		}

		/// <summary>
		/// Forwards to the same sponge call as Shake256Hash.
		/// </summary>
		public static void Shake256Xor(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength) {
			KeccakSponge.Shake256(output, outputOffset, outputLength, input, inputOffset, inputLength);
		}

		public static void Shake256Hash(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength) {
			KeccakSponge.Shake256(output, outputOffset, outputLength, input, inputOffset, inputLength);
		}

		public static void Shake256HashPair(byte[] output, int outputOffset, int outputLength, byte[] first, byte[] second) {
			HashParts(output, outputOffset, outputLength, new byte[][] { first, second });
		}

		public static void Shake256HashTriple(byte[] output, int outputOffset, int outputLength, byte[] first, byte[] second, byte[] third) {
			HashParts(output, outputOffset, outputLength, new byte[][] { first, second, third });
		}

		/// <summary>
		/// Absorbing the parts in order gives the same output as hashing their concatenation. Null
		/// or empty parts add nothing. Initialize(136) and PadAndFinalize(31) set up the sponge for
		/// SHAKE256 output.
		/// </summary>
		private static void HashParts(byte[] output, int outputOffset, int outputLength, byte[][] parts) {
			KeccakSponge sponge = new KeccakSponge();
			sponge.Initialize(136);
			for(int i = 0; i < parts.Length; ++i) {
				if(parts[i] != null && parts[i].Length != 0) {
					sponge.Absorb(parts[i], 0, parts[i].Length);
				}
			}
			sponge.PadAndFinalize(31);
			sponge.Squeeze(output, outputOffset, outputLength);
		}
	}

	internal class RingArithmetic {
		private RingArithmetic() {
		}

		/// <summary>
		/// Valid only for input in [0, 2·ModulusQ). Example: 8380420 becomes 3, while 5 stays 5.
		/// </summary>
		public static int ReduceOnce(int value) {
			int reduced = value - MlDsaParameterSet.ModulusQ;
			if(reduced >= 0) {
				return reduced;
			}
			return value;
		}

		/// <summary>
		/// Adding ModulusQ first keeps the intermediate non-negative for reduced inputs. Example: 2
		/// − 5 gives ModulusQ − 3.
		/// </summary>
		public static int SubtractModulo(int left, int right) {
			return ReduceOnce(MlDsaParameterSet.ModulusQ + left - right);
		}

		public static void AddPolynomial(RingElement left, RingElement right, RingElement result) {
			for(int i = 0; i < 256; ++i) {
				result.Coefficients[i] = ReduceOnce(left.Coefficients[i] + right.Coefficients[i]);
			}
		}

		public static void SubtractPolynomial(RingElement left, RingElement right, RingElement result) {
			for(int i = 0; i < 256; ++i) {
				result.Coefficients[i] = SubtractModulo(left.Coefficients[i], right.Coefficients[i]);
			}
		}

		/// <summary>
		/// The first column's product is written straight into the result row, so result does not
		/// need clearing. Later columns go through a temporary and are added on. All operands must
		/// be in the transform domain.
		/// </summary>
		public static void MultiplyMatrixVector(RingMatrix matrix, RingVector vector, RingVector result) {
			for(int row = 0; row < matrix.Rows; ++row) {
				NumberTheoreticTransform._j4G(matrix.GetEntry(row, 0), vector.Polynomials[0], result.Polynomials[row]);
				for(int column = 1; column < matrix.Columns; ++column) {
					RingElement product = new RingElement();
					NumberTheoreticTransform._j4G(matrix.GetEntry(row, column), vector.Polynomials[column], product);
					AddPolynomial(result.Polynomials[row], product, result.Polynomials[row]);
				}
			}
		}

		public static RingVector ScaleVector(RingVector vector, RingElement factor) {
			RingVector result = new RingVector(vector.Polynomials.Length);
			for(int i = 0; i < vector.Polynomials.Length; ++i) {
				NumberTheoreticTransform._j4G(vector.Polynomials[i], factor, result.Polynomials[i]);
			}
			return result;
		}

		/// <summary>
		/// The low 13 bits become the low part. If they exceed 4096, 8192 is taken off modulo
		/// ModulusQ and the high part is raised by 1. Example: 8191 gives high 1 and low ModulusQ −
		/// 1, a residue rather than a signed value.
		/// </summary>
		public static void Power2Round(RingVector input, RingVector high, RingVector low) {
			for(int i = 0; i < input.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					int value = input.Polynomials[i].Coefficients[j];
					int highPart = value >> MlDsaParameterSet.DroppedBits;
					int lowPart = value - (highPart << MlDsaParameterSet.DroppedBits);
					if(lowPart > 4096) {
						lowPart = SubtractModulo(lowPart, 1 << MlDsaParameterSet.DroppedBits);
						++highPart;
					}
					high.Polynomials[i].Coefficients[j] = highPart;
					low.Polynomials[i].Coefficients[j] = lowPart;
				}
			}
		}

		/// <summary>
		/// In place, multiplies each coefficient by 2^13 to rebuild the scaled t1 used in
		/// verification.
		/// </summary>
		public static void ShiftLeftVector(RingVector vector) {
			for(int i = 0; i < vector.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					vector.Polynomials[i].Coefficients[j] <<= MlDsaParameterSet.DroppedBits;
				}
			}
		}

		/// <summary>
		/// "value + 127 &gt;&gt; 7" parses as (value + 127) &gt;&gt; 7, because + binds tighter
		/// than &gt;&gt;. Example with gamma2 261888 and value 523776: 523903 &gt;&gt; 7 = 4092,
		/// then (4092·1025 + 2^21) &gt;&gt; 22 = 1. On the other path a result of 44 wraps to 0.
		/// </summary>
		public static int HighBits(int value, int gamma2) {
			int high = value + 127 >> 7;
			if(gamma2 == 261888) {
				high = (int)((high * 1025L + (1 << 21)) >> 22);
				return high & 15;
			}
			high = (int)((high * 11275L + (1 << 23)) >> 24);
			if(high >= 44) {
				high = 0;
			}
			return high;
		}

		/// <summary>
		/// Removes high · 2 · gamma2 and recenters anything above HalfModulusQ by subtracting
		/// ModulusQ, so the result is signed. Example: 523776 with gamma2 261888 gives 0.
		/// </summary>
		public static int LowBits(int value, int gamma2) {
			int high = HighBits(value, gamma2);
			int low = value - high * 2 * gamma2;
			if(low > MlDsaParameterSet.HalfModulusQ) {
				low -= MlDsaParameterSet.ModulusQ;
			}
			return low;
		}

		public static RingVector HighBitsVector(RingVector vector, int gamma2) {
			RingVector result = new RingVector(vector.Polynomials.Length);
			for(int i = 0; i < vector.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					result.Polynomials[i].Coefficients[j] = HighBits(vector.Polynomials[i].Coefficients[j], gamma2);
				}
			}
			return result;
		}

		public static RingVector LowBitsVector(RingVector vector, int gamma2) {
			RingVector result = new RingVector(vector.Polynomials.Length);
			for(int i = 0; i < vector.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					result.Polynomials[i].Coefficients[j] = LowBits(vector.Polynomials[i].Coefficients[j], gamma2);
				}
			}
			return result;
		}

		/// <summary>
		/// Each coefficient gets 1 when adding ct0 to w − cs2 changes its high bits, otherwise 0.
		/// Verification uses this to recover the signer's w1.
		/// </summary>
		public static RingVector MakeHint(RingVector ct0, RingVector cs2, RingVector w, int gamma2) {
			RingVector hint = new RingVector(w.Polynomials.Length);
			for(int i = 0; i < hint.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					int r = SubtractModulo(w.Polynomials[i].Coefficients[j], cs2.Polynomials[i].Coefficients[j]);
					int shifted = ReduceOnce(r + ct0.Polynomials[i].Coefficients[j]);
					hint.Polynomials[i].Coefficients[j] = HighBits(shifted, gamma2) == HighBits(r, gamma2) ? 0 : 1;
				}
			}
			return hint;
		}

		/// <summary>
		/// With a hint bit set, the high value steps up when the low part is positive and down
		/// otherwise. It wraps over 16 values for gamma2 261888, since "high + 1 &amp; 15" means
		/// (high + 1) &amp; 15, or over 0..43 otherwise.
		/// </summary>
		public static RingVector UseHint(RingVector hint, RingVector vector, int gamma2) {
			RingVector result = new RingVector(vector.Polynomials.Length);
			for(int i = 0; i < result.Polynomials.Length; ++i) {
				for(int j = 0; j < 256; ++j) {
					int hintBit = hint.Polynomials[i].Coefficients[j];
					int high = HighBits(vector.Polynomials[i].Coefficients[j], gamma2);
					int low = LowBits(vector.Polynomials[i].Coefficients[j], gamma2);

					if(hintBit == 0) {
						result.Polynomials[i].Coefficients[j] = high;
					} else if(gamma2 == 261888) {
						result.Polynomials[i].Coefficients[j] = low > 0 ? (high + 1 & 15) : (high - 1 & 15);
					} else {
						result.Polynomials[i].Coefficients[j] = low > 0
							? (high == 43 ? 0 : high + 1)
							: (high == 0 ? 43 : high - 1);
					}
				}
			}
			return result;
		}
	}
}
