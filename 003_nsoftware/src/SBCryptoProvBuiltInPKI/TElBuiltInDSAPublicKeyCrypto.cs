/*
 * Provides DSA signing and signature verification as a built-in public-key crypto engine; it
 * supports no encryption. SignInit and VerifyInit check the key, clear FSpool and, unless
 * FInputIsHash is set, create FHashFunction. The Update methods then either hash the input or
 * append it raw to FSpool. SignFinal and VerifyFinal turn that state into a digest and call SBDSA
 * (or the async calculator) with the key's P, Q, G and X or Y values. The nested MetaClass
 * singleton answers algorithm-support questions and creates instances, and the constructors and
 * static helpers route through it.
 */
using System;
using System.Runtime;

using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBConstants;
using SBMath;
using SBDSA;
using SBUtils;
using SBBufferUtils;
using SBPKIAsync;
using SBCryptoProv;
using SBStrUtils;

namespace SBCryptoProvBuiltInPKI
{
	public class TElBuiltInDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		private const int SB_ALGORITHM_UNKNOWN = 32767;
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_PKI_DSA = 29698;
		private const int SB_CERT_ALGORITHM_ID_DSA = 4;
		private const int SB_CERT_ALGORITHM_ID_DSA_SHA1 = 5;
		private const int SB_ERROR_BICP_INVALID_KEY_MATERIAL_FORMAT = 88070;
		private const int SB_ERROR_BUFFER_TOO_SMALL = 88080;
		private const int SB_ERROR_BICP_UNSUPPORTED_ALGORITHM = 88081;
		private const int SB_ERROR_OK = 0;
		/// <summary>
		/// VerifyFinal returns SB_ERROR_OK when the signature matches and
		/// SB_ERROR_DSA_INVALID_SIGNATURE for every kind of mismatch or malformed signature, rather
		/// than throwing.
		/// </summary>
		private const int SB_ERROR_DSA_INVALID_SIGNATURE = 1;

