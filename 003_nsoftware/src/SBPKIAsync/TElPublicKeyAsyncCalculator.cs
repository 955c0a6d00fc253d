// Written from its callers (the built-in DSA and Elgamal keys' PrepareForSigning/PrepareForEncryption, the built-in DSA and
// Elgamal cryptos): the SBPKIAsync unit's calculator, computation token and __Global are absent from the first commit. Only the
// members called: a Begin* call takes the key's group values and runs the key-independent part of one DSA signature (k,
// r = (g^k mod p) mod q) or Elgamal signature (k coprime to p-1, a = g^k mod p, k^-1 mod p-1) or Elgamal encryption (k,
// a = g^k mod p, y^k mod p); the token holds the result, and the matching End* call finishes the operation with it. The first-commit computation thread (PublicKeyAsyncCalculator.cs) is not used: the values are computed
// when the token is made.
using System;
using System.Numerics;
using SBMath;

namespace SBPKIAsync
{
	public class TElPublicKeyComputationToken : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FTokenType;
		protected internal BigInteger FK, FKInv, FA, FT, FModulus;
		protected internal bool FFinished;
		protected internal bool FCancelled;

		public bool Finished { get { return FFinished; } }

		/// <summary>Drops the precomputed values; the token is no longer finished.</summary>
		public void Cancel()
		{
			FCancelled = true;
			FFinished = false;
			FK = FKInv = FA = FT = FModulus = BigInteger.Zero;
		}

