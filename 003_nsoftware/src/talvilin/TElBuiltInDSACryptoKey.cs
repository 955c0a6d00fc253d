/*
 * Holds one DSA key as separate byte arrays: the domain values P, Q and G, the public value Y, the
 * private value X, and an encoded private-key blob. It also keeps flags saying which parts are
 * present. Key material arrives by generation, by import of an ASN.1 public key or a private blob,
 * or by setting properties one at a time. Each of these paths clears the cached validity answer,
 * which GetIsValid computes once and then reuses. PrepareForSigning hands P, Q and G to the global
 * async calculator and keeps the returned token until CancelPreparation, Reset or Destroy frees
 * it.
 */
using System;
namespace talvilin {
	/// <summary>
	/// Sealed key class whose instances are created through KeyMetaClass or Clone. Public and
	/// secret state are flags kept beside the arrays, not derived from them, except in SetKeyProp.
	/// </summary>
	sealed internal class TElBuiltInDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey {
		internal bool isPublic;
		internal bool isSecret;
		/// <summary>
		/// Encoded private key, either built by EncodePrivateKey during generation or copied from
		/// ImportSecret input. ExportSecret returns these bytes unchanged.
		/// </summary>
		internal byte[] secretBlob;
		internal byte[] dsaP;
		internal byte[] dsaQ;
		internal byte[] dsaG;
		internal byte[] dsaY;
		internal byte[] dsaX;
		/// <summary>
		/// Passed through to IsValidKey and changed only through SetKeyProp.
		/// </summary>
		internal bool strictValidation;
		/// <summary>
		/// Hash algorithm id taken from an OID in SetKeyProp; Generate uses it to choose the Q size
		/// when no explicit size is given.
		/// </summary>
		internal int hashAlgorithm;
		/// <summary>
		/// Token for a pending async signing computation; PrepareForSigning refuses to run while it
		/// is non-null.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken signingToken;
		/// <summary>
		/// Records the inverse of the multiUse argument given to PrepareForSigning.
		/// </summary>
		internal bool singleUse;
		/// <summary>
		/// GetIsValid stores its answer in validityResult and sets this flag; any change to the key
		/// material must clear both again.
		/// </summary>
		internal bool validityCached;
		internal bool validityResult;
		/// <summary>
		/// Runs each part through __Global.A. X is passed only when it holds bytes, so a
		/// public-only key keeps its empty X. ImportSecret calls this after decoding.
		/// </summary>
		internal void TrimParameters() {
			dsaP = SBCryptoProvBuiltInPKI.__Global.A(dsaP);
			dsaQ = SBCryptoProvBuiltInPKI.__Global.A(dsaQ);
			dsaG = SBCryptoProvBuiltInPKI.__Global.A(dsaG);
			dsaY = SBCryptoProvBuiltInPKI.__Global.A(dsaY);
			if ((dsaX != null ? ((System.Array) dsaX).Length : 0) > 0) dsaX = SBCryptoProvBuiltInPKI.__Global.A(dsaX);
		}
		/// <summary>
		/// Fills P, Q, G, Y, X and secretBlob with a fresh key pair. Both the generator and the
		/// encoder are called twice: the first call reports lengths, the arrays are sized from
		/// them, and the second call fills them.
		/// </summary>
		internal void GenerateKeyPair(int bits, int qBits) {
			// Limit check against the provider's MaxPublicKeySize; a limit of 0 or less, or no
			// provider, means no limit.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			// Flags and cache are cleared before work starts, so a failure below leaves the key
			// marked neither public nor secret.
			isPublic = false;
			isSecret = false;
			validityCached = false;
			validityResult = false;
			// The platform generator is used with a built-in provider that has
			// UsePlatformKeyGeneration set. If external generation is supported it is used; if it
			// is not supported and RollbackToBuiltInKeyGeneration is off, it is still chosen. Only
			// an unsupported platform with rollback allowed falls back to GenerateEx.
			bool usePlatform = (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBDSA.__Global.ExternalGenerationSupported() || !((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			int pLen = 0;
			int qLen = 0;
			int gLen = 0;
			int yLen = 0;
			int xLen = 0;
			int blobLen = 0;
			// First pass: its boolean result is ignored and only the lengths written back are
			// used.
			if (usePlatform) SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen, null, null); else SBDSA.__Global.GenerateEx(bits, qBits, ref dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen, null, null);
			SBUtils.__Global.SetLength(ref dsaP, pLen);
			SBUtils.__Global.SetLength(ref dsaQ, qLen);
			SBUtils.__Global.SetLength(ref dsaG, gLen);
			SBUtils.__Global.SetLength(ref dsaY, yLen);
			SBUtils.__Global.SetLength(ref dsaX, xLen);
			bool generated;
			// Second pass into arrays of the reported size; only this call's result decides
			// success.
			if (usePlatform) generated = SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen, null, null); else generated = SBDSA.__Global.GenerateEx(bits, qBits, ref dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen, null, null);
			if (!generated) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			// The same two-pass pattern encodes the private key: the first call sets blobLen, then
			// the blob is sized and filled.
			SBDSA.__Global.EncodePrivateKey(dsaP, dsaQ, dsaG, dsaY, dsaX, ref secretBlob, ref blobLen);
			SBUtils.__Global.SetLength(ref secretBlob, blobLen);
			SBDSA.__Global.EncodePrivateKey(dsaP, dsaQ, dsaG, dsaY, dsaX, ref secretBlob, ref blobLen);
			// The arrays are cut to the lengths reported by the second passes, so no spare bytes
			// from the first sizing remain.
			SBUtils.__Global.SetLength(ref dsaP, pLen);
			SBUtils.__Global.SetLength(ref dsaQ, qLen);
			SBUtils.__Global.SetLength(ref dsaG, gLen);
			SBUtils.__Global.SetLength(ref dsaY, yLen);
			SBUtils.__Global.SetLength(ref dsaX, xLen);
			SBUtils.__Global.SetLength(ref secretBlob, blobLen);
			// Both flags are set only after generation and encoding have both returned.
			isSecret = true;
			isPublic = true;
		}
		/// <summary>
		/// Chooses the Q size and delegates to GenerateKeyPair. The order is an explicit
		/// SB_KEYPROP_DSA_QBITS parameter, then the size of the chosen hash, then a table keyed on
		/// the P size.
		/// </summary>
		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null) {
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			int qBits = 0;
			if (parameters != null) {
				// Only the first parameter whose OID matches QBITS is read, because the loop
				// breaks on it.
				for (int i = 0, last = parameters.Count - 1; i <= last; i++) {
					if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(i), SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS)) {
						qBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[i], 0);
						break;
					}
				}
			}
			int hashBits = 0;
			// Maps the stored hash id to its digest size in bits; any other id leaves 0.
			if (hashAlgorithm == 28929) hashBits = 160; else if (hashAlgorithm == 28935) hashBits = 224; else if (hashAlgorithm == 28932) hashBits = 256; else if (hashAlgorithm == 28933) hashBits = 384; else if (hashAlgorithm == 28934) hashBits = 512;
			if (qBits == 0) qBits = hashBits;
			// Fallback table: P up to 1024 bits gives 160, up to 2048 or 3072 gives 256, up to
			// 8192 gives 384, and larger gives 512. For example, bits 4096 with no hash and no
			// parameter gives qBits 384.
			if (qBits == 0) if (bits <= 1024) qBits = 160; else if (bits <= 2048) qBits = 256; else if (bits <= 3072) qBits = 256; else if (bits <= 8192) qBits = 384; else qBits = 512;
			this.GenerateKeyPair(bits, qBits);
		}
		protected internal override bool GetIsPublic() {
			return isPublic;
		}
		protected internal override bool GetIsSecret() {
			return isSecret;
		}
		protected internal override bool GetIsExportable() {
			return true;
		}
		protected internal override bool GetIsPersistent() {
			return false;
		}
		/// <summary>
		/// Runs the full check once and answers from the cache until a change to the key clears
		/// validityCached.
		/// </summary>
		protected internal override bool GetIsValid() {
			bool result;
			if (validityCached) result = validityResult; else {
				// Keys with a secret part are checked with the flag true, public-only keys with
				// false; dsaX is passed in both cases.
				if (isSecret) result = SBDSA.__Global.IsValidKey(dsaP, dsaQ, dsaG, dsaY, dsaX, true, strictValidation); else result = SBDSA.__Global.IsValidKey(dsaP, dsaQ, dsaG, dsaY, dsaX, false, strictValidation);
				validityResult = result;
				validityCached = true;
			}
			return result;
		}
		protected internal override int GetAlgorithm() {
			return 29698;
		}
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() {
			return null;
		}
		/// <summary>
		/// Reset puts every field into the empty state before the key is used.
		/// </summary>
		public TElBuiltInDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) {
			Reset();
		}
		/// <summary>
		/// Frees any pending signing token, then releases every key array before the base cleanup
		/// runs.
		/// </summary>
		public override void Destroy() {
			if (signingToken != null) {
				object obj = signingToken;
				SBUtils.__Global.FreeAndNil(ref obj);
				signingToken = ((SBPKIAsync.TElPublicKeyComputationToken) (obj));
			}
			SBUtils.__Global.ReleaseArray(ref secretBlob);
			SBUtils.__Global.ReleaseArray(ref dsaP);
			SBUtils.__Global.ReleaseArray(ref dsaQ);
			SBUtils.__Global.ReleaseArray(ref dsaG);
			SBUtils.__Global.ReleaseArray(ref dsaY);
			SBUtils.__Global.ReleaseArray(ref dsaX);
			base.Destroy();
		}
		/// <summary>
		/// The base reset runs first; then all arrays are emptied, options return to their defaults
		/// and any signing token is freed. singleUse is left as it was.
		/// </summary>
		public override void Reset() {
			base.Reset();
			isPublic = false;
			isSecret = false;
			SBUtils.__Global.SetLength(ref secretBlob, 0);
			SBUtils.__Global.SetLength(ref dsaP, 0);
			SBUtils.__Global.SetLength(ref dsaQ, 0);
			SBUtils.__Global.SetLength(ref dsaG, 0);
			SBUtils.__Global.SetLength(ref dsaY, 0);
			SBUtils.__Global.SetLength(ref dsaX, 0);
			strictValidation = false;
			hashAlgorithm = 0;
			validityCached = false;
			validityResult = false;
			if (signingToken != null) {
				object obj = signingToken;
				SBUtils.__Global.FreeAndNil(ref obj);
				signingToken = ((SBPKIAsync.TElPublicKeyComputationToken) (obj));
			}
		}
		/// <summary>
		/// Reads a public key in one of two layouts, chosen by the boolean SB_KEYPROP_STD_FORMAT
		/// parameter, which defaults to false. Invalid input raises error 88070.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null) {
			bool valid = false;
			int readLen = 0;
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] y = null;
			validityCached = false;
			validityResult = false;
			// The standard layout is SEQUENCE { SEQUENCE { OID, SEQUENCE { INTEGER P, INTEGER Q,
			// INTEGER G } }, BIT STRING }, and the OID must equal SB_OID_DSA.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
				SBASN1Tree.TElASN1ConstrainedTag tree = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					if (!tree.LoadFromBuffer(buffer, offset, size)) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
					if (tree.Count == 1 && tree.GetField(0).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag) tree.GetField(0)).Count == 2 && ((SBASN1Tree.TElASN1ConstrainedTag) tree.GetField(0)).GetField(0).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag) tree.GetField(0)).GetField(1).CheckType(3, false)) {
						SBASN1Tree.TElASN1ConstrainedTag seq = (SBASN1Tree.TElASN1ConstrainedTag) ((SBASN1Tree.TElASN1ConstrainedTag) tree.GetField(0)).GetField(0);
						if (seq.Count == 2 && seq.GetField(0).CheckType(6, false) && seq.GetField(1).CheckType(48, true) && SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) seq.GetField(0)).Content, SBConstants.__Global.SB_OID_DSA)) {
							seq = (SBASN1Tree.TElASN1ConstrainedTag) seq.GetField(1);
							if (seq.Count == 3 && seq.GetField(0).CheckType(2, false) && seq.GetField(1).CheckType(2, false) && seq.GetField(2).CheckType(2, false)) {
								p = ((SBASN1Tree.TElASN1SimpleTag) seq.GetField(0)).Content;
								q = ((SBASN1Tree.TElASN1SimpleTag) seq.GetField(1)).Content;
								g = ((SBASN1Tree.TElASN1SimpleTag) seq.GetField(2)).Content;
								y = ((SBASN1Tree.TElASN1SimpleTag) ((SBASN1Tree.TElASN1ConstrainedTag) tree.GetField(0)).GetField(1)).Content;
								// An empty BIT STRING leaves valid false. Otherwise its first
								// byte, the unused-bits count, is dropped, and the rest is read as
								// an encoded INTEGER to get Y.
								if ((y != null ? ((System.Array) y).Length : 0) > 0) {
									y = SBBufferUtils.__Global.CloneArray(y, 1, (y != null ? ((System.Array) y).Length : 0) - 1);
									y = SBASN1Tree.__Global.ASN1ReadSimpleValue(y, ref readLen);
									valid = true;
								}
							}
						}
					}
					// Fields are assigned only after the whole structure has matched, so a
					// rejected input leaves the previous P, Q, G and Y in place.
					if (valid) {
						dsaP = p;
						dsaQ = q;
						dsaG = g;
						dsaY = y;
						isPublic = true;
						isSecret = false;
					} else {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				} finally {
					object obj = tree;
					SBUtils.__Global.FreeAndNil(ref obj);
					tree = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			} else {
				// The short layout is a single INTEGER holding only Y. P, Q and G keep whatever
				// values they had, yet the key is marked public.
				SBASN1Tree.TElASN1ConstrainedTag tree = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					valid = false;
					if (tree.LoadFromBuffer(buffer, offset, size)) {
						if (tree.Count == 1 && tree.GetField(0).CheckType(2, false)) {
							dsaY = ((SBASN1Tree.TElASN1SimpleTag) tree.GetField(0)).Content;
							isPublic = true;
							isSecret = false;
							valid = true;
						}
					}
					if (!valid) {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				} finally {
					object obj = tree;
					SBUtils.__Global.FreeAndNil(ref obj);
					tree = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
				}
			}
		}
		/// <summary>
		/// Copies the input slice and decodes it twice: once for the part lengths, then into arrays
		/// of those lengths. On success the copy is kept as secretBlob.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null) {
			byte[] blob = null;
			try {
				validityCached = false;
				validityResult = false;
				int pLen = 0;
				int qLen = 0;
				int gLen = 0;
				int yLen = 0;
				int xLen = 0;
				blob = SBBufferUtils.__Global.CloneArray(buffer, offset, size);
				SBDSA.__Global.DecodePrivateKey(blob, dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen);
				// Any part with length 0 after the first decode rejects the blob as an invalid
				// secret key.
				if (!(pLen > 0 && qLen > 0 && gLen > 0 && yLen > 0 && xLen > 0)) throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
				SBUtils.__Global.SetLength(ref dsaP, pLen);
				SBUtils.__Global.SetLength(ref dsaQ, qLen);
				SBUtils.__Global.SetLength(ref dsaG, gLen);
				SBUtils.__Global.SetLength(ref dsaY, yLen);
				SBUtils.__Global.SetLength(ref dsaX, xLen);
				if (SBDSA.__Global.DecodePrivateKey(blob, dsaP, ref pLen, ref dsaQ, ref qLen, ref dsaG, ref gLen, ref dsaY, ref yLen, ref dsaX, ref xLen)) {
					isPublic = true;
					isSecret = true;
					// secretBlob becomes an exact copy of the size input bytes, so ExportSecret
					// later returns the same encoding.
					SBUtils.__Global.SetLength(ref secretBlob, size);
					SBBufferUtils.__Global.SBMove(blob, 0, secretBlob, 0, (secretBlob != null ? ((System.Array) secretBlob).Length : 0));
					this.TrimParameters();
				} else throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
			} finally {
				// The temporary copy is released whether decoding succeeded or threw.
				SBUtils.__Global.ReleaseArray(ref blob);
			}
		}
		/// <summary>
		/// Follows the usual size rule. Size 0 asks only for the needed length. A size at least as
		/// large as needed writes the encoding at offset and sets size to the bytes written. Any
		/// other size raises "Buffer too small".
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
			byte[] encoded = null;
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
				// An upper estimate: the four part lengths plus 80 bytes for tags and lengths. For
				// example, P 128, Q 20, G 128 and Y 128 bytes give 484, so a request with size 0
				// reports 484 rather than the exact length.
				int needed = ((dsaP != null ? ((System.Array) dsaP).Length : 0) + (dsaQ != null ? ((System.Array) dsaQ).Length : 0) + (dsaG != null ? ((System.Array) dsaG).Length : 0) + (dsaY != null ? ((System.Array) dsaY).Length : 0)) + 80;
				if (needed <= size) {
					SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try {
						root.TagId = 48;
						SBASN1Tree.TElASN1ConstrainedTag algId = (SBASN1Tree.TElASN1ConstrainedTag) root.GetField(root.AddField(true));
						algId.TagId = 48;
						SBASN1Tree.TElASN1SimpleTag tag = (SBASN1Tree.TElASN1SimpleTag) algId.GetField(algId.AddField(false));
						tag.TagId = 6;
						tag.Content = (byte[]) SBConstants.__Global.SB_OID_DSA;
						SBASN1Tree.TElASN1ConstrainedTag domain = (SBASN1Tree.TElASN1ConstrainedTag) algId.GetField(algId.AddField(true));
						domain.TagId = 48;
						tag = (SBASN1Tree.TElASN1SimpleTag) domain.GetField(domain.AddField(false));
						tag.TagId = 2;
						tag.Content = SBBufferUtils.__Global.CloneArray(dsaP);
						tag = (SBASN1Tree.TElASN1SimpleTag) domain.GetField(domain.AddField(false));
						tag.TagId = 2;
						tag.Content = SBBufferUtils.__Global.CloneArray(dsaQ);
						tag = (SBASN1Tree.TElASN1SimpleTag) domain.GetField(domain.AddField(false));
						tag.TagId = 2;
						tag.Content = SBBufferUtils.__Global.CloneArray(dsaG);
						tag = (SBASN1Tree.TElASN1SimpleTag) root.GetField(root.AddField(false));
						tag.TagId = 3;
						// BIT STRING content is a zero byte, meaning no unused bits, followed by Y
						// encoded as an INTEGER.
						tag.Content = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromByte(0), SBBufferUtils.__Global.CloneArray(SBASN1Tree.__Global.FormatAttributeValue(2, dsaY)));
						// The scratch buffer takes the caller's size; SaveToBuffer then lowers
						// size to the bytes actually written, and only that many are copied out.
						SBUtils.__Global.SetLength(ref encoded, size);
						root.SaveToBuffer(ref encoded, ref size);
						SBBufferUtils.__Global.SBMove(encoded, 0, buffer, offset, size);
					} finally {
						object obj = root;
						SBUtils.__Global.FreeAndNil(ref obj);
						root = ((SBASN1Tree.TElASN1ConstrainedTag) (obj));
					}
				} else if (size == 0) {
					size = needed;
				} else {
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			} else {
				// Short layout: Y alone as one INTEGER, matching what the short branch of
				// ImportPublic reads.
				SBASN1Tree.TElASN1SimpleTag intTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
				try {
					intTag.TagId = 2;
					intTag.Content = dsaY;
					int needed = 0;
					// Saving with a length of 0 is used only to learn the exact encoded length.
					intTag.SaveToBuffer(ref encoded, ref needed);
					if (needed <= size) {
						SBUtils.__Global.SetLength(ref encoded, needed);
						intTag.SaveToBuffer(ref encoded, ref size);
						SBBufferUtils.__Global.SBMove(encoded, 0, buffer, offset, size);
					} else if (size == 0) {
						size = needed;
					} else {
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				} finally {
					object obj = intTag;
					SBUtils.__Global.FreeAndNil(ref obj);
					intTag = ((SBASN1Tree.TElASN1SimpleTag) (obj));
					SBUtils.__Global.ReleaseArray(ref encoded);
				}
			}
		}
		/// <summary>
		/// Same size rule as ExportPublic, applied to secretBlob. A key without a secret has an
		/// empty blob, so a non-zero size copies nothing and is set to 0.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
			if (size == 0) {
				size = (secretBlob != null ? ((System.Array) secretBlob).Length : 0);
			} else if (size < (secretBlob != null ? ((System.Array) secretBlob).Length : 0)) {
				throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
			} else {
				size = (secretBlob != null ? ((System.Array) secretBlob).Length : 0);
				SBBufferUtils.__Global.SBMove(secretBlob, 0, buffer, offset, size);
			}
		}
		/// <summary>
		/// Each array is copied with CloneArray, along with the flags, options and cached validity.
		/// The new key comes from the constructor's Reset, so it has no signing token and is not
		/// prepared.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null) {
			TElBuiltInDSACryptoKey copy = new TElBuiltInDSACryptoKey(FCryptoProvider);
			copy.secretBlob = SBBufferUtils.__Global.CloneArray(secretBlob);
			copy.dsaP = SBBufferUtils.__Global.CloneArray(dsaP);
			copy.dsaQ = SBBufferUtils.__Global.CloneArray(dsaQ);
			copy.dsaG = SBBufferUtils.__Global.CloneArray(dsaG);
			copy.dsaY = SBBufferUtils.__Global.CloneArray(dsaY);
			copy.dsaX = SBBufferUtils.__Global.CloneArray(dsaX);
			copy.isPublic = isPublic;
			copy.isSecret = isSecret;
			copy.hashAlgorithm = hashAlgorithm;
			copy.strictValidation = strictValidation;
			copy.validityCached = validityCached;
			copy.validityResult = validityResult;
			return copy;
		}
		/// <summary>
		/// A full clone with its secret then cleared, leaving P, Q, G and Y.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null) {
			SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
			TElBuiltInDSACryptoKey copy = result as TElBuiltInDSACryptoKey;
			copy.ClearSecret();
			return result;
		}
		/// <summary>
		/// Clears the whole key, the secret included, since a secret without P, Q and G would be
		/// unusable here.
		/// </summary>
		public override void ClearPublic() {
			Reset();
		}
		public override void ClearSecret() {
			// Clearing the secret clears X and secretBlob and leaves P, Q, G and Y in place.
			dsaX = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref secretBlob, 0);
			isSecret = false;
			// The cached validity depended on the secret flag, so it must be recomputed.
			validityCached = false;
			validityResult = false;
		}
		/// <summary>
		/// Sets one property and then recomputes both flags from the arrays. The public flag needs
		/// P, Q, G and Y; the secret flag needs P, Q, G and X but not Y. For example, setting P, Q,
		/// G and X alone gives a key that is secret but not public.
		/// </summary>
		public override void SetKeyProp(byte[] propId, byte[] value) {
			validityCached = false;
			validityResult = false;
			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION)) {
				bool strict = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				if (strict && (!strictValidation)) {
					validityCached = false;
					validityResult = false;
				}
				strictValidation = strict;
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM)) {
				// Affects only later calls to Generate, where it chooses the Q size.
				hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_P)) {
				dsaP = SBBufferUtils.__Global.CloneArray(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q)) {
				dsaQ = SBBufferUtils.__Global.CloneArray(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_G)) {
				dsaG = SBBufferUtils.__Global.CloneArray(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_X)) {
				dsaX = SBBufferUtils.__Global.CloneArray(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y)) {
				dsaY = SBBufferUtils.__Global.CloneArray(value);
			} else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS)) {
				// QBITS can't be set. The throw comes before the flags are recomputed, so they
				// stay unchanged, but the validity cache has already been cleared.
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
			} else {
				// Unknown properties go to the base class; the flags are still recomputed
				// afterwards.
				base.SetKeyProp(propId, value);
			}
			isPublic = ((dsaP != null ? ((System.Array) dsaP).Length : 0) > 0) && ((dsaQ != null ? ((System.Array) dsaQ).Length : 0) > 0) && ((dsaG != null ? ((System.Array) dsaG).Length : 0) > 0) && ((dsaY != null ? ((System.Array) dsaY).Length : 0) > 0);
			isSecret = ((dsaP != null ? ((System.Array) dsaP).Length : 0) > 0) && ((dsaQ != null ? ((System.Array) dsaQ).Length : 0) > 0) && ((dsaG != null ? ((System.Array) dsaG).Length : 0) > 0) && ((dsaX != null ? ((System.Array) dsaX).Length : 0) > 0);
		}
		/// <summary>
		/// Starts an async precomputation for signing with P, Q and G. Only one can be pending at a
		/// time; another call raises error 88096 until the token is cleared.
		/// </summary>
		public override void PrepareForSigning(bool multiUse = false) {
			if (signingToken != null) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			// Uses the base Bits property for the same limit check that generation uses.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			SBMath.TLInt p;
			SBMath.__Global.LCreate(out p);
			SBMath.TLInt q;
			SBMath.__Global.LCreate(out q);
			SBMath.TLInt g;
			SBMath.__Global.LCreate(out g);
			try {
				SBMath.__Global.PointerToLInt(ref p, dsaP, 0, (dsaP != null ? ((System.Array) dsaP).Length : 0));
				SBMath.__Global.PointerToLInt(ref q, dsaQ, 0, (dsaQ != null ? ((System.Array) dsaQ).Length : 0));
				SBMath.__Global.PointerToLInt(ref g, dsaG, 0, (dsaG != null ? ((System.Array) dsaG).Length : 0));
				// The global calculator returns the token that AsyncOperationFinished later polls.
				signingToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSASigning(p, q, g);
				singleUse = !multiUse;
			} finally {
				SBMath.__Global.LDestroy(ref p);
				SBMath.__Global.LDestroy(ref q);
				SBMath.__Global.LDestroy(ref g);
			}
		}
		/// <summary>
		/// Does nothing when no token exists; otherwise it cancels and frees the token, freeing it
		/// even if Cancel throws.
		/// </summary>
		public override void CancelPreparation() {
			if (signingToken != null) {
				try {
					signingToken.Cancel();
				} finally {
					object obj = signingToken;
					SBUtils.__Global.FreeAndNil(ref obj);
					signingToken = ((SBPKIAsync.TElPublicKeyComputationToken) (obj));
				}
			}
		}
		/// <summary>
		/// Returns false when no preparation is pending.
		/// </summary>
		public override bool AsyncOperationFinished() {
			return signingToken != null && signingToken.Finished;
		}
		/// <summary>
		/// Compares the two keys part by part, reading the other key's values through GetKeyProp. A
		/// different Algorithm returns false at once. For example, two keys that share P, Q, G and
		/// Y but differ in X are equal with publicOnly true and unequal with it false.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null) {
			byte[] prop = default(byte[]);
			TElBuiltInDSACryptoKey self = this;
			bool result;
			try {
				result = false;
				// Keys of another algorithm are rejected before any property is requested.
				if (self.Algorithm != key.Algorithm) {
					return result;
				}
				result = true;
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
				// Every part is compared from offset 0 after its length is checked.
				result = result && ((dsaP != null ? ((System.Array) dsaP).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaP, 0, prop, 0, (dsaP != null ? ((System.Array) dsaP).Length : 0));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
				result = result && ((dsaQ != null ? ((System.Array) dsaQ).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaQ, 0, prop, 0, (dsaQ != null ? ((System.Array) dsaQ).Length : 0));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
				result = result && ((dsaG != null ? ((System.Array) dsaG).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaG, 0, prop, 0, (dsaG != null ? ((System.Array) dsaG).Length : 0));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
				// The private part X is compared only when publicOnly is not set.
				result = result && (publicOnly || (((dsaX != null ? ((System.Array) dsaX).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaX, 0, prop, 0, (dsaX != null ? ((System.Array) dsaX).Length : 0))));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
				result = result && ((dsaY != null ? ((System.Array) dsaY).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaY, 0, prop, 0, (dsaY != null ? ((System.Array) dsaY).Length : 0));
			} finally {
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}
		/// <summary>
		/// Compares only the domain values P, Q and G, so two different key pairs over the same
		/// domain match.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null) {
			byte[] prop = default(byte[]);
			TElBuiltInDSACryptoKey self = this;
			bool result;
			try {
				result = false;
				if (self.Algorithm != key.Algorithm) {
					return result;
				}
				result = true;
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
				result = result && ((dsaP != null ? ((System.Array) dsaP).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaP, 0, prop, 0, (dsaP != null ? ((System.Array) dsaP).Length : 0));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
				result = result && ((dsaQ != null ? ((System.Array) dsaQ).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaQ, 0, prop, 0, (dsaQ != null ? ((System.Array) dsaQ).Length : 0));
				prop = key.GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
				result = result && ((dsaG != null ? ((System.Array) dsaG).Length : 0) == (prop != null ? ((System.Array) prop).Length : 0)) && SBBufferUtils.__Global.CompareMem(dsaG, 0, prop, 0, (dsaG != null ? ((System.Array) dsaG).Length : 0));
			} finally {
				SBUtils.__Global.ReleaseArray(ref prop);
			}
			return result;
		}
		/// <summary>
		/// Returns the shared factory instance used to create keys of this class.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() {
			return KeyMetaClass.Instance;
		}
		/// <summary>
		/// Factory that reports the key type and builds new keys bound to a given provider.
		/// </summary>
		sealed public class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass {
			internal readonly static TElBuiltInDSACryptoKey.KeyMetaClass Instance;
			public KeyMetaClass() {
			}
			public override Type get_ActualType() {
				return typeof(TElBuiltInDSACryptoKey);
			}
			/// <summary>
			/// Creates the single Instance once, when the class is first used.
			/// </summary>
			static KeyMetaClass() {
				Instance = new TElBuiltInDSACryptoKey.KeyMetaClass();
			}
			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) {
				return new TElBuiltInDSACryptoKey(provider);
			}
		}
	}
}
