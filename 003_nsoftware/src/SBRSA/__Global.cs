// Written from its callers (the built-in provider's RSA key and RSA public-key crypto, first commit): the SBRSA math unit is
// absent from the first commit. Only the members they call (and SBX509's private-key assembly), over System.Numerics.BigInteger: key encoding (RSAPublicKey,
// SubjectPublicKeyInfo, RSAPrivateKey, PKCS #1 / RFC 8017), key generation, the PKCS #1 v1.5, OAEP and PSS schemes.
// The private key travels as its RSAPrivateKey DER (the key's blob). Outputs follow the callers' two-pass convention: when the
// size given is smaller than the result, the size is set to what is needed and the call returns false without writing.
using System;
using System.Numerics;
using System.Security.Cryptography;

namespace SBRSA
{
	/// <summary>Blinding for the private-key operations: each one works on c * r^e for a fresh random r and unblinds with r^-1.</summary>
	public class TElRSAAntiTimingParams : SBBaseClasses.TSBDisposableBase
	{
		internal BigInteger FM, FE;
		bool FInitialized;

		public void Init(byte[] M, byte[] E)
		{
			FM = __Global.OS2IP(M, 0, M == null ? 0 : M.Length);
			FE = __Global.OS2IP(E, 0, E == null ? 0 : E.Length);
			FInitialized = !FM.IsZero && !FE.IsZero;
		}

		public void Reset()
		{
			FM = FE = BigInteger.Zero;
			FInitialized = false;
		}

		public bool Initialized
		{
			get { return FInitialized; }
		}
	}

	public static class __Global
	{
		static readonly byte[] RsaOID = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };

		#region numbers and DER

		internal static BigInteger OS2IP(byte[] B, int Index, int Count)
		{
			byte[] T = new byte[Count + 1];
			for (int i = 0; i < Count; i++)
				T[i] = B[Index + Count - 1 - i];
			return new BigInteger(T);
		}

		/// <summary>Big-endian, exactly Length bytes (Length 0: the minimal length).</summary>
		static byte[] I2OSP(BigInteger X, int Length)
		{
			byte[] L = X.ToByteArray();
			int n = L.Length;
			while (n > 1 && L[n - 1] == 0)
				n--;
			if (Length == 0)
				Length = n;
			byte[] R = new byte[Length];
			for (int i = 0; i < n && i < Length; i++)
				R[Length - 1 - i] = L[i];
			return R;
		}

		static byte[] DerLength(int Len)
		{
			if (Len < 128)
				return new byte[] { (byte)Len };
			byte[] L = I2OSP(Len, 0);
			byte[] R = new byte[L.Length + 1];
			R[0] = (byte)(0x80 | L.Length);
			L.CopyTo(R, 1);
			return R;
		}

		static byte[] Der(byte Tag, params byte[][] Parts)
		{
			int Len = 0;
			foreach (byte[] P in Parts)
				Len += P.Length;
			byte[] L = DerLength(Len);
			byte[] R = new byte[1 + L.Length + Len];
			R[0] = Tag;
			L.CopyTo(R, 1);
			int o = 1 + L.Length;
			foreach (byte[] P in Parts)
			{
				P.CopyTo(R, o);
				o += P.Length;
			}
			return R;
		}

		static byte[] DerInteger(BigInteger V)
		{
			byte[] B = I2OSP(V, 0);
			if ((B[0] & 0x80) != 0)
			{
				byte[] P = new byte[B.Length + 1];
				B.CopyTo(P, 1);
				B = P;
			}
			return Der(2, B);
		}

		/// <summary>Reads one DER element at Pos: its tag and content range; false when it does not fit in [Pos, End).</summary>
		static bool ReadDer(byte[] B, ref int Pos, int End, out byte Tag, out int Start, out int Len)
		{
			Tag = 0; Start = 0; Len = 0;
			if (B == null || Pos + 2 > End)
				return false;
			Tag = B[Pos];
			int l = B[Pos + 1], p = Pos + 2;
			if (l >= 0x80)
			{
				int n = l & 0x7f;
				if (n == 0 || n > 4 || p + n > End)
					return false;
				l = 0;
				for (int i = 0; i < n; i++)
					l = (l << 8) | B[p++];
				if (l < 0)
					return false;
			}
			if (p + l > End)
				return false;
			Start = p;
			Len = l;
			Pos = p + l;
			return true;
		}

