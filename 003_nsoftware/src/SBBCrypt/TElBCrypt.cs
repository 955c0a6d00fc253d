// Written from its caller (TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm): the SBBCrypt unit's TElBCrypt and its exception are
// absent from the first commit (only EncryptRaw). EncryptRaw is the raw 24-byte bcrypt (EksBlowfish) output over BouncyCastle for
// cost Cost (2^Cost rounds) and a 16-byte salt.
namespace SBBCrypt
{
	public class EElBCryptException : SBBaseClasses.ESecureBlackboxError
	{
		public EElBCryptException(string AMessage) : base(AMessage) { }
	}

	public class TElBCrypt
	{
		public static byte[] EncryptRaw(int Cost, byte[] Password, byte[] Salt)
		{
			return Org.BouncyCastle.Crypto.Generators.BCrypt.Generate(Password ?? new byte[0], Salt, Cost);
		}

		/// <summary>The 32-byte bcrypt_hash block of OpenBSD's bcrypt_pbkdf (the SSH key storage's passphrase-protected OpenSSH
		/// keys; written from that caller): Blowfish with the expensive key schedule over the SHA-512 of the passphrase (SHA2Pass)
		/// and of the salt block (SHA2Salt), 64 rounds, encrypting "OxychromaticBlowfishSwatDynamite" 64 times; the words are
		/// output little-endian.</summary>
		public static void EncryptRaw32(byte[] SHA2Pass, byte[] SHA2Salt, ref byte[] Output)
		{
			var B = new Blowfish();
			B.ExpandState(SHA2Salt, SHA2Pass);
			for (int i = 0; i < 64; i++)
			{
				B.ExpandState(null, SHA2Salt);
				B.ExpandState(null, SHA2Pass);
			}
			byte[] Magic = System.Text.Encoding.ASCII.GetBytes("OxychromaticBlowfishSwatDynamite");
			uint[] C = new uint[8];
			int J = 0;
			for (int i = 0; i < 8; i++)
				C[i] = Blowfish.StreamToWord(Magic, ref J);
			for (int i = 0; i < 64; i++)
				for (int k = 0; k < 8; k += 2)
					B.Encipher(ref C[k], ref C[k + 1]);
			if (Output == null || Output.Length < 32)
				Output = new byte[32];
			for (int i = 0; i < 8; i++)
			{
				Output[4 * i] = (byte)C[i];
				Output[4 * i + 1] = (byte)(C[i] >> 8);
				Output[4 * i + 2] = (byte)(C[i] >> 16);
				Output[4 * i + 3] = (byte)(C[i] >> 24);
			}
		}

		/// <summary>Blowfish state (18 subkeys, four 256-word S-boxes) with the expensive key schedule. The initial state is
		/// the fractional part of pi in hexadecimal, as Blowfish defines it, computed once.</summary>
		class Blowfish
		{
			static uint[] PiWords;
			readonly uint[] P = new uint[18];
			readonly uint[][] S = { new uint[256], new uint[256], new uint[256], new uint[256] };

			public Blowfish()
			{
				uint[] Pi = InitialWords();
				System.Array.Copy(Pi, 0, P, 0, 18);
				for (int i = 0; i < 4; i++)
					System.Array.Copy(Pi, 18 + 256 * i, S[i], 0, 256);
			}

			/// <summary>1042 words of pi's fraction: Machin's formula over integers scaled by 2^33408 (plus guard bits).</summary>
			static uint[] InitialWords()
			{
				if (PiWords != null)
					return PiWords;
				const int Bits = 1042 * 32, Guard = 64;
				var One = System.Numerics.BigInteger.One << (Bits + Guard);
				var Pi = 16 * ArcTanInv(5, One) - 4 * ArcTanInv(239, One);
				Pi >>= Guard;
				var Frac = Pi - ((Pi >> Bits) << Bits);
				uint[] W = new uint[1042];
				for (int i = 1041; i >= 0; i--)
				{
					W[i] = (uint)(Frac & uint.MaxValue);
					Frac >>= 32;
				}
				PiWords = W;
				return W;
			}

			static System.Numerics.BigInteger ArcTanInv(int X, System.Numerics.BigInteger One)
			{
				var Term = One / X;
				var Sum = Term;
				long X2 = (long)X * X;
				for (int N = 3, Sign = -1; !Term.IsZero; N += 2, Sign = -Sign)
				{
					Term /= X2;
					Sum += Sign * (Term / N);
				}
				return Sum;
			}

			public static uint StreamToWord(byte[] Data, ref int J)
			{
				uint W = 0;
				for (int i = 0; i < 4; i++)
				{
					W = (W << 8) | Data[J];
					J = (J + 1) % Data.Length;
				}
				return W;
			}

			uint F(uint X)
			{
				return ((S[0][X >> 24] + S[1][(X >> 16) & 0xff]) ^ S[2][(X >> 8) & 0xff]) + S[3][X & 0xff];
			}

			public void Encipher(ref uint L, ref uint R)
			{
				uint Xl = L ^ P[0], Xr = R;
				for (int i = 1; i <= 16; i += 2)
				{
					Xr ^= F(Xl) ^ P[i];
					Xl ^= F(Xr) ^ P[i + 1];
				}
				L = Xr ^ P[17];
				R = Xl;
			}

			/// <summary>Blowfish_expandstate (Data: the salt mixed into each block) or, with Data null, Blowfish_expand0state.</summary>
			public void ExpandState(byte[] Data, byte[] Key)
			{
				int J = 0;
				for (int i = 0; i < 18; i++)
					P[i] ^= StreamToWord(Key, ref J);
				J = 0;
				uint L = 0, R = 0;
				for (int i = 0; i < 18; i += 2)
				{
					if (Data != null) { L ^= StreamToWord(Data, ref J); R ^= StreamToWord(Data, ref J); }
					Encipher(ref L, ref R);
					P[i] = L; P[i + 1] = R;
				}
				for (int b = 0; b < 4; b++)
					for (int k = 0; k < 256; k += 2)
					{
						if (Data != null) { L ^= StreamToWord(Data, ref J); R ^= StreamToWord(Data, ref J); }
						Encipher(ref L, ref R);
						S[b][k] = L; S[b][k + 1] = R;
					}
			}
		}
	}
}
