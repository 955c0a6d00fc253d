// Written from its callers (the built-in Elgamal key and crypto): the SBElgamal unit is absent from the first commit. Only the
// members called: encryption, decryption, signing (r = g^k, s = (m - x*r) k^-1 mod p-1) and verification (g^m = y^r r^s), key
// generation (a safe-prime group from BouncyCastle's Elgamal parameter generator, x random, y = g^x mod p) and the
// key blobs. The blob layout is not shown by any caller; these write DER SEQUENCE { INTEGER p, INTEGER g, INTEGER y } (public)
// and SEQUENCE { INTEGER p, INTEGER g, INTEGER x } (private); an encryption or signature result (a, b) SEQUENCE { INTEGER a,
// INTEGER b }. Outputs follow the callers' two-pass size convention. No platform
// generator is available here.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace SBElgamal
{
	public class __Global
	{
		static void Put(BigInteger V, SBMath.TLInt A)
		{
			byte[] b = V.ToByteArrayUnsigned();
			SBMath.__Global.PointerToLInt(ref A, b, 0, b.Length);
		}

		public static bool ExternalGenerationSupported()
		{
			return false;
		}

		public static bool ExternalGenerate(int Bits, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y, SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			throw new SBBaseClasses.EElNotImplementedError("Method not implemented for the active platform: SBElgamal.ExternalGenerate()");
		}

		/// <summary>Generates a Bits-bit group (p, g) and a key pair (x, y) into the given numbers.</summary>
		public static bool Generate(int Bits, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y, SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			var Random = new SecureRandom();
			var PG = new ElGamalParametersGenerator();
			PG.Init(Bits, 40, Random);
			var KG = new ElGamalKeyPairGenerator();
			KG.Init(new ElGamalKeyGenerationParameters(Random, PG.GenerateParameters()));
			var Pair = KG.GenerateKeyPair();
			var Priv = (ElGamalPrivateKeyParameters)Pair.Private;
			Put(Priv.Parameters.P, P);
			Put(Priv.Parameters.G, G);
			Put(Priv.X, X);
			Put(((ElGamalPublicKeyParameters)Pair.Public).Y, Y);
			return true;
		}

		static bool Encode(byte[] P, byte[] G, byte[] V, ref byte[] Buffer, ref int Size)
		{
			byte[] Der = new DerSequence(new DerInteger(new BigInteger(1, P ?? new byte[0])), new DerInteger(new BigInteger(1, G ?? new byte[0])),
				new DerInteger(new BigInteger(1, V ?? new byte[0]))).GetEncoded();
			if (Size < Der.Length)
			{
				Size = Der.Length;
				return false;
			}
			System.Array.Copy(Der, 0, Buffer, 0, Der.Length);
			Size = Der.Length;
			return true;
		}

		static bool Decode(byte[] Buffer, ref byte[] P, ref int PSize, ref byte[] G, ref int GSize, ref byte[] V, ref int VSize)
		{
			byte[][] B = new byte[3][];
			try
			{
				var Seq = (Asn1Sequence)Asn1Object.FromByteArray(Buffer);
				if (Seq.Count != 3)
					throw new System.FormatException();
				for (int i = 0; i < 3; i++)
					B[i] = DerInteger.GetInstance(Seq[i]).Value.ToByteArrayUnsigned();
			}
			catch (System.Exception)
			{
				PSize = GSize = VSize = 0;
				return false;
			}
			if (PSize < B[0].Length || GSize < B[1].Length || VSize < B[2].Length)
			{
				PSize = B[0].Length; GSize = B[1].Length; VSize = B[2].Length;
				return false;
			}
			System.Array.Copy(B[0], P, B[0].Length);
			System.Array.Copy(B[1], G, B[1].Length);
			System.Array.Copy(B[2], V, B[2].Length);
			PSize = B[0].Length; GSize = B[1].Length; VSize = B[2].Length;
			return true;
		}

		public static bool EncodePublicKey(byte[] P, byte[] G, byte[] Y, ref byte[] Buffer, ref int Size)
		{
			return Encode(P, G, Y, ref Buffer, ref Size);
		}

		public static bool EncodePrivateKey(byte[] P, byte[] G, byte[] X, ref byte[] Buffer, ref int Size)
		{
			return Encode(P, G, X, ref Buffer, ref Size);
		}

		public static bool DecodePublicKey(byte[] Buffer, ref byte[] P, ref int PSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize)
		{
			return Decode(Buffer, ref P, ref PSize, ref G, ref GSize, ref Y, ref YSize);
		}

		public static bool DecodePrivateKey(byte[] Buffer, ref byte[] P, ref int PSize, ref byte[] G, ref int GSize, ref byte[] X, ref int XSize)
		{
			return Decode(Buffer, ref P, ref PSize, ref G, ref GSize, ref X, ref XSize);
		}
			/// <summary>Encodes the result (A, B) into Blob (Size: room on entry, length on return).</summary>
		public static bool EncodeResult(byte[] A, byte[] B, ref byte[] Blob, ref int Size)
		{
			byte[] Der = new DerSequence(new DerInteger(new BigInteger(1, A ?? new byte[0])), new DerInteger(new BigInteger(1, B ?? new byte[0]))).GetEncoded();
			if (Size < Der.Length)
			{
				Size = Der.Length;
				return false;
			}
			System.Array.Copy(Der, 0, Blob, 0, Der.Length);
			Size = Der.Length;
			return true;
		}

		/// <summary>Decodes a result (A, B); both sizes 0 when Blob is no such structure.</summary>
		public static bool DecodeResult(byte[] Blob, ref byte[] A, ref int ASize, ref byte[] B, ref int BSize)
		{
			byte[] a, b;
			try
			{
				var Seq = (Asn1Sequence)Asn1Object.FromByteArray(Blob);
				if (Seq.Count != 2)
					throw new System.FormatException();
				a = DerInteger.GetInstance(Seq[0]).Value.ToByteArrayUnsigned();
				b = DerInteger.GetInstance(Seq[1]).Value.ToByteArrayUnsigned();
			}
			catch (System.Exception)
			{
				ASize = BSize = 0;
				return false;
			}
			bool Fits = ASize >= a.Length && BSize >= b.Length;
			if (Fits)
			{
				System.Array.Copy(a, A, a.Length);
				System.Array.Copy(b, B, b.Length);
			}
			ASize = a.Length;
			BSize = b.Length;
			return Fits;
		}
			static BigInteger Big(SBMath.TLInt A)
		{
			byte[] b = null;
			SBMath.__Global.LIntToPointer(A, ref b);
			return new BigInteger(1, b);
		}

		static BigInteger RandomBelow(BigInteger Bound, SecureRandom Random)
		{
			BigInteger k;
			do
				k = new BigInteger(Bound.BitLength, Random);
			while (k.SignValue == 0 || k.CompareTo(Bound) >= 0);
			return k;
		}

		/// <summary>Encrypts the number V for the public key Y: (R, S) = (g^k, V * y^k) mod p.</summary>
		public static void Encrypt(SBMath.TLInt V, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y, SBMath.TLInt R, SBMath.TLInt S)
		{
			BigInteger p = Big(P), k = RandomBelow(p.Subtract(BigInteger.One), new SecureRandom());
			Put(Big(G).ModPow(k, p), R);
			Put(Big(V).Multiply(Big(Y).ModPow(k, p)).Mod(p), S);
		}

		/// <summary>Decrypts (R, S) with the private key X into V = S * (R^x)^-1 mod p.</summary>
		public static void Decrypt(SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt R, SBMath.TLInt S, SBMath.TLInt V)
		{
			BigInteger p = Big(P);
			Put(Big(S).Multiply(Big(R).ModPow(Big(X), p).ModInverse(p)).Mod(p), V);
		}

		/// <summary>Signs the number V with the private key X: R = g^k, S = (V - x*R) * k^-1 mod (p-1), k coprime to p-1.</summary>
		public static void Sign(SBMath.TLInt V, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt R, SBMath.TLInt S)
		{
			BigInteger p = Big(P), p1 = p.Subtract(BigInteger.One), k;
			var Random = new SecureRandom();
			do
				k = RandomBelow(p1, Random);
			while (!k.Gcd(p1).Equals(BigInteger.One));
			BigInteger r = Big(G).ModPow(k, p);
			Put(r, R);
			Put(Big(V).Subtract(Big(X).Multiply(r)).Mod(p1).Multiply(k.ModInverse(p1)).Mod(p1), S);
		}

		/// <summary>True when 0 &lt; R &lt; p and g^V = y^R * R^S mod p (Y the public key).</summary>
		public static bool Verify(SBMath.TLInt V, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y, SBMath.TLInt R, SBMath.TLInt S)
		{
			BigInteger p = Big(P), r = Big(R);
			if (r.SignValue <= 0 || r.CompareTo(p) >= 0)
				return false;
			return Big(G).ModPow(Big(V), p).Equals(Big(Y).ModPow(r, p).Multiply(r.ModPow(Big(S), p)).Mod(p));
		}
	}
}
