using System;
using SBPGPExceptions;

// SBPGPUtils (absent from the first commit): only the members the built PGP units (SBPGPMD, TElPGPS2K and the
// session-key entities) call, written from those callers. Algorithm numbers are the OpenPGP ones (RFC 4880/9580).
namespace SBPGPUtils
{
	/// <summary>An encrypted session key as the public-key algorithm gives it: one or two values (MPIs with their
	/// length headers, or raw bytes for X25519/X448).</summary>
	public struct TSBPGPEncryptedSymmetricKey
	{
		public byte[] Value0;
		public byte[] Value1;
	}

	public partial class __Global
	{
		/// <summary>Size in bytes of the MPI at Index (two-byte bit count plus the value); Size is what remains of
		/// the buffer. A header that does not fit, or a value longer than what remains, is an invalid packet.</summary>
		public static int MPIntSize(byte[] Buffer, int Index, int Size)
		{
			if (Size < 2)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			int bits = (Buffer[Index] << 8) | Buffer[Index + 1];
			int result = 2 + ((bits + 7) >> 3);
			if (result > Size)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			return result;
		}

		/// <summary>Key size in bytes of an OpenPGP symmetric algorithm; 0 for plaintext and unknown values.</summary>
		public static int SKGetKeySize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 3: case 4: case 7: case 11: return 16; // IDEA, CAST5, Blowfish, AES-128, Camellia-128
				case 2: case 8: case 12: return 24;                 // TripleDES, AES-192, Camellia-192
				case 9: case 10: case 13: return 32;                // AES-256, Twofish, Camellia-256
				default: return 0;
			}
		}

		/// <summary>Block size in bytes of an OpenPGP symmetric algorithm; 0 for plaintext and unknown values.</summary>
		public static int SKGetBlockSize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3: case 4: return 8;
				case 7: case 8: case 9: case 10: case 11: case 12: case 13: return 16;
				default: return 0;
			}
		}

		/// <summary>Authentication tag size of an OpenPGP AEAD algorithm (EAX 1, OCB 2, GCM 3): 16 bytes.</summary>
		public static int AEADGetTagSize(int Algorithm)
		{
			return (Algorithm >= 1 && Algorithm <= 3) ? 16 : 0;
		}

		/// <summary>Nonce size of an OpenPGP AEAD algorithm: EAX 16, OCB 15, GCM 12 bytes.</summary>
		public static int AEADGetNonceSize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: return 16;
				case 2: return 15;
				case 3: return 12;
				default: return 0;
			}
		}

		/// <summary>Salt size of v6 signatures for an OpenPGP hash number (RFC 9580 table 23): SHA-224/256 and
		/// SHA3-256 16, SHA-384 24, SHA-512 and SHA3-512 32; 0 for hashes the table does not list.</summary>
		public static int GetSaltLength(int HashAlgorithm)
		{
			switch (HashAlgorithm)
			{
				case 8: case 11: case 12: return 16;
				case 9: return 24;
				case 10: case 14: return 32;
				default: return 0;
			}
		}

		/// <summary>HKDF with SHA-256 (the OpenPGP v6 key derivation): Len bytes from Key, Info and Salt.</summary>
		public static byte[] HKDF(byte[] Key, byte[] Info, byte[] Salt, int Len)
		{
			int alg = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			byte[] prk = SBHashFunction.__Global.HKDFExtract(alg, Salt, Key);
			return SBHashFunction.__Global.HKDFExpand(alg, prk, Info, Len);
		}

		/// <summary>The library's hash algorithm code for an OpenPGP hash number; SB_ALGORITHM_UNKNOWN for others.</summary>
		public static int TranslateMDAlgorithmFromPGP(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: return SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
				case 2: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case 3: return SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160;
				case 8: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case 9: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case 10: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				case 11: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
				case 12: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256;
				case 14: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512;
				default: return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>The passphrase as the string-to-key functions hash it: its UTF-8 bytes.</summary>
		public static byte[] EncodePassword(string Passphrase)
		{
			return SBStrUtils.__Global.StrToUTF8(Passphrase ?? "");
		}

		/// <summary>Creates the cipher for OpenPGP's CFB encryption (full-block feedback) under Key and IV. The
		/// callers treat a nil crypto as "not available": so it is for the algorithms the built-in provider lacks
		/// (IDEA, TripleDES, CAST5, Blowfish, Twofish, Camellia); AES runs in TElPGPCFBSymmetricCrypto.</summary>
		public static void SymmetricInitialize(int Algorithm, ref SBSymmetricCrypto.TElSymmetricCrypto Crypto, byte[] Key, byte[] IV)
		{
			int algID;
			switch (Algorithm)
			{
				case 7: algID = SBConstants.__Global.SB_ALGORITHM_CNT_AES128; break;
				case 8: algID = SBConstants.__Global.SB_ALGORITHM_CNT_AES192; break;
				case 9: algID = SBConstants.__Global.SB_ALGORITHM_CNT_AES256; break;
				default: Crypto = null; return;
			}
			Crypto = new TElPGPCFBSymmetricCrypto(algID, Key, IV);
		}

		/// <summary>Creates the cipher for OpenPGP's AEAD encryption (EAX, OCB, GCM). The built-in provider has
		/// none of these modes; as the AEAD callers do not check for nil, this raises.</summary>
		public static void SymmetricInitialize(int Algorithm, int AEADAlgorithm, ref SBSymmetricCrypto.TElSymmetricCrypto Crypto, byte[] Key, byte[] IV)
		{
			Crypto = null;
			throw new EElPGPException("Unsupported AEAD algorithm");
		}

		/// <summary>Frees the cipher and leaves the caller's reference nil.</summary>
		public static void SymmetricFinalize(ref SBSymmetricCrypto.TElSymmetricCrypto Crypto)
		{
			object obj = Crypto;
			SBUtils.__Global.FreeAndNil(ref obj);
			Crypto = null;
		}
	}
}
