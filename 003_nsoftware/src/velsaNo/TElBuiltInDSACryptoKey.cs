/*
 * Holds a DSA key as separate byte arrays for P, Q, G, Y and X, plus an encoded private-key blob,
 * and implements the built-in provider's key operations over them. Generate picks a Q size and
 * hands off to GenerateKeyPair, which fills the components and the blob. ImportSecret and
 * ImportPublic fill the same fields from encoded input, and SetKeyProp sets them one at a time.
 * fIsPublic and fIsSecret track which halves are present. GetIsValid caches its answer in
 * fValidityChecked and fValidityResult, so the paths that change components clear that cache.
 * PrepareForSigning keeps an async token, which Reset, Destroy and CancelPreparation free.
 */
using System;

namespace velsaNo
{
	internal sealed class TElBuiltInDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		#region Fields

		/// <summary>
		/// True once P, Q, G and Y are all set. SetKeyProp recomputes it from those four arrays,
		/// while the import and generation paths set it directly.
		/// </summary>
		internal bool fIsPublic;
		/// <summary>
		/// True when X is present alongside the domain parameters. ClearSecret drops it to false
		/// without touching the public half.
		/// </summary>
		internal bool fIsSecret;
		/// <summary>
		/// Encoded private key, either written by EncodePrivateKey during generation or taken from
		/// the ImportSecret input. ExportSecret returns exactly these bytes, and SetKeyProp leaves
		/// them unchanged.
		/// </summary>
		internal byte[] fKeyBlob;
		internal byte[] fP;
		internal byte[] fQ;
		internal byte[] fG;
		internal byte[] fY;
		internal byte[] fX;
		/// <summary>
		/// Passed as the last argument to IsValidKey. It is set through the strict-validation key
		/// property and cleared by Reset.
		/// </summary>
		internal bool fStrictValidation;
		/// <summary>
		/// Algorithm constant of the hash set through SB_KEYPROP_HASH_ALGORITHM. Generate maps it
		/// to a Q size in bits when no Q size is given.
		/// </summary>
		internal int fHashAlgorithm;
		/// <summary>
		/// Token for an asynchronous signing computation started by PrepareForSigning. While it is
		/// non-null the key counts as prepared, and a second PrepareForSigning throws 88096.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken fToken;
		/// <summary>
		/// Set by PrepareForSigning to the inverse of its multiUse argument.
		/// </summary>
		internal bool fSingleUseToken;

		/// <summary>
		/// Cache for GetIsValid: while fValidityChecked is true, fValidityResult is returned
		/// without calling IsValidKey again.
		/// </summary>
		internal bool fValidityChecked;
		internal bool fValidityResult;

		#endregion

		#region Methods

		/// <summary>
		/// Runs P, Q, G and Y through the same helper, and X only when it holds bytes, so an absent
		/// private value stays as it is. ImportSecret calls this after a successful decode.
		/// </summary>
		internal void TrimComponents()
		{
			this.fP = SBCryptoProvBuiltInPKI.__Global.a(this.fP);
			this.fQ = SBCryptoProvBuiltInPKI.__Global.a(this.fQ);
			this.fG = SBCryptoProvBuiltInPKI.__Global.a(this.fG);
			this.fY = SBCryptoProvBuiltInPKI.__Global.a(this.fY);
			if (fX != null && fX.Length > 0)
				this.fX = SBCryptoProvBuiltInPKI.__Global.a(this.fX);
		}


