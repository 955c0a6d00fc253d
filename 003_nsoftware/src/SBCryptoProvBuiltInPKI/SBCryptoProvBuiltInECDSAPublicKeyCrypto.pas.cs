/*
 * Implements ECDSA signing and verification for the built-in provider on top of the elliptic-curve
 * helpers in SBECDSA and the DER helpers in SBDSA. A caller sets the key material, then runs
 * SignInit, SignUpdate, SignFinal or VerifyInit, VerifyUpdate, VerifyFinal. The data is either
 * hashed as it arrives or, when FInputIsHash is set, spooled as a ready digest. The hash is chosen
 * from the explicit HashAlgorithm, the key size or the algorithm OID. Signatures are either
 * DER-encoded R and S or, in plain mode, R and S zero-padded to the order length and concatenated.
 * A singleton MetaClass reports the supported algorithms and creates instances.
 */
namespace SBCryptoProvBuiltInPKI
{
	using System;

	using SBCryptoProvBuiltIn;
	using SBUtils;

	using SBCryptoProv;
	using SBConstants;
	using SBBufferUtils;
	using SBCryptoProvUtils;
	using SBCryptoProvBuiltInHash;

	/// <summary>
	/// Represents a PKI system for the cryptographic provider.
	/// </summary>
	public class TElBuiltInECDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{

		/// <summary>
		/// ECDSA algorithm OID.
		/// </summary>
		protected internal byte[] FOID;

		/// <summary>
		/// Hash algorithm to be used during ECDSA signature creating, if not default.
		/// </summary>
		protected internal int FHashAlgorithm;

		/// <summary>
		/// Accumulated data to be hashed when ECDSA signature is created.
		/// </summary>
		protected internal byte[] FSpool;

		/// <summary>
		/// Hash function instance.
		/// </summary>
		protected internal TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// ECDSA signature being verified.
		/// </summary>
		protected internal byte[] FSignature;

		/// <summary>
		/// <c>True</c> if plain ECDSA signature format is to be used, <c>false</c> otherwise.
		/// </summary>
		protected internal bool FPlainECDSA;

		/// <summary>
		/// Picks the hash algorithm for SignInit and VerifyInit. An explicit FHashAlgorithm wins
		/// over everything else. Otherwise the "recommended" OID sizes the hash from the key, and
		/// any other OID is mapped to its signature algorithm and from there to that algorithm's
		/// hash.
		/// </summary>
		protected internal int GetUsedHashFunction()
		{
			// 32767 is the "nothing chosen" value; Reset stores the same value in FHashAlgorithm.
			int UsedHashFunction = 32767;

			// The integer constructor sets FHashAlgorithm to 28929, so instances built that way
			// always take this branch unless the HashAlgorithm property changes it back to 32767.
			if (FHashAlgorithm != 32767)
			{
				UsedHashFunction = FHashAlgorithm;
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED))
			{
				// With the recommended OID and no key yet, the size-based choice cannot be made,
				// so the "nothing chosen" value is returned.
				if (FKeyMaterial == null)
				{
					UsedHashFunction = 32767;
					return UsedHashFunction;
				}

				// The cast assumes the key is a TElBuiltInECCryptoKey; SetKeyMaterial only checks
				// the key's Algorithm code, not its class.
				int Bits = (FKeyMaterial as TElBuiltInECCryptoKey).Bits;
				// The smallest listed size that is not below the key size decides. For example, a
				// 256-bit key falls through the 160 and 224 checks and takes 28932. Keys above 512
				// bits also take 28934.
				if (Bits <= 160)
					UsedHashFunction = 28929;
				else if (Bits <= 224)
					UsedHashFunction = 28935;
				else if (Bits <= 256)
					UsedHashFunction = 28932;
				else if (Bits <= 384)
					UsedHashFunction = 28933;
				else if (Bits <= 512)
					UsedHashFunction = 28934;
				else
					UsedHashFunction = 28934;
			}
			else
				UsedHashFunction = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(FOID));

