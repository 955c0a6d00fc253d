using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC.Multiplier;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using ECPoint = Org.BouncyCastle.Math.EC.ECPoint;

namespace CertificateTools {
	// EC/EdDSA/X key as KeyStore, KeyCodec, EccAlgorithm and EcdhKeyExchange hold it (written from its
	// callers; curve tables and Ed/X key derivation from BouncyCastle). Curve ids: 0 P-256, 1 P-384,
	// 2 P-521, 3 Ed25519, 4 Ed448, 5 X25519, 6 X448, 7-10 secp160k1/192k1/224k1/256k1,
	// 11-17 brainpoolP160r1..P512r1, 18-24 brainpoolP160t1..P512t1. Weierstrass keys hold the public
	// point X/Y, the others the raw public key; either holds one private value (d, or the raw key).
	internal class CurveParameters {
		private static readonly string[] Names = {
			"P-256", "P-384", "P-521", "Ed25519", "Ed448", "X25519", "X448",
			"secp160k1", "secp192k1", "secp224k1", "secp256k1",
			"brainpoolP160r1", "brainpoolP192r1", "brainpoolP224r1", "brainpoolP256r1", "brainpoolP320r1", "brainpoolP384r1", "brainpoolP512r1",
			"brainpoolP160t1", "brainpoolP192t1", "brainpoolP224t1", "brainpoolP256t1", "brainpoolP320t1", "brainpoolP384t1", "brainpoolP512t1" };
		private static readonly string[] EdOids = { "1.3.101.112", "1.3.101.113", "1.3.101.110", "1.3.101.111" };

		private int curveId = -1;
		private byte[] x, y, rawPublic, privateKey;

		public int _FdD { get { return curveId; } set { curveId = value; } }
		public int CurveId { get { return curveId; } set { curveId = value; } }
		public int Curve { get { return curveId; } set { curveId = value; } }
		public int Domain { get { return curveId; } set { curveId = value; } }
		public int GetCurveId() { return curveId; }
		public void SetCurve(string oid) { curveId = GetCurveId(oid); }
		public void _OVE(string oid) { SetCurve(oid); }

		public string CurveName {
			get { return curveId >= 0 && curveId < Names.Length ? Names[curveId] : ""; }
			set { curveId = IdOfName(value); }
		}

		public byte[] X { get { return x; } set { x = value; } }
		public byte[] Y { get { return y; } set { y = value; } }
		public byte[] PublicX { get { return x; } set { x = value; } }
		public byte[] PublicY { get { return y; } set { y = value; } }
		public byte[] _spF { get { return x; } set { x = value; } }
		public byte[] _zqB { get { return y; } set { y = value; } }
		public byte[] PublicKey { get { return rawPublic; } set { rawPublic = value; } }
		public byte[] EdPublicKey { get { return rawPublic; } set { rawPublic = value; } }
		public byte[] _iVf { get { return rawPublic; } set { rawPublic = value; } }
		public byte[] D { get { return privateKey; } set { privateKey = value; } }
		public byte[] PrivateValue { get { return privateKey; } set { privateKey = value; } }
		public byte[] PrivateKey { get { return privateKey; } set { privateKey = value; } }
		public byte[] EdPrivateKey { get { return privateKey; } set { privateKey = value; } }
		public byte[] _tnF { get { return privateKey; } set { privateKey = value; } }
		public byte[] _XvG { get { return privateKey; } set { privateKey = value; } }
		public byte[] GetPrivateKey() { return privateKey; }
		public byte[] _dHH() { return privateKey; }

		public bool _v3() { return curveId == 3 || curveId == 4; }
		public bool IsEdDsa() { return _v3(); }
		public bool _4AA() { return _v3(); }
		public bool _PIF() { return curveId == 3; }
		public bool IsEd25519() { return curveId == 3; }
		public bool _jgg() { return curveId == 4; }
		public bool IsEd448() { return curveId == 4; }
		public bool _rSH() { return curveId == 5 || curveId == 6; }
		public bool _5IE() { return _rSH(); }
		public bool _cwg() { return curveId == 5; }
		public bool IsX25519() { return curveId == 5; }
		public bool _jcB() { return curveId == 6; }
		public bool IsX448() { return curveId == 6; }
		private bool IsRaw() { return curveId >= 3 && curveId <= 6; }
		private bool IsWeierstrass() { return curveId >= 0 && curveId < Names.Length && !IsRaw(); }
		// NIST curves are the ECDSA keys; the other Weierstrass curves are taken as ECDH keys.
		public bool IsEcdsaKey() { return curveId >= 0 && curveId <= 2; }
		public bool IsEcdhKey() { return IsWeierstrass() && curveId > 2; }