		/// <summary>The INTEGERs of a SEQUENCE that fills B, as unsigned big-endian bytes (leading zeros dropped); null when B is not one.</summary>
		static byte[][] ReadIntegerSequence(byte[] B, int Index, int Count)
		{
			int Pos = Index;
			if (!ReadDer(B, ref Pos, Index + Count, out byte Tag, out int S, out int L) || Tag != 0x30 || Pos != Index + Count)
				return null;
			var Items = new System.Collections.Generic.List<byte[]>();
			int P = S;
			while (P < S + L)
			{
				if (!ReadDer(B, ref P, S + L, out byte T, out int IS, out int IL) || T != 2 || IL == 0)
					return null;
				while (IL > 1 && B[IS] == 0) { IS++; IL--; }
				byte[] V = new byte[IL];
				Array.Copy(B, IS, V, 0, IL);
				Items.Add(V);
			}
			return Items.ToArray();
		}

		class PrivateKey
		{
			public BigInteger N, E, D, P, Q, DP, DQ, QInv;
			public int K;
		}

		static PrivateKey ParsePrivate(byte[] Blob, int Index, int Count)
		{
			byte[][] I = ReadIntegerSequence(Blob, Index, Count);
			if (I == null || I.Length < 9)
				return null;
			var K = new PrivateKey
			{
				N = OS2IP(I[1], 0, I[1].Length), E = OS2IP(I[2], 0, I[2].Length), D = OS2IP(I[3], 0, I[3].Length),
				P = OS2IP(I[4], 0, I[4].Length), Q = OS2IP(I[5], 0, I[5].Length), DP = OS2IP(I[6], 0, I[6].Length),
				DQ = OS2IP(I[7], 0, I[7].Length), QInv = OS2IP(I[8], 0, I[8].Length)
			};
			if (K.N.Sign <= 0 || K.P.Sign <= 0 || K.Q.Sign <= 0)
				return null;
			K.K = (int)((BitLength(K.N) + 7) / 8);
			return K;
		}

		static long BitLength(BigInteger X)
		{
			byte[] B = I2OSP(X, 0);
			int bits = 8;
			for (byte b = B[0]; bits > 0 && (b & 0x80) == 0; b <<= 1)
				bits--;
			return (B.Length - 1) * 8L + bits;
		}

		static BigInteger Random(BigInteger Below)
		{
			byte[] B = new byte[I2OSP(Below, 0).Length + 8];
			using (var Rng = RandomNumberGenerator.Create())
				Rng.GetBytes(B);
			return OS2IP(B, 0, B.Length) % Below;
		}

		static BigInteger ModInverse(BigInteger A, BigInteger M)
		{
			BigInteger r0 = M, r1 = ((A % M) + M) % M, t0 = 0, t1 = 1;
			while (!r1.IsZero)
			{
				BigInteger q = r0 / r1, t;
				t = r0 - q * r1; r0 = r1; r1 = t;
				t = t0 - q * t1; t0 = t1; t1 = t;
			}
			return ((t0 % M) + M) % M;
		}

		/// <summary>x^d mod n by the CRT, blinded when AntiTiming is given.</summary>
		static BigInteger PrivateOp(PrivateKey K, BigInteger X, TElRSAAntiTimingParams AntiTiming)
		{
			BigInteger R = BigInteger.One;
			if (AntiTiming != null && AntiTiming.Initialized)
			{
				do R = Random(K.N); while (R.IsZero || !BigInteger.GreatestCommonDivisor(R, K.N).IsOne);
				X = X * BigInteger.ModPow(R, K.E, K.N) % K.N;
			}
			BigInteger M1 = BigInteger.ModPow(X % K.P, K.DP, K.P), M2 = BigInteger.ModPow(X % K.Q, K.DQ, K.Q);
			BigInteger H = ((M1 - M2) % K.P + K.P) % K.P * K.QInv % K.P;
			BigInteger Y = M2 + H * K.Q;
			if (!R.IsOne)
				Y = Y * ModInverse(R, K.N) % K.N;
			return Y;
		}

		static bool Put(byte[] Data, ref byte[] Out, int OutIndex, ref int OutSize)
		{
			if (OutSize < Data.Length || Out == null || Out.Length < OutIndex + Data.Length)
			{
				OutSize = Data.Length;
				return false;
			}
			Array.Copy(Data, 0, Out, OutIndex, Data.Length);
			OutSize = Data.Length;
			return true;
		}

		#endregion

		#region keys

