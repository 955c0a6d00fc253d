/*
 * Computes message digests, checksums and MACs over data supplied in pieces, and picks one of many
 * algorithms by an integer id. The constructor stores the id and key and calls InitializeDigest.
 * That method resets the matching context and, for HMAC-style ids, shortens an over-long key and
 * absorbs the 0x36 inner pad. Update and its stream overload pass bytes to UpdateDigest, and
 * Finish runs FinalizeDigest and returns a CloneArray result of FDigest. The per-algorithm context
 * fields are the state shared by these steps, and some algorithms share one field. Reset starts a
 * new message through InitializeDigest, and Clone builds a second instance and copies the running
 * context state into it.
 */
using System;
using System.IO;
using System.Resources;

using SBBaseClasses;
using SBConstants;
using SBMD;
using SBRIPEMD;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBCRC;
using SBCryptoProv;
using SBHashFunction;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBGOST341194;
using SBGOST2814789;
using SBGOSTCommon;
using SBStreams;
using SBStrUtils;
using SBPoly1305;
using SBBLAKE2;
using SBUMAC;
using SBWhirlpool;
using SBUtils;
using SBTypes;
using SBBufferUtils;

using TSBMD = SBMD.__Global;
using TSBSHA = SBSHA.__Global;
using TSBSHA2 = SBSHA2.__Global;
using TSBSHA3 = SBSHA3.__Global;
using TSBRIPEMD = SBRIPEMD.__Global;
using TSBBLAKE2 = SBBLAKE2.__Global;
using TSBWhirlpool = SBWhirlpool.__Global;
using TSBPoly1305 = SBPoly1305.__Global;
using TSBCRC = SBCRC.__Global;
using TSBUtils = SBUtils.__Global;
using TSBBufferUtils = SBBufferUtils.__Global;
using TSBStreams = SBStreams.__Global;
using TSBCryptoProv = SBCryptoProv.__Global;
using TSBCryptoProvUtils = SBCryptoProvUtils.__Global;
using TSBConstants = SBConstants.__Global;
using TSBStrUtils = SBStrUtils.__Global;

namespace SBCryptoProvBuiltInHash
{
	/// <summary> 
	/// An object that allows you to generate a hash value (digest) and provides
	/// multi-step hash (MAC) function under HMAC construction.
	/// </summary>
	public class TElBuiltInHashFunction : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Algorithm id chosen in the constructor. The switches in InitializeDigest, UpdateDigest
		/// and FinalizeDigest all branch on it, and each of them throws
		/// EElHashFunctionUnsupportedError for an id it does not list.
		/// </summary>
		internal int FAlgorithm;
		/// <summary>
		/// These context fields hold running state for each hash family. Between InitializeDigest
		/// and FinalizeDigest only the ones matching FAlgorithm are driven, but Clone copies all of
		/// them.
		/// </summary>
		internal SBMD.TMD2Context FCtxMD2;	
		internal SBMD.TMD5Context FCtxMD5;	
		/// <summary>
		/// SHA-1 context, used for plain SHA-1, HMAC-SHA1 and as the second half of the MD5SHA1
		/// combination.
		/// </summary>
		internal SBSHA.TSHA1Context FCtxSHA1;
		/// <summary>
		/// Shared by SHA-224 and SHA-256 and their HMAC forms, so the Initialize call made on it
		/// decides which variant it computes.
		/// </summary>
		internal SBSHA2.TSHA256Context FCtxSHA256;
		/// <summary>
		/// Shared by SHA-384 and SHA-512 and their HMAC forms, in the same way FCtxSHA256 is
		/// shared.
		/// </summary>
		internal SBSHA2.TSHA512Context FCtxSHA512;
		/// <summary>
		/// A single Keccak context serves the SHA3 digests, HMAC-SHA3 and all four SHAKE ids. The
		/// number passed to InitializeSHA3 (16, 28, 32, 48 or 64) selects the variant.
		/// </summary>
		internal SBSHA3.TSHA3Context FCtxSHA3;
		/// <summary>
		/// BLAKE2s context for the plain and HMAC BLAKE2s ids. The length given at initialization
		/// (16, 20, 28 or 32 bytes) is the output size.
		/// </summary>
		internal SBBLAKE2.TBlake2SContext FCtxBlake2S;
		/// <summary>
		/// BLAKE2b context for the plain and HMAC BLAKE2b ids, initialized with an output size of
		/// 20, 32, 48 or 64 bytes.
		/// </summary>
		internal SBBLAKE2.TBlake2BContext FCtxBlake2B;
		internal SBRIPEMD.TRMD160Context FCtxRMD160;
		internal SBWhirlpool.TWhirlpoolContext FCtxWhirlpool;
		/// <summary>
		/// Running CRC value for both CRC32 and CRC32C. InitializeDigest sets it to 0, and each
		/// UpdateDigest call passes the previous value back in.
		/// </summary>
		internal uint FCRC32;
		/// <summary>
		/// Result of the latest FinalizeDigest. Finish hands out a CloneArray result of it, and
		/// Destroy releases it.
		/// </summary>
		internal byte[] FDigest;
		/// <summary>
		/// Key object given to the constructor or the KeyMaterial setter. For HMAC ids whose key is
		/// longer than the pad block, InitializeDigest replaces its Value with the hashed key, so
		/// the caller's key object is changed.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoKey FKeyMaterial;
		/// <summary>
		/// True for MAC ids other than the four UMAC ids. When set, InitializeDigest builds the
		/// inner pad and FinalizeDigest builds the outer pad from the key.
		/// </summary>
		internal bool FUseHMAC;
		/// <summary>
		/// Pad block length in bytes, chosen in InitializeDigest. FinalizeDigest reuses the value
		/// set there for the 0x5C outer pad.
		/// </summary>
		internal int FHMACBlockSize;
		/// <summary>
		/// Output length in bytes for SHAKE128_256 and SHAKE256_512. InitializeDigest sets it to 32
		/// or 64, and the SHAKE output length property can change it afterwards.
		/// </summary>
		internal int FShakeOutputLength;

		/// <summary>
		/// UMAC object, built anew on each InitializeDigest from the key value with a tag length of
		/// 4, 8, 12 or 16 bytes.
		/// </summary>
		internal SBUMAC.TElUMAC FCtxUMAC;
		/// <summary>
		/// Holds the GOST hash object for GOSTR3411_1994 or the GOST cipher used in MAC mode for
		/// GOST28147. It is created only when absent, so it survives Reset.
		/// </summary>
		internal SBGOSTCommon.TElGOSTBase FCtxGOST;
		/// <summary>
		/// Accumulated input for the NONE id and for Poly1305. Both are computed over the whole
		/// message at finalize time, and (re)initialization sets this field to null.
		/// </summary>
		internal byte[] FCtxNoHash;

		/// <summary>
		/// Ids for plain digests and checksums. Together with the MAC ids below, these are the only
		/// values the three switches accept.
		/// </summary>
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_DGST_MD5 = 28930;
		private const int SB_ALGORITHM_DGST_MD2 = 28931;
		private const int SB_ALGORITHM_DGST_SHA256 = 28932;
		private const int SB_ALGORITHM_DGST_SHA384 = 28933;
		private const int SB_ALGORITHM_DGST_SHA512 = 28934;
		private const int SB_ALGORITHM_DGST_SHA224 = 28935;
		private const int SB_ALGORITHM_DGST_RIPEMD160 = 28937;
		private const int SB_ALGORITHM_DGST_CRC32 = 28938;
		private const int SB_ALGORITHM_DGST_MD5SHA1 = 28939;
		private const int SB_ALGORITHM_DGST_GOSTR3411_1994 = 28940;
		private const int SB_ALGORITHM_DGST_WHIRLPOOL = 28941;
		private const int SB_ALGORITHM_DGST_SHA3_224 = 28943;
		private const int SB_ALGORITHM_DGST_SHA3_384 = 28944;
		private const int SB_ALGORITHM_DGST_SHA3_512 = 28945;
		private const int SB_ALGORITHM_DGST_SHA3_256 = 28946;
		private const int SB_ALGORITHM_DGST_BLAKE2S_128 = 28947;
		private const int SB_ALGORITHM_DGST_BLAKE2S_160 = 28948;
		private const int SB_ALGORITHM_DGST_BLAKE2S_224 = 28949;
		private const int SB_ALGORITHM_DGST_BLAKE2S_256 = 28950;
		private const int SB_ALGORITHM_DGST_BLAKE2B_160 = 28951;
		private const int SB_ALGORITHM_DGST_BLAKE2B_256 = 28952;
		private const int SB_ALGORITHM_DGST_BLAKE2B_384 = 28953;
		private const int SB_ALGORITHM_DGST_BLAKE2B_512 = 28954;
		private const int SB_ALGORITHM_DGST_SHAKE128 = 28955;
		private const int SB_ALGORITHM_DGST_SHAKE256 = 28956;
		private const int SB_ALGORITHM_DGST_SHAKE128_256 = 28957;
		private const int SB_ALGORITHM_DGST_SHAKE256_512 = 28958;
		private const int SB_ALGORITHM_DGST_CRC32C = 28959;
		private const int SB_ALGORITHM_DGST_NONE = 29182;

