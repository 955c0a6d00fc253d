// Written from its callers (the built-in DSA key): the SBDSA unit's __Global is absent from the first commit. Only the members
// called: domain and key generation (FIPS 186 over BouncyCastle's DSA parameter generator), the private key blob (the DER
// DSAPrivateKey SEQUENCE { 0, p, q, g, y, x }), the signature encoding (SEQUENCE { INTEGER r, INTEGER s }), signing and verification (FIPS 186
// over BouncyCastle's DSA signer, which takes the leftmost bits of the hash) and key validation. Outputs follow the callers' two-pass size convention: when a
// size is too small every size is set to what is needed and false is returned. No platform generator is available here.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBDSA
{
	public partial class __Global
	{
		static bool Out(BigInteger[] V, byte[][] Bufs, int[] Sizes)
		{
			byte[][] B = new byte[V.Length][];
			bool Fits = true;
			for (int i = 0; i < V.Length; i++)
			{
				B[i] = V[i].ToByteArrayUnsigned();
				if (Sizes[i] < B[i].Length)
					Fits = false;
			}
			for (int i = 0; i < V.Length; i++)
			{
				if (Fits)
					System.Array.Copy(B[i], 0, Bufs[i], 0, B[i].Length);
				Sizes[i] = B[i].Length;
			}
			return Fits;
		}

		public static bool ExternalGenerationSupported()
		{
			return false;
		}

		public static bool ExternalGenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			throw new SBBaseClasses.EElNotImplementedError("Method not implemented for the active platform: SBDSA.ExternalGenerateEx()");
		}

		/// <summary>Generates DSA domain parameters (PBits/QBits) and a key pair.</summary>
		public static bool GenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			int PLen = (PBits + 7) >> 3, QLen = (QBits + 7) >> 3;
			if (PSize < PLen || QSize < QLen || GSize < PLen || YSize < PLen || XSize < QLen)
			{
				PSize = PLen; QSize = QLen; GSize = PLen; YSize = PLen; XSize = QLen;
				return false;
			}
			var Random = new SecureRandom();
			DsaParametersGenerator Gen;
			if (PBits <= 1024 && QBits == 160)
			{
				Gen = new DsaParametersGenerator();
				Gen.Init(PBits, 80, Random);
			}
			else
			{
				Gen = new DsaParametersGenerator(QBits <= 256 ? (Org.BouncyCastle.Crypto.IDigest)new Sha256Digest() : new Sha512Digest());
				Gen.Init(new DsaParameterGenerationParameters(PBits, QBits, 80, Random));
			}
			DsaParameters Ps = Gen.GenerateParameters();
			var KG = new DsaKeyPairGenerator();
			KG.Init(new DsaKeyGenerationParameters(Random, Ps));
			var Pair = KG.GenerateKeyPair();
			BigInteger x = ((DsaPrivateKeyParameters)Pair.Private).X, y = ((DsaPublicKeyParameters)Pair.Public).Y;
			int[] Sizes = { PSize, QSize, GSize, YSize, XSize };
			bool R = Out(new[] { Ps.P, Ps.Q, Ps.G, y, x }, new[] { P, Q, G, Y, X }, Sizes);
			PSize = Sizes[0]; QSize = Sizes[1]; GSize = Sizes[2]; YSize = Sizes[3]; XSize = Sizes[4];
			return R;
		}

		/// <summary>Encodes SEQUENCE { 0, p, q, g, y, x } into OutBuffer (OutSize: room on entry, length on return).</summary>
		public static bool EncodePrivateKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, ref byte[] OutBuffer, ref int OutSize)
		{
			byte[] Der = new DerSequence(new DerInteger(0), Int(P), Int(Q), Int(G), Int(Y), Int(X)).GetEncoded();
			if (OutSize < Der.Length)
			{
				OutSize = Der.Length;
				return false;
			}
			System.Array.Copy(Der, 0, OutBuffer, 0, Der.Length);
			OutSize = Der.Length;
			return true;
		}

		static DerInteger Int(byte[] V)
		{
			return new DerInteger(new BigInteger(1, V ?? new byte[0]));
		}

		/// <summary>Decodes SEQUENCE { 0, p, q, g, y, x }; all sizes 0 when Buffer is no such structure.</summary>
		public static bool DecodePrivateKey(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			BigInteger[] V = new BigInteger[5];
			try
			{
				var Seq = (Asn1Sequence)Asn1Object.FromByteArray(Buffer);
				if (Seq.Count != 6 || DerInteger.GetInstance(Seq[0]).Value.SignValue != 0)
					throw new System.FormatException();
				for (int i = 0; i < 5; i++)
					V[i] = DerInteger.GetInstance(Seq[i + 1]).Value;
			}
			catch (System.Exception)
			{
				PSize = QSize = GSize = YSize = XSize = 0;
				return false;
			}
			int[] Sizes = { PSize, QSize, GSize, YSize, XSize };
			bool R = Out(V, new[] { P, Q, G, Y, X }, Sizes);
			PSize = Sizes[0]; QSize = Sizes[1]; GSize = Sizes[2]; YSize = Sizes[3]; XSize = Sizes[4];
			return R;
		}

		/// <summary>
		/// True when g generates the order-q subgroup of Z_p*, y lies in it and (Secret) y = g^x mod p; StrictCheck also tests
		/// that p and q are probable primes and q divides p-1.
		/// </summary>
		public static bool IsValidKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, bool Secret, bool StrictCheck)
		{
			try
			{
				BigInteger p = new BigInteger(1, P), q = new BigInteger(1, Q), g = new BigInteger(1, G), y = new BigInteger(1, Y);
				if (p.SignValue <= 0 || q.SignValue <= 0 || g.CompareTo(BigInteger.One) <= 0 || g.CompareTo(p) >= 0 || y.CompareTo(BigInteger.One) <= 0 || y.CompareTo(p) >= 0)
					return false;
				if (!g.ModPow(q, p).Equals(BigInteger.One) || !y.ModPow(q, p).Equals(BigInteger.One))
					return false;
				if (StrictCheck && (!p.IsProbablePrime(40) || !q.IsProbablePrime(40) || p.Subtract(BigInteger.One).Mod(q).SignValue != 0))
					return false;
				if (Secret)
				{
					BigInteger x = new BigInteger(1, X);
					if (x.SignValue <= 0 || x.CompareTo(q) >= 0 || !g.ModPow(x, p).Equals(y))
						return false;
				}
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
			/// <summary>Encodes the signature (R, S) as SEQUENCE { INTEGER r, INTEGER s } into Sig (SigSize: room on entry, length on return).</summary>
		public static bool EncodeSignature(byte[] R, byte[] S, ref byte[] Sig, ref int SigSize)
		{
			byte[] Der = new DerSequence(Int(R), Int(S)).GetEncoded();
			if (SigSize < Der.Length)
			{
				SigSize = Der.Length;
				return false;
			}
			System.Array.Copy(Der, 0, Sig, 0, Der.Length);
			SigSize = Der.Length;
			return true;
		}

		/// <summary>Decodes SEQUENCE { INTEGER r, INTEGER s }; both sizes 0 when Sig is no such structure.</summary>
		public static bool DecodeSignature(byte[] Sig, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			byte[] r, s;
			try
			{
				var Seq = (Asn1Sequence)Asn1Object.FromByteArray(Sig);
				if (Seq.Count != 2)
					throw new System.FormatException();
				r = DerInteger.GetInstance(Seq[0]).Value.ToByteArrayUnsigned();
				s = DerInteger.GetInstance(Seq[1]).Value.ToByteArrayUnsigned();
			}
			catch (System.Exception)
			{
				RSize = SSize = 0;
				return false;
			}
			bool Fits = RSize >= r.Length && SSize >= s.Length;
			if (Fits)
			{
				System.Array.Copy(r, R, r.Length);
				System.Array.Copy(s, S, s.Length);
			}
			RSize = r.Length;
			SSize = s.Length;
			return Fits;
		}
			static DsaParameters Group(byte[] P, byte[] Q, byte[] G)
		{
			return new DsaParameters(new BigInteger(1, P), new BigInteger(1, Q), new BigInteger(1, G));
		}

		/// <summary>Signs Hash[0..HashSize) with the private key X; R and S get the signature halves (two-pass sizes: the byte length of q).</summary>
		public static bool SignEx(byte[] Hash, int HashSize, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, int XSize,
			ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			int Len = new BigInteger(1, Q).BitLength + 7 >> 3;
			if (RSize < Len || SSize < Len)
			{
				RSize = Len;
				SSize = Len;
				return false;
			}
			var Signer = new Org.BouncyCastle.Crypto.Signers.DsaSigner();
			Signer.Init(true, new DsaPrivateKeyParameters(new BigInteger(1, X), Group(P, Q, G)));
			BigInteger[] RS = Signer.GenerateSignature(SBBufferUtils.__Global.CloneArray(Hash, 0, HashSize));
			byte[] r = RS[0].ToByteArrayUnsigned(), s = RS[1].ToByteArrayUnsigned();
			System.Array.Clear(R, 0, Len);
			System.Array.Clear(S, 0, Len);
			System.Array.Copy(r, 0, R, Len - r.Length, r.Length);
			System.Array.Copy(s, 0, S, Len - s.Length, s.Length);
			RSize = Len;
			SSize = Len;
			return true;
		}

		/// <summary>True when (R, S) is a valid signature of the hash for the public key Y.</summary>
		public static bool ValidateSignature(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] R, byte[] S)
		{
			try
			{
				var Verifier = new Org.BouncyCastle.Crypto.Signers.DsaSigner();
				Verifier.Init(false, new DsaPublicKeyParameters(new BigInteger(1, Y), Group(P, Q, G)));
				return Verifier.VerifySignature(Hash ?? new byte[0], new BigInteger(1, R), new BigInteger(1, S));
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
