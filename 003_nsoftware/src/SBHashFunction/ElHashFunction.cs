/*
 * Implements the two HKDF steps with TElHashFunction in HMAC mode. HKDFExtract keys an HMAC with
 * the salt and runs the input keying material through it to get a pseudorandom key. HKDFExpand
 * keys an HMAC with that key and chains blocks until the requested length is reached. Both convert
 * a plain hash algorithm ID to its HMAC counterpart. Both free the hash object before its key
 * material, using nested finally blocks.
 */
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using SBCryptoProv;
using SBStrUtils;
using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using System.Security;

namespace SBHashFunction
{
	public enum TSBHashEncoding
	{
		heBinary,
		heBase64,	};
	public static class __Global
	{
		public static byte[] HKDFExtract(int HashAlg, byte[] Salt, byte[] IKM)
		{
			byte[] Result = null;
			TElHashFunction Hash;
			TElHMACKeyMaterial KeyMaterial;
			KeyMaterial = new TElHMACKeyMaterial(null);
			try
			{
				// A null or empty salt becomes a block of zero bytes as long as the digest. For a
				// 256-bit digest, 256 >> 3 gives 32 zero bytes.
				if (Salt != null && Salt.Length > 0)
				{
					KeyMaterial.Key = Salt;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Result, (TElHashFunction.GetDigestSizeBits(HashAlg) >> 3));
					SBBufferUtils.__Global.FillChar(Result, 0, (byte)(Result != null ? Result.Length : 0), 0);
					KeyMaterial.Key = Result;
				}
				// TElHashFunction is built with key material, so a plain hash ID is swapped for
				// its HMAC form; an ID that is already a MAC is used as is.
				if (!SBConstants.__Global.IsMACAlgorithm(HashAlg))
					HashAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlg);
				Hash = new TElHashFunction(HashAlg, KeyMaterial);
				try
				{
					Hash.Update(IKM, 0, IKM != null ? IKM.Length : 0);
					return Hash.Finish();
				}
				finally
				{
					// FreeAndNil takes an object by reference, so the typed local goes through a
					// temporary and is read back afterwards.
					object tempVarHash = Hash;
					SBUtils.__Global.FreeAndNil(ref tempVarHash);
					Hash = (TElHashFunction)tempVarHash;
				}
			}
			finally
			{
				object tempVarKeyMaterial = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempVarKeyMaterial);
				KeyMaterial = (TElHMACKeyMaterial)tempVarKeyMaterial;
			}
		}
		public static byte[] HKDFExpand(int HashAlg, byte[] PRK, byte[] Info, int NeededLen)
		{
			int HashLen, N, I;
			byte[] T = null;
			TElHashFunction Hash;
			TElHMACKeyMaterial KeyMaterial;
			byte[] Counter = null;
			byte[] RetVal = null;
			HashLen = TElHashFunction.GetDigestSizeBits(HashAlg) >> 3;
			// The block counter is a single byte, so at most 255 blocks can be produced. With a
			// 32-byte digest the cap is 8160 bytes.
			if (NeededLen > 255 * HashLen)
				throw new SBBaseClasses.ESecureBlackboxError("Invalid parameter");
			if ((PRK != null ? PRK.Length : 0) < HashLen)
				throw new SBBaseClasses.ESecureBlackboxError("Invalid parameter");
			KeyMaterial = new TElHMACKeyMaterial(null);
			try
			{
				KeyMaterial.Key = PRK;
				if (!SBConstants.__Global.IsMACAlgorithm(HashAlg))
					HashAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlg);
				Hash = new TElHashFunction(HashAlg, KeyMaterial);
				try
				{
					// n = Len (T) / HashLen
					N = (NeededLen - 1) / HashLen + 1;
					// i = 1
					SBUtils.__Global.SetLength(ref T, 0);
					// N is rounded up: with NeededLen 42 and HashLen 32, (41 / 32) + 1 gives 2
					// blocks. Counter holds the one-byte block index, which runs from 1 to N.
					SBUtils.__Global.SetLength(ref Counter, 1);
					SBUtils.__Global.SetLength(ref RetVal, 0);
					//Do
					for (I = 0; I < N - 1 + 1; I++)
					{
						// T := T || HMAC (PRK, T || Info || i)
						Counter[0] = (byte)(I + 1);
						// Reset restarts the HMAC with the same key for every block. T carries the
						// previous block into the next one, and is empty for the first.
						Hash.Reset();
						Hash.Update(T);
						Hash.Update(Info);
						Hash.Update(Counter);
						T = Hash.Finish();
						// Blocks accumulate in RetVal, which is then cut to NeededLen. For
						// example, two 32-byte blocks give 64 bytes, trimmed to 42.
						RetVal = SBBufferUtils.__Global.SBConcatArrays(RetVal, T);
						// i := i + 1
					}
					// Until (i > N)
					// RetVal = First L Octets of T
					SBUtils.__Global.SetLength(ref RetVal, NeededLen);
					// OKM := RetVal
					return RetVal;
				}
				finally
				{
					object tempVarHash = Hash;
					SBUtils.__Global.FreeAndNil(ref tempVarHash);
					Hash = (TElHashFunction)tempVarHash;
				}
			}
			finally
			{
				object tempVarKeyMaterial = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempVarKeyMaterial);
				KeyMaterial = (TElHMACKeyMaterial)tempVarKeyMaterial;
			}
		}
		/// <summary>
		/// These constants mirror the enum members, so callers can name them without the enum type.
		/// </summary>
		public const TSBHashEncoding heBinary = TSBHashEncoding.heBinary;
		public const TSBHashEncoding heBase64 = TSBHashEncoding.heBase64;
	}
}
