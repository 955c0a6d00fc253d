// Written from its callers (the built-in public-key keys, SBCryptoProvBuiltInPKI): the SBMath unit's __Global is absent from the
// first commit. Only the members called: creating/freeing a TLInt and converting it to and from a big-endian buffer. A TLInt
// holds 32-bit digits, least significant first (Digits[0]), Length of them in use.
namespace SBMath
{
	public partial class __Global
	{
		public static void LCreate(out TLInt A)
		{
			A = new TLInt();
			A.Length = 1;
			// Sign set means non-negative (the convention SBXMLUtils' big-integer conversions read).
			A.Sign = true;
		}

		public static void LDestroy(ref TLInt A)
		{
			if (A != null)
			{
				System.Array.Clear(A.Digits, 0, A.Digits.Length);
				A.Length = 0;
				A.Disposed = true;
			}
		}

		/// <summary>Loads A from the big-endian number in P[Index..Index+Size).</summary>
		public static void PointerToLInt(ref TLInt A, byte[] P, int Index, int Size)
		{
			System.Array.Clear(A.Digits, 0, A.Digits.Length);
			A.Sign = true;
			int n = 0;
			for (int i = 0; i < Size; i++)
			{
				int d = i >> 2;
				A.Digits[d] |= (uint)P[Index + Size - 1 - i] << ((i & 3) * 8);
				n = d + 1;
			}
			while (n > 1 && A.Digits[n - 1] == 0)
				n--;
			A.Length = n == 0 ? 1 : n;
		}

		public static void PointerToLInt(ref TLInt A, byte[] P)
		{
			PointerToLInt(ref A, P, 0, P == null ? 0 : P.Length);
		}

		public static void PointerToLInt(ref TLInt A, byte[] P, int Size)
		{
			PointerToLInt(ref A, P, 0, Size);
		}

		/// <summary>
		/// Writes A big-endian into P[Index..] as Length*4 bytes (four per digit) and sets Size to that count; when Size is
		/// smaller, nothing is written and Size gets the count needed.
		/// </summary>
		public static bool LIntToPointer(TLInt A, ref byte[] P, int Index, ref int Size)
		{
			int Need = A.Length * 4;
			if (Size < Need)
			{
				Size = Need;
				return false;
			}
			for (int i = 0; i < Need; i++)
				P[Index + Need - 1 - i] = (byte)(A.Digits[i >> 2] >> ((i & 3) * 8));
			Size = Need;
			return true;
		}

		public static bool LIntToPointer(TLInt A, ref byte[] P, ref int Size)
		{
			return LIntToPointer(A, ref P, 0, ref Size);
		}

		/// <summary>P becomes A big-endian, Length*4 bytes.</summary>
		public static void LIntToPointer(TLInt A, ref byte[] P)
		{
			int Size = A.Length * 4;
			if (P == null || P.Length != Size)
				P = new byte[Size];
			LIntToPointer(A, ref P, 0, ref Size);
		}

		/// <summary>The number of digits in use.</summary>
		public static int LLength(TLInt A)
		{
			return A.Length;
		}

		/// <summary>True when A is zero.</summary>
		public static bool LNull(TLInt A)
		{
			for (int i = 0; i < A.Length; i++)
				if (A.Digits[i] != 0)
					return false;
			return true;
		}

		/// <summary>A becomes a random number of Digits digits.</summary>
		public static void LGenerate(ref TLInt A, int Digits)
		{
			byte[] b = new byte[Digits * 4];
			using (var Rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				Rng.GetBytes(b);
			PointerToLInt(ref A, b, 0, b.Length);
		}

		/// <summary>R = A mod N.</summary>
		public static void LModEx(TLInt A, TLInt N, ref TLInt R)
		{
			byte[] a = null, n = null;
			LIntToPointer(A, ref a);
			LIntToPointer(N, ref n);
			System.Array.Reverse(a);
			System.Array.Reverse(n);
			System.Numerics.BigInteger m = new System.Numerics.BigInteger(SBBufferUtils.__Global.SBConcatArrays(a, new byte[1]))
				% new System.Numerics.BigInteger(SBBufferUtils.__Global.SBConcatArrays(n, new byte[1]));
			byte[] r = m.ToByteArray();
			System.Array.Reverse(r);
			PointerToLInt(ref R, r, 0, r.Length);
		}

		/// <summary>
		/// Writes A big-endian without leading zero bytes into P and sets Size to that count; when Size is smaller, nothing is
		/// written and Size gets the count needed.
		/// </summary>
		public static bool LIntToPointerTrunc(TLInt A, ref byte[] P, ref int Size)
		{
			byte[] Full = null;
			LIntToPointer(A, ref Full);
			byte[] T = SBBufferUtils.__Global.TrimLeadingZeros(Full);
			if (Size < T.Length)
			{
				Size = T.Length;
				return false;
			}
			System.Array.Copy(T, 0, P, 0, T.Length);
			Size = T.Length;
			return true;
		}
	}
}