		private static bool Has(byte[] b) { return b != null && b.Length > 0; }
		public bool HasPublicKey() { return IsRaw() ? Has(rawPublic) : Has(x) && Has(y); }
		public bool HasPrivateKey() { return Has(privateKey); }
		public bool HasKey() { return HasPublicKey(); }
		public bool _Zfb() { return HasPublicKey(); }
		public bool _D7g() { return HasPrivateKey(); }
		public bool CanGenerateKey() { return curveId >= 0 && curveId < Names.Length; }

		public static int IdOfName(string name) {
			for (int i = 0; i < Names.Length; i++)
				if (string.Equals(Names[i], name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}

		private static X9ECParameters Params(int id) {
			if (id < 0 || id >= Names.Length || (id >= 3 && id <= 6)) throw new CryptographicException("Unknown ECC curve.");
			return ECNamedCurveTable.GetByName(id <= 2 ? "secp" + Names[id].Substring(2) + "r1" : Names[id]);
		}

		public static string GetCurveOid(int id) {
			if (id >= 3 && id <= 6) return EdOids[id - 3];
			return ECNamedCurveTable.GetOid(id <= 2 && id >= 0 ? "secp" + Names[id].Substring(2) + "r1" : (id >= 0 && id < Names.Length ? Names[id] : "")).Id;
		}
		public string GetCurveOid() { return GetCurveOid(curveId); }
		public string GetAlgorithmOid() { return GetCurveOid(curveId); }

		public static int GetCurveId(string oid) {
			for (int i = 0; i < Names.Length; i++)
				if (GetCurveOid(i) == oid) return i;
			throw new NativeException(283, "Unsupported ECC curve: " + oid);
		}

		/// <summary>Bytes of a coordinate / scalar (Ed448 keys are 57 bytes).</summary>
		public static int GetFieldLength(int id) {
			switch (id) {
				case 3: case 5: return 32;
				case 4: return 57;
				case 6: return 56;
				default: return (Params(id).Curve.FieldSize + 7) / 8;
			}
		}
		public int GetFieldLength() { return GetFieldLength(curveId); }
		public int FieldSize() { return GetFieldLength(curveId); }
		public int _hlD() { return GetFieldLength(curveId); }
		public int KeySize() { return GetFieldLength(curveId); }

		/// <summary>Key size in bits (the field size).</summary>
		public static int GetKeySize(int id) {
			switch (id) {
				case 3: case 5: return 255;
				case 4: return 456;
				case 6: return 448;
				default: return Params(id).Curve.FieldSize;
			}
		}
		public int KeySizeInBits() { return GetKeySize(curveId); }

		/// <summary>Left-pads with zeros (or drops leading zero bytes) to length.</summary>
		public static byte[] PadToLength(byte[] value, int length) {
			if (value == null) return null;
			int skip = 0;
			while (value.Length - skip > length && value[skip] == 0) skip++;
			byte[] result = new byte[Math.Max(length, value.Length - skip)];
			Array.Copy(value, skip, result, result.Length - (value.Length - skip), value.Length - skip);
			return result;
		}
		public static byte[] Pad(byte[] value, int length) { return PadToLength(value, length); }
		public static byte[] _TeF(byte[] value, int length) { return PadToLength(value, length); }

		public CurveDomain _4NF() {
			if (!IsWeierstrass()) return null;
			X9ECParameters p = Params(curveId);
			int n = GetFieldLength();
			return new CurveDomain(CurveDomain.PrimeField, p.Curve.Field.Characteristic.ToByteArrayUnsigned(),
				BigIntegers.AsUnsignedByteArray(n, p.Curve.A.ToBigInteger()), BigIntegers.AsUnsignedByteArray(n, p.Curve.B.ToBigInteger()),
				BigIntegers.AsUnsignedByteArray(n, p.G.AffineXCoord.ToBigInteger()), BigIntegers.AsUnsignedByteArray(n, p.G.AffineYCoord.ToBigInteger()),
				p.N.ToByteArrayUnsigned(), p.H.IntValue);
		}

		private ECPoint PublicPoint(X9ECParameters p) {
			return p.Curve.CreatePoint(new BigInteger(1, x), new BigInteger(1, y));
		}

		/// <summary>Point as 04||X||Y, or 02/03||X when compressed.</summary>
		public byte[] _lBd(bool compressed) { return PublicPoint(Params(curveId)).GetEncoded(compressed); }
		public byte[] EncodePoint(bool compressed) { return _lBd(compressed); }
		public byte[] Encode(bool compressed) { return _lBd(compressed); }

		/// <summary>Sets X/Y from an encoded point (uncompressed or compressed).</summary>
		public void _8EI(byte[] point) {
			ECPoint q = Params(curveId).Curve.DecodePoint(point).Normalize();
			int n = GetFieldLength();
			x = BigIntegers.AsUnsignedByteArray(n, q.AffineXCoord.ToBigInteger());
			y = BigIntegers.AsUnsignedByteArray(n, q.AffineYCoord.ToBigInteger());
		}
		public void DecodePoint(byte[] point) { _8EI(point); }
		public void SetPublicPoint(byte[] point) { _8EI(point); }

		/// <summary>Sets the curve from a DER-encoded named-curve OID.</summary>
		public void LoadDomain(byte[] encodedOid) { SetCurve(DerObjectIdentifier.GetInstance(encodedOid).Id); }

		/// <summary>Computes the public key from the private value.</summary>
		public void ComputePublicKey() {
			switch (curveId) {
				case 3: rawPublic = new Ed25519PrivateKeyParameters(privateKey).GeneratePublicKey().GetEncoded(); break;
				case 4: rawPublic = new Ed448PrivateKeyParameters(privateKey).GeneratePublicKey().GetEncoded(); break;
				case 5: rawPublic = new X25519PrivateKeyParameters(privateKey).GeneratePublicKey().GetEncoded(); break;
				case 6: rawPublic = new X448PrivateKeyParameters(privateKey).GeneratePublicKey().GetEncoded(); break;
				default:
					X9ECParameters p = Params(curveId);
					ECPoint q = new FixedPointCombMultiplier().Multiply(p.G, new BigInteger(1, privateKey)).Normalize();
					int n = GetFieldLength();
					x = BigIntegers.AsUnsignedByteArray(n, q.AffineXCoord.ToBigInteger());
					y = BigIntegers.AsUnsignedByteArray(n, q.AffineYCoord.ToBigInteger());
					break;
			}
		}
		public void _dvd() { ComputePublicKey(); }

		/// <summary>New key pair on the curve.</summary>
		public static CurveParameters _xxg(int id) {
			SecureRandom random = new SecureRandom();
			CurveParameters key = new CurveParameters();
			key.curveId = id;
			switch (id) {
				case 3: key.privateKey = new Ed25519PrivateKeyParameters(random).GetEncoded(); break;
				case 4: key.privateKey = new Ed448PrivateKeyParameters(random).GetEncoded(); break;
				case 5: key.privateKey = new X25519PrivateKeyParameters(random).GetEncoded(); break;
				case 6: key.privateKey = new X448PrivateKeyParameters(random).GetEncoded(); break;
				default:
					X9ECParameters p = Params(id);
					key.privateKey = BigIntegers.AsUnsignedByteArray(key.GetFieldLength(), BigIntegers.CreateRandomInRange(BigInteger.One, p.N.Subtract(BigInteger.One), random));
					break;
			}
			key.ComputePublicKey();
			return key;
		}

		/// <summary>Copies curve and public key, and the private value when asked.</summary>
		public void _FZD(CurveParameters source, bool includePrivate) {
			curveId = source.curveId;
			x = Copy(source.x); y = Copy(source.y); rawPublic = Copy(source.rawPublic);
			privateKey = includePrivate ? Copy(source.privateKey) : null;
		}
		public void CopyFrom(CurveParameters source, bool includePrivate) { _FZD(source, includePrivate); }
		private static byte[] Copy(byte[] b) { return b == null ? null : (byte[])b.Clone(); }

		/// <summary>Known curve, a public point on it, a private value in [1, n-1]; strict: the point is d·G.</summary>
		public bool _IYd(bool strict) {
			if (!CanGenerateKey() || (!HasPublicKey() && !HasPrivateKey())) return false;
			if (IsRaw()) {
				int n = GetFieldLength();
				return (!HasPublicKey() || rawPublic.Length == n) && (!HasPrivateKey() || privateKey.Length == n);
			}
			X9ECParameters p = Params(curveId);
			ECPoint q = null;
			if (HasPublicKey()) {
				try { q = PublicPoint(p); } catch (ArgumentException) { return false; }
				if (!q.IsValid()) return false;
			}
			if (HasPrivateKey()) {
				BigInteger d = new BigInteger(1, privateKey);
				if (d.SignValue <= 0 || d.CompareTo(p.N) >= 0) return false;
				if (strict && q != null && !new FixedPointCombMultiplier().Multiply(p.G, d).Normalize().Equals(q.Normalize())) return false;
			}
			return true;
		}
		public bool IsValid(bool strict) { return _IYd(strict); }

		/// <summary>Both keys must be on the same curve.</summary>
		public void _jCf(CurveParameters peer) {
			if (peer == null || peer.curveId != curveId) throw new CryptographicException("The keys are on different curves.");
		}

		/// <summary>Wipes the private value.</summary>
		public void _MYE() {
			if (privateKey != null) Array.Clear(privateKey, 0, privateKey.Length);
			privateKey = null;
		}

		/// <summary>SP 800-56A OtherInfo: AlgorithmID || PartyUInfo || PartyVInfo [|| SuppPubInfo] [|| SuppPrivInfo].</summary>
		public static byte[] _taF(byte[] algorithmId, byte[] partyU, byte[] partyV, byte[] suppPub, byte[] suppPriv) {
			return Arrays.ConcatenateAll(algorithmId, partyU, partyV, suppPub ?? new byte[0], suppPriv ?? new byte[0]);
		}

		/// <summary>Hash name of a KDF id (7-11 the HMAC ids, the others the plain hash ids).</summary>
		public static string _Y8g(int kdf) {
			switch (kdf) {
				case 0: case 7: return "SHA1";
				case 1: case 8: return "SHA256";
				case 2: case 9: return "SHA384";
				case 3: case 10: return "SHA512";
				case 4: return "MD2";
				case 5: return "MD4";
				case 6: case 11: return "MD5";
				default: return "";
			}
		}

		/// <summary>Raw R||S signature as DER SEQUENCE { INTEGER r, INTEGER s }.</summary>
		public static byte[] _o4G(byte[] signature) {
			int half = signature.Length / 2;
			return new DerSequence(new DerInteger(new BigInteger(1, signature, 0, half)), new DerInteger(new BigInteger(1, signature, half, half))).GetEncoded();
		}

		public static byte[] EncodeDerSignature(byte[] signature) { return _o4G(signature); }

		/// <summary>DER SEQUENCE { r, s } as raw R||S, each padded to the curve's field length; other input is returned as is.</summary>
		public static byte[] DecodeSignature(byte[] signature, int curveId) {
			Asn1Sequence seq;
			try { seq = Asn1Sequence.GetInstance(signature); } catch (Exception) { return signature; }
			if (seq.Count != 2) return signature;
			int n = GetFieldLength(curveId);
			return Arrays.Concatenate(PadToLength(DerInteger.GetInstance(seq[0]).PositiveValue.ToByteArrayUnsigned(), n), PadToLength(DerInteger.GetInstance(seq[1]).PositiveValue.ToByteArrayUnsigned(), n));
		}

		// CNG key blob: magic "ECS1".."ECS6" (ECDSA) / "ECK1".."ECK6" (ECDH), odd public, even
		// private, by curve P-256/P-384/P-521; key length (LE); X, Y, [d].
		public static byte[] ToBlob(CurveParameters key, bool includePrivate, bool ecdh) {
			if (key.curveId < 0 || key.curveId > 2) throw new NativeException(288, "Unsupported key algorithm");
			int n = key.GetFieldLength();
			bool priv = includePrivate && key.HasPrivateKey();
			byte[] blob = new byte[8 + n * (priv ? 3 : 2)];
			blob[0] = (byte)'E'; blob[1] = (byte)'C'; blob[2] = (byte)(ecdh ? 'K' : 'S'); blob[3] = (byte)('1' + key.curveId * 2 + (priv ? 1 : 0));
			BitConverter.GetBytes(n).CopyTo(blob, 4);
			PadToLength(key.x, n).CopyTo(blob, 8);
			PadToLength(key.y, n).CopyTo(blob, 8 + n);
			if (priv) PadToLength(key.privateKey, n).CopyTo(blob, 8 + 2 * n);
			return blob;
		}

		public static byte[] CreateBlob(CurveParameters key, bool includePrivate, bool ecdh) { return ToBlob(key, includePrivate, ecdh); }
		public void LoadBlob(byte[] blob) { ImportBlob(blob); }

		public void ImportBlob(byte[] blob) {
			int n = BitConverter.ToInt32(blob, 4);
			curveId = n == 32 ? 0 : n == 48 ? 1 : n == 66 ? 2 : throw new NativeException(288, "Unsupported key algorithm");
			x = new byte[n]; y = new byte[n];
			Array.Copy(blob, 8, x, 0, n);
			Array.Copy(blob, 8 + n, y, 0, n);
			privateKey = null;
			if (blob.Length >= 8 + 3 * n) { privateKey = new byte[n]; Array.Copy(blob, 8 + 2 * n, privateKey, 0, n); }
		}
	}
}