		/// <summary>Raw: the RSAPublicKey; else a SubjectPublicKeyInfo with AlgOID (NULL parameters).</summary>
		public static bool EncodePublicKey(byte[] M, byte[] E, byte[] AlgOID, ref byte[] Out, ref int OutSize, bool Raw)
		{
			byte[] Key = Der(0x30, DerInteger(OS2IP(M, 0, M.Length)), DerInteger(OS2IP(E, 0, E.Length)));
			if (!Raw)
			{
				byte[] Bits = new byte[Key.Length + 1];
				Key.CopyTo(Bits, 1);
				Key = Der(0x30, Der(0x30, Der(6, AlgOID), new byte[] { 5, 0 }), Der(3, Bits));
			}
			return Put(Key, ref Out, 0, ref OutSize);
		}

		/// <summary>Reads an RSAPublicKey (Raw) or a SubjectPublicKeyInfo (AlgOID receives its algorithm OID). Sizes stay 0 when
		/// Blob is neither; with MSize/ESize too small they are set and the call returns false.</summary>
		public static bool DecodePublicKey(byte[] Blob, ref byte[] M, ref int MSize, ref byte[] E, ref int ESize, ref byte[] AlgOID, bool Raw)
		{
			int Len = Blob == null ? 0 : Blob.Length, KStart = 0, KLen = Len;
			byte[] Oid = null;
			if (!Raw)
			{
				int Pos = 0;
				if (!ReadDer(Blob, ref Pos, Len, out byte T, out int S, out int L) || T != 0x30 || Pos != Len)
					return false;
				int P = S;
				if (!ReadDer(Blob, ref P, S + L, out byte AT, out int AS, out int AL) || AT != 0x30)
					return false;
				int AP = AS;
				if (!ReadDer(Blob, ref AP, AS + AL, out byte OT, out int OS, out int OL) || OT != 6)
					return false;
				Oid = new byte[OL];
				Array.Copy(Blob, OS, Oid, 0, OL);
				if (!ReadDer(Blob, ref P, S + L, out byte BT, out int BS, out int BL) || BT != 3 || BL < 1 || Blob[BS] != 0 || P != S + L)
					return false;
				KStart = BS + 1;
				KLen = BL - 1;
			}
			byte[][] I = ReadIntegerSequence(Blob, KStart, KLen);
			if (I == null || I.Length != 2)
				return false;
			if (MSize < I[0].Length || ESize < I[1].Length)
			{
				MSize = I[0].Length;
				ESize = I[1].Length;
				return false;
			}
			Array.Copy(I[0], M, I[0].Length);
			Array.Copy(I[1], E, I[1].Length);
			MSize = I[0].Length;
			ESize = I[1].Length;
			AlgOID = Oid;
			return true;
		}

		/// <summary>Reads an RSAPrivateKey; the sizes stay 0 when Blob is not one.</summary>
		public static bool DecodePrivateKey(byte[] Blob, ref byte[] M, ref int MSize, ref byte[] E, ref int ESize, ref byte[] D, ref int DSize)
		{
			byte[][] I = ReadIntegerSequence(Blob, 0, Blob == null ? 0 : Blob.Length);
			if (I == null || I.Length < 9)
				return false;
			if (MSize < I[1].Length || ESize < I[2].Length || DSize < I[3].Length)
			{
				MSize = I[1].Length; ESize = I[2].Length; DSize = I[3].Length;
				return false;
			}
			Array.Copy(I[1], M, I[1].Length);
			Array.Copy(I[2], E, I[2].Length);
			Array.Copy(I[3], D, I[3].Length);
			MSize = I[1].Length; ESize = I[2].Length; DSize = I[3].Length;
			return true;
		}

		/// <summary>True when the RSAPrivateKey is consistent: n = pq, and e*d = 1 modulo p-1 and q-1, dp/dq/qinv match.</summary>
		public static bool IsValidKey(byte[] Blob)
		{
			PrivateKey K = ParsePrivate(Blob, 0, Blob == null ? 0 : Blob.Length);
			return K != null && K.N == K.P * K.Q && (K.E * K.D) % (K.P - 1) == 1 && (K.E * K.D) % (K.Q - 1) == 1 &&
				K.DP == K.D % (K.P - 1) && K.DQ == K.D % (K.Q - 1) && (K.QInv * K.Q) % K.P == 1;
		}

		static byte[] EncodePrivate(BigInteger N, BigInteger E, BigInteger D, BigInteger P, BigInteger Q)
		{
			return Der(0x30, DerInteger(0), DerInteger(N), DerInteger(E), DerInteger(D), DerInteger(P), DerInteger(Q),
				DerInteger(D % (P - 1)), DerInteger(D % (Q - 1)), DerInteger(ModInverse(Q, P)));
		}