			return UsedHashFunction;
		}

		/// <summary>
		/// This class only signs and verifies, so encryption is reported as unsupported.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool _Result = false;
			return _Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool _Result = true;
			return _Result;
		}

		/// <summary>
		/// Key material can be cleared with null. A non-null key must carry one of the three
		/// accepted algorithm codes; otherwise error 88070 is raised and the previous key is kept.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if ((Material != null) && (Material.Algorithm != 29701) && (Material.Algorithm != 29702) && (Material.Algorithm != 29705))
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			FKeyMaterial = Material;
		}

		/// <summary>
		/// The static helpers forward to the singleton MetaClass, whose overrides in turn call the
		/// static CheckAlgorithmSupported and GetImplementation* methods below.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return ((MetaClass)TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance).IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return ((MetaClass)TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance).IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return ((MetaClass)TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance).GetName();
		}

		protected internal static string GetDescription()
		{
			return ((MetaClass)TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance).GetDescription();
		}

		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Returns the instance to its unconfigured state: no explicit hash, an empty OID, streamed
		/// (not pre-hashed) input, and no hash object. FSpool and FSignature are left as they are
		/// and are cleared by SignInit and VerifyInit.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			FHashAlgorithm = 32767;
			FOID = SBUtils.__Global.EmptyArray();
			FInputIsHash = false;
			if (FHashFunction != null)
			{
				// FreeAndNil takes a ref object, so the field goes through a local copy. Assigning
				// the local back is what leaves FHashFunction null after the free.
				object HashFunction = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashFunction);
				FHashFunction = HashFunction as TElBuiltInHashFunction;
			}
		}

		/// <summary>
		/// Creates an instance of the provider, set the algorithm.
		/// </summary>
		/// <param name="OID">Object ID of the algorithm.</param>
		public TElBuiltInECDSAPublicKeyCrypto(byte[] OID)
		{
			// Reset must run first because it empties FOID; calling it after the clone would wipe
			// the OID just stored.
			Reset();

			FOID = SBBufferUtils.__Global.CloneArray(OID);

			FPlainECDSA = false;

			// Validation happens after the fields are set, so an unsupported OID throws from the
			// constructor and the caller never gets the instance.
			if (!((MetaClass)this.GetMetaClass()).IsAlgorithmSupported(OID))
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
		}

		/// <summary>
		/// Creates an instance of the provider, set the algorithm.
		/// </summary>
		/// <param name="Alg">Algorithm.</param>
		public TElBuiltInECDSAPublicKeyCrypto(int Alg)
		{
			Reset();

			// Fixes the hash explicitly, because this path stores no OID from which
			// GetUsedHashFunction could derive one.
			FHashAlgorithm = 28929;

			FPlainECDSA = false;

			// CheckAlgorithmSupported(int) accepts only 29702, so any other code throws here. The
			// parameterless constructor passes 29702 for that reason.
			if (!((MetaClass)this.GetMetaClass()).IsAlgorithmSupported(Alg))
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			}
		}

		/// <summary>
		/// Creates an instance of the provider with the default algorithm.
		/// </summary>
		public TElBuiltInECDSAPublicKeyCrypto() : this(29702)
		{
		}

		/// <summary>
		/// Destroys the provider instance, the memory is released.
		/// </summary>
		public override void Destroy()
		{
			// Releases the OID, the spooled input, the stored signature and any live hash object
			// before the base class cleans up its own state.
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				object HashFunction = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashFunction);
				FHashFunction = HashFunction as TElBuiltInHashFunction;
			}
			base.Destroy();
		}

		/// <summary>
		/// Wraps R and S into a signature through SBDSA.EncodeSignature. It uses a size-query
		/// protocol: on return SigSize holds the required length, and Sig is written only if the
		/// caller's SigSize was large enough. Calling it with SigSize 0, allocating, and calling
		/// again is how SignFinal uses it.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			byte[] RBuffer = default;
			byte[] SBuffer = default;
			byte[] Buffer = null;
			try
			{
				RBuffer = SBBufferUtils.__Global.CloneArray(R, RIndex, RSize);
				SBuffer = SBBufferUtils.__Global.CloneArray(S, SIndex, SSize);
				// The scratch output has the caller's capacity. With SigSize 0 it is empty and the
				// encoder reports only the needed length.
				SBUtils.__Global.SetLength(ref Buffer, SigSize);
				int InSigSize = SigSize;
				SBDSA.__Global.EncodeSignature(RBuffer, SBuffer, ref Buffer, ref InSigSize);
				// When the encoded length exceeds the caller's capacity, nothing is copied and the
				// caller sees only the larger size.
				if (InSigSize <= SigSize)
					SBBufferUtils.__Global.SBMove(Buffer, 0, Sig, SigIndex, InSigSize);
				SigSize = InSigSize;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref RBuffer);
				SBUtils.__Global.ReleaseArray(ref SBuffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Reverse of EncodeSignature, with the same size-query protocol applied to R and S
		/// independently. Both buffers are filled only if both fit; RSize and SSize always come
		/// back as the lengths the decoder reported.
		/// </summary>
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			byte[] RBuffer = null;
			byte[] SBuffer = null;
			byte[] Buffer = default;
			try
			{
				Buffer = SBBufferUtils.__Global.CloneArray(Sig, SigIndex, SigSize);
				SBUtils.__Global.SetLength(ref RBuffer, RSize);
				SBUtils.__Global.SetLength(ref SBuffer, SSize);
				int InRSize = RSize;
				int InSSize = SSize;
				SBDSA.__Global.DecodeSignature(Buffer, ref RBuffer, ref InRSize, ref SBuffer, ref InSSize);
				// Both components must fit. If only one fits, neither is copied, so a caller never
				// gets half of a decoded pair.
				if ((InRSize <= RSize) && (InSSize <= SSize))
				{
					SBBufferUtils.__Global.SBMove(RBuffer, 0, R, RIndex, InRSize);
					SBBufferUtils.__Global.SBMove(SBuffer, 0, S, SIndex, InSSize);
				}

				RSize = InRSize;
				SSize = InSSize;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref RBuffer);
				SBUtils.__Global.ReleaseArray(ref SBuffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Signing needs a secret key; a missing key or a public-only key raises 88070 before any
		/// state changes.
		/// </summary>
		public override void SignInit(bool Detached)
		{
			if ((FKeyMaterial == null) || (!FKeyMaterial.IsSecret))
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			// Clears input spooled by an earlier operation so a new signature starts from empty
			// data.
			SBUtils.__Global.SetLength(ref FSpool, 0);

			// In pre-hashed mode no hash object is created, and SignUpdate appends to FSpool
			// instead.
			if (!FInputIsHash)
			{
				FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), FHardwareCryptoUsePolicy);
			}

		}

		/// <summary>
		/// Each call either feeds the running hash or, in pre-hashed mode, grows FSpool by Size
		/// bytes. For example, chunks of 20 and 12 bytes leave a 32-byte spool used as the digest.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int m = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, m + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, m, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Computes the signature once, keeps it in the base output, and copies it to Buffer. If
		/// Buffer is null, Size only returns the signature length. FFinished stops a second call
		/// from signing again, so the usual pattern is a size query followed by a call with a
		/// buffer.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] HashValue = null;
			int RSize, SSize, SigSize;
			byte[] R = null;
			byte[] S = null;
			byte[] Sig = null;
			byte[] N = null;
			byte[] P = null;
			byte[] D = null;
			byte[] A = null;
			byte[] B = null;
			byte[] X = null;
			byte[] Y = null;

			try
			{
				if (!FFinished)
				{
					// In pre-hashed mode the spooled bytes are signed as the digest exactly as
					// they were supplied.
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength(ref HashValue, FSpool != null ? FSpool.Length : 0);
						SBBufferUtils.__Global.SBMove(FSpool, 0, HashValue, 0, HashValue != null ? HashValue.Length : 0);
					}
					else
					{
						// Finishing the hash ends its use, so it is freed at once; a new SignInit
						// creates a fresh one.
						HashValue = FHashFunction.Finish();
						object HashFunction = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref HashFunction);
						FHashFunction = HashFunction as TElBuiltInHashFunction;
					}

					N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
					P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
					D = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
					A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
					B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
					X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
					Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
					int FieldInt;
					int FieldType;
					FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
					FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
					int Flags;
					if (FPlainECDSA)
						Flags = 1;
					else
						Flags = 0;
					// All curve parameters and the private scalar must be present and non-empty,
					// otherwise signing stops with 88070 before any curve arithmetic runs.
					if ((N == null ? 0 : N.Length) == 0 || (D == null ? 0 : D.Length) == 0 || (A == null ? 0 : A.Length) == 0 || (B == null ? 0 : B.Length) == 0 || (X == null ? 0 : X.Length) == 0 || (Y == null ? 0 : Y.Length) == 0 || (P == null ? 0 : P.Length) == 0)
					{
						throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
					}

					// First SignEx call with zero sizes only reports how large R and S must be.
					// The buffers are sized from that result and the second call produces the
					// values that are used.
					RSize = 0;
					SSize = 0;
					SBECDSA.__Global.SignEx(HashValue, D, A, B, X, Y, N, P, FieldType, FieldInt, Flags, ref R, ref RSize, ref S, ref SSize);
					if ((RSize == 0) || (SSize == 0))
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}

					SBUtils.__Global.SetLength(ref R, RSize);
					SBUtils.__Global.SetLength(ref S, SSize);
					if (!SBECDSA.__Global.SignEx(HashValue, D, A, B, X, Y, N, P, FieldType, FieldInt, Flags, ref R, ref RSize, ref S, ref SSize))
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}

					// Plain format: R and S are left-padded with zeros to the byte length of N and
					// concatenated. For example, a 32-byte N with a 31-byte R and a 32-byte S
					// gives one zero byte before R and a 64-byte signature.
					if (FPlainECDSA)
					{
						int max = N != null ? N.Length : 0;
						SBUtils.__Global.SetLength(ref R, RSize);
						SBUtils.__Global.SetLength(ref S, SSize);
						if (RSize < max)
						{
							R = SBBufferUtils.__Global.PrefixByteArray(R, max - RSize, 0);
							RSize = R != null ? R.Length : 0;
						}

						if (SSize < max)
						{
							S = SBBufferUtils.__Global.PrefixByteArray(S, max - SSize, 0);
							SSize = S != null ? S.Length : 0;
						}

						SigSize = RSize + SSize;
						SBUtils.__Global.SetLength(ref Sig, SigSize);
						SBBufferUtils.__Global.SBMove(R, 0, Sig, 0, RSize);
						SBBufferUtils.__Global.SBMove(S, 0, Sig, RSize, SSize);
					}
					else
					{
						// Same two-pass pattern as above: the first EncodeSignature call only
						// reports the DER length, and the second fills the sized buffer.
						SigSize = 0;
						EncodeSignature(R, 0, RSize, S, 0, SSize, ref Sig, 0, ref SigSize);
						SBUtils.__Global.SetLength(ref Sig, SigSize);
						EncodeSignature(R, 0, RSize, S, 0, SSize, ref Sig, 0, ref SigSize);
					}

					// An encoder that produced nothing is treated as a signing failure instead of
					// emitting an empty signature.
					if (SigSize == 0)
					{
						throw new EElBuiltInCryptoProviderError("Signing failed");
					}

					WriteToOutput(Sig, 0, SigSize);
					// Setting FFinished after the output is written means a throw anywhere above
					// leaves the instance unfinished, and a later SignFinal computes again.
					FFinished = true;
				}

				// Stream output was already written by WriteToOutput, so only buffer output is
				// copied back here.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
					{
						Size = (FOutput != null) ? FOutput.Length : 0;
					}
					else
					{
						// The caller's Size is the capacity of Buffer from StartIndex on; on
						// success it is replaced with the actual signature length.
						if (Size >= ((FOutput != null) ? FOutput.Length : 0))
						{
							Size = (FOutput != null) ? FOutput.Length : 0;
							SBBufferUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref Sig);
				SBUtils.__Global.ReleaseArray(ref N);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref D);
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref B);
				SBUtils.__Global.ReleaseArray(ref X);
				SBUtils.__Global.ReleaseArray(ref Y);
			}

		}

		/// <summary>
		/// Verification needs a public key. The signature bytes are copied into FSignature so the
		/// caller may reuse its buffer before VerifyFinal runs.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] sigBuf = null;
			if ((FKeyMaterial == null) || (!FKeyMaterial.IsPublic))
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			try
			{
				SBUtils.__Global.SetLength(ref FSpool, 0);
				SBUtils.__Global.SetLength(ref sigBuf, SigSize);
				SBBufferUtils.__Global.SBMove(Signature, Index, sigBuf, 0, SigSize);
				int SigLen = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, SigLen);
				SBBufferUtils.__Global.SBMove(sigBuf, 0, FSignature, 0, SigLen);
				// As in SignInit, pre-hashed input skips hash creation and VerifyUpdate spools the
				// digest bytes.
				if (!FInputIsHash)
				{
					FHashFunction = new TElBuiltInHashFunction(GetUsedHashFunction(), FHardwareCryptoUsePolicy);
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref sigBuf);
			}
		}

		/// <summary>
		/// Mirrors SignUpdate: the data either feeds the hash or is appended to FSpool as a ready
		/// digest.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int m = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, m + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, m, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature matches the digest and 1 otherwise. An empty or undecodable
		/// signature also gives 1 and does not throw, while missing key parameters throw 88070.
		/// </summary>
		public override int VerifyFinal()
		{
			int Result;
			byte[] N = default, X = default, Y = default, P = default, A = default, B = default, QX = default, QY = default;
			byte[] TempR = null;
			byte[] TempS = null;
			int RSize, SSize;
			int FieldType, FieldInt;
			int Flags;
			byte[] dgst = null;
			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			try
			{
				if (!FInputIsHash)
				{
					dgst = FHashFunction.Finish();
					object HashFunction = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref HashFunction);
					FHashFunction = HashFunction as TElBuiltInHashFunction;
				}
				else
				{
					SBUtils.__Global.SetLength(ref dgst, FSpool != null ? FSpool.Length : 0);
					SBBufferUtils.__Global.SBMove(FSpool, 0, dgst, 0, FSpool != null ? FSpool.Length : 0);
					// The spool is emptied once copied, so a later operation on this instance
					// starts without leftover digest bytes.
					SBUtils.__Global.SetLength(ref FSpool, 0);
				}

				if ((FSignature != null ? FSignature.Length : 0) <= 0)
				{
					return 1;
				}


				// Plain signatures are split in the middle; with an odd length S gets the extra
				// byte, so 65 bytes give a 32-byte R and a 33-byte S.
				if (FPlainECDSA)
				{
					RSize = (FSignature != null ? FSignature.Length : 0) >> 1;
					SSize = (FSignature != null ? FSignature.Length : 0) - RSize;
					SBUtils.__Global.SetLength(ref TempR, RSize);
					SBUtils.__Global.SetLength(ref TempS, SSize);
					SBBufferUtils.__Global.SBMove(FSignature, 0, TempR, 0, RSize);
					SBBufferUtils.__Global.SBMove(FSignature, RSize, TempS, 0, SSize);
					Flags = 1;
				}
				else
				{
					Flags = 0;
					RSize = 0;
					SSize = 0;
					// First decode with zero sizes learns the lengths of R and S; zero lengths
					// mean the DER could not be parsed and count as an invalid signature.
					DecodeSignature(FSignature, 0, FSignature != null ? FSignature.Length : 0, ref TempR, 0, ref RSize, ref TempS, 0, ref SSize);
					if ((RSize <= 0) || (SSize <= 0))
					{
						return 1;
					}

					SBUtils.__Global.SetLength(ref TempR, RSize);
					SBUtils.__Global.SetLength(ref TempS, SSize);
					// Second decode fills the buffers sized from the first pass; the final
					// SetLength trims them to the reported lengths.
					DecodeSignature(FSignature, 0, FSignature != null ? FSignature.Length : 0, ref TempR, 0, ref RSize, ref TempS, 0, ref SSize);
					if ((RSize <= 0) || (SSize <= 0))
					{
						return 1;
					}

					SBUtils.__Global.SetLength(ref TempR, RSize);
					SBUtils.__Global.SetLength(ref TempS, SSize);
				}

				// Verification uses the public point QX and QY instead of the private scalar;
				// every parameter, QX and QY included, must be non-empty.
				N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				QX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				QY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
				FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
				if ((QX == null ? 0 : QX.Length) == 0 || (QY == null ? 0 : QY.Length) == 0 || (N == null ? 0 : N.Length) == 0 || (A == null ? 0 : A.Length) == 0 || (B == null ? 0 : B.Length) == 0 || (X == null ? 0 : X.Length) == 0 || (Y == null ? 0 : Y.Length) == 0 || (P == null ? 0 : P.Length) == 0)
				{
					throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
				}

				// Flags tells VerifyEx the same signature format choice that SignFinal passes to
				// SignEx: 1 for plain, 0 for DER.
				if (SBECDSA.__Global.VerifyEx(dgst, QX, QY, TempR, TempS, A, B, X, Y, N, P, FieldType, FieldInt, Flags))
					Result = 0;
				else
					Result = 1;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempR);
				SBUtils.__Global.ReleaseArray(ref TempS);
				SBUtils.__Global.ReleaseArray(ref dgst);
				SBUtils.__Global.ReleaseArray(ref N);
				SBUtils.__Global.ReleaseArray(ref X);
				SBUtils.__Global.ReleaseArray(ref Y);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref B);
				SBUtils.__Global.ReleaseArray(ref QX);
				SBUtils.__Global.ReleaseArray(ref QY);
			}
			return Result;
		}

		/// <summary>
		/// Holds the hash algorithm which is to be used during ECDSA signature creating, if not default.
		/// </summary>
		public int HashAlgorithm
		{
			// Setting this to any value other than 32767 overrides the OID-based and
			// key-size-based hash choice in GetUsedHashFunction.
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// <c>True</c> if plain ECDSA signature format, <c>false</c> otherwise.
		/// </summary>
		public bool PlainECDSA
		{
			get
			{
				return FPlainECDSA;
			}
			// Changes the signature layout for both SignFinal and VerifyFinal; both sides must use
			// the same setting.
			set
			{
				FPlainECDSA = value;
			}
		}

		/// <summary>
		/// Instances report the shared singleton, so constructors validate against the same rules
		/// as the static IsAlgorithmSupported helpers.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance;
		}

		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _Self, int Alg)
		{
			// The only integer algorithm code this class accepts, and the one the parameterless
			// constructor uses.
			bool _Result = Alg == 29702;
			return _Result;
		}

		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _Self, byte[] OID)
		{
			bool _Result = false;
			// Accepts the fixed set of ECDSA OIDs in DER, plain and "specified" forms. An OID
			// outside this list makes the OID constructor throw 88081.
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_224) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_256) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_384) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA3_512) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT))
			{
				_Result = true;
			}

			return _Result;
		}

		protected internal static string GetImplementationName(TElBuiltInPublicKeyCrypto.MetaClass _Self)
		{
			string _Result = "ECDSA";
			return _Result;
		}

		protected internal static string GetImplementationDescription(TElBuiltInPublicKeyCrypto.MetaClass _Self)
		{
			string _Result = "Implements ECDSA signing functionality";
			return _Result;
		}

		/// <summary>
		/// Per-class factory and capability descriptor. Its overrides only route to the static
		/// methods above, so those methods define the behaviour.
		/// </summary>
		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// Created once on type initialisation and shared by every instance and static helper.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElBuiltInECDSAPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElBuiltInECDSAPublicKeyCrypto.CheckAlgorithmSupported(this, Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElBuiltInECDSAPublicKeyCrypto.CheckAlgorithmSupported(this, OID);
			}

			protected internal override string GetName()
			{
				return TElBuiltInECDSAPublicKeyCrypto.GetImplementationName(this);
			}

			protected internal override string GetDescription()
			{
				return TElBuiltInECDSAPublicKeyCrypto.GetImplementationDescription(this);
			}

			/// <summary>
			/// Each factory method goes through the matching constructor, so an unsupported OID or
			/// code throws here as well.
			/// </summary>
			public override object CreateInstance(byte[] OID)
			{
				return new TElBuiltInECDSAPublicKeyCrypto(OID);
			}

			public override object CreateInstance(int Alg)
			{
				return new TElBuiltInECDSAPublicKeyCrypto(Alg);
			}

			public override object CreateInstance()
			{
				return new TElBuiltInECDSAPublicKeyCrypto();
			}
		}

	}
}