		/// <summary>
		/// Set in the constructors; if it ends up as an empty array the constructor throws, so a
		/// built object holds either a supported DSA OID or the OID passed to it.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Collects raw input when FInputIsHash is true, so the caller's bytes become the digest
		/// itself; both Init methods reset it to length zero.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Created by SignInit or VerifyInit only when the input is not already a hash, and freed
		/// and set to null by the matching Final method or by Destroy.
		/// </summary>
		protected internal TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Holds a private copy of the encoded signature given to VerifyInit, so the caller's
		/// buffer may change before VerifyFinal decodes it.
		/// </summary>
		protected internal byte[] FSignature;
		/// <summary>
		/// Reads the hash OID stored as a key property, with an empty array as the default, and
		/// maps it to an algorithm id. Any OID that maps to SB_ALGORITHM_UNKNOWN falls back to
		/// SHA-1. With no key material the result is SB_ALGORITHM_UNKNOWN.
		/// </summary>
		protected internal int GetUsedHashFunction()
		{
			byte[] HashOID;
			
			int result;
			if (FKeyMaterial != null) {
				HashOID = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray());
				result = SBConstants.__Global.GetHashAlgorithmByOID(HashOID);
				if (result == SB_ALGORITHM_UNKNOWN) {
					result = SB_ALGORITHM_DGST_SHA1;
				}
			}
			else
				result = SB_ALGORITHM_UNKNOWN;
			return result;
		}
		/// <summary>
		/// DSA here only signs and verifies, so encryption support is reported as false.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool result = false;
			return result;
		}
		protected internal override bool GetSupportsSigning()
		{
			bool result = true;
			return result;
		}
		/// <summary>
		/// Null is accepted and clears the key. Any non-null key must report the DSA algorithm,
		/// otherwise nothing is stored and the call throws.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if ((Material != null) && (Material.Algorithm != SB_ALGORITHM_PKI_DSA))
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_INVALID_KEY_MATERIAL_FORMAT, "Bad key material");
			FKeyMaterial = Material;
		}
		/// <summary>
		/// The static query methods that follow delegate to the same checks the MetaClass singleton
		/// uses, so the class-level and metaclass answers agree.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return CheckAlgorithmSupported(TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance, Alg);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return CheckAlgorithmSupported(TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance, OID);
		}
		
		protected internal static string GetName()
		{
			return GetAlgorithmName(TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance);
		}
		
		protected internal static string GetDescription()
		{
			return GetImplementationDescription(TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance);
		}
		
		/// <summary>
		/// Passes data through to the base unchanged; SignFinal emits the encoded signature through
		/// this method before copying it back from FOutput.
		/// </summary>
		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Clearing FInputIsHash means the next operation hashes its input itself unless the caller
		/// sets the flag again after Reset.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			FInputIsHash = false;
		}
		
		/// <summary>
		/// The OID is stored before the check, so the exception text shows the rejected OID in
		/// dotted form.
		/// </summary>
		public  TElBuiltInDSAPublicKeyCrypto(byte[] OID) : base()
		{
			FOID = OID;
			if (!((TElBuiltInDSAPublicKeyCrypto.MetaClass)this.GetMetaClass()).IsAlgorithmSupported(OID))
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
		}
		
		/// <summary>
		/// Only the two certificate DSA ids pass CheckAlgorithmSupported. The public-key OID table
		/// is tried first, and if it yields nothing the signature-algorithm table is tried. An
		/// unsupported id, or one that both tables leave empty, throws.
		/// </summary>
		public  TElBuiltInDSAPublicKeyCrypto(int Alg) : base()
		{
			FOID = SBUtils.__Global.EmptyArray();
			if (((TElBuiltInDSAPublicKeyCrypto.MetaClass)this.GetMetaClass()).IsAlgorithmSupported(Alg)) {
				FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
				if ((FOID == null) || (FOID.Length == 0))
					FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
			}
			if (SBBufferUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", Alg);
		}
		
		/// <summary>
		/// Defaults to the plain DSA OID, which CheckAlgorithmSupported accepts.
		/// </summary>
		public  TElBuiltInDSAPublicKeyCrypto() : this((byte[])SBConstants.__Global.SB_OID_DSA)
		{
			// No-op.
		}
		
		/// <summary>
		/// Releases the three buffers and frees a hash function left over from an unfinished
		/// operation before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null) {
				object tmpObject = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				FHashFunction = (TElBuiltInHashFunction)tmpObject;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// SigSize is the room available at Sig[SigIndex] on input and the encoded length on
		/// output. Bytes are copied only if they fit, so a call with SigSize 0 copies nothing and
		/// reports the length SBDSA produced. The caller can then size Sig and call again.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			byte[] RCopy = null;
			byte[] SCopy = null;
			byte[] LResultSignature = null;
			try {
				RCopy = SBBufferUtils.__Global.CloneArray(R, RIndex, RSize);
				SCopy = SBBufferUtils.__Global.CloneArray(S, SIndex, SSize);
				SBUtils.__Global.SetLength(ref LResultSignature, SigSize);
				int LResultSigSize = SigSize;
				SBDSA.__Global.EncodeSignature(RCopy, SCopy, ref LResultSignature, ref LResultSigSize);
				if (LResultSigSize <= SigSize)
					SBBufferUtils.__Global.SBMove(LResultSignature, 0, Sig, SigIndex, LResultSigSize);
				SigSize = LResultSigSize;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref RCopy);
				SBUtils.__Global.ReleaseArray(ref SCopy);
				SBUtils.__Global.ReleaseArray(ref LResultSignature);
			}
		}
		
		/// <summary>
		/// Uses the same two-size rule as EncodeSignature. RSize and SSize give the room available
		/// on input, and both parts are copied only when each fits. Either way the decoded sizes
		/// are written back.
		/// </summary>
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			byte[] LR = null;
			byte[] LS = null;
			byte[] LSigCopy = null;
			try {
				LSigCopy = SBBufferUtils.__Global.CloneArray(Sig, SigIndex, SigSize);
				SBUtils.__Global.SetLength(ref LR, RSize);
				SBUtils.__Global.SetLength(ref LS, SSize);
				int LResultRSize = RSize;
				int LResultSSize = SSize;
				SBDSA.__Global.DecodeSignature(LSigCopy, ref LR, ref LResultRSize, ref LS, ref LResultSSize);
				
				if ((LResultRSize <= RSize) && (LResultSSize <= SSize)) {
					SBBufferUtils.__Global.SBMove(LR, 0, R, RIndex, LResultRSize);
					SBBufferUtils.__Global.SBMove(LS, 0, S, SIndex, LResultSSize);
				}
				
				RSize = LResultRSize;
				SSize = LResultSSize;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref LR);
				SBUtils.__Global.ReleaseArray(ref LS);
				SBUtils.__Global.ReleaseArray(ref LSigCopy);
			}
		}
		
		/// <summary>
		/// Signing needs a secret key; Detached is not consulted. The hash is created with the
		/// key's hash algorithm and the provider's hardware policy.
		/// </summary>
		public override void SignInit(bool Detached)
		{
			if (!FKeyMaterial.IsSecret) {
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_INVALID_KEY_MATERIAL_FORMAT, "Bad key material");
			}
			
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
				FHashFunction = new TElBuiltInHashFunction(this.GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
		}
		
		/// <summary>
		/// Call only after SignInit. Without FInputIsHash, FHashFunction must exist or this call
		/// fails.
		/// </summary>
		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash) {
				int oldSize = (FSpool != null) ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, oldSize + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, oldSize, Size);
			}
			else {
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// The signature is computed only once, guarded by FFinished. Later calls skip straight to
		/// copying FOutput, so a caller can first pass a null Buffer to learn the size and then
		/// call again with a buffer.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] HashA = null;
			byte[] RA = null;
			byte[] SA = null;
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] X = null;
			byte[] LOutput = null;
			
			try {
				if (!FFinished) {
					TLInt lX;
					TLInt lR;
					TLInt lS;
					object tmpObject;
					// In hash-input mode the spooled bytes are used as the digest without further
					// hashing; otherwise the hash is finished and freed here.
					if (FInputIsHash) {
						SBUtils.__Global.SetLength(ref HashA, (FSpool != null) ? FSpool.Length : 0);
						SBBufferUtils.__Global.SBMove(FSpool, 0, HashA, 0, (HashA != null) ? HashA.Length : 0);
					} else {
						HashA = FHashFunction.Finish();
						tmpObject = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						FHashFunction = (TElBuiltInHashFunction)tmpObject;
					}
					// Without an async computation token, signing is done synchronously from the
					// key's P, Q, G and X.
					if (!(FKeyMaterial is TElBuiltInDSACryptoKey) || ((FKeyMaterial as TElBuiltInDSACryptoKey).FToken == null)) {
						int rPartSize = 0,
							sPartSize = 0;
						P = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
						Q = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
						G = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
						X = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);

						// This first call passes empty R and S buffers so that SignEx reports the
						// sizes it needs in rPartSize and sPartSize; its return value is ignored.
						SBDSA.__Global.SignEx(HashA, HashA != null ? HashA.Length : 0, P, P != null ? P.Length : 0, Q, Q != null ? Q.Length : 0, G, G != null ? G.Length : 0, X, X != null ? X.Length : 0, ref RA, ref rPartSize, ref SA, ref sPartSize);
						SBUtils.__Global.SetLength(ref RA, rPartSize);
						SBUtils.__Global.SetLength(ref SA, sPartSize);
						
						// The second call fills the buffers sized above, and only its result
						// decides whether signing failed.
						if (!SBDSA.__Global.SignEx(HashA, HashA != null ? HashA.Length : 0, P, P != null ? P.Length : 0, Q, Q != null ? Q.Length : 0, G, G != null ? G.Length : 0, X, X != null ? X.Length : 0, ref RA, ref rPartSize, ref SA, ref sPartSize))
							throw new EElBuiltInCryptoProviderError("Signing failed");
					}
					else {
						// With a token, the async calculator finishes a signature that was started
						// earlier; only X and the digest are supplied here.
						try {
							SBMath.__Global.LCreate(out lX);
							SBMath.__Global.LCreate(out lR);
							SBMath.__Global.LCreate(out lS);
							try {
								X = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
								SBMath.__Global.PointerToLInt(ref lX, X, 0, (X != null) ? X.Length : 0);
								
								SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndDSASigning((FKeyMaterial as TElBuiltInDSACryptoKey).FToken, lX, HashA, 0, (HashA != null) ? HashA.Length : 0, lR, lS);
								
								// Buffer sizes are four bytes per element counted by Length, which
								// LIntToPointer may then reduce to the bytes actually written.
								int rPartSize = lR.Length * 4;
								int sPartSize = lS.Length * 4;
								SBUtils.__Global.SetLength(ref RA, rPartSize);
								SBUtils.__Global.SetLength(ref SA, sPartSize);
								SBMath.__Global.LIntToPointer(lR, ref RA, 0, ref rPartSize);
								SBMath.__Global.LIntToPointer(lS, ref SA, 0, ref sPartSize);
							}
							finally {
								SBMath.__Global.LDestroy(ref lX);
								SBMath.__Global.LDestroy(ref lR);
								SBMath.__Global.LDestroy(ref lS);
							}
						}
						finally {
							// The token is freed in a finally block, so when FReleaseToken is set
							// it is released even if EndDSASigning throws.
							if ((FKeyMaterial as TElBuiltInDSACryptoKey).FReleaseToken) {
								tmpObject = (FKeyMaterial as TElBuiltInDSACryptoKey).FToken;
								SBUtils.__Global.FreeAndNil(ref tmpObject);
								(FKeyMaterial as TElBuiltInDSACryptoKey).FToken = (TElPublicKeyComputationToken)tmpObject;
							}
						}
					}
					
					// The same size-then-fill pattern as SignEx is used. The first call reports
					// the encoded length, and the second writes the signature into LOutput.
					int lSigSize = 0;
					SBDSA.__Global.EncodeSignature(RA, SA, ref LOutput, ref lSigSize);
					SBUtils.__Global.SetLength(ref LOutput, lSigSize);
					if (!SBDSA.__Global.EncodeSignature(RA, SA, ref LOutput, ref lSigSize))
						throw new EElBuiltInCryptoProviderError("Signing failed");
					WriteToOutput(LOutput, 0, lSigSize);
					FFinished = true;
				}
				// For buffer output, a null Buffer only returns the size. Otherwise Size must be
				// at least the output length: with 46 bytes of output, Size 64 copies and becomes
				// 46, while Size 40 throws Buffer too small.
				if (!FOutputIsStream) {
					if (Buffer == null) {
						Size = (FOutput != null) ? FOutput.Length : 0;
					}
					else {
						if (Size >= ((FOutput != null) ? FOutput.Length : 0)) {
							Size = (FOutput != null) ? FOutput.Length : 0;
							SBBufferUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else {
							throw new EElBuiltInCryptoProviderError(SB_ERROR_BUFFER_TOO_SMALL, "Buffer too small");
						}
					}
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref HashA);
				SBUtils.__Global.ReleaseArray(ref RA);
				SBUtils.__Global.ReleaseArray(ref SA);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Q);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref X);
				SBUtils.__Global.ReleaseArray(ref LOutput);
				
			}
		}
		
		/// <summary>
		/// Verification needs public key material; Detached is not consulted. The signature bytes
		/// are copied through a temporary array into FSignature, and that temporary is released in
		/// the finally block.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] Sig = null;
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_INVALID_KEY_MATERIAL_FORMAT, "Bad key material");
			try {
				SBUtils.__Global.SetLength(ref FSpool, 0);
				SBUtils.__Global.SetLength(ref Sig, SigSize);
				SBBufferUtils.__Global.SBMove(Signature, Index, Sig, 0, SigSize);
				int LParsedSigSize = SigSize;
				SBUtils.__Global.SetLength(ref FSignature, LParsedSigSize);
				SBBufferUtils.__Global.SBMove(Sig, 0, FSignature, 0, LParsedSigSize);
				if (!FInputIsHash)
					FHashFunction = new TElBuiltInHashFunction(this.GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref Sig);
			}
		}
		
		/// <summary>
		/// Mirrors SignUpdate: the input is either appended raw to FSpool or fed to the hash
		/// created by VerifyInit.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash) {
				int oldSize = (FSpool != null) ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, oldSize + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, oldSize, Size);
			}
			else {
				FHashFunction.Update(Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// The key is checked for public material again because it may have been replaced since
		/// VerifyInit. The digest comes from the hash or the spool, and the spool is emptied
		/// afterwards.
		/// </summary>
		public override int VerifyFinal()
		{
			int result;
			byte[] R = null;
			byte[] S = null;
			byte[] HashA = null;
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] Y = null;
			
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError(SB_ERROR_BICP_INVALID_KEY_MATERIAL_FORMAT, "Bad key material");
			try {
				int RSize = 0;
				int SSize = 0;
				if (!FInputIsHash) {
					HashA = FHashFunction.Finish();
					object tmpObject = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					FHashFunction = (TElBuiltInHashFunction)tmpObject;
				} else {
					SBUtils.__Global.SetLength(ref HashA, (FSpool != null) ? FSpool.Length : 0);
					SBBufferUtils.__Global.SBMove(FSpool, 0, HashA, 0, (FSpool != null) ? FSpool.Length : 0);
					SBUtils.__Global.SetLength(ref FSpool, 0);
				}
				
				// An empty stored signature is reported as invalid without any decoding.
				if ((FSignature != null ? FSignature.Length : 0) <= 0) {
					result = SB_ERROR_DSA_INVALID_SIGNATURE;
				}
				else {
					RSize = 0;
					SSize = 0;
					// The first decode with empty buffers only reports the sizes of R and S. Zero
					// sizes mean the encoding could not be parsed and are reported as invalid.
					SBDSA.__Global.DecodeSignature(FSignature, ref R, ref RSize, ref S, ref SSize);
					
					if ((RSize <= 0) || (SSize <= 0)) {
						result = SB_ERROR_DSA_INVALID_SIGNATURE;
					}
					else {
						SBUtils.__Global.SetLength(ref R, RSize);
						SBUtils.__Global.SetLength(ref S, SSize);
						// The second decode fills the sized buffers. R and S are then trimmed to
						// the lengths it actually wrote before being passed to ValidateSignature.
						if (!SBDSA.__Global.DecodeSignature(FSignature, ref R, ref RSize, ref S, ref SSize)) {
							result = SB_ERROR_DSA_INVALID_SIGNATURE;
						}
						else {
							SBUtils.__Global.SetLength(ref R, RSize);
							SBUtils.__Global.SetLength(ref S, SSize);
							
							P = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
							Q = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
							G = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
							Y = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
							// The check is made against the key's public values P, Q, G and Y,
							// with the digest computed above.
							if (SBDSA.__Global.ValidateSignature(HashA, P, Q, G, Y, R, S))
								result = SB_ERROR_OK;
							else
								result = SB_ERROR_DSA_INVALID_SIGNATURE;
						}
					}
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
				SBUtils.__Global.ReleaseArray(ref HashA);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Q);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref Y);
			}
			return result;
		}
		
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance;
		}
		/// <summary>
		/// Accepts only the two certificate DSA ids, plain DSA and DSA with SHA-1; every other id
		/// is unsupported.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _ClassType, int Alg)
		{
			bool result;
			switch (Alg) {
				case SB_CERT_ALGORITHM_ID_DSA :
				case SB_CERT_ALGORITHM_ID_DSA_SHA1 :{
			result = true;
			break;}
			default :{
			result = false;
			break;}
			}
			return result;
		}

		/// <summary>
		/// OIDs are compared by content, so any array holding the DSA or DSA-SHA1 OID bytes is
		/// accepted.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _ClassType, byte[] OID)
		{
			bool result = SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA) || SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_DSA_SHA1);
			return result;
		}

		protected internal static string GetAlgorithmName(TElBuiltInPublicKeyCrypto.MetaClass _ClassType)
		{
			string result = "DSA";
			return result;
		}

		protected internal static string GetImplementationDescription(TElBuiltInPublicKeyCrypto.MetaClass _ClassType)
		{
			string result = "Implements DSA signing functionality";
			return result;
		}
		/// <summary>
		/// A singleton that stands for this class. It answers algorithm-support, name and
		/// description queries through the static helpers above, and its CreateInstance overloads
		/// call the matching constructors.
		/// </summary>
		new
		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			
			public static readonly TElBuiltInDSAPublicKeyCrypto.MetaClass Instance = new TElBuiltInDSAPublicKeyCrypto.MetaClass();
			protected internal MetaClass()
			{
				// No-op.
			}
			
			static
			 MetaClass()
			{
				// No-op.
			}
			public override Type ActualType()
			{
				return typeof(TElBuiltInDSAPublicKeyCrypto);
			}
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElBuiltInDSAPublicKeyCrypto.CheckAlgorithmSupported(this, Alg);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElBuiltInDSAPublicKeyCrypto.CheckAlgorithmSupported(this, OID);
			}
			
			protected internal override string GetName()
			{
				return TElBuiltInDSAPublicKeyCrypto.GetAlgorithmName(this);
			}
			
			protected internal override string GetDescription()
			{
				return TElBuiltInDSAPublicKeyCrypto.GetImplementationDescription(this);
			}
			
			/// <summary>
			/// Unsupported OIDs make the constructor throw, so CreateInstance throws too.
			/// </summary>
			public override object CreateInstance(byte[] OID)
			{
				return new TElBuiltInDSAPublicKeyCrypto(OID);
			}
			
			/// <summary>
			/// Ids other than the two certificate DSA ids throw here through the constructor.
			/// </summary>
			public override object CreateInstance(int Alg)
			{
				return new TElBuiltInDSAPublicKeyCrypto(Alg);
			}
			
			/// <summary>
			/// Builds an engine bound to the plain DSA OID.
			/// </summary>
			public override object CreateInstance()
			{
				return new TElBuiltInDSAPublicKeyCrypto();
			}
		}
		
	}
	
}