		/// <summary>The RSAPrivateKey of modulus, exponents and primes (SBX509's PVK/PKCS#15 key assembly). With DSize 0 the private
		/// exponent is computed from E, P and Q.</summary>
		public static bool EncodePrivateKey(byte[] M, int MIndex, int MSize, byte[] E, int EIndex, int ESize, byte[] D, int DIndex, int DSize,
			byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, ref byte[] Out, int OutIndex, ref int OutSize)
		{
			BigInteger Ex = OS2IP(E, EIndex, ESize), Px = OS2IP(P, PIndex, PSize), Qx = OS2IP(Q, QIndex, QSize);
			if (Px <= 1 || Qx <= 1)
				return false;
			BigInteger Dx = DSize > 0 ? OS2IP(D, DIndex, DSize)
				: ModInverse(Ex, (Px - 1) * (Qx - 1) / BigInteger.GreatestCommonDivisor(Px - 1, Qx - 1));
			return Put(EncodePrivate(OS2IP(M, MIndex, MSize), Ex, Dx, Px, Qx), ref Out, OutIndex, ref OutSize);
		}

		static bool IsProbablePrime(BigInteger N)
		{
			if (N < 2)
				return false;
			foreach (int p in new[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 })
				if (N % p == 0)
					return N == p;
			BigInteger d = N - 1;
			int s = 0;
			while (d.IsEven) { d >>= 1; s++; }
			for (int i = 0; i < 40; i++)
			{
				BigInteger a = Random(N - 3) + 2, x = BigInteger.ModPow(a, d, N);
				if (x.IsOne || x == N - 1)
					continue;
				bool Composite = true;
				for (int r = 1; r < s && Composite; r++)
				{
					x = BigInteger.ModPow(x, 2, N);
					if (x == N - 1)
						Composite = false;
				}
				if (Composite)
					return false;
			}
			return true;
		}

		static BigInteger RandomPrime(int Bits, BigInteger E)
		{
			for (;;)
			{
				BigInteger C = Random(BigInteger.One << Bits) | (BigInteger.One << (Bits - 1)) | (BigInteger.One << (Bits - 2)) | 1;
				if (IsProbablePrime(C) && BigInteger.GreatestCommonDivisor(C - 1, E).IsOne)
					return C;
			}
		}

		static bool Emit(BigInteger N, BigInteger E, BigInteger D, byte[] Blob, ref byte[] M, ref int ML, ref byte[] EOut, ref int EL,
			ref byte[] DOut, ref int DL, ref byte[] BlobOut, ref int BlobL)
		{
			byte[] MB = I2OSP(N, 0), EB = I2OSP(E, 0), DB = I2OSP(D, 0);
			Array.Copy(MB, M, MB.Length); ML = MB.Length;
			Array.Copy(EB, EOut, EB.Length); EL = EB.Length;
			Array.Copy(DB, DOut, DB.Length); DL = DB.Length;
			Array.Copy(Blob, BlobOut, Blob.Length); BlobL = Blob.Length;
			return true;
		}

		/// <summary>The sizing pass (any size below the Bits bound) reports bounds; the second pass makes the key (e = 65537).</summary>
		public static bool Generate(int Bits, ref byte[] M, ref int ML, ref byte[] E, ref int EL, ref byte[] D, ref int DL,
			ref byte[] Blob, ref int BlobL, SBTypes.TSBProgressFunc ProgressFunc, object Data)
		{
			int k = (Bits + 7) / 8, BlobBound = 5 * k + 64;
			if (Bits < 16 || ML < k || EL < 4 || DL < k || BlobL < BlobBound)
			{
				ML = k; EL = 4; DL = k; BlobL = BlobBound;
				return false;
			}
			BigInteger Ex = 65537, P, Q, N;
			do
			{
				P = RandomPrime(Bits - Bits / 2, Ex);
				Q = RandomPrime(Bits / 2, Ex);
				N = P * Q;
			} while (P == Q || BitLength(N) != Bits);
			if (P < Q) { BigInteger t = P; P = Q; Q = t; }
			BigInteger Dx = ModInverse(Ex, (P - 1) * (Q - 1) / BigInteger.GreatestCommonDivisor(P - 1, Q - 1));
			return Emit(N, Ex, Dx, EncodePrivate(N, Ex, Dx, P, Q), ref M, ref ML, ref E, ref EL, ref D, ref DL, ref Blob, ref BlobL);
		}