		/// <summary>
		/// MAC ids. They include the HMAC-BLAKE2 ids, whose names carry a DGST prefix, and the
		/// UMAC, GOST and Poly1305 ids, which have their own handling instead of the pad blocks.
		/// </summary>
		private const int SB_ALGORITHM_MAC_HMACSHA1 = 29441;
		private const int SB_ALGORITHM_MAC_HMACSHA224 = 29442;
		private const int SB_ALGORITHM_MAC_HMACSHA256 = 29443;
		private const int SB_ALGORITHM_MAC_HMACSHA384 = 29444;
		private const int SB_ALGORITHM_MAC_HMACSHA512 = 29445;
		private const int SB_ALGORITHM_MAC_HMACMD5 = 29446;
		private const int SB_ALGORITHM_MAC_HMACRIPEMD = 29447;
		private const int SB_ALGORITHM_MAC_UMAC32 = 29456;
		private const int SB_ALGORITHM_MAC_UMAC64 = 29457;
		private const int SB_ALGORITHM_MAC_UMAC96 = 29458;
		private const int SB_ALGORITHM_MAC_UMAC128 = 29459;
		private const int SB_ALGORITHM_MAC_GOST28147 = 29460;
		private const int SB_ALGORITHM_MAC_POLY1305 = 29462;
		private const int SB_ALGORITHM_MAC_HMACSHA3_224 = 29463;
		private const int SB_ALGORITHM_MAC_HMACSHA3_256 = 29464;
		private const int SB_ALGORITHM_MAC_HMACSHA3_384 = 29465;
		private const int SB_ALGORITHM_MAC_HMACSHA3_512 = 29466;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2S_128 = 29467;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2S_160 = 29468;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2S_224 = 29469;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2S_256 = 29470;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2B_160 = 29471;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2B_256 = 29472;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2B_384 = 29473;
		private const int SB_ALGORITHM_DGST_HMAC_BLAKE2B_512 = 29474;

		/// <summary>
		/// Error codes passed to the exceptions this class throws for a bad key, a bad property
		/// value or an unsupported algorithm.
		/// </summary>
		private const int SB_ERROR_INVALID_KEY = 88070;
		private const int SB_ERROR_INVALID_PROP_VALUE = 88077;
		private const int SB_ERROR_CP_BUILTIN_UNSUPPORTED = 88081;