		public override void Destroy()
		{
			Cancel();
			base.Destroy();
		}
	}

	public partial class TElPublicKeyAsyncCalculator
	{
		const int TokenDSASign = 1, TokenElgamalSign = 2, TokenElgamalEncrypt = 3;

		static BigInteger ToBig(TLInt A)
		{
			byte[] b = null;
			SBMath.__Global.LIntToPointer(A, ref b);
			byte[] le = new byte[b.Length + 1];
			for (int i = 0; i < b.Length; i++)
				le[i] = b[b.Length - 1 - i];
			return new BigInteger(le);
		}

		/// <summary>A random value in [1, Bound-1].</summary>
		static BigInteger Random(BigInteger Bound)
		{
			byte[] b = new byte[Bound.ToByteArray().Length + 8];
			BigInteger r;
			using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				do
				{
					rng.GetBytes(b);
					b[b.Length - 1] = 0;
					r = new BigInteger(b) % Bound;
				}
				while (r.IsZero);
			return r;
		}

		public TElPublicKeyComputationToken BeginDSASigning(TLInt P, TLInt Q, TLInt G)
		{
			BigInteger p = ToBig(P), q = ToBig(Q), g = ToBig(G);
			var T = new TElPublicKeyComputationToken();
			T.FTokenType = TokenDSASign;
			T.FModulus = q;
			T.FK = Random(q);
			T.FA = BigInteger.ModPow(g, T.FK, p) % q;
			T.FFinished = true;
			return T;
		}

		public TElPublicKeyComputationToken BeginElgamalSigning(TLInt P, TLInt G)
		{
			BigInteger p = ToBig(P), g = ToBig(G), p1 = p - 1;
			var T = new TElPublicKeyComputationToken();
			T.FTokenType = TokenElgamalSign;
			T.FModulus = p;
			do
				T.FK = Random(p1);
			while (!BigInteger.GreatestCommonDivisor(T.FK, p1).IsOne);
			T.FA = BigInteger.ModPow(g, T.FK, p);
			// k^-1 mod p-1 by the extended Euclidean algorithm.
			BigInteger r0 = p1, r1 = T.FK, s0 = 0, s1 = 1;
			while (!r1.IsZero)
			{
				BigInteger q = r0 / r1, t = r0 - q * r1;
				r0 = r1; r1 = t;
				t = s0 - q * s1; s0 = s1; s1 = t;
			}
			T.FKInv = ((s0 % p1) + p1) % p1;
			T.FFinished = true;
			return T;
		}

		public TElPublicKeyComputationToken BeginElgamalEncryption(TLInt P, TLInt G, TLInt Y)
		{
			BigInteger p = ToBig(P), g = ToBig(G), y = ToBig(Y);
			var T = new TElPublicKeyComputationToken();
			T.FTokenType = TokenElgamalEncrypt;
			T.FModulus = p;
			T.FK = Random(p - 1);
			T.FA = BigInteger.ModPow(g, T.FK, p);
			T.FT = BigInteger.ModPow(y, T.FK, p);
			T.FFinished = true;
			return T;
		}
	}

	public partial class TElPublicKeyAsyncCalculator
	{
		static void Put(BigInteger V, SBMath.TLInt A)
		{
			byte[] le = V.ToByteArray();
			byte[] be = new byte[le.Length];
			for (int i = 0; i < le.Length; i++)
				be[i] = le[le.Length - 1 - i];
			SBMath.__Global.PointerToLInt(ref A, be, 0, be.Length);
		}

		static BigInteger Unsigned(byte[] Be, int Index, int Count)
		{
			byte[] le = new byte[Count + 1];
			for (int i = 0; i < Count; i++)
				le[i] = Be[Index + Count - 1 - i];
			return new BigInteger(le);
		}

		static void CheckToken(TElPublicKeyComputationToken Token, int Type)
		{
			if (Token == null || Token.FTokenType != Type || !Token.FFinished)
				throw new SBBaseClasses.ESecureBlackboxError("Invalid computation token");
		}

		/// <summary>Finishes a DSA signature: s = k^-1 (z + x*r) mod q, z the leftmost bits of the hash (as many as q has).</summary>
		public void EndDSASigning(TElPublicKeyComputationToken Token, TLInt X, byte[] Hash, int StartIndex, int Count, TLInt R, TLInt S)
		{
			CheckToken(Token, TokenDSASign);
			BigInteger q = Token.FModulus;
			BigInteger z = Unsigned(Hash, StartIndex, Count);
			int Excess = Count * 8 - BitLength(q);
			if (Excess > 0)
				z >>= Excess;
			BigInteger s = (Inverse(Token.FK, q) * (z + ToBig(X) * Token.FA)) % q;
			Put(Token.FA, R);
			Put(s, S);
			Token.FFinished = false;
		}

		/// <summary>Finishes an Elgamal signature of V: r = a, s = (V - x*r) * k^-1 mod (p-1).</summary>
		public void EndElgamalSigning(TElPublicKeyComputationToken Token, TLInt X, TLInt V, TLInt R, TLInt S)
		{
			CheckToken(Token, TokenElgamalSign);
			BigInteger p1 = Token.FModulus - 1;
			BigInteger s = ((ToBig(V) - ToBig(X) * Token.FA) % p1 + p1) % p1 * Token.FKInv % p1;
			Put(Token.FA, R);
			Put(s, S);
			Token.FFinished = false;
		}

		/// <summary>Finishes an Elgamal encryption of V: (a, V * y^k mod p).</summary>
		public void EndElgamalEncryption(TElPublicKeyComputationToken Token, TLInt V, TLInt R, TLInt S)
		{
			CheckToken(Token, TokenElgamalEncrypt);
			Put(Token.FA, R);
			Put(ToBig(V) * Token.FT % Token.FModulus, S);
			Token.FFinished = false;
		}

		static int BitLength(BigInteger V)
		{
			int n = 0;
			while (V > 0) { V >>= 1; n++; }
			return n;
		}

		static BigInteger Inverse(BigInteger A, BigInteger M)
		{
			BigInteger r0 = M, r1 = ((A % M) + M) % M, s0 = 0, s1 = 1;
			while (!r1.IsZero)
			{
				BigInteger q = r0 / r1, t = r0 - q * r1;
				r0 = r1; r1 = t;
				t = s0 - q * s1; s0 = s1; s1 = t;
			}
			return ((s0 % M) + M) % M;
		}
	}

	public class __Global
	{
		static TElPublicKeyAsyncCalculator FCalculator;

		/// <summary>The process-wide calculator, made on first use.</summary>
		public static TElPublicKeyAsyncCalculator GetGlobalAsyncCalculator()
		{
			lock (typeof(__Global))
			{
				if (FCalculator == null)
					FCalculator = new TElPublicKeyAsyncCalculator();
				return FCalculator;
			}
		}
	}
}