		public static bool ExternalGenerationSupported()
		{
			return true;
		}

		/// <summary>As Generate, the key made by the platform's RSA implementation.</summary>
		public static bool ExternalGenerate(int Bits, ref byte[] M, ref int ML, ref byte[] E, ref int EL, ref byte[] D, ref int DL,
			ref byte[] Blob, ref int BlobL, SBTypes.TSBProgressFunc ProgressFunc, object Data)
		{
			int k = (Bits + 7) / 8, BlobBound = 5 * k + 64;
			if (ML < k || EL < 4 || DL < k || BlobL < BlobBound)
			{
				ML = k; EL = 4; DL = k; BlobL = BlobBound;
				return false;
			}
			RSAParameters Rp;
			using (var Rsa = new RSACryptoServiceProvider(Bits))
			{
				Rsa.PersistKeyInCsp = false;
				Rp = Rsa.ExportParameters(true);
			}
			BigInteger N = OS2IP(Rp.Modulus, 0, Rp.Modulus.Length), Ex = OS2IP(Rp.Exponent, 0, Rp.Exponent.Length), Dx = OS2IP(Rp.D, 0, Rp.D.Length);
			byte[] Priv = EncodePrivate(N, Ex, Dx, OS2IP(Rp.P, 0, Rp.P.Length), OS2IP(Rp.Q, 0, Rp.Q.Length));
			return Emit(N, Ex, Dx, Priv, ref M, ref ML, ref E, ref EL, ref D, ref DL, ref Blob, ref BlobL);
		}

		#endregion

		#region PKCS #1 v1.5

		/// <summary>Signs the (DigestInfo-prefixed) hash with the RSAPrivateKey Blob: EMSA-PKCS1-v1_5 block type 1.</summary>
		public static bool Sign(byte[] Hash, byte[] Blob, ref byte[] Signature, ref int Size, TElRSAAntiTimingParams AntiTiming)
		{
			PrivateKey K = ParsePrivate(Blob, 0, Blob == null ? 0 : Blob.Length);
			if (K == null || Hash.Length > K.K - 11)
				return false;
			if (Size < K.K || Signature == null || Signature.Length < K.K)
			{
				Size = K.K;
				return false;
			}
			byte[] EM = Pad(Hash, K.K, 1);
			return Put(I2OSP(PrivateOp(K, OS2IP(EM, 0, EM.Length), AntiTiming), K.K), ref Signature, 0, ref Size);
		}

		/// <summary>True when Signature, opened with the Blob's public part, is the block type 1 padding of Hash.</summary>
		public static bool ValidateSignature(byte[] Hash, byte[] Blob, byte[] Signature)
		{
			PrivateKey K = ParsePrivate(Blob, 0, Blob == null ? 0 : Blob.Length);
			if (K == null || Signature == null || Signature.Length > K.K)
				return false;
			byte[] EM = I2OSP(BigInteger.ModPow(OS2IP(Signature, 0, Signature.Length), K.E, K.N), K.K);
			byte[] Data = Unpad(EM, 1);
			return Data != null && SBBufferUtils.__Global.CompareContent(Data, Hash);
		}

		static byte[] Pad(byte[] Data, int K, int BlockType)
		{
			byte[] EM = new byte[K];
			EM[1] = (byte)BlockType;
			int PS = K - 3 - Data.Length;
			if (BlockType == 1)
				for (int i = 0; i < PS; i++)
					EM[2 + i] = 0xff;
			else
				using (var Rng = RandomNumberGenerator.Create())
				{
					byte[] One = new byte[1];
					for (int i = 0; i < PS; i++)
					{
						do Rng.GetBytes(One); while (One[0] == 0);
						EM[2 + i] = One[0];
					}
				}
			Array.Copy(Data, 0, EM, K - Data.Length, Data.Length);
			return EM;
		}

		/// <summary>The data of a 00 BT PS 00 D block (PS at least 8 bytes, all FF for type 1); null when malformed.</summary>
		static byte[] Unpad(byte[] EM, int BlockType)
		{
			if (EM.Length < 11 || EM[0] != 0 || EM[1] != BlockType)
				return null;
			int i = 2;
			while (i < EM.Length && EM[i] != 0)
			{
				if (BlockType == 1 && EM[i] != 0xff)
					return null;
				i++;
			}
			if (i == EM.Length || i < 10)
				return null;
			byte[] D = new byte[EM.Length - i - 1];
			Array.Copy(EM, i + 1, D, 0, D.Length);
			return D;
		}