		/// <summary>
		/// Passes the typed field through an object variable because the helper works on a ref
		/// object. Whatever the helper leaves there is cast back into the field. A null field is
		/// skipped.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			if ( Obj != null )
			{
				object Tmp = Obj;
				TSBUtils.FreeAndNil(ref Tmp);
				Obj = (T)Tmp;
			}
		}
		
		/// <summary>
		/// Puts the context for FAlgorithm into its starting state. For HMAC-style ids it first
		/// prepares the key block and feeds it into the fresh context. Example: HMAC-SHA256 with a
		/// 100-byte key gives 100 &gt; 64, so the key becomes its 32-byte SHA-256 digest, and the
		/// 64-byte pad holds key XOR 0x36 in its first 32 bytes and 0x36 in the rest.
		/// </summary>
		internal void InitializeDigest( SBCryptoProv.TElCPParameters Parameters = null)
		{
			byte[] K = null;
            SBTypes.TMessageDigest128 DigM128;
            SBTypes.TMessageDigest160 DigM160;
            SBTypes.TMessageDigest224 DigM224;
            SBTypes.TMessageDigest256 DigM256;
            SBTypes.TMessageDigest384 DigM384;
            SBTypes.TMessageDigest512 DigM512;
            byte[] SS = null;
			try 
			{
				int I;
				if ( FUseHMAC )
				{
					// Pad block sizes in bytes: 128 for HMAC-SHA384/512; 144, 136, 104 and 72 (the
					// SHA-3 rates) for HMAC-SHA3-224/256/384/512; 64 for every other id reaching
					// this point, among them MD5, SHA-1, SHA-224/256, RIPEMD-160 and the BLAKE2
					// ids.
					if (( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA384 ) || ( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA512 ))
						FHMACBlockSize = 128;
					else
					if ( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA3_224 )
						FHMACBlockSize = 144;
					else
					if ( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA3_256 )
						FHMACBlockSize = 136;
					else
					if ( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA3_384 )
						FHMACBlockSize = 104;
					else
					if ( FAlgorithm == SB_ALGORITHM_MAC_HMACSHA3_512 )
						FHMACBlockSize = 72;
					else
						FHMACBlockSize = 64;
					// Only TElBuiltInMACKey keys are accepted. Any other key object, or a null
					// key, throws before anything is hashed.
					if ( !(FKeyMaterial is TElBuiltInMACKey) )
						throw new EElHashFunctionError( SB_ERROR_INVALID_KEY, "Invalid key material");
					// A key longer than the pad block is first replaced by its digest under the
					// same algorithm. A key of the block size or shorter is used as it is, and an
					// empty or null value counts as length 0.
					if ( (FKeyMaterial.Value != null ? FKeyMaterial.Value.Length : 0) > FHMACBlockSize )
					{
						K = TSBBufferUtils.CloneArray(FKeyMaterial.Value);
						switch ( FAlgorithm )
						{
							case SB_ALGORITHM_MAC_HMACMD5:
								// The MD5, SHA-1 and RIPEMD-160 helpers take no offset, while the
								// SHA-2 and SHA-3 helpers below take an explicit offset of 0.
								DigM128 = TSBMD.HashMD5(K, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray128(DigM128);
								break;
							case SB_ALGORITHM_MAC_HMACSHA1:
								DigM160 = TSBSHA.HashSHA1(K, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray160(DigM160);
								break;
							case SB_ALGORITHM_MAC_HMACSHA224:
								DigM224 = TSBSHA2.HashSHA224(K, 0, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray224(DigM224);
								break;
							case SB_ALGORITHM_MAC_HMACSHA256:
								DigM256 = TSBSHA2.HashSHA256(K, 0, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray256(DigM256);
								break;
							case SB_ALGORITHM_MAC_HMACSHA384:
								DigM384 = TSBSHA2.HashSHA384(K, 0, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray384(DigM384);
								break;
							case SB_ALGORITHM_MAC_HMACSHA512:
								DigM512 = TSBSHA2.HashSHA512(K, 0, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray512(DigM512);
								break;
							case SB_ALGORITHM_MAC_HMACRIPEMD:
								DigM160 = TSBRIPEMD.HashRMD160(K, (uint)(K != null ? K.Length : 0));
								K = TSBBufferUtils.DigestToByteArray160(DigM160);
								break;
							case SB_ALGORITHM_MAC_HMACSHA3_224:
								// For the SHA3 helper the last argument is the digest length in
								// bytes (28, 32, 48 or 64), which matches the lengths used when
								// the contexts are initialized.
								K = TSBSHA3.HashSHA3(K, 0, (K != null ? K.Length : 0), 28);
								break;
							case SB_ALGORITHM_MAC_HMACSHA3_256:
								K = TSBSHA3.HashSHA3(K, 0, (K != null ? K.Length : 0), 32);
								break;
							case SB_ALGORITHM_MAC_HMACSHA3_384:
								K = TSBSHA3.HashSHA3(K, 0, (K != null ? K.Length : 0), 48);
								break;
							case SB_ALGORITHM_MAC_HMACSHA3_512:
								K = TSBSHA3.HashSHA3(K, 0, (K != null ? K.Length : 0), 64);
								break;
							// Any other id that reaches this branch has no way to shorten its key,
							// so a key longer than the block size ends here with the
							// unsupported-algorithm error.
							default:
								throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", Algorithm);
						}
						// Writing the hashed key back is required because FinalizeDigest builds
						// the 0x5C outer pad from FKeyMaterial.Value, and a key longer than the
						// pad block would not fit into it.
						FKeyMaterial.Value = TSBBufferUtils.CloneArray(K);
					}
					else
						K = TSBBufferUtils.CloneArray(FKeyMaterial.Value);
					// Inner pad: FHMACBlockSize bytes of 0x36 with the key XORed over the first
					// K.Length bytes. At this point K is never longer than the block, so the index
					// stays in range.
					TSBUtils.SetLength(ref SS, FHMACBlockSize);
					TSBBufferUtils.FillChar(SS, FHMACBlockSize, 0x36, 0);
					if ( K != null )
					for ( I = 0; I < K.Length; I++)
						SS[I] = (byte)(SS[I] ^ K[I]);
				}
				else
				{
					// Non-HMAC ids get an empty K. K is only read again by the HMAC BLAKE2 cases,
					// and the finally block releases it in all cases.
					K = TSBUtils.EmptyArray();
				}
				// Selects and resets the context for the algorithm. Each HMAC case absorbs the
				// full inner pad SS right after initialization, so data from UpdateDigest follows
				// the pad as the HMAC inner hash requires.
				switch ( FAlgorithm )
				{
					case SB_ALGORITHM_DGST_MD2:
						TSBMD.InitializeMD2(ref FCtxMD2);
						break;
					case SB_ALGORITHM_DGST_MD5:
						TSBMD.InitializeMD5(ref FCtxMD5);
						break;
					case SB_ALGORITHM_MAC_HMACMD5:
						TSBMD.InitializeMD5(ref FCtxMD5);
						// The whole FHMACBlockSize-byte pad is absorbed, not only the part covered
						// by the key; the unused tail is plain 0x36 bytes.
						TSBMD.HashMD5(ref FCtxMD5, SS, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_SHA1:
						TSBSHA.InitializeSHA1(out FCtxSHA1);
						break;
					case SB_ALGORITHM_MAC_HMACSHA1:
						TSBSHA.InitializeSHA1(out FCtxSHA1);
						TSBSHA.HashSHA1(ref FCtxSHA1, SS, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_SHA224:
						TSBSHA2.InitializeSHA224(ref FCtxSHA256);
						break;
					case SB_ALGORITHM_MAC_HMACSHA224:
						TSBSHA2.InitializeSHA224(ref FCtxSHA256);
						TSBSHA2.HashSHA224(ref FCtxSHA256, SS, 0, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_SHA256:
						TSBSHA2.InitializeSHA256(ref FCtxSHA256);
						break;
					case SB_ALGORITHM_MAC_HMACSHA256:
						TSBSHA2.InitializeSHA256(ref FCtxSHA256);
						TSBSHA2.HashSHA256(ref FCtxSHA256, SS, 0, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_SHA512:
						TSBSHA2.InitializeSHA512(ref FCtxSHA512);
						break;
					case SB_ALGORITHM_MAC_HMACSHA512:
						TSBSHA2.InitializeSHA512(ref FCtxSHA512);
						TSBSHA2.HashSHA512(ref FCtxSHA512, SS, 0, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_SHA384:
						TSBSHA2.InitializeSHA384(ref FCtxSHA512);
						break;
					case SB_ALGORITHM_MAC_HMACSHA384:
						TSBSHA2.InitializeSHA384(ref FCtxSHA512);
						TSBSHA2.HashSHA384(ref FCtxSHA512, SS, 0, (uint)FHMACBlockSize);
						break;
					case SB_ALGORITHM_DGST_RIPEMD160:
						TSBRIPEMD.InitializeRMD160(ref FCtxRMD160);
						break;
					case SB_ALGORITHM_MAC_HMACRIPEMD:
						TSBRIPEMD.InitializeRMD160(ref FCtxRMD160);
						TSBRIPEMD.HashRMD160(ref FCtxRMD160, SS, (uint)FHMACBlockSize);
						break;
				case SB_ALGORITHM_DGST_SHA3_224:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 28);
					break;
				case SB_ALGORITHM_DGST_SHA3_256:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 32);
					break;
				case SB_ALGORITHM_DGST_SHA3_384:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 48);
					break;
				case SB_ALGORITHM_DGST_SHA3_512:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 64);
					break;
				case SB_ALGORITHM_MAC_HMACSHA3_224:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 28);
					TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA3_256:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 32);
					TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA3_384:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 48);
					TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA3_512:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 64);
					TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_SHAKE128:
					// SHAKE128 and SHAKE256 share the Keccak context, initialized with 16 and 32.
					// Their output length is only decided in FinalizeDigest.
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 16);
					break;
				case SB_ALGORITHM_DGST_SHAKE256:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 32);
					break;
				// The fixed-length SHAKE variants set FShakeOutputLength here. Reset therefore
				// overwrites any value set earlier through SetHashFunctionProp.
				case SB_ALGORITHM_DGST_SHAKE128_256:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 16);
					FShakeOutputLength = 32;
					break;
				case SB_ALGORITHM_DGST_SHAKE256_512:
					TSBSHA3.InitializeSHA3(ref FCtxSHA3, 32);
					FShakeOutputLength = 64;
					break;

				// Plain BLAKE2 is unkeyed: only the output length in bytes and an empty key are
				// passed.
				case SB_ALGORITHM_DGST_BLAKE2S_128:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 16, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2S_160:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 20, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2S_224:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 28, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2S_256:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 32, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2B_160:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 20, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2B_256:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 32, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2B_384:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 48, TSBUtils.EmptyArray());
					break;
				case SB_ALGORITHM_DGST_BLAKE2B_512:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 64, TSBUtils.EmptyArray());
					break;
				// The HMAC BLAKE2 cases use K both as the BLAKE2 key and, XORed into SS, as the
				// inner pad absorbed right after initialization.
				case SB_ALGORITHM_DGST_HMAC_BLAKE2S_128:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 16, K);
					TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS,
						0, (uint)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2S_160:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 20, K);
					TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS,
						0, (uint)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2S_224:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 28, K);
					TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS,
						0, (uint)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2S_256:
					TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 32, K);
					TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS,
						0, (uint)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2B_160:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 20, K);
					TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS,
						0, (ulong)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2B_256:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 32, K);
					TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS,
						0, (ulong)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2B_384:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 48, K);
					TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS,
						0, (ulong)FHMACBlockSize);
					break;
				case SB_ALGORITHM_DGST_HMAC_BLAKE2B_512:
					TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 64, K);
					TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS,
						0, (ulong)FHMACBlockSize);
					break;
				// Poly1305 only buffers data until FinalizeDigest, so initialization just drops
				// any earlier buffer.
				case SB_ALGORITHM_MAC_POLY1305:
					FCtxNoHash = null;
					break;
				// Each UMAC case frees the previous UMAC object and builds a new one from the key
				// value, with tag lengths of 4, 8, 12 and 16 bytes for UMAC32, 64, 96 and 128.
				case SB_ALGORITHM_MAC_UMAC32:
					FreeAndNil( ref FCtxUMAC);
					FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 4);
					break;
				case SB_ALGORITHM_MAC_UMAC64:
					FreeAndNil( ref FCtxUMAC);
					FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 8);
					break;
				case SB_ALGORITHM_MAC_UMAC96:
					FreeAndNil( ref FCtxUMAC);
					FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 12);
					break;
				case SB_ALGORITHM_MAC_UMAC128:
					FreeAndNil( ref FCtxUMAC);
					FCtxUMAC = new TElUMAC(FKeyMaterial.Value, 16);
					break;
				// MD5SHA1 runs MD5 and SHA-1 side by side over the same input, so both contexts
				// are reset together.
				case SB_ALGORITHM_DGST_MD5SHA1:
					TSBSHA.InitializeSHA1(out FCtxSHA1);
					TSBMD.InitializeMD5(ref FCtxMD5);
					break;
				// The GOST hash object is created only when missing, so a parameter set applied by
				// SetHashFunctionProp, which needs this object to exist, stays attached to it.
				case SB_ALGORITHM_DGST_GOSTR3411_1994:
					if ( FCtxGOST == null )
						FCtxGOST = new TElGOSTMD();
					break;
				// GOST MAC: the cipher object gets the key's IV and value, then Reset is called on
				// it, on every initialization.
				case SB_ALGORITHM_MAC_GOST28147:
					if ( FCtxGOST == null )
						FCtxGOST = new TElGOST();
					(FCtxGOST as TElGOST).IV = FKeyMaterial.IV;
					(FCtxGOST as TElGOST).Key = FKeyMaterial.Value;
					FCtxGOST.Reset();
					break;
				// Both CRC variants start from a running value of 0.
				case SB_ALGORITHM_DGST_CRC32:
				case SB_ALGORITHM_DGST_CRC32C:
					FCRC32 = 0;
					break;

						case SB_ALGORITHM_DGST_WHIRLPOOL:
							TSBWhirlpool.InitializeWhirlpool(ref FCtxWhirlpool);
							break;
						// No hashing is done for this id: the input is collected in FCtxNoHash and
						// becomes the output unchanged.
						case SB_ALGORITHM_DGST_NONE:
							FCtxNoHash = null;
							break;
						default:
							throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", FAlgorithm);
				}
			}
			finally
			{
				// SS and K hold key-derived bytes. They are released even when a case throws.
				TSBUtils.ReleaseArray(ref SS);
				TSBUtils.ReleaseArray(ref K);
			}
		}
		
		/// <summary>
		/// Feeds Count bytes starting at StartIndex into the running context for FAlgorithm. The
		/// HMAC ids share the plain ids' branches because their inner pad was already absorbed at
		/// initialization.
		/// </summary>
		internal void UpdateDigest(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] TmpB = null;
			byte[] Mac;
			try
			{
				switch ( FAlgorithm )
				{
					case SB_ALGORITHM_DGST_MD2:
						TSBMD.HashMD2(ref FCtxMD2, Buffer, StartIndex, Count);
						break;
					case SB_ALGORITHM_DGST_MD5:
					case SB_ALGORITHM_MAC_HMACMD5:
						// The MD5 and RIPEMD-160 helpers take no offset, so the slice is first
						// copied into TmpB, which the finally block releases.
						TmpB = TSBBufferUtils.CloneArray( Buffer, StartIndex, Count);
						TSBMD.HashMD5(ref FCtxMD5, TmpB, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA1:
					case SB_ALGORITHM_MAC_HMACSHA1:
						// SHA-1, SHA-2, SHA-3, BLAKE2 and Whirlpool accept the offset directly and
						// need no temporary slice.
						TSBSHA.HashSHA1(ref FCtxSHA1, Buffer, (uint)StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA224:
					case SB_ALGORITHM_MAC_HMACSHA224:
						TSBSHA2.HashSHA224(ref FCtxSHA256, Buffer, StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA256:
					case SB_ALGORITHM_MAC_HMACSHA256:
						TSBSHA2.HashSHA256(ref FCtxSHA256, Buffer, StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA512:
					case SB_ALGORITHM_MAC_HMACSHA512:
						TSBSHA2.HashSHA512(ref FCtxSHA512, Buffer, StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA384:
					case SB_ALGORITHM_MAC_HMACSHA384:
						TSBSHA2.HashSHA384(ref FCtxSHA512, Buffer, StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_RIPEMD160:
					case SB_ALGORITHM_MAC_HMACRIPEMD:
						TmpB = TSBBufferUtils.CloneArray( Buffer, StartIndex, Count);
						TSBRIPEMD.HashRMD160(ref FCtxRMD160, TmpB, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_SHA3_224:
					case SB_ALGORITHM_DGST_SHA3_256:
					case SB_ALGORITHM_DGST_SHA3_384:
					case SB_ALGORITHM_DGST_SHA3_512:
					case SB_ALGORITHM_MAC_HMACSHA3_224:
					case SB_ALGORITHM_MAC_HMACSHA3_256:
					case SB_ALGORITHM_MAC_HMACSHA3_384:
					case SB_ALGORITHM_MAC_HMACSHA3_512:
					case SB_ALGORITHM_DGST_SHAKE128:
					case SB_ALGORITHM_DGST_SHAKE256:
					case SB_ALGORITHM_DGST_SHAKE128_256:
					case SB_ALGORITHM_DGST_SHAKE256_512:
						// Every Keccak-based id, whether digest, HMAC or SHAKE, absorbs through
						// the one shared context.
						TSBSHA3.HashSHA3(ref FCtxSHA3, Buffer, StartIndex, Count);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_128:
					case SB_ALGORITHM_DGST_BLAKE2S_160:
					case SB_ALGORITHM_DGST_BLAKE2S_224:
					case SB_ALGORITHM_DGST_BLAKE2S_256:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_128:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_160:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_224:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_256:
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S,
							Buffer,
							StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_160:
					case SB_ALGORITHM_DGST_BLAKE2B_256:
					case SB_ALGORITHM_DGST_BLAKE2B_384:
					case SB_ALGORITHM_DGST_BLAKE2B_512:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_160:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_256:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_384:
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_512:
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B,
							Buffer,
							StartIndex, (ulong)Count);
						break;
					case SB_ALGORITHM_MAC_POLY1305:
						// The bytes of every call are collected, and FinalizeDigest computes the
						// tag over all of them.
						int PolyLength = (FCtxNoHash != null ? FCtxNoHash.Length : 0);
						// Example: 10 stored bytes plus a Count of 5 gives a 15-byte buffer with
						// the new bytes copied to index 10. With nothing stored yet, PolyLength is
						// 0.
						TSBUtils.SetLength(ref FCtxNoHash, PolyLength + Count);
						TSBBufferUtils.SBMove(Buffer, StartIndex, FCtxNoHash, PolyLength, Count);
						break;
					case SB_ALGORITHM_DGST_WHIRLPOOL:
						TSBWhirlpool.HashWhirlpool(ref FCtxWhirlpool,
							Buffer, (uint)StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_MAC_UMAC32:
					case SB_ALGORITHM_MAC_UMAC64:
					case SB_ALGORITHM_MAC_UMAC96:
					case SB_ALGORITHM_MAC_UMAC128:
							// The UMAC object receives the offset and count as unsigned values.
							FCtxUMAC.Update(Buffer,
								(uint)StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_MD5SHA1:
						// MD5SHA1 feeds the same slice to both contexts: SHA-1 takes the offset,
						// and MD5 gets the copied slice in TmpB.
						TSBSHA.HashSHA1(ref FCtxSHA1,
							Buffer, (uint)StartIndex, (uint)Count);
						TmpB = TSBBufferUtils.CloneArray(Buffer, StartIndex, Count);
						TSBMD.HashMD5(ref FCtxMD5, TmpB, (uint)Count);
						break;
					case SB_ALGORITHM_DGST_GOSTR3411_1994:
						(FCtxGOST as TElGOSTMD).Update(Buffer, (uint)StartIndex, (uint)Count);
						break;
					case SB_ALGORITHM_MAC_GOST28147:
						(FCtxGOST as TElGOST).MAC_Block(Buffer, StartIndex, Count);
						break;
					case SB_ALGORITHM_DGST_CRC32:
							// The CRC routines chain by taking the previous value as their start,
							// so splitting the input over several calls gives the same result as a
							// single call.
							FCRC32 = TSBCRC.CRC32(Buffer, StartIndex, Count, FCRC32);
						break;
					case SB_ALGORITHM_DGST_CRC32C:
							FCRC32 = TSBCRC.CRC32C(Buffer, StartIndex, Count, FCRC32);
						break;
					case SB_ALGORITHM_DGST_NONE:
						// Appends exactly like the Poly1305 branch. Every call grows the buffer,
						// so it ends up as large as the whole input.
						int OldLength = (FCtxNoHash != null ? FCtxNoHash.Length : 0);
						TSBUtils.SetLength(ref FCtxNoHash, OldLength + Count);
						TSBBufferUtils.SBMove(Buffer, StartIndex, FCtxNoHash, OldLength, Count);
						break;
					default:
						throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", FAlgorithm);
				}
			}
			finally
			{
				// TmpB is only set for the MD5, RIPEMD-160 and MD5SHA1 cases and is released in
				// all paths.
				TSBUtils.ReleaseArray(ref TmpB);
			}
		}
		
		/// <summary>
		/// Completes the computation and stores the result in FDigest. For HMAC ids it finalizes
		/// the inner hash, re-initializes the same context, absorbs the 0x5C outer pad and then the
		/// inner digest, and finalizes again. The context then holds the finished outer hash, not
		/// message state. It does not reinitialize, so a new message starts with Reset.
		/// </summary>
		internal void FinalizeDigest()
		{
			SBTypes.TMessageDigest128 DigM128;
			SBTypes.TMessageDigest160 DigM160;
			SBTypes.TMessageDigest224 DigM224;
			SBTypes.TMessageDigest256 DigM256;
			SBTypes.TMessageDigest384 DigM384;
			SBTypes.TMessageDigest512 DigM512;
			byte[] SS = null;
			try 
			{
				if ( FUseHMAC )
				{
					// Outer pad: FHMACBlockSize bytes of 0x5C XORed with FKeyMaterial.Value.
					// InitializeDigest has already replaced a key longer than the block with its
					// digest.
					TSBUtils.SetLength(ref SS, FHMACBlockSize);
					TSBBufferUtils.FillChar(SS, FHMACBlockSize, 0x5C, 0);
					for ( int i = 0; i <= (FKeyMaterial.Value != null ? FKeyMaterial.Value.Length : 0) - 1; i++)
						SS[i] = (byte)(SS[i] ^ FKeyMaterial.Value[i]);
				}
				switch ( FAlgorithm )
				{
					case SB_ALGORITHM_DGST_MD2:
						DigM128 = TSBMD.FinalizeMD2(ref FCtxMD2);
						FDigest = TSBBufferUtils.DigestToByteArray128(DigM128);
						break;
					case SB_ALGORITHM_DGST_MD5:
						DigM128 = TSBMD.FinalizeMD5(ref FCtxMD5);
						FDigest = TSBBufferUtils.DigestToByteArray128(DigM128);
						break;
					case SB_ALGORITHM_MAC_HMACMD5:
						// HMAC-MD5 shows the pattern every HMAC case follows: H(outer pad ||
						// H(inner pad || message)). Here the 16-byte inner digest is the second
						// input to the outer hash.
						DigM128 = TSBMD.FinalizeMD5(ref FCtxMD5);
						FDigest = TSBBufferUtils.DigestToByteArray128(DigM128);
						TSBMD.InitializeMD5(ref FCtxMD5);
						TSBMD.HashMD5(ref FCtxMD5, SS, (uint)FHMACBlockSize);
						TSBMD.HashMD5(ref FCtxMD5, FDigest, (uint)(FDigest != null ? FDigest.Length : 0));
						DigM128 = TSBMD.FinalizeMD5(ref FCtxMD5);
						FDigest = TSBBufferUtils.DigestToByteArray128(DigM128);
						break;
					case SB_ALGORITHM_DGST_SHA1:
						DigM160 = TSBSHA.FinalizeSHA1(ref FCtxSHA1);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						break;
					case SB_ALGORITHM_MAC_HMACSHA1:
						DigM160 = TSBSHA.FinalizeSHA1(ref FCtxSHA1);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						TSBSHA.InitializeSHA1(out FCtxSHA1);
						TSBSHA.HashSHA1(ref FCtxSHA1, SS, (uint)FHMACBlockSize);
						TSBSHA.HashSHA1(ref FCtxSHA1, FDigest, (uint)(FDigest != null ? FDigest.Length : 0));
						DigM160 = TSBSHA.FinalizeSHA1(ref FCtxSHA1);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						break;
					case SB_ALGORITHM_DGST_SHA224:
						DigM224 = TSBSHA2.FinalizeSHA224(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray224(DigM224);
						break;
					case SB_ALGORITHM_MAC_HMACSHA224:
						DigM224 = TSBSHA2.FinalizeSHA224(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray224(DigM224);
						TSBSHA2.InitializeSHA224(ref FCtxSHA256);
						TSBSHA2.HashSHA224(ref FCtxSHA256, SS, 0,
							(uint)FHMACBlockSize);
						TSBSHA2.HashSHA224(ref FCtxSHA256, FDigest, 0,
							(uint)(FDigest != null ? FDigest.Length : 0));
						DigM224 = TSBSHA2.FinalizeSHA224(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray224(DigM224);
						break;
					case SB_ALGORITHM_DGST_SHA256:
						DigM256 = TSBSHA2.FinalizeSHA256(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray256(DigM256);
						break;
					case SB_ALGORITHM_MAC_HMACSHA256:
						DigM256 = TSBSHA2.FinalizeSHA256(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray256(DigM256);
						TSBSHA2.InitializeSHA256(ref FCtxSHA256);
						TSBSHA2.HashSHA256(ref FCtxSHA256, SS, 0,
							(uint)FHMACBlockSize);
						TSBSHA2.HashSHA256(ref FCtxSHA256, FDigest, 0,
							(uint)(FDigest != null ? FDigest.Length : 0));
						DigM256 = TSBSHA2.FinalizeSHA256(ref FCtxSHA256);
						FDigest = TSBBufferUtils.DigestToByteArray256(DigM256);
						break;
					case SB_ALGORITHM_DGST_SHA512:
						DigM512 = TSBSHA2.FinalizeSHA512(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray512(DigM512);
						break;
					case SB_ALGORITHM_MAC_HMACSHA512:
						DigM512 = TSBSHA2.FinalizeSHA512(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray512(DigM512);
						TSBSHA2.InitializeSHA512(ref FCtxSHA512);
						TSBSHA2.HashSHA512(ref FCtxSHA512, SS, 0,
							(uint)FHMACBlockSize);
						TSBSHA2.HashSHA512(ref FCtxSHA512, FDigest, 0,
							(uint)(FDigest != null ? FDigest.Length : 0));
						DigM512 = TSBSHA2.FinalizeSHA512(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray512(DigM512);
						break;
					case SB_ALGORITHM_DGST_SHA384:
						DigM384 = TSBSHA2.FinalizeSHA384(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray384(DigM384);
						break;
					case SB_ALGORITHM_MAC_HMACSHA384:
						DigM384 = TSBSHA2.FinalizeSHA384(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray384(DigM384);
						TSBSHA2.InitializeSHA384(ref FCtxSHA512);
						TSBSHA2.HashSHA384(ref FCtxSHA512, SS, 0,
							(uint)FHMACBlockSize);
						TSBSHA2.HashSHA384(ref FCtxSHA512, FDigest, 0,
							(uint)(FDigest != null ? FDigest.Length : 0));
						DigM384 = TSBSHA2.FinalizeSHA384(ref FCtxSHA512);
						FDigest = TSBBufferUtils.DigestToByteArray384(DigM384);
						break;
					case SB_ALGORITHM_DGST_RIPEMD160:
						DigM160 = TSBRIPEMD.FinalizeRMD160(ref FCtxRMD160);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						break;
					case SB_ALGORITHM_MAC_HMACRIPEMD:
						DigM160 = TSBRIPEMD.FinalizeRMD160(ref FCtxRMD160);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						TSBRIPEMD.InitializeRMD160(ref FCtxRMD160);
						TSBRIPEMD.HashRMD160(ref FCtxRMD160, SS, (uint)FHMACBlockSize);
						TSBRIPEMD.HashRMD160(ref FCtxRMD160, FDigest, (uint)(FDigest != null ? FDigest.Length : 0));
						DigM160 = TSBRIPEMD.FinalizeRMD160(ref FCtxRMD160);
						FDigest = TSBBufferUtils.DigestToByteArray160(DigM160);
						break;
					case SB_ALGORITHM_DGST_SHA3_224:
					case SB_ALGORITHM_DGST_SHA3_256:
					case SB_ALGORITHM_DGST_SHA3_384:
					case SB_ALGORITHM_DGST_SHA3_512:
						// The SHA3 output length comes from the value passed to InitializeSHA3, so
						// the four ids share this branch.
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_MAC_HMACSHA3_224:
						// The outer SHA3 pass is re-initialized with the same length as the inner
						// one, and absorbs the pad and the inner digest.
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						TSBSHA3.InitializeSHA3(ref FCtxSHA3, 28);
						TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
						TSBSHA3.HashSHA3(ref FCtxSHA3, FDigest, 0, (FDigest != null ? FDigest.Length : 0));
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_MAC_HMACSHA3_256:
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						TSBSHA3.InitializeSHA3(ref FCtxSHA3, 32);
						TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
						TSBSHA3.HashSHA3(ref FCtxSHA3, FDigest, 0, (FDigest != null ? FDigest.Length : 0));
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_MAC_HMACSHA3_384:
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						TSBSHA3.InitializeSHA3(ref FCtxSHA3, 48);
						TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
						TSBSHA3.HashSHA3(ref FCtxSHA3, FDigest, 0, (FDigest != null ? FDigest.Length : 0));
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_MAC_HMACSHA3_512:
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						TSBSHA3.InitializeSHA3(ref FCtxSHA3, 64);
						TSBSHA3.HashSHA3(ref FCtxSHA3, SS, 0, FHMACBlockSize);
						TSBSHA3.HashSHA3(ref FCtxSHA3, FDigest, 0, (FDigest != null ? FDigest.Length : 0));
						FDigest = TSBSHA3.FinalizeSHA3(ref FCtxSHA3);
						break;
					case SB_ALGORITHM_DGST_SHAKE128:
						// Plain SHAKE128 and SHAKE256 always produce 32 and 64 bytes here,
						// whatever FShakeOutputLength holds.
						FDigest = TSBSHA3.FinalizeSHAKE(ref FCtxSHA3, 32);
						break;
					case SB_ALGORITHM_DGST_SHAKE256:
						FDigest = TSBSHA3.FinalizeSHAKE(ref FCtxSHA3, 64);
						break;
					case SB_ALGORITHM_DGST_SHAKE128_256:
					case SB_ALGORITHM_DGST_SHAKE256_512:
						// Uses FShakeOutputLength. The property setter may have changed it since
						// initialization, so this output length can differ from 32 or 64.
						FDigest = TSBSHA3.FinalizeSHAKE(ref FCtxSHA3, FShakeOutputLength);
						break;
					case SB_ALGORITHM_DGST_BLAKE2S_128:
					case SB_ALGORITHM_DGST_BLAKE2S_160:
					case SB_ALGORITHM_DGST_BLAKE2S_224:
					case SB_ALGORITHM_DGST_BLAKE2S_256:
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_128:
						// The outer BLAKE2s pass starts with an empty key, whereas the inner pass
						// was keyed with K at initialization.
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 16, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS, 0, (uint)FHMACBlockSize);
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_160:
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 20, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS, 0, (uint)FHMACBlockSize);
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_224:
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 28, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS, 0, (uint)FHMACBlockSize);
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2S_256:
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						TSBBLAKE2.InitializeBlake2S(ref FCtxBlake2S, 32, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, SS, 0, (uint)FHMACBlockSize);
						TSBBLAKE2.HashBlake2S(ref FCtxBlake2S, FDigest, 0, (uint)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2S(ref FCtxBlake2S);
						break;
					case SB_ALGORITHM_DGST_BLAKE2B_160:
					case SB_ALGORITHM_DGST_BLAKE2B_256:
					case SB_ALGORITHM_DGST_BLAKE2B_384:
					case SB_ALGORITHM_DGST_BLAKE2B_512:
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_160:
						// The HMAC BLAKE2b cases follow the same inner/outer pattern with the
						// BLAKE2b context and an unkeyed outer pass.
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 20, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS, 0, (ulong)FHMACBlockSize );
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_256:
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 32, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS, 0, (ulong)FHMACBlockSize );
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_384:
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 48, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS, 0, (ulong)FHMACBlockSize );
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_HMAC_BLAKE2B_512:
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						TSBBLAKE2.InitializeBlake2B(ref FCtxBlake2B, 64, TSBUtils.EmptyArray());
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, SS, 0, (ulong)FHMACBlockSize );
						TSBBLAKE2.HashBlake2B(ref FCtxBlake2B, FDigest, 0, (ulong)(FDigest != null ? FDigest.Length : 0));
						FDigest = TSBBLAKE2.FinalizeBlake2B(ref FCtxBlake2B);
						break;
					case SB_ALGORITHM_DGST_WHIRLPOOL:
						DigM512 = TSBWhirlpool.FinalizeWhirlpool(ref FCtxWhirlpool);
						FDigest = TSBBufferUtils.DigestToByteArray512(DigM512);
						break;
					case SB_ALGORITHM_MAC_POLY1305:
						// Poly1305 tag over all buffered data, or over an empty array when nothing
						// was added. The result is cut to its first 16 bytes.
						byte[] PolyMac = TSBPoly1305.GeneratePoly1305(FKeyMaterial.Value, FCtxNoHash != null ? FCtxNoHash : TSBUtils.EmptyArray());
						FDigest = TSBBufferUtils.CloneArray(PolyMac, 0, 16);
						break;
					case SB_ALGORITHM_MAC_UMAC32:
					case SB_ALGORITHM_MAC_UMAC64:
					case SB_ALGORITHM_MAC_UMAC96:
					case SB_ALGORITHM_MAC_UMAC128:
							// UMAC finishes with the key's IV and writes the tag into SS. SS is
							// passed through CloneArray into FDigest and then released in the
							// finally block.
							FCtxUMAC.Final_(FKeyMaterial.IV, out SS);
						FDigest = TSBBufferUtils.CloneArray(SS);
						break;
				case SB_ALGORITHM_DGST_MD5SHA1:
					// The MD5SHA1 result is the 16-byte MD5 digest followed by the 20-byte SHA-1
					// digest, 36 bytes in all.
					DigM128 = TSBMD.FinalizeMD5(ref FCtxMD5);
					FDigest = TSBBufferUtils.DigestToByteArray128(DigM128);
					DigM160 = TSBSHA.FinalizeSHA1(ref FCtxSHA1);
					FDigest = TSBBufferUtils.SBConcatArrays(FDigest, TSBBufferUtils.DigestToByteArray160(DigM160));
					break;
				case SB_ALGORITHM_DGST_GOSTR3411_1994:
					(FCtxGOST as TElGOSTMD).Final(out SS);
					FDigest = TSBBufferUtils.CloneArray(SS);
					break;
				// The GOST MAC length is passed in bits, as returned by GetDigestSizeBits for this
				// id.
				case SB_ALGORITHM_MAC_GOST28147:
					(FCtxGOST as TElGOST).MAC_Finalize(GetDigestSizeBits(
						FAlgorithm),
						out SS);
					FDigest = TSBBufferUtils.CloneArray(SS);
					break;
				case SB_ALGORITHM_DGST_CRC32:
				case SB_ALGORITHM_DGST_CRC32C:
					// The CRC value is stored least significant byte first: 0x12345678 becomes 78
					// 56 34 12.
					TSBUtils.SetLength(ref FDigest, 4);
					FDigest[0] = (byte)FCRC32;
					FDigest[1] = (byte)((FCRC32 >> 8));
					FDigest[2] = (byte)((FCRC32 >> 16));
					FDigest[3] = (byte)((FCRC32 >> 24));
					break;

				case SB_ALGORITHM_DGST_NONE:
					// FDigest now refers to the buffered input array itself. Finish returns a
					// CloneArray result of it.
					FDigest = FCtxNoHash;
					break;
						default:
							throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", FAlgorithm);
					}
			}
			finally
			{
				// SS is released on every path, whether it held pad bytes, the UMAC tag or GOST
				// output.
				TSBUtils.ReleaseArray(ref SS);
			}
		}


		/// <summary>
		/// Initializes current instance of the object with the specified
		/// parameters.
		/// </summary>
		/// <param name="Algorithm">The hashing algorithm to use.</param>
		/// <param name="HardwareCryptoUsePolicy">Not used. Reserved for future
		/// use.</param>
		/// <param name="Parameters">Algorithm parameters.</param>
		/// <param name="Key">The key material if the algorithm is a message
		/// authentication one. Should be <c>null</c> for regular hash
		/// functions.</param>
		public TElBuiltInHashFunction( int Algorithm, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy, SBCryptoProv.TElCPParameters Parameters = null, SBCryptoProv.TElCustomCryptoKey Key = null)
		{
			// Unknown ids throw from the support check. An accepted id can still throw from
			// InitializeDigest when none of its cases handles it.
			if ( IsAlgorithmSupported(Algorithm) )
			{
				FAlgorithm = Algorithm;
				// UMAC is left out of the pad logic because it is keyed through its own object,
				// built in InitializeDigest.
				FUseHMAC = TSBConstants.IsMACAlgorithm(FAlgorithm) && (FAlgorithm != SB_ALGORITHM_MAC_UMAC32) && (FAlgorithm != SB_ALGORITHM_MAC_UMAC64) && (FAlgorithm != SB_ALGORITHM_MAC_UMAC96) && (FAlgorithm != SB_ALGORITHM_MAC_UMAC128);
				FKeyMaterial = Key;
				FCtxGOST = null;
				FCtxUMAC = null;
				// The context is ready when construction finishes, so Update can be called right
				// away.
				InitializeDigest(Parameters);
			}
			else
				throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", Algorithm);
		}

		/// <summary>
		/// Gets the hash function algorithm.
		/// </summary>
		/// <value>
		/// An <see cref="System.Int32" /> value specifying the hash function
		/// algorithm.
		/// </value>
		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}
		}

		/// <summary>
		/// Sets the specified property of the hash function.
		/// </summary>
		/// <param name="PropID">Property ID to set.</param>
		/// <param name="Value">The property value.</param>
		public void SetHashFunctionProp(byte[] PropID, byte[] Value)
		{
			// GOST parameter properties are applied only when this instance computes the GOST R
			// 34.11-94 hash. For other ids they have no effect.
			if ( FAlgorithm == SB_ALGORITHM_DGST_GOSTR3411_1994 )
			{
				if ( TSBBufferUtils.CompareContent(PropID, TSBCryptoProv.SB_CTXPROP_GOSTR3411_1994_PARAMSET) )
				{
					// Each of the two known parameter-set OIDs maps to a fixed substitution block
					// given as hex text. Any other value throws.
					if ( TSBBufferUtils.CompareContent(Value, TSBConstants.SB_OID_GOST_R3411_1994_PARAM_CP_TEST) )
						FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("4E5764D1AB8DCBBF941A7A4D2CD11010D6A057358D38F2F70F49D15AEA2F8D9462EE4309B3F4A6A218C698E3C17CE57E706B0966F7023C8B5595BF2839B32ECC"));
					else
					if ( TSBBufferUtils.CompareContent(Value, TSBConstants.SB_OID_GOST_R3411_1994_PARAM_CP) )
						FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"));
					else
						throw new EElHashFunctionError( SB_ERROR_INVALID_PROP_VALUE, "Invalid property value");
				}
				else
				if ( TSBBufferUtils.CompareContent(PropID, TSBCryptoProv.SB_CTXPROP_GOSTR3411_1994_PARAMETERS) )
				{
					// Raw parameters must be exactly 128 bytes. They are turned into a byte string
					// for MakeSubstBlock, and that block is loaded into the GOST hash object.
					if ( (Value != null ? Value.Length : 0) != 128 )
						throw new EElHashFunctionError( SB_ERROR_INVALID_PROP_VALUE, "Invalid property value");
                    FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(TSBUtils.StringOfBytes(Value)));
				}
			}

			// The SHAKE length property is accepted for every id, but FinalizeDigest only reads it
			// for SHAKE128_256 and SHAKE256_512, and a later Reset puts those back to 32 or 64.
			if ( TSBBufferUtils.CompareContent(PropID, TSBCryptoProv.SB_CTXPROP_SHAKE_OUTPUT_LENGTH) )
				FShakeOutputLength = TSBCryptoProvUtils.GetIntegerPropFromBuffer(Value, 0);
		}

		/// <summary>
		/// Gets the specified property of the hash function.
		/// </summary>
		/// <param name="PropID">Property ID to get.</param>
		/// <param name="Default">The default value for this property.</param>
		/// <returns>
		/// A <see cref="System.Byte" /> array containing the property value.
		/// </returns>
		public byte[] GetHashFunctionProp(byte[] PropID, byte[] Default)
		{
			// Only the SHAKE output length can be read. Any other PropID returns Default
			// unchanged.
			if ( TSBBufferUtils.CompareContent(PropID, TSBCryptoProv.SB_CTXPROP_SHAKE_OUTPUT_LENGTH) )
				return TSBCryptoProvUtils.GetBufferFromInteger(FShakeOutputLength);
			else
				return Default;
		}

		/// <summary>
		/// Frees the UMAC and GOST objects, releases the last digest and drops the key reference,
		/// then runs the base cleanup. The key object is only dereferenced here, not freed.
		/// </summary>
		public override void Destroy()
		{

			if ( FCtxUMAC != null )
				FreeAndNil( ref FCtxUMAC);
			if ( FCtxGOST != null )
				FreeAndNil( ref FCtxGOST );
			TSBUtils.ReleaseArray(ref FDigest);
			FKeyMaterial = null;
			base.Destroy();
		}
		
		/// <summary>
		/// resets the hash function.
		/// </summary>
		public void Reset()
		{
			// Starts over with the same algorithm and the current FKeyMaterial, so a key set
			// through the KeyMaterial property takes effect from this point.
			InitializeDigest();
		}
		
		/// <summary>
		/// Updates the hash value (digest) with the specified byte array.
		/// </summary>
		/// <param name="Buffer">
		/// A <see cref="System.Byte" /> array containing the data with which
		/// to update the hash value (digest).
		/// </param>
		/// <param name="StartIndex">
		/// An <see cref="System.Int32" /> value specifying the starting number
		/// in the buffer.
		/// </param>
		/// <param name="Count">
		/// An <see cref="System.Int32" /> value specifying the number of bytes
		/// to update.
		/// </param> 
		public void Update(byte[] Buffer, int StartIndex, int Count)
		{
			// Passes the slice straight to UpdateDigest. A message can be split over any number of
			// calls before Finish.
			UpdateDigest(Buffer, StartIndex, Count);
		}
		
		/// <summary>
		/// Updates the hash value with the specified number of bytes from the specified stream.
		/// </summary>
		/// <param name="Stream">
		/// A <see cref="System.IO.Stream" /> object from which the
		/// system will read data to update the hash value.
		/// </param>
		/// <param name="Count">
		/// An <see cref="System.Int64" /> value specifying the number of bytes
		/// to read and update the hash value.
		/// </param>
		public void Update(System.IO.Stream Stream, long Count = 0)
		{
			// Reads at most 32768 bytes per step. A Count of 0 means everything left in the
			// stream, and a larger Count is capped at what remains. Example: with 70000 bytes
			// remaining and Count 0, full reads give 32768, 32768 and 4464 bytes.
			byte[] Buf = null;
			TSBUtils.SetLength(ref Buf, 32768);
			if ( Count == 0 ) 
				Count = TSBStreams.StreamBytesRemaining(Stream);
			else
				Count = TSBUtils.Min(Count, TSBStreams.StreamBytesRemaining(Stream));
			while (Count > 0)
			{
				// Each read asks for the smaller of the remaining count and the buffer size. The
				// actual size returned is what gets hashed and subtracted.
				int Size = TSBStreams.StreamReadAvailable(Stream, Buf, 0, (int)TSBUtils.Min(Count, (long)(Buf != null ? Buf.Length : 0)));
				UpdateDigest(Buf, 0, Size);
				Count -= Size;
			}
			// The scratch buffer is released once the requested bytes have been consumed.
			TSBUtils.ReleaseArray(ref Buf);
		}
		
		/// <summary>
		/// finalizes the digest calculation and returns the result.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Byte" /> array containing the calculated message
		/// digest.
		/// </returns> 
		public byte[] Finish()
		{
			// Finish does not reinitialize, so Reset is needed before hashing another message with
			// this instance.
			FinalizeDigest();
			
			// The caller gets a CloneArray result rather than FDigest, which Destroy releases.
			byte[] Result = TSBBufferUtils.CloneArray(FDigest);
			
			return Result;
		}
		
		/// <summary>
		/// Returns a copy of the hash function.
		/// </summary>
		/// <returns>
		/// A copy of this instance of the <see cref="TElBuiltInHashFunction" />.
		/// </returns>
		public TElBuiltInHashFunction Clone()
		{
			// Building the copy through the constructor sets up the algorithm and key and, for
			// HMAC ids, absorbs the inner pad. The assignments below then overwrite that fresh
			// state with this instance's running state.
			TElBuiltInHashFunction Result = new TElBuiltInHashFunction(FAlgorithm,
				TSBHardwareCryptoUsePolicy.hcupDisable,
				null,
				FKeyMaterial);
			Result.FAlgorithm = FAlgorithm;
			Result.FUseHMAC = FUseHMAC;
			Result.FHMACBlockSize = FHMACBlockSize;
			Result.FShakeOutputLength = FShakeOutputLength;
			Result.FCRC32 = FCRC32;
			// Buffered input for NONE and Poly1305 is carried over through CloneArray.
			Result.FCtxNoHash = TSBBufferUtils.CloneArray(FCtxNoHash);

			// Every context is initialized, whatever the algorithm, so the arrays the copies below
			// write into are in place. SHA-224 and SHA-256 share one context, as do SHA-384 and
			// SHA-512.
			TSBMD.InitializeMD2(ref Result.FCtxMD2);
			TSBMD.InitializeMD5(ref Result.FCtxMD5);
			TSBSHA.InitializeSHA1(out Result.FCtxSHA1);
			TSBSHA2.InitializeSHA224(ref Result.FCtxSHA256);
			TSBSHA2.InitializeSHA256(ref Result.FCtxSHA256);
			TSBSHA2.InitializeSHA512(ref Result.FCtxSHA512);
			TSBSHA2.InitializeSHA384(ref Result.FCtxSHA512);
			// SHA3 and BLAKE2 are initialized with the source's lengths, so the target context is
			// set up for the same variant as the source.
			TSBSHA3.InitializeSHA3(ref Result.FCtxSHA3, FCtxSHA3.HashLength);
			TSBBLAKE2.InitializeBlake2S(ref Result.FCtxBlake2S,
				FCtxBlake2S.HashLength, TSBUtils.EmptyArray());
			TSBBLAKE2.InitializeBlake2B(ref Result.FCtxBlake2B,
				FCtxBlake2B.HashLength, TSBUtils.EmptyArray());
			TSBRIPEMD.InitializeRMD160(ref Result.FCtxRMD160);

			// MD2 copy: size and buffer counters plus the 16-byte buffer, checksum and state
			// arrays, each copied only when the source array is present.
			Result.FCtxMD2.Size = FCtxMD2.Size;
			if (FCtxMD2.Buffer != null)
				TSBBufferUtils.SBMove(FCtxMD2.Buffer, 0, Result.FCtxMD2.Buffer, 0, 16);
			Result.FCtxMD2.BufSize = FCtxMD2.BufSize;
			if (FCtxMD2.Checksum != null)
				TSBBufferUtils.SBMove(FCtxMD2.Checksum, 0, Result.FCtxMD2.Checksum, 0, 16);
			if (FCtxMD2.State != null)
				TSBBufferUtils.SBMove(FCtxMD2.State, 0, Result.FCtxMD2.State, 0, 16);

			// MD5 copy: byte count, 64-byte block buffer, fill level and the four chaining words.
			Result.FCtxMD5.Size = FCtxMD5.Size;
			if (FCtxMD5.Buffer != null)
				TSBBufferUtils.SBMove(FCtxMD5.Buffer, 0, Result.FCtxMD5.Buffer, 0, 64);
			Result.FCtxMD5.BufSize = FCtxMD5.BufSize;
			Result.FCtxMD5.A = FCtxMD5.A;
			Result.FCtxMD5.B = FCtxMD5.B;
			Result.FCtxMD5.C = FCtxMD5.C;
			Result.FCtxMD5.D = FCtxMD5.D;

			// SHA-1 copy: byte count, 64-byte block buffer, fill level and the five chaining
			// words.
			Result.FCtxSHA1.Size = FCtxSHA1.Size;
			if (FCtxSHA1.Buffer != null)
				TSBBufferUtils.SBMove(FCtxSHA1.Buffer, 0, Result.FCtxSHA1.Buffer, 0, 64);
			Result.FCtxSHA1.BufSize = FCtxSHA1.BufSize;
			Result.FCtxSHA1.A = FCtxSHA1.A;
			Result.FCtxSHA1.B = FCtxSHA1.B;
			Result.FCtxSHA1.C = FCtxSHA1.C;
			Result.FCtxSHA1.D = FCtxSHA1.D;
			Result.FCtxSHA1.E = FCtxSHA1.E;

			// RIPEMD-160 copy: 64-byte buffer, fill level, message length in low and high halves,
			// and the five chaining words.
			if (FCtxRMD160.Buffer != null)
				TSBBufferUtils.SBMove((Array)FCtxRMD160.Buffer, 0, (Array)Result.FCtxRMD160.Buffer, 0, 64);
			Result.FCtxRMD160.BufSize = FCtxRMD160.BufSize;
			Result.FCtxRMD160.MessageSizeLo = FCtxRMD160.MessageSizeLo;
			Result.FCtxRMD160.MessageSizeHi = FCtxRMD160.MessageSizeHi;
			Result.FCtxRMD160.h1 = FCtxRMD160.h1;
			Result.FCtxRMD160.h2 = FCtxRMD160.h2;
			Result.FCtxRMD160.h3 = FCtxRMD160.h3;
			Result.FCtxRMD160.h4 = FCtxRMD160.h4;
			Result.FCtxRMD160.h5 = FCtxRMD160.h5;

			// The shared SHA-224/256 context: 64-byte buffer, counters and the eight working
			// words.
			if (FCtxSHA256.Buffer != null)
				TSBBufferUtils.SBMove(FCtxSHA256.Buffer, 0, Result.FCtxSHA256.Buffer, 0, 64);
			Result.FCtxSHA256.Size = FCtxSHA256.Size;
			Result.FCtxSHA256.BufSize = FCtxSHA256.BufSize;
			Result.FCtxSHA256.A = FCtxSHA256.A;
			Result.FCtxSHA256.B = FCtxSHA256.B;
			Result.FCtxSHA256.C = FCtxSHA256.C;
			Result.FCtxSHA256.D = FCtxSHA256.D;
			Result.FCtxSHA256.E = FCtxSHA256.E;
			Result.FCtxSHA256.F = FCtxSHA256.F;
			Result.FCtxSHA256.G = FCtxSHA256.G;
			Result.FCtxSHA256.H = FCtxSHA256.H;

			// The shared SHA-384/512 context: a 128-byte buffer, counters and the eight working
			// words.
			if (FCtxSHA512.Buffer != null)
				TSBBufferUtils.SBMove(FCtxSHA512.Buffer, 0, Result.FCtxSHA512.Buffer, 0, 128);
			Result.FCtxSHA512.Size = FCtxSHA512.Size;
			Result.FCtxSHA512.BufSize = FCtxSHA512.BufSize;
			Result.FCtxSHA512.A = FCtxSHA512.A;
			Result.FCtxSHA512.B = FCtxSHA512.B;
			Result.FCtxSHA512.C = FCtxSHA512.C;
			Result.FCtxSHA512.D = FCtxSHA512.D;
			Result.FCtxSHA512.E = FCtxSHA512.E;
			Result.FCtxSHA512.F = FCtxSHA512.F;
			Result.FCtxSHA512.G = FCtxSHA512.G;
			Result.FCtxSHA512.H = FCtxSHA512.H;

			// SHA3 copy: the pending block up to BlockLen bytes, the counters and the A to D
			// arrays, element by element.
			if (FCtxSHA3.Buffer != null)
				TSBBufferUtils.SBMove(FCtxSHA3.Buffer, 0, Result.FCtxSHA3.Buffer, 0, FCtxSHA3.BlockLen);
			Result.FCtxSHA3.Size = FCtxSHA3.Size;
			Result.FCtxSHA3.BufSize = FCtxSHA3.BufSize;
			for (Int32 i = 0; i <= (FCtxSHA3.A != null ? FCtxSHA3.A.Length : 0) - 1; i++)
				Result.FCtxSHA3.A[i] = FCtxSHA3.A[i];
			for (Int32 i = 0; i <= (FCtxSHA3.B != null ? FCtxSHA3.B.Length : 0) - 1; i++)
				Result.FCtxSHA3.B[i] = FCtxSHA3.B[i];
			for (Int32 i = 0; i <= (FCtxSHA3.C != null ? FCtxSHA3.C.Length : 0) - 1; i++)
				Result.FCtxSHA3.C[i] = FCtxSHA3.C[i];
			for (Int32 i = 0; i <= (FCtxSHA3.D != null ? FCtxSHA3.D.Length : 0) - 1; i++)
				Result.FCtxSHA3.D[i] = FCtxSHA3.D[i];

			// BLAKE2s copy: pending block, hash state words, byte counter, fill level and output
			// length.
			if (FCtxBlake2S.Buffer != null)
				TSBBufferUtils.SBMove(FCtxBlake2S.Buffer, 0, Result.FCtxBlake2S.Buffer, 0, FCtxBlake2S.BlockLen);
			for (Int32 i = 0; i <= (FCtxBlake2S.HashState != null ? FCtxBlake2S.HashState.Length : 0) - 1; i++)
				Result.FCtxBlake2S.HashState[i] = FCtxBlake2S.HashState[i];
			for (Int32 i = 0; i <= (FCtxBlake2S.ByteCounter != null ? FCtxBlake2S.ByteCounter.Length : 0) - 1; i++)
				Result.FCtxBlake2S.ByteCounter[i] = FCtxBlake2S.ByteCounter[i];
			Result.FCtxBlake2S.BufSize = FCtxBlake2S.BufSize;
			Result.FCtxBlake2S.HashLength = FCtxBlake2S.HashLength;

			// BLAKE2b copy: pending block, H and T arrays, fill level and output length.
			if (FCtxBlake2B.Buffer != null)
				TSBBufferUtils.SBMove(FCtxBlake2B.Buffer, 0, Result.FCtxBlake2B.Buffer, 0, FCtxBlake2B.BlockLen);
			for (Int32 i = 0; i <= (FCtxBlake2B.H != null ? FCtxBlake2B.H.Length : 0) - 1; i++)
				Result.FCtxBlake2B.H[i] = FCtxBlake2B.H[i];
			for (Int32 i = 0; i <= (FCtxBlake2B.T != null ? FCtxBlake2B.T.Length : 0) - 1; i++)
				Result.FCtxBlake2B.T[i] = FCtxBlake2B.T[i];
			Result.FCtxBlake2B.BufSize = FCtxBlake2B.BufSize;
			Result.FCtxBlake2B.HashLength = FCtxBlake2B.HashLength;

			// Whirlpool is re-initialized, and its bit counter, buffer and state are then copied
			// only when the source has a buffer.
			TSBWhirlpool.InitializeWhirlpool(ref Result.FCtxWhirlpool);
			if (FCtxWhirlpool.Buffer != null)
			{
				TSBBufferUtils.SBMove(FCtxWhirlpool.BitsHashed, 0,
					Result.FCtxWhirlpool.BitsHashed,
					0,
					FCtxWhirlpool.BitsHashed != null ? FCtxWhirlpool.BitsHashed.Length : 0);
				TSBBufferUtils.SBMove(FCtxWhirlpool.Buffer, 0,
					Result.FCtxWhirlpool.Buffer,
					0,
					FCtxWhirlpool.Buffer != null ? FCtxWhirlpool.Buffer.Length : 0);
				TSBBufferUtils.SBMove((Array)FCtxWhirlpool.State, 0,
					(Array)Result.FCtxWhirlpool.State,
					0,
					(FCtxWhirlpool.State != null ? FCtxWhirlpool.State.Length : 0) * 8);
			}
			Result.FCtxWhirlpool.BufferSize = FCtxWhirlpool.BufferSize;
			// The constructor may already have made a UMAC object for the copy. It is freed and
			// replaced by a clone of this instance's object, which keeps the absorbed data.
			if ( FCtxUMAC != null )
			{
				if ( Result.FCtxUMAC != null )
					FreeAndNil( ref Result.FCtxUMAC);
				Result.FCtxUMAC = FCtxUMAC.Clone();
			}
			// A GOST object of the same class is created and takes this one's state through its
			// Clone method. Any object made by the constructor is freed first.
			if ( FCtxGOST != null )
			{
				if ( Result.FCtxGOST != null )
					FreeAndNil( ref Result.FCtxGOST);
				if ( FCtxGOST is TElGOSTMD )
					Result.FCtxGOST = new TElGOSTMD();
				else
					Result.FCtxGOST = new TElGOST();
				Result.FCtxGOST.Clone(FCtxGOST);
			}
			return Result;
		}


		/// <summary>
		/// Gets or sets the key material for a message authentication function
		/// (MAC).
		/// </summary>
		/// <value>
		/// An object of type TElCustomCryptoKey
		/// descendant, specifying the key material to use for MAC
		/// setup. This property should be <c>null</c> (<c>Nil</c>) for regular
		/// hash functions.
		/// </value>
		public SBCryptoProv.TElCustomCryptoKey KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
			set
			{
				// A new key is applied only at the next Reset, since the pads and key-bound
				// objects are built in InitializeDigest. FinalizeDigest, however, reads the
				// current Value when it builds the outer pad.
				FKeyMaterial = value;
			}
		}

		/// <summary>
		/// Indicates whether the specified hash function algorithm is supported by
		/// TElBuiltInHashFunction.
		/// </summary>
		/// <param name="Algorithm">The algorithm to check support for.</param>
		/// <returns>
		/// <c>True</c> if this algorithm is supported; <c>False</c> otherwise.
		/// </returns>
		public static bool IsAlgorithmSupported(int Algorithm)
		{
			// An unknown algorithm makes GetDigestSizeBits throw, so this method raises an
			// exception rather than returning false in that case. "None" (size 0) is supported:
			// the data is passed through.
			Boolean Result = GetDigestSizeBits(Algorithm) >= 0;

			return Result;
		}

		/// <summary>
		/// Indicates whether the specified hash function algorithm is supported by
		/// TElBuiltInHashFunction.
		/// </summary>
		/// <param name="OID">The OID to check the algorithm for.</param>
		/// <returns>
		/// <c>True</c> if this algorithm is supported; <c>False</c> otherwise.
		/// </returns>
		public static bool IsAlgorithmSupported(byte[] OID)
		{
			// Maps the OID to an algorithm id and applies the id-based check to it.
			Int32 Algorithm = TSBConstants.GetHashAlgorithmByOID(OID);

			Boolean Result = IsAlgorithmSupported(Algorithm);

			return Result;
		}

		/// <summary>
		/// Returns the digest size (in bits) for the specified algorithm.
		/// </summary>
		/// <param name="Algorithm">The hash function algorithm to use.</param>
		/// <returns>
		/// An <see cref="System.Int32" /> containing the digest length in bits.
		/// </returns>
		public static int GetDigestSizeBits(int Algorithm)
		{
			// Uses the shared size lookup and turns a negative result into an exception, so
			// callers only ever receive a size of 0 or more.
			Int32 Result = TSBUtils.GetDigestSizeBits(Algorithm);

			if ( Result < 0 )
				throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})", Algorithm);
			return Result;
		}

		/// <summary>
		/// Returns the digest size (in bits) for the specified algorithm.
		/// </summary>
		/// <param name="OID">The OID to get the digest size for.</param>
		/// <returns>
		/// An <see cref="System.Int32" /> containing the digest length in bits.
		/// </returns>
		public static int GetDigestSizeBits(byte[] OID)
		{
			Int32 Algorithm = TSBConstants.GetHashAlgorithmByOID(OID);

			// When the OID lookup returns 0x7FFF, the id is not passed on. The error then names
			// the OID in text form through OIDToStr.
			Int32 Result = ( Algorithm != 0x7FFF ) ? GetDigestSizeBits(Algorithm)
				: throw new EElHashFunctionUnsupportedError( SB_ERROR_CP_BUILTIN_UNSUPPORTED, "Unsupported algorithm ({0})",
				TSBStrUtils.OIDToStr(OID));

			return Result;
		}

	}
}