		/// <summary>
		/// Fills all five components and fKeyBlob with a fresh key pair of the given P and Q sizes.
		/// Generation and encoding both make two calls: a call with zero sizes reports the lengths,
		/// the arrays are sized to them, and the call is repeated to fill them.
		/// </summary>
		internal void GenerateKeyPair(int bits, int qBits)
		{
			// Rejects the request before any state changes when the provider caps public key size.
			// A limit of 0 or less means there is no cap.
			if ((this.FCryptoProvider != null) && (this.FCryptoProvider.Options.MaxPublicKeySize > 0) && (bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");

			// Flags and the validity cache are cleared first, so a failed generation leaves the
			// key marked as holding neither half.
			this.fIsPublic = false;
			this.fIsSecret = false;
			this.fValidityChecked = false;
			this.fValidityResult = false;

			bool useExternal;
			if (this.FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
			{
				SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = (this.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				// Platform generation is used only when the options ask for it and either the
				// platform supports it or falling back to built-in generation is disallowed.
				// Example: UsePlatformKeyGeneration on, platform unsupported, rollback allowed
				// gives useExternal false, so the built-in GenerateEx runs.
				useExternal = options.UsePlatformKeyGeneration && (SBDSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
			}
			else
				useExternal = false;

			var pSize = 0; var qSize = 0; var gSize = 0; var ySize = 0; var xSize = 0; var blobSize = 0;
			// Sizing pass: its return value is discarded, and only the size outputs are used.
			if (useExternal)
				SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize, null, null);
			else
				SBDSA.__Global.GenerateEx(bits, qBits, ref this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize, null, null);

			// Arrays are sized to the reported lengths before the filling pass.
			SBUtils.__Global.SetLength(ref this.fP, pSize);
			SBUtils.__Global.SetLength(ref this.fQ, qSize);
			SBUtils.__Global.SetLength(ref this.fG, gSize);
			SBUtils.__Global.SetLength(ref this.fY, ySize);
			SBUtils.__Global.SetLength(ref this.fX, xSize);
			bool generated;
			if (useExternal)
				generated = SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize, null, null);
			else
				generated = SBDSA.__Global.GenerateEx(bits, qBits, ref this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize, null, null);
			// Only the result of the second pass decides success; failure throws 88095.
			if (!generated)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");

			// Same two-call pattern for the private-key blob: the first call reports blobSize, and
			// the second writes into the sized array.
			SBDSA.__Global.EncodePrivateKey(this.fP, this.fQ, this.fG, this.fY, this.fX, ref this.fKeyBlob, ref blobSize);
			SBUtils.__Global.SetLength(ref this.fKeyBlob, blobSize);
			SBDSA.__Global.EncodePrivateKey(this.fP, this.fQ, this.fG, this.fY, this.fX, ref this.fKeyBlob, ref blobSize);

			// Lengths are set again to the sizes the filling passes reported last.
			SBUtils.__Global.SetLength(ref this.fP, pSize);
			SBUtils.__Global.SetLength(ref this.fQ, qSize);
			SBUtils.__Global.SetLength(ref this.fG, gSize);
			SBUtils.__Global.SetLength(ref this.fY, ySize);
			SBUtils.__Global.SetLength(ref this.fX, xSize);
			SBUtils.__Global.SetLength(ref this.fKeyBlob, blobSize);

			// Both halves are marked present only after every step above has succeeded.
			this.fIsSecret = true;
			this.fIsPublic = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Chooses the Q size and delegates to GenerateKeyPair. The order of choice is an explicit
		/// DSA_QBITS parameter, then the digest size of fHashAlgorithm, then a default by P size.
		/// Example: bits 2048 with no parameters and hash SHA-1 gives qBits 160; the same with no
		/// hash set gives 256; bits 4096 with nothing set gives 384.
		/// </summary>
		public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, 
			SBTypes.TSBProgressFunc progressFunc = null, object data = null)
		{
			#region Locals
			var qBits = 0;
			var count = 0;
			var index = 0;
			var hashBits = 0;
			#endregion

			// Same size cap as GenerateKeyPair, checked before parameters are parsed.
			if ((this.FCryptoProvider != null) && (this.FCryptoProvider.Options.MaxPublicKeySize > 0) && (bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");

			if (parameters != null)
			{
				// count ends up equal to parameters.Count, so the do-while stops when index
				// reaches it, and the inner check skips the loop for an empty list. Example: Count
				// 3 sets count to 2, index 0 <= 2 passes, count becomes 3, and indexes 0, 1 and 2
				// are visited.
				count = parameters.Count - 1;
				index = 0;
				if (index <= count)
				{
					count++;

					do
					{
						if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
						{
							// The first matching OID wins, and later duplicates are ignored.
							qBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[index], 0);
							break;
						}
						else
							index++;
					}
					while (index != count);
				}
			}

			// Unlisted hash constants, including the reset value 0, leave hashBits at 0 and fall
			// through to the size defaults.
			hashBits = 0;
			if (this.fHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DIG_SHA1)
				hashBits = 160;
			else if (this.fHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DIG_SHA224)
				hashBits = 224;
			else if (this.fHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DIG_SHA256)
				hashBits = 256;
			else if (this.fHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DIG_SHA384)
				hashBits = 384;
			else if (this.fHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DIG_SHA512)
				hashBits = 512;

			// A QBITS value of 0 is treated as not given.
			if (qBits == 0)
				qBits = hashBits;

			// Defaults by P size: up to 1024 gives 160, up to 3072 gives 256, up to 8192 gives
			// 384, and anything above gives 512.
			if (qBits == 0)
				if (bits <= 1024)
					qBits = 160;
				else if (bits <= 2048)
					qBits = 256;
				else if (bits <= 3072)
					qBits = 256;
				else if (bits <= 8192)
					qBits = 384;
				else
					qBits = 512;

			this.GenerateKeyPair(bits, qBits);
		}

		protected internal override bool GetIsPublic() => this.fIsPublic;
		protected internal override bool GetIsSecret() => this.fIsSecret;
		/// <summary>
		/// Export is reported as allowed, and persistence as absent, regardless of the key's
		/// contents.
		/// </summary>
		protected internal override bool GetIsExportable() => true;
		protected internal override bool GetIsPersistent() => false;

		/// <summary>
		/// Calls IsValidKey once and caches the outcome. The private value is included in the check
		/// only while fIsSecret is set. Methods that change components clear fValidityChecked, so
		/// the next call validates again.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result;
			if (this.fValidityChecked)
				result = this.fValidityResult;
			else
			{
				if (this.fIsSecret)
					result = SBDSA.__Global.IsValidKey(this.fP, this.fQ, this.fG, this.fY, this.fX, true, this.fStrictValidation);
				else
					result = SBDSA.__Global.IsValidKey(this.fP, this.fQ, this.fG, this.fY, this.fX, false, this.fStrictValidation);
				this.fValidityResult = result;
				this.fValidityChecked = true;
			}
			return result;
		}

		protected internal override int GetAlgorithm() => SBConstants.__Global.SB_ALGORITHM_PKI_DSA;

		/// <summary>
		/// Returns null: no container is associated with this key type.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;
		
		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Construction goes through Reset, so a new key starts with empty components, no flags and
		/// no token.
		/// </summary>
		public TElBuiltInDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) => this.Reset();

		/// <summary>
		/// Frees the signing token if one is held, then releases the blob and each component before
		/// the base destruction runs.
		/// </summary>
		public override void Destroy()
		{
			{
				if (fToken != null)
				{
					object obj = fToken;
					SBUtils.__Global.FreeAndNil(ref obj);
					fToken = (SBPKIAsync.TElPublicKeyComputationToken)obj;
				}
			}
			SBUtils.__Global.ReleaseArray(ref fKeyBlob);
			SBUtils.__Global.ReleaseArray(ref fP);
			SBUtils.__Global.ReleaseArray(ref fQ);
			SBUtils.__Global.ReleaseArray(ref fG);
			SBUtils.__Global.ReleaseArray(ref fY);
			SBUtils.__Global.ReleaseArray(ref fX);
			base.Destroy();
		}


		#endregion

		#region Methods

		/// <summary>
		/// Empties every component and the blob, and clears the flags, strict validation, hash
		/// choice and validity cache. It also frees any pending signing token. ClearPublic also
		/// lands here, so clearing the public half removes the secret half too.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.fIsPublic = false;
			this.fIsSecret = false;
			SBUtils.__Global.SetLength(ref this.fKeyBlob, 0);
			SBUtils.__Global.SetLength(ref this.fP, 0);
			SBUtils.__Global.SetLength(ref this.fQ, 0);
			SBUtils.__Global.SetLength(ref this.fG, 0);
			SBUtils.__Global.SetLength(ref this.fY, 0);
			SBUtils.__Global.SetLength(ref this.fX, 0);
			this.fStrictValidation = false;
			this.fHashAlgorithm = 0;
			this.fValidityChecked = false;
			this.fValidityResult = false;
			if (fToken != null)
			{
				object obj = fToken;
				SBUtils.__Global.FreeAndNil(ref obj);
				fToken = (SBPKIAsync.TElPublicKeyComputationToken)obj;
			}
		}

		/// <summary>
		/// Accepts one of two encodings, chosen by the STD_FORMAT parameter (default false): a full
		/// public key structure carrying P, Q, G and Y, or a bare INTEGER holding only Y. A parse
		/// failure in either path throws 88070, and the ASN.1 tree is freed in finally.
		/// </summary>
		public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			#region Locals

			var readSize = 0;
			byte[] pValue = null;
			byte[] qValue = null;
			byte[] gValue = null;
			byte[] yValue = null;
			// The validity cache is cleared up front, even if parsing later throws.
			this.fValidityChecked = false;
			this.fValidityResult = false;
			var parsed = false;
			SBASN1Tree.TElASN1ConstrainedTag tag = null;
			SBASN1Tree.TElASN1ConstrainedTag seq = null;
			object obj = null;
			#endregion

			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!tag.LoadFromBuffer(buffer, startIndex, count))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
					// Expected layout: SEQUENCE { SEQUENCE { OID, SEQUENCE { INTEGER p, INTEGER q,
					// INTEGER g } }, BIT STRING }. Tag 48 is SEQUENCE, 6 is OBJECT IDENTIFIER, 3
					// is BIT STRING and 2 is INTEGER; true is passed to CheckType only for the
					// SEQUENCE tags.
					if (tag.Count == 1 && tag.GetField(0).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).Count == 2 && ((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(0).CheckType(48, true) && ((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(1).CheckType(3, false))
					{
						seq = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(0);
						// The algorithm OID must equal SB_OID_DSA byte for byte, so parameters
						// under any other OID are rejected.
						if (seq.Count == 2 && seq.GetField(0).CheckType(6, false) && seq.GetField(1).CheckType(48, true) && SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)seq.GetField(0)).Content, SBConstants.__Global.SB_OID_DSA))
						{
							seq = (SBASN1Tree.TElASN1ConstrainedTag)seq.GetField(1);
							if (seq.Count == 3 && seq.GetField(0).CheckType(2, false) && seq.GetField(1).CheckType(2, false) && seq.GetField(2).CheckType(2, false))
							{
								pValue = ((SBASN1Tree.TElASN1SimpleTag)seq.GetField(0)).Content;
								qValue = ((SBASN1Tree.TElASN1SimpleTag)seq.GetField(1)).Content;
								gValue = ((SBASN1Tree.TElASN1SimpleTag)seq.GetField(2)).Content;
								yValue = ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0)).GetField(1)).Content;
								if (yValue != null && yValue.Length > 0)
								{
									// The first byte of BIT STRING content is the unused-bits
									// count. It is dropped, and the rest is read as the DER
									// INTEGER holding Y.
									yValue = SBBufferUtils.__Global.CloneArray(yValue, 1, yValue.Length - 1);
									yValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(yValue, ref readSize);
									parsed = true;
								}
							}
						}
					}
					// Fields are assigned only after the whole structure has parsed, so rejected
					// input leaves the previous components in place.
					if (parsed)
					{
						this.fP = pValue;
						this.fQ = qValue;
						this.fG = gValue;
						this.fY = yValue;
						this.fIsPublic = true;
						this.fIsSecret = false;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				}
				finally
				{
					obj = tag;
					SBUtils.__Global.FreeAndNil(ref obj);
					tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
				}
			}
			else
			{
				tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					parsed = false;
					if (tag.LoadFromBuffer(buffer, startIndex, count))
					{
						// Bare form: exactly one top-level INTEGER, whose content becomes Y. P, Q
						// and G keep their current values.
						if (tag.Count == 1 && tag.GetField(0).CheckType(2, false))
						{
							this.fY = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0)).Content;
							this.fIsPublic = true;
							this.fIsSecret = false;
							parsed = true;
						}
					}
					if (!parsed)
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				}
				finally
				{
					obj = tag;
					SBUtils.__Global.FreeAndNil(ref obj);
					tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
				}
			}
		}

		/// <summary>
		/// Decodes a private-key blob using the same two-call sizing as generation. A first decode
		/// fills the size outputs, and any size of 0 or less throws. The arrays are then sized and
		/// a second decode fills them. On success the input bytes are kept as fKeyBlob and both
		/// halves are marked present.
		/// </summary>
		public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			#region Locals
			var pSize = 0; var qSize = 0; var gSize = 0; var ySize = 0; var xSize = 0; byte[] blob = default;
			#endregion

			try
			{
				this.fValidityChecked = false; this.fValidityResult = false;
				pSize = 0; qSize = 0; gSize = 0; ySize = 0; xSize = 0;
				// Works on a CloneArray of the requested slice, which is released in finally
				// whatever the outcome.
				blob = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
				SBDSA.__Global.DecodePrivateKey(blob, this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize);
				if (pSize <= 0 || qSize <= 0 || gSize <= 0 || ySize <= 0 || xSize <= 0)
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");

				SBUtils.__Global.SetLength(ref this.fP, pSize);
				SBUtils.__Global.SetLength(ref this.fQ, qSize);
				SBUtils.__Global.SetLength(ref this.fG, gSize);
				SBUtils.__Global.SetLength(ref this.fY, ySize);
				SBUtils.__Global.SetLength(ref this.fX, xSize);
				if (SBDSA.__Global.DecodePrivateKey(blob, this.fP, ref pSize, ref this.fQ, ref qSize, ref this.fG, ref gSize, ref this.fY, ref ySize, ref this.fX, ref xSize))
				{
					this.fIsPublic = true;
					this.fIsSecret = true;
					// fKeyBlob receives count bytes, the length of the input slice, so
					// ExportSecret returns what was imported.
					SBUtils.__Global.SetLength(ref this.fKeyBlob, count);
					SBBufferUtils.__Global.SBMove(blob, 0, this.fKeyBlob, 0, this.fKeyBlob != null ? this.fKeyBlob.Length : 0);
					// TrimComponents runs on the components only; the stored blob is not passed
					// through it.
					this.TrimComponents();
				}
				else
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref blob);
			}
		}

		/// <summary>
		/// Follows a size-query protocol. Size 0 returns the needed size without writing, and a
		/// nonzero size that is too small throws 88080. Otherwise the encoding is written at
		/// startIndex and size is set to the bytes written.
		/// </summary>
		public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			#region Locals
			byte[] encoded = null;
			int requiredSize;
			SBASN1Tree.TElASN1ConstrainedTag root = null;
			SBASN1Tree.TElASN1ConstrainedTag algSeq = null;
			SBASN1Tree.TElASN1SimpleTag field = null;
			SBASN1Tree.TElASN1ConstrainedTag paramSeq = null;
			SBASN1Tree.TElASN1SimpleTag intTag = null;
			object obj = null;
			#endregion

			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				// Upper bound for the standard form: the four component lengths plus a fixed
				// 80-byte allowance. Example: P 128, Q 20, G 128 and Y 128 bytes give 404, so a
				// caller passing size 0 gets 404 back.
				requiredSize = (((((this.fP != null ? this.fP.Length : 0) + (this.fQ != null ? this.fQ.Length : 0)) + (this.fG != null ? this.fG.Length : 0)) + (this.fY != null ? this.fY.Length : 0)) + 80);
				if (requiredSize <= size)
				{
					root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						// Builds the same layout that the STD_FORMAT branch of ImportPublic reads
						// back.
						root.TagId = 48;
						algSeq = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
						algSeq.TagId = 48;
						field = (SBASN1Tree.TElASN1SimpleTag)algSeq.GetField(algSeq.AddField(false));
						field.TagId = 6;
						field.Content = (byte[])SBConstants.__Global.SB_OID_DSA;
						paramSeq = (SBASN1Tree.TElASN1ConstrainedTag)algSeq.GetField(algSeq.AddField(true));
						paramSeq.TagId = 48;
						field = (SBASN1Tree.TElASN1SimpleTag)paramSeq.GetField(paramSeq.AddField(false));
						field.TagId = 2;
						field.Content = SBBufferUtils.__Global.CloneArray(this.fP);
						field = (SBASN1Tree.TElASN1SimpleTag)paramSeq.GetField(paramSeq.AddField(false));
						field.TagId = 2;
						field.Content = SBBufferUtils.__Global.CloneArray(this.fQ);
						field = (SBASN1Tree.TElASN1SimpleTag)paramSeq.GetField(paramSeq.AddField(false));
						field.TagId = 2;
						field.Content = SBBufferUtils.__Global.CloneArray(this.fG);
						field = (SBASN1Tree.TElASN1SimpleTag)root.GetField(root.AddField(false));
						field.TagId = 3;
						// BIT STRING content is a zero unused-bits byte followed by Y encoded as
						// an INTEGER, matching the byte that ImportPublic strips.
						field.Content = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromByte(0), SBBufferUtils.__Global.CloneArray(SBASN1Tree.__Global.FormatAttributeValue(SBASN1.__Global.SB_ASN1_INTEGER, this.fY)));
						// encoded is sized to the caller's size, and SaveToBuffer updates size to
						// the length written, which is the count SBMove copies.
						SBUtils.__Global.SetLength(ref encoded, size);
						root.SaveToBuffer(ref encoded, ref size);
						SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
					}
					finally
					{
						obj = root;
						SBUtils.__Global.FreeAndNil(ref obj);
						root = (SBASN1Tree.TElASN1ConstrainedTag)obj;
					}
				}
				else if (size == 0)
				{
					size = requiredSize;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
			}
			else
			{
				// Bare form holding Y only. A first SaveToBuffer with zero size measures the exact
				// encoding rather than estimating it.
				intTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
				try
				{
					intTag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
					intTag.Content = this.fY;
					requiredSize = 0;
					intTag.SaveToBuffer(ref encoded, ref requiredSize);
					if (requiredSize <= size)
					{
						SBUtils.__Global.SetLength(ref encoded, requiredSize);
						intTag.SaveToBuffer(ref encoded, ref size);
						SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
					}
					else if (size == 0)
					{
						size = requiredSize;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
				finally
				{
					obj = intTag;
					SBUtils.__Global.FreeAndNil(ref obj);
					intTag = (SBASN1Tree.TElASN1SimpleTag)obj;
					SBUtils.__Global.ReleaseArray(ref encoded);
				}
			}
		}

		/// <summary>
		/// Copies fKeyBlob unchanged. Size 0 asks for the length, and a nonzero size below the blob
		/// length throws 88080. With an empty blob, as after ClearSecret, a query returns 0.
		/// </summary>
		public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
		{
			if (size == 0)
				size = this.fKeyBlob != null ? this.fKeyBlob.Length : 0;
			else
			{
				if (size < (this.fKeyBlob != null ? this.fKeyBlob.Length : 0))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");

				// size is reported back as the number of bytes copied, which can be less than the
				// capacity passed in.
				size = this.fKeyBlob != null ? this.fKeyBlob.Length : 0;
				SBBufferUtils.__Global.SBMove(this.fKeyBlob, 0, buffer, startIndex, size);
			}
		}

		/// <summary>
		/// Copies every component and the blob through CloneArray and carries over the flags,
		/// settings and validity cache. fToken is not assigned, so the clone starts unprepared.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			TElBuiltInDSACryptoKey result = new TElBuiltInDSACryptoKey(this.FCryptoProvider);
			result.fKeyBlob = SBBufferUtils.__Global.CloneArray(this.fKeyBlob);
			result.fP = SBBufferUtils.__Global.CloneArray(this.fP);
			result.fQ = SBBufferUtils.__Global.CloneArray(this.fQ);
			result.fG = SBBufferUtils.__Global.CloneArray(this.fG);
			result.fY = SBBufferUtils.__Global.CloneArray(this.fY);
			result.fX = SBBufferUtils.__Global.CloneArray(this.fX);
			result.fIsPublic = this.fIsPublic;
			result.fIsSecret = this.fIsSecret;
			result.fHashAlgorithm = this.fHashAlgorithm;
			result.fStrictValidation = this.fStrictValidation;
			result.fValidityChecked = this.fValidityChecked;
			result.fValidityResult = this.fValidityResult;
			return result;
		}

		/// <summary>
		/// ClearSecret runs on the copy, so this key keeps its private half.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = this.Clone(parameters);
			TElBuiltInDSACryptoKey key = result as TElBuiltInDSACryptoKey;
			key.ClearSecret();
			return result;
		}

		/// <summary>
		/// Goes through Reset, which empties the secret half along with the public one.
		/// </summary>
		public override void ClearPublic() => this.Reset();

		/// <summary>
		/// Drops only the private half, X and the private blob. P, Q, G and Y stay, so the key
		/// remains usable as a public key.
		/// </summary>
		public override void ClearSecret()
		{
			// ExportSecret reports a size of 0 after this, because the blob is emptied too.
			this.fX = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref this.fKeyBlob, 0);
			this.fIsSecret = false;
			this.fValidityChecked = false;
			this.fValidityResult = false;
		}

		/// <summary>
		/// Sets one component or option selected by OID, and sends unknown IDs to the base class.
		/// Whatever the ID, both flags are then recomputed from which of the arrays are non-empty.
		/// </summary>
		public override void SetKeyProp(byte[] propID, byte[] value)
		{
			// The cache is cleared for every property, including the hash choice.
			this.fValidityChecked = false;
			this.fValidityResult = false;

			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION))
			{
				bool strict = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
				if (strict && !(this.fStrictValidation))
				{
					this.fValidityChecked = false;
					this.fValidityResult = false;
				}
				this.fStrictValidation = strict;
			}
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
				this.fHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				this.fP = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				this.fQ = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				this.fG = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_X))
				this.fX = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				this.fY = SBBufferUtils.__Global.CloneArray(value);
			else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
			else
				base.SetKeyProp(propID, value);

			// Example: after setting P, Q, G and X but not Y, fIsSecret is true and fIsPublic is
			// false; setting Y then makes both true.
			this.fIsPublic = (this.fP != null && this.fP.Length > 0) && (this.fQ != null && this.fQ.Length > 0) && 
				(this.fG != null && this.fG.Length > 0) && (this.fY != null && this.fY.Length > 0);

			this.fIsSecret = (this.fP != null && this.fP.Length > 0) && (this.fQ != null && this.fQ.Length > 0) && 
				(this.fG != null && this.fG.Length > 0) && (this.fX != null && this.fX.Length > 0);
		}

		/// <summary>
		/// Starts an asynchronous DSA signing computation on the global async calculator from P, Q
		/// and G, and keeps its token; only one token can be held at a time. The temporary big
		/// integers are destroyed in finally whether or not BeginDSASigning succeeds.
		/// </summary>
		public override void PrepareForSigning(bool multiUse = false)
		{
			#region Locals
			SBMath.TLInt pInt = default;
			SBMath.TLInt qInt = default;
			SBMath.TLInt gInt = default;
			#endregion

			if (this.fToken != null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");

			// The cap is checked against the Bits property of the current key, not a requested
			// size.
			if ((this.FCryptoProvider != null) && (this.FCryptoProvider.Options.MaxPublicKeySize > 0) && (this.Bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");

			SBMath.__Global.LCreate(out pInt);
			SBMath.__Global.LCreate(out qInt);
			SBMath.__Global.LCreate(out gInt);
			try
			{
				SBMath.__Global.PointerToLInt(ref pInt, this.fP, 0, this.fP != null ? this.fP.Length : 0);
				SBMath.__Global.PointerToLInt(ref qInt, this.fQ, 0, this.fQ != null ? this.fQ.Length : 0);
				SBMath.__Global.PointerToLInt(ref gInt, this.fG, 0, this.fG != null ? this.fG.Length : 0);
				this.fToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSASigning(pInt, qInt, gInt);
				this.fSingleUseToken = !multiUse;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref pInt);
				SBMath.__Global.LDestroy(ref qInt);
				SBMath.__Global.LDestroy(ref gInt);
			}
		}

		/// <summary>
		/// Cancels the token and then frees it; the finally frees it even if Cancel throws. Without
		/// a token, nothing happens.
		/// </summary>
		public override void CancelPreparation()
		{
			if (this.fToken != null)
			{
				try
				{
					this.fToken.Cancel();
				}
				finally
				{
					object obj = this.fToken;
					SBUtils.__Global.FreeAndNil(ref obj);
					this.fToken = (SBPKIAsync.TElPublicKeyComputationToken)obj;
				}
			}
		}

		public override bool AsyncOperationFinished()
		{
			// Returns false both when nothing is prepared and when the computation is still
			// running.
			if (this.fToken != null)
				return this.fToken.Finished;
			else
				return false;
		}

		/// <summary>
		/// Keys of different algorithms are never equal. When the algorithms match, the domain
		/// parameters, X (unless publicOnly is set) and Y are compared.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			#region Locals
			var result = false; byte[] value = default; 
			#endregion

			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
					// Each component must match in length and in bytes. The && chain skips
					// comparisons once one differs, but every GetKeyProp call still runs.
					result = result && (this.fP != null ? this.fP.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fP, 0, value, 0, this.fP != null ? this.fP.Length : 0);
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
					result = result && (this.fQ != null ? this.fQ.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fQ, 0, value, 0, this.fQ != null ? this.fQ.Length : 0);
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
					result = result && (this.fG != null ? this.fG.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fG, 0, value, 0, this.fG != null ? this.fG.Length : 0);
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
					// With publicOnly set, the X test is skipped, so a public-only key can equal a
					// full key with the same parameters and Y.
					result = result && (publicOnly || ((this.fX != null ? this.fX.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fX, 0, value, 0, this.fX != null ? this.fX.Length : 0)));
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
					result = result && (this.fY != null ? this.fY.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fY, 0, value, 0, this.fY != null ? this.fY.Length : 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}
			return result;
		}

		/// <summary>
		/// Compares only P, Q and G, so keys with different X and Y but shared domain parameters
		/// match.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
		{
			#region Locals
			var result = false; byte[] value = default;
			#endregion

			try
			{
				result = false;
				if (this.Algorithm == source.Algorithm)
				{
					result = true;
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
					result = result && (this.fP != null ? this.fP.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fP, 0, value, 0, this.fP != null ? this.fP.Length : 0);
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
					result = result && (this.fQ != null ? this.fQ.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fQ, 0, value, 0, this.fQ != null ? this.fQ.Length : 0);
					value = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
					result = result && (this.fG != null ? this.fG.Length : 0) == (value != null ? value.Length : 0) && SBBufferUtils.__Global.CompareMem(this.fG, 0, value, 0, this.fG != null ? this.fG.Length : 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref value);
			}
			return result;
		}

		/// <summary>
		/// Returns the single shared DSAKeyMetaClass instance.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => DSAKeyMetaClass.Instance;

		#region DSAKeyMetaClass

		/// <summary>
		/// Factory descriptor for this key type: reports the concrete type and creates instances
		/// bound to a provider.
		/// </summary>
		public sealed class DSAKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly DSAKeyMetaClass Instance;
			public DSAKeyMetaClass()
			{
			}

			public override System.Type get_ActualType()
			{
				return typeof(TElBuiltInDSACryptoKey);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
			{
				return new TElBuiltInDSACryptoKey(provider);
			}

			/// <summary>
			/// The static constructor creates the single Instance that GetMetaClass returns.
			/// </summary>
			static DSAKeyMetaClass() => DSAKeyMetaClass.Instance = new DSAKeyMetaClass();
		}

		#endregion

		#endregion
	}
}