		/// <summary>Public-key encryption, EME-PKCS1-v1_5 (block type 2).</summary>
		public static bool Encrypt(byte[] Input, byte[] M, byte[] E, ref byte[] Output, ref int Size)
		{
			BigInteger N = OS2IP(M, 0, M.Length);
			int K = (int)((BitLength(N) + 7) / 8);
			if (Input == null || Input.Length > K - 11)
				return false;
			if (Size < K || Output == null || Output.Length < K)
			{
				Size = K;
				return false;
			}
			byte[] EM = Pad(Input, K, 2);
			return Put(I2OSP(BigInteger.ModPow(OS2IP(EM, 0, K), OS2IP(E, 0, E.Length), N), K), ref Output, 0, ref Size);
		}

		/// <summary>Private-key decryption with the RSAPrivateKey Blob, block type 2 removed. The sizing pass reports the modulus length.</summary>
		public static bool Decrypt(byte[] Input, byte[] Blob, ref byte[] Output, ref int Size, TElRSAAntiTimingParams AntiTiming)
		{
			PrivateKey K = ParsePrivate(Blob, 0, Blob == null ? 0 : Blob.Length);
			if (K == null || Input == null || Input.Length > K.K)
				return false;
			if (Size < K.K || Output == null || Output.Length < K.K)
			{
				Size = K.K;
				return false;
			}
			BigInteger C = OS2IP(Input, 0, Input.Length);
			if (C >= K.N)
				return false;
			byte[] Data = Unpad(I2OSP(PrivateOp(K, C, AntiTiming), K.K), 2);
			return Data != null && Put(Data, ref Output, 0, ref Size);
		}

		/// <summary>The public-key operation on a signature, block type 1 removed: the data the signer padded. The sizing pass
		/// reports the modulus length; false when the block is not a valid type 1 block.</summary>
		public static bool Decrypt(byte[] Input, byte[] M, byte[] E, ref byte[] Output, ref int Size, TElRSAAntiTimingParams AntiTiming)
		{
			BigInteger N = OS2IP(M, 0, M == null ? 0 : M.Length);
			int K = (int)((BitLength(N) + 7) / 8);
			if (N.Sign <= 0 || Input == null || Input.Length > K)
				return false;
			if (Size < K || Output == null || Output.Length < K)
			{
				Size = K;
				return false;
			}
			BigInteger S = OS2IP(Input, 0, Input.Length);
			if (S >= N)
				return false;
			byte[] Data = Unpad(I2OSP(BigInteger.ModPow(S, OS2IP(E, 0, E.Length), N), K), 1);
			return Data != null && Put(Data, ref Output, 0, ref Size);
		}

		#endregion

		#region OAEP and PSS

		/// <summary>The hashes OAEP and PSS use: MD5 (28930), SHA-1 (28929), SHA-224/256/384/512 (28935/28932/28933/28934).</summary>
		static byte[] HashOf(int HashAlg, byte[] B, int Index, int Count)
		{
			byte[] Data = new byte[Count];
			if (Count > 0)
				Array.Copy(B, Index, Data, 0, Count);
			switch (HashAlg)
			{
				case 28929: return SBSHA.__Global.HashSHA1(Data, (uint)Count).Bytes;
				case 28930: return SBMD.__Global.HashMD5(Data, (uint)Count).Bytes;
				case 28932: return SBSHA2.__Global.HashSHA256(Data, 0, (uint)Count).Bytes;
				case 28933: return SBSHA2.__Global.HashSHA384(Data, 0, (uint)Count).Bytes;
				case 28934: return SBSHA2.__Global.HashSHA512(Data, 0, (uint)Count).Bytes;
				case 28935: return SBSHA2.__Global.HashSHA224(Data, 0, (uint)Count).Bytes;
				default: throw new SBHashFunction.EElHashFunctionError(88081, "Unsupported algorithm (" + HashAlg + ")");
			}
		}

		static byte[] MGF1(int HashAlg, byte[] Seed, int Length)
		{
			byte[] R = new byte[Length];
			byte[] Input = new byte[Seed.Length + 4];
			Seed.CopyTo(Input, 0);
			for (int c = 0, o = 0; o < Length; c++)
			{
				Input[Seed.Length] = (byte)(c >> 24); Input[Seed.Length + 1] = (byte)(c >> 16);
				Input[Seed.Length + 2] = (byte)(c >> 8); Input[Seed.Length + 3] = (byte)c;
				byte[] H = HashOf(HashAlg, Input, 0, Input.Length);
				int n = Math.Min(H.Length, Length - o);
				Array.Copy(H, 0, R, o, n);
				o += n;
			}
			return R;
		}

		static byte[] RandomBytes(int n)
		{
			byte[] B = new byte[n];
			using (var Rng = RandomNumberGenerator.Create())
				Rng.GetBytes(B);
			return B;
		}

		public static bool EncryptOAEP(byte[] Input, int InIndex, int InSize, byte[] M, int MIndex, int MSize, byte[] E, int EIndex, int ESize,
			byte[] Label, int LabelIndex, int LabelSize, int HashAlg, byte[] Output, int OutIndex, ref int OutSize)
		{
			BigInteger N = OS2IP(M, MIndex, MSize);
			int K = (int)((BitLength(N) + 7) / 8);
			byte[] LHash = HashOf(HashAlg, Label, LabelIndex, LabelSize);
			int hLen = LHash.Length;
			if (InSize > K - 2 * hLen - 2)
				return false;
			if (OutSize < K || Output == null || Output.Length < OutIndex + K)
			{
				OutSize = K;
				return false;
			}
			byte[] DB = new byte[K - hLen - 1];
			LHash.CopyTo(DB, 0);
			DB[DB.Length - InSize - 1] = 1;
			Array.Copy(Input, InIndex, DB, DB.Length - InSize, InSize);
			byte[] Seed = RandomBytes(hLen);
			byte[] DBMask = MGF1(HashAlg, Seed, DB.Length);
			for (int i = 0; i < DB.Length; i++) DB[i] ^= DBMask[i];
			byte[] SeedMask = MGF1(HashAlg, DB, hLen);
			for (int i = 0; i < hLen; i++) Seed[i] ^= SeedMask[i];
			byte[] EM = new byte[K];
			Seed.CopyTo(EM, 1);
			DB.CopyTo(EM, 1 + hLen);
			byte[] C = I2OSP(BigInteger.ModPow(OS2IP(EM, 0, K), OS2IP(E, EIndex, ESize), N), K);
			Array.Copy(C, 0, Output, OutIndex, K);
			OutSize = K;
			return true;
		}

		public static bool DecryptOAEP(byte[] Input, int InIndex, int InSize, byte[] Blob, int BlobIndex, int BlobSize,
			byte[] Label, int LabelIndex, int LabelSize, int HashAlg, ref byte[] Output, int OutIndex, ref int OutSize, TElRSAAntiTimingParams AntiTiming)
		{
			PrivateKey K = ParsePrivate(Blob, BlobIndex, BlobSize);
			if (K == null || InSize > K.K)
				return false;
			if (OutSize < K.K || Output == null || Output.Length < OutIndex + K.K)
			{
				OutSize = K.K;
				return false;
			}
			byte[] LHash = HashOf(HashAlg, Label, LabelIndex, LabelSize);
			int hLen = LHash.Length;
			BigInteger C = OS2IP(Input, InIndex, InSize);
			if (C >= K.N || K.K < 2 * hLen + 2)
				return false;
			byte[] EM = I2OSP(PrivateOp(K, C, AntiTiming), K.K);
			byte[] Seed = new byte[hLen], DB = new byte[K.K - hLen - 1];
			Array.Copy(EM, 1, Seed, 0, hLen);
			Array.Copy(EM, 1 + hLen, DB, 0, DB.Length);
			byte[] SeedMask = MGF1(HashAlg, DB, hLen);
			for (int i = 0; i < hLen; i++) Seed[i] ^= SeedMask[i];
			byte[] DBMask = MGF1(HashAlg, Seed, DB.Length);
			for (int i = 0; i < DB.Length; i++) DB[i] ^= DBMask[i];
			int p = hLen;
			while (p < DB.Length && DB[p] == 0)
				p++;
			if (EM[0] != 0 || !SBBufferUtils.__Global.CompareMem(DB, 0, LHash, 0, hLen) || p == DB.Length || DB[p] != 1)
				return false;
			byte[] Msg = new byte[DB.Length - p - 1];
			Array.Copy(DB, p + 1, Msg, 0, Msg.Length);
			Array.Copy(Msg, 0, Output, OutIndex, Msg.Length);
			OutSize = Msg.Length;
			return true;
		}

		static byte[] PSSEncode(byte[] MHash, int HashAlg, byte[] Salt, int EmBits)
		{
			int EmLen = (EmBits + 7) / 8, hLen = MHash.Length;
			byte[] MPrime = new byte[8 + hLen + Salt.Length];
			MHash.CopyTo(MPrime, 8);
			Salt.CopyTo(MPrime, 8 + hLen);
			byte[] H = HashOf(HashAlg, MPrime, 0, MPrime.Length);
			byte[] DB = new byte[EmLen - hLen - 1];
			DB[DB.Length - Salt.Length - 1] = 1;
			Salt.CopyTo(DB, DB.Length - Salt.Length);
			byte[] Mask = MGF1(HashAlg, H, DB.Length);
			for (int i = 0; i < DB.Length; i++) DB[i] ^= Mask[i];
			DB[0] &= (byte)(0xff >> (8 * EmLen - EmBits));
			byte[] EM = new byte[EmLen];
			DB.CopyTo(EM, 0);
			H.CopyTo(EM, DB.Length);
			EM[EmLen - 1] = 0xbc;
			return EM;
		}

		/// <summary>RSASSA-PSS signature of the hash with MGF1 over the same hash and trailer field BC.</summary>
		public static bool SignPSS(byte[] Hash, int HashIndex, int HashSize, int HashAlg, int SaltSize, byte[] Blob, int BlobIndex, int BlobSize,
			ref byte[] Signature, int SigIndex, ref int SigSize, TElRSAAntiTimingParams AntiTiming)
		{
			PrivateKey K = ParsePrivate(Blob, BlobIndex, BlobSize);
			if (K == null)
				return false;
			if (SigSize < K.K || Signature == null || Signature.Length < SigIndex + K.K)
			{
				SigSize = K.K;
				return false;
			}
			int EmBits = (int)BitLength(K.N) - 1;
			if ((EmBits + 7) / 8 < HashSize + SaltSize + 2)
				return false;
			byte[] MHash = new byte[HashSize];
			Array.Copy(Hash, HashIndex, MHash, 0, HashSize);
			byte[] EM = PSSEncode(MHash, HashAlg, RandomBytes(SaltSize), EmBits);
			byte[] S = I2OSP(PrivateOp(K, OS2IP(EM, 0, EM.Length), AntiTiming), K.K);
			Array.Copy(S, 0, Signature, SigIndex, K.K);
			SigSize = K.K;
			return true;
		}

		/// <summary>RSASSA-PSS verification; MGF is the MGF1 code the caller read from the key (MGF1 with the signature's hash is used).</summary>
		public static bool VerifyPSS(byte[] Hash, int HashIndex, int HashSize, int HashAlg, int SaltSize, byte[] M, int MIndex, int MSize,
			byte[] E, int EIndex, int ESize, byte[] Signature, int SigIndex, int SigSize, int MGF)
		{
			BigInteger N = OS2IP(M, MIndex, MSize), S = OS2IP(Signature, SigIndex, SigSize);
			if (N.Sign <= 0 || S >= N)
				return false;
			int EmBits = (int)BitLength(N) - 1, EmLen = (EmBits + 7) / 8, hLen = HashSize;
			byte[] EM = I2OSP(BigInteger.ModPow(S, OS2IP(E, EIndex, ESize), N), EmLen);
			if (EmLen < hLen + SaltSize + 2 || EM[EmLen - 1] != 0xbc || (EM[0] & ~(0xff >> (8 * EmLen - EmBits)) & 0xff) != 0)
				return false;
			byte[] DB = new byte[EmLen - hLen - 1], H = new byte[hLen];
			Array.Copy(EM, 0, DB, 0, DB.Length);
			Array.Copy(EM, DB.Length, H, 0, hLen);
			byte[] Mask = MGF1(HashAlg, H, DB.Length);
			for (int i = 0; i < DB.Length; i++) DB[i] ^= Mask[i];
			DB[0] &= (byte)(0xff >> (8 * EmLen - EmBits));
			int PS = DB.Length - SaltSize - 1;
			for (int i = 0; i < PS; i++)
				if (DB[i] != 0)
					return false;
			if (DB[PS] != 1)
				return false;
			byte[] Salt = new byte[SaltSize];
			Array.Copy(DB, DB.Length - SaltSize, Salt, 0, SaltSize);
			byte[] MHash = new byte[hLen];
			Array.Copy(Hash, HashIndex, MHash, 0, hLen);
			byte[] Expected = PSSEncode(MHash, HashAlg, Salt, EmBits);
			return SBBufferUtils.__Global.CompareContent(Expected, EM);
		}

		#endregion
	}
}
