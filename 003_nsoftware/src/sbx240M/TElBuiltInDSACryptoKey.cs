/*
 * Holds a DSA key as the separate components P, Q, G, Y and X, which can be set as key properties,
 * plus an encoded private-key blob, and implements the built-in provider's key contract over them.
 * Generate picks a Q size and hands off to GenerateKeyPair, which fills the components and the
 * blob through SBDSA. The import and export methods convert between the components and ASN.1 or
 * blob encodings. Every method that changes a component clears the cached validity result that
 * GetIsValid computes on demand. PrepareForSigning starts a background signing precomputation
 * whose token the cancel, reset and destroy paths free.
 */
using System;

namespace sbx240M
{
  internal sealed class TElBuiltInDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
  {
    /// <summary>
    /// True once P, Q, G and Y are all present. SetKeyProp recomputes it from component lengths,
    /// and generation and import set it directly.
    /// </summary>
    internal bool FIsPublic;
    /// <summary>
    /// True once the private value X is present alongside P, Q and G. It also chooses whether
    /// GetIsValid checks X.
    /// </summary>
    internal bool FIsSecret;
    /// <summary>
    /// Encoded private key, either built by EncodePrivateKey or copied from the ImportSecret input.
    /// It is emptied whenever only public material remains, and ExportSecret returns it verbatim.
    /// </summary>
    internal byte[] FKeyBlob;
    /// <summary>
    /// P, Q, G, Y and X are the values set under the SB_KEYPROP_DSA_P, _Q, _G, _Y and _X
    /// properties, stored as big-endian byte arrays. An empty array means the value is absent.
    /// </summary>
    internal byte[] FP;
    internal byte[] FQ;
    internal byte[] FG;
    internal byte[] FY;
    internal byte[] FX;
    /// <summary>
    /// Passed to IsValidKey as its last argument. Reset turns it off and SetKeyProp sets it from a
    /// boolean buffer.
    /// </summary>
    internal bool FStrictValidation;
    /// <summary>
    /// Hash code looked up from an OID in SetKeyProp. Generate reads it to pick a default Q size
    /// when no explicit size is given.
    /// </summary>
    internal int FHashAlgorithm;
    /// <summary>
    /// Pending background signing precomputation from PrepareForSigning, or null. At most one can
    /// exist, because PrepareForSigning refuses to start a second.
    /// </summary>
    internal SBPKIAsync.TElPublicKeyComputationToken FToken;
    /// <summary>
    /// Records whether PrepareForSigning was asked for single use; it holds the negation of
    /// multiUse.
    /// </summary>
    internal bool FSingleUse;
    /// <summary>
    /// FValidated and FValid cache the last IsValidKey result. Any change to the key must clear
    /// FValidated so the next GetIsValid check runs again.
    /// </summary>
    internal bool FValidated;
    internal bool FValid;

    /// <summary>
    /// Reset brings every component to an empty array and every flag to false, so a new key is
    /// neither public nor secret.
    /// </summary>
    public TElBuiltInDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
    {
      this.Reset();
    } // sbx240M.TElBuiltInDSACryptoKey.ctor

    /// <summary>
    /// Replaces each component with the result of __Global.G. X is passed through only when it is
    /// non-empty, so a public-only key keeps its empty X. ImportSecret calls this after decoding.
    /// </summary>
    internal void NormalizeParams()
    {
			this.FP = SBCryptoProvBuiltInPKI.__Global.G(this.FP);
			this.FQ = SBCryptoProvBuiltInPKI.__Global.G(this.FQ);
			this.FG = SBCryptoProvBuiltInPKI.__Global.G(this.FG);
			this.FY = SBCryptoProvBuiltInPKI.__Global.G(this.FY);
			if ((this.FX != null ? this.FX.Length : 0) > 0)
				this.FX = SBCryptoProvBuiltInPKI.__Global.G(this.FX);

    } // sbx240M.TElBuiltInDSACryptoKey.NormalizeParams

    /// <summary>
    /// Generates P, Q, G, Y and X for a P size of bits and a Q size of qBits, then encodes them
    /// into FKeyBlob. A MaxPublicKeySize of 0 means no limit. For example, with a limit of 2048 a
    /// request for 3072 bits throws before any state changes.
    /// </summary>
    internal void GenerateKeyPair(int bits, int qBits)
    {
      if (this.FCryptoProvider != null && this.FCryptoProvider.Options.MaxPublicKeySize > 0 && (bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			// The flags are cleared first, so a throw later in this method leaves the key flagged
			// as neither public nor secret.
			this.FIsPublic = false;
			this.FIsSecret = false;
			this.FValidated = false;
			this.FValid = false;
			
			// Platform generation is only possible for the built-in provider. For example, with
			// UsePlatformKeyGeneration on, external generation unsupported and rollback on, the
			// result is false and the built-in generator runs. With rollback off, the external
			// route is chosen even when it is not reported as supported.
			bool usePlatform;
			if (this.FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
			    usePlatform = ((this.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration &&
						  (SBDSA.__Global.ExternalGenerationSupported() ||
						       !(((this.FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
			else
				usePlatform = false;
			// The size variables start at 0. The first generator call is made with the current
			// buffers, and its result is ignored. The sizes it reports then set the array lengths
			// before the second call, whose result decides success.
			int pSize = 0;
			int qSize = 0;
			int gSize = 0;
			int ySize = 0;
			int xSize = 0;
			int blobSize = 0;
			if (usePlatform)
				SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize, null, null);
			else
				SBDSA.__Global.GenerateEx(bits, qBits, ref this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize, null, null);
			SBUtils.__Global.SetLength(ref this.FP, pSize);
			SBUtils.__Global.SetLength(ref this.FQ, qSize);
			SBUtils.__Global.SetLength(ref this.FG, gSize);
			SBUtils.__Global.SetLength(ref this.FY, ySize);
			SBUtils.__Global.SetLength(ref this.FX, xSize);
			bool generated;
			if (usePlatform)
			    generated = SBDSA.__Global.ExternalGenerateEx(bits, qBits, ref this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize, null, null);
			else
			    generated = SBDSA.__Global.GenerateEx(bits, qBits, ref this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize, null, null);
			if (!(generated))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
			// The same two-pass pattern applies to the blob. The first call reports blobSize, the
			// blob is sized, and the second call writes the encoding.
			SBDSA.__Global.EncodePrivateKey(this.FP, this.FQ, this.FG, this.FY, this.FX, ref this.FKeyBlob, ref blobSize);
			SBUtils.__Global.SetLength(ref this.FKeyBlob, blobSize);
			SBDSA.__Global.EncodePrivateKey(this.FP, this.FQ, this.FG, this.FY, this.FX, ref this.FKeyBlob, ref blobSize);
			// Every array is trimmed once more to the last reported sizes, so each array length
			// matches the size the final calls reported.
			SBUtils.__Global.SetLength(ref this.FP, pSize);
			SBUtils.__Global.SetLength(ref this.FQ, qSize);
			SBUtils.__Global.SetLength(ref this.FG, gSize);
			SBUtils.__Global.SetLength(ref this.FY, ySize);
			SBUtils.__Global.SetLength(ref this.FX, xSize);
			SBUtils.__Global.SetLength(ref this.FKeyBlob, blobSize);
			this.FIsSecret = true;
			this.FIsPublic = true;

    } // sbx240M.TElBuiltInDSACryptoKey.GenerateKeyPair

    /// <summary>
    /// Chooses the Q size in three steps: an explicit SB_KEYPROP_DSA_QBITS parameter, then a size
    /// implied by FHashAlgorithm, then a size derived from bits. It then hands off to
    /// GenerateKeyPair, which repeats the size-limit check.
    /// </summary>
    public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
    {
      if (this.FCryptoProvider != null && this.FCryptoProvider.Options.MaxPublicKeySize > 0 && (bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			int qBits = 0;
			if (parameters != null)
			{
			// Scans the parameters for the QBITS OID and stops at the first match. With Count 3,
			// last becomes 2 and then 3 after the increment, so indexes 0, 1 and 2 are checked.
			// With Count 0, last is -1 and the loop is skipped.
			int last = parameters.Count - 1;
					int index = 0;
				if (index <= last)
				{
				    last++;
				    do
					{
						if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
						{
							qBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(parameters[index], 0);
				           break;
						}
						index++;
					}
					while (!(index == last));
				}
			}
			// Only the five listed hash codes map to a Q size, giving 160, 224, 256, 384 or 512.
			// Any other code, including the 0 left by Reset, leaves hashQBits at 0.
			int hashQBits = 0;
			if (this.FHashAlgorithm == 28929)
				hashQBits = 160;
			else
			if (this.FHashAlgorithm == 28935)
				hashQBits = 224;
			else
			if (this.FHashAlgorithm == 28932)
				hashQBits = 256;
			else
			if (this.FHashAlgorithm == 28933)
				hashQBits = 384;
			else
			if (this.FHashAlgorithm == 28934)
				hashQBits = 512;
			if (qBits == 0)
				qBits = hashQBits;
			// Fallback table by P size: up to 1024 bits gives 160, up to 2048 or 3072 gives 256,
			// up to 8192 gives 384, and anything larger gives 512. For example, bits = 4096 gives
			// qBits = 384.
			if (qBits == 0)
			if (bits <= 1024)
				qBits = 160;
			else
			if (bits <= 2048)
				qBits = 256;
			else
			if (bits <= 3072)
				qBits = 256;
			else
			if (bits <= 8192)
				qBits = 384;
			else
				qBits = 512;
			this.GenerateKeyPair(bits, qBits);

    } // sbx240M.TElBuiltInDSACryptoKey.Generate

    protected internal override bool GetIsPublic()
    { 
		bool return_value = this.FIsPublic;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetIsPublic

    protected internal override bool GetIsSecret()
    { 
		bool return_value = this.FIsSecret;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetIsSecret

    /// <summary>
    /// The key material is always held in memory and can always be exported.
    /// </summary>
    protected internal override bool GetIsExportable()
    { 
		bool return_value = true;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetIsExportable

    protected internal override bool GetIsPersistent()
    { 
		bool return_value = false;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetIsPersistent

    /// <summary>
    /// Runs IsValidKey once and caches the answer in FValid until a mutator clears FValidated. A
    /// secret key is checked with its X included, and a public-only key without it.
    /// </summary>
    protected internal override bool GetIsValid()
    { 
		bool return_value = false;

      if (!(this.FValidated))
				{
				if (this.FIsSecret)
					this.FValid = SBDSA.__Global.IsValidKey(this.FP, this.FQ, this.FG, this.FY, this.FX, true, this.FStrictValidation);
				else
					this.FValid = SBDSA.__Global.IsValidKey(this.FP, this.FQ, this.FG, this.FY, this.FX, false, this.FStrictValidation);
				this.FValidated = true;
				}
	  return_value = this.FValid;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetIsValid

    /// <summary>
    /// Returns a fixed algorithm code, the same for every instance. Equals and Matches compare the
    /// other key's Algorithm against it before looking at components.
    /// </summary>
    protected internal override int GetAlgorithm()
    { 
		int return_value = 0;

      return_value = 29698;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetAlgorithm

    /// <summary>
    /// A key of this class is never held in a key container, which fits GetIsPersistent returning
    /// false.
    /// </summary>
    protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
    { 
		SBCryptoProv.TElCustomCryptoKeyContainer return_value = null;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetKeyContainer

    /// <summary>
    /// The pending token is freed first, then every component array is released. The base
    /// destructor runs last.
    /// </summary>
    public override void Destroy()
    { 

			if (this.FToken != null)
			{
				object token = this.FToken;
				SBUtils.__Global.FreeAndNil(ref token);
				this.FToken = (SBPKIAsync.TElPublicKeyComputationToken)token;
			}
			SBUtils.__Global.ReleaseArray(ref this.FKeyBlob);
	SBUtils.__Global.ReleaseArray(ref this.FP);
	SBUtils.__Global.ReleaseArray(ref this.FQ);
	SBUtils.__Global.ReleaseArray(ref this.FG);
	SBUtils.__Global.ReleaseArray(ref this.FY);
	SBUtils.__Global.ReleaseArray(ref this.FX);
	base.Destroy();

    } // sbx240M.TElBuiltInDSACryptoKey.Destroy

    /// <summary>
    /// Base state is reset first, then every component is emptied and the cached validity is
    /// dropped. Any pending signing precomputation is freed without calling Cancel, unlike
    /// CancelPreparation.
    /// </summary>
    public override void Reset()
    { 

			base.Reset();
			this.FIsPublic = false;
			this.FIsSecret = false;
			SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
			SBUtils.__Global.SetLength(ref this.FP, 0);
			SBUtils.__Global.SetLength(ref this.FQ, 0);
			SBUtils.__Global.SetLength(ref this.FG, 0);
			SBUtils.__Global.SetLength(ref this.FY, 0);
			SBUtils.__Global.SetLength(ref this.FX, 0);
			this.FStrictValidation = false;
			this.FHashAlgorithm = 0;
			this.FValidated = false;
			this.FValid = false;
			if (this.FToken != null)
			{
				object token = this.FToken;
				SBUtils.__Global.FreeAndNil(ref token);
				this.FToken = (SBPKIAsync.TElPublicKeyComputationToken)token;
			}

    } // sbx240M.TElBuiltInDSACryptoKey.Reset

    /// <summary>
    /// Two input formats are accepted. With the STD_FORMAT parameter set, the input is a
    /// SubjectPublicKeyInfo-shaped structure carrying the DSA OID, the parameters P, Q and G, and
    /// Y. Otherwise it is a bare INTEGER holding only Y. Any other layout throws "Invalid public
    /// key".
    /// </summary>
    public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
    { 
			bool valid = false;
			int tagID = 0;
			byte[] pValue = null;
			byte[] qValue = null;
			byte[] gValue = null;
			byte[] yValue = null;
			object tagObject;
			this.FValidated = false;
			this.FValid = false;
			// Expected shape: SEQUENCE (tag 48) holding SEQUENCE { OID, SEQUENCE { INTEGER P,
			// INTEGER Q, INTEGER G } } followed by a BIT STRING (tag 3). The OID must equal
			// SB_OID_DSA.
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				SBASN1Tree.TElASN1ConstrainedTag tag;
				tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!tag.LoadFromBuffer(buffer, startIndex, count))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
					else if (tag.Count == 1 && tag.GetField(0).CheckType(48, true) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).Count == 2 && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0).CheckType(48, true) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1).CheckType(3, false))
					{
						SBASN1Tree.TElASN1ConstrainedTag seq;
						seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(0));
						if (seq.Count == 2 && seq.GetField(0).CheckType(6, false) && seq.GetField(1).CheckType(48, true) && SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0)).Content, (byte[])SBConstants.__Global.SB_OID_DSA))
						{
							seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(1));
							if (seq.Count == 3 && seq.GetField(0).CheckType(2, false) && seq.GetField(1).CheckType(2, false) && seq.GetField(2).CheckType(2, false))
							{
								pValue = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0)).Content;
								qValue = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(1)).Content;
								gValue = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(2)).Content;
								yValue = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).GetField(1)).Content;
								// The first BIT STRING byte is the unused-bits count, so it is
								// dropped before the rest is read as an ASN.1 INTEGER to get Y. An
								// empty BIT STRING leaves valid false and throws.
								if (((yValue != null ? yValue.Length : 0) > 0))
								{
									yValue = SBBufferUtils.__Global.CloneArray(yValue, 1, (yValue != null ? yValue.Length : 0) - 1);
									yValue = SBASN1Tree.__Global.ASN1ReadSimpleValue(yValue, ref tagID);
									valid = true;
								}
							}
						}
					}
					// Components are replaced only after the whole structure has parsed. X and the
					// blob are emptied, so the key becomes public-only.
					if (valid)
					{
						this.FP = pValue;
						this.FQ = qValue;
						this.FG = gValue;
						this.FY = yValue;
						this.FX = SBUtils.__Global.EmptyArray();
						SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
						this.FIsSecret = false;
						this.FIsPublic = true;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				}
				finally
				{
					tagObject = tag;
					SBUtils.__Global.FreeAndNil(ref tagObject);
					tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
				}
			}
			else
			{
				// The bare format carries Y alone, so only FY is replaced. P, Q and G, and the
				// flags, stay as they were.
				SBASN1Tree.TElASN1ConstrainedTag tag;
				tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					valid = false;
					if (tag.LoadFromBuffer(buffer, startIndex, count))
					{
						if (tag.Count == 1 && tag.GetField(0).CheckType(2, false))
						{
							this.FY = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)).Content;
							valid = true;
						}
					}
					if (!(valid))
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
					}
				}
				finally
				{
					tagObject = tag;
					SBUtils.__Global.FreeAndNil(ref tagObject);
					tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
				}
			}

    } // sbx240M.TElBuiltInDSACryptoKey.ImportPublic

    /// <summary>
    /// Decodes a private-key blob into all five components. It reports an error if any component
    /// comes back empty, and it keeps the original bytes as FKeyBlob so ExportSecret returns them
    /// unchanged.
    /// </summary>
    public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
    {
      int pSize = 0;
			int qSize = 0;
			int gSize = 0;
			int ySize = 0;
			int xSize = 0;
			byte[] blob = null;
      try
			{
			this.FValidated = false;
			this.FValid = false;
		
			// Decoding works on a private copy of the given range, which the finally block
			// releases whether or not decoding succeeds.
			blob = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
			SBDSA.__Global.DecodePrivateKey(blob, this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize);
			// The first decode is used for its reported sizes. If any size is zero or negative,
			// the blob lacks a component, and the method throws before any array is resized.
			if ((pSize <= 0) || (qSize <= 0) || (gSize <= 0) || (ySize <= 0) || (xSize <= 0))
				throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
			SBUtils.__Global.SetLength(ref this.FP, pSize);
			SBUtils.__Global.SetLength(ref this.FQ, qSize);
			SBUtils.__Global.SetLength(ref this.FG, gSize);
			SBUtils.__Global.SetLength(ref this.FY, ySize);
			SBUtils.__Global.SetLength(ref this.FX, xSize);
			if (SBDSA.__Global.DecodePrivateKey(blob, this.FP, ref pSize, ref this.FQ, ref qSize, ref this.FG, ref gSize, ref this.FY, ref ySize, ref this.FX, ref xSize))
			{
				this.FIsPublic = true;
				this.FIsSecret = true;
				// The blob keeps exactly count bytes of the input, copied from the start of the
				// cloned range.
				SBUtils.__Global.SetLength(ref this.FKeyBlob, count);
				SBBufferUtils.__Global.SBMove(blob, 0, this.FKeyBlob, 0, (this.FKeyBlob != null ? this.FKeyBlob.Length : 0));
				this.NormalizeParams();
			}
			else
			{
				throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
			}
      }
      finally
			{
				SBUtils.__Global.ReleaseArray(ref blob);
			}

    } // sbx240M.TElBuiltInDSACryptoKey.ImportSecret

    /// <summary>
    /// Size-query protocol: with size 0, the needed length is returned in size and nothing is
    /// written. A non-zero size that is too small throws "Buffer too small". Otherwise the key is
    /// written and size is set to the written length.
    /// </summary>
    public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
    { 
			byte[] temp = null;
			int needed = 0;
			object tagObject;
			if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				// For the standard format, needed is an upper estimate of the encoded length: the
				// four component lengths plus 80 bytes for tags, lengths and the OID. For example,
				// 128 + 20 + 128 + 128 + 80 gives 484.
				needed = ((this.FP != null ? this.FP.Length : 0) + (this.FQ != null ? this.FQ.Length : 0) + (this.FG != null ? this.FG.Length : 0) + (this.FY != null ? this.FY.Length : 0) + 80);
				if (needed <= size)
				{
					SBASN1Tree.TElASN1ConstrainedTag root;
					root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						SBASN1Tree.TElASN1ConstrainedTag algorithm;
						SBASN1Tree.TElASN1SimpleTag simple;
						SBASN1Tree.TElASN1ConstrainedTag dsaParams;
						root.TagId = 48;
						algorithm = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(true)));
						algorithm.TagId = 48;
						simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(algorithm.GetField(algorithm.AddField(false)));
						simple.TagId = 6;
						simple.Content = (byte[])SBConstants.__Global.SB_OID_DSA;
						dsaParams = SBASN1Tree.TElASN1CustomTag.op_Implicit(algorithm.GetField(algorithm.AddField(true)));
						dsaParams.TagId = 48;
						simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(dsaParams.GetField(dsaParams.AddField(false)));
						simple.TagId = 2;
						simple.Content = SBBufferUtils.__Global.CloneArray(this.FP);
						simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(dsaParams.GetField(dsaParams.AddField(false)));
						simple.TagId = 2;
						simple.Content = SBBufferUtils.__Global.CloneArray(this.FQ);
						simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(dsaParams.GetField(dsaParams.AddField(false)));
						simple.TagId = 2;
						simple.Content = SBBufferUtils.__Global.CloneArray(this.FG);
						simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(false)));
						simple.TagId = 3;
						// The BIT STRING content is a zero unused-bits byte followed by Y encoded
						// as an INTEGER, which is the layout the standard branch of ImportPublic
						// reads back.
						simple.Content = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromByte(0), SBBufferUtils.__Global.CloneArray(SBASN1Tree.__Global.FormatAttributeValue(2, this.FY)));
						root.SaveToBuffer(ref buffer, ref size);
					}
					finally
					{
						tagObject = root;
						SBUtils.__Global.FreeAndNil(ref tagObject);
						root = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
					}
				}
				else
				{
				if (size == 0)
				{
					size = needed;
				}
				else
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
				}
				}
			}
			else
			{
				SBASN1Tree.TElASN1SimpleTag simple;
				simple = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
				try
				{
					simple.TagId = 2;
					simple.Content = this.FY;
					// Saving with needed set to 0 only measures the encoded INTEGER. The second
					// save, after temp has been sized, writes it, and the bytes are then copied to
					// startIndex.
					needed = 0;
					simple.SaveToBuffer(ref temp, ref needed);
					if (needed <= size)
					{
						SBUtils.__Global.SetLength(ref temp, needed);
						simple.SaveToBuffer(ref temp, ref size);
						SBBufferUtils.__Global.SBMove(temp, 0, buffer, startIndex, size);
					}
					else if (size == 0)
					{
						size = needed;
					}
					else
					{
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
				finally
				{
					tagObject = simple;
					SBUtils.__Global.FreeAndNil(ref tagObject);
					simple = (SBASN1Tree.TElASN1SimpleTag)tagObject;
					SBUtils.__Global.ReleaseArray(ref temp);
				}
			}

    } // sbx240M.TElBuiltInDSACryptoKey.ExportPublic

    /// <summary>
    /// Returns the stored blob, not a fresh encoding, so a key built only through SetKeyProp has an
    /// empty blob. With size 0 the blob length is reported. Otherwise size must be at least the
    /// blob length and is reset to it. For example, a 400-byte blob with size 500 copies 400 bytes
    /// and sets size to 400.
    /// </summary>
    public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
    { 

			if (size == 0)
			{
				size = (this.FKeyBlob != null ? this.FKeyBlob.Length : 0);
			}
			else
			{
			if (size < ((this.FKeyBlob != null ? this.FKeyBlob.Length : 0)))
			{
				throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
			}
			else
			size = (this.FKeyBlob != null ? this.FKeyBlob.Length : 0);
			SBBufferUtils.__Global.SBMove(this.FKeyBlob, 0, buffer, startIndex, size);
			}

    } // sbx240M.TElBuiltInDSACryptoKey.ExportSecret

    /// <summary>
    /// Makes a deep copy of every component, the blob, the flags and the cached validity. The new
    /// key starts with no signing token, because FToken and FSingleUse are not copied.
    /// </summary>
    public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
    { 
		SBCryptoProv.TElCustomCryptoKey return_value = null;

      TElBuiltInDSACryptoKey copy;
			copy = new TElBuiltInDSACryptoKey(this.FCryptoProvider);
			copy.FKeyBlob = SBBufferUtils.__Global.CloneArray(this.FKeyBlob);
			copy.FP = SBBufferUtils.__Global.CloneArray(this.FP);
			copy.FQ = SBBufferUtils.__Global.CloneArray(this.FQ);
			copy.FG = SBBufferUtils.__Global.CloneArray(this.FG);
			copy.FY = SBBufferUtils.__Global.CloneArray(this.FY);
			copy.FX = SBBufferUtils.__Global.CloneArray(this.FX);
			copy.FIsPublic = this.FIsPublic;
			copy.FIsSecret = this.FIsSecret;
			copy.FHashAlgorithm = this.FHashAlgorithm;
			copy.FStrictValidation = this.FStrictValidation;
			copy.FValidated = this.FValidated;
			copy.FValid = this.FValid;
			return_value = copy;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.Clone

    /// <summary>
    /// Clones the whole key, then strips X and the blob from the copy, so the original keeps its
    /// secret part.
    /// </summary>
    public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
    { 
		SBCryptoProv.TElCustomCryptoKey return_value = null;

      SBCryptoProv.TElCustomCryptoKey cloned;
			TElBuiltInDSACryptoKey copy;
			cloned = this.Clone(parameters);
			copy = cloned as TElBuiltInDSACryptoKey;
			copy.ClearSecret();
			return_value = cloned;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.ClonePublic

    /// <summary>
    /// Clearing the public part also clears the secret part, because Reset empties every component
    /// and flag.
    /// </summary>
    public override void ClearPublic()
    { 

			this.Reset();

    } // sbx240M.TElBuiltInDSACryptoKey.ClearPublic

    /// <summary>
    /// Dropping X invalidates the cached validity, because the check for a public-only key differs
    /// from the check for a secret key.
    /// </summary>
    public override void ClearSecret()
    { 

			// Only X and the private blob are cleared, and P, Q, G and Y are kept.
			this.FX = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
			this.FIsSecret = false;
			this.FValidated = false;
			this.FValid = false;

    } // sbx240M.TElBuiltInDSACryptoKey.ClearSecret

    /// <summary>
    /// Sets one component or option by property ID, clearing the cached validity first. Property
    /// IDs not listed go to the base class, and QBITS is rejected as read-only. Afterwards both
    /// flags are recomputed from which components are non-empty.
    /// </summary>
    public override void SetKeyProp(byte[] propID, byte[] value)
    { 
			this.FValidated = false;
			this.FValid = false;
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION))
				this.FStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
				this.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				this.FP = SBBufferUtils.__Global.CloneArray(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				this.FQ = SBBufferUtils.__Global.CloneArray(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				this.FG = SBBufferUtils.__Global.CloneArray(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_X))
				this.FX = SBBufferUtils.__Global.CloneArray(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				this.FY = SBBufferUtils.__Global.CloneArray(value);
			else
			if (
				SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
			else	
				base.SetKeyProp(propID, value);
			// Public needs P, Q, G and Y, and secret needs P, Q, G and X. For example, setting
			// only P, Q, G and X gives a key that is secret but not public.
			this.FIsPublic = ((this.FP != null ? this.FP.Length : 0) > 0) && ((this.FQ != null ? this.FQ.Length : 0) > 0) && ((this.FG != null ? this.FG.Length : 0) > 0) && ((this.FY != null ? this.FY.Length : 0) > 0);
			this.FIsSecret = ((this.FP != null ? this.FP.Length : 0) > 0) && ((this.FQ != null ? this.FQ.Length : 0) > 0) && ((this.FG != null ? this.FG.Length : 0) > 0) && ((this.FX != null ? this.FX.Length : 0) > 0);

    } // sbx240M.TElBuiltInDSACryptoKey.SetKeyProp

    /// <summary>
    /// Starts a background DSA signing precomputation from P, Q and G through the global async
    /// calculator. The returned token is kept in FToken. It throws if a token already exists or if
    /// the key exceeds the provider's MaxPublicKeySize.
    /// </summary>
    public override void PrepareForSigning(bool multiUse = false)
    {
				if (this.FToken != null)
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
				if (this.FCryptoProvider != null && this.FCryptoProvider.Options.MaxPublicKeySize > 0 && (this.Bits > this.FCryptoProvider.Options.MaxPublicKeySize))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
      // The P, Q and G big integers are temporaries built from the byte arrays. The finally block
      // destroys them after BeginDSASigning returns, including when it throws.
      SBMath.TLInt p;
			SBMath.__Global.LCreate(out p);
			SBMath.TLInt q;
			SBMath.__Global.LCreate(out q);
			SBMath.TLInt g;
			SBMath.__Global.LCreate(out g);
			try
			{
				SBMath.__Global.PointerToLInt(ref p, this.FP, 0, (this.FP != null ? this.FP.Length : 0));
				SBMath.__Global.PointerToLInt(ref q, this.FQ, 0, (this.FQ != null ? this.FQ.Length : 0));
				SBMath.__Global.PointerToLInt(ref g, this.FG, 0, (this.FG != null ? this.FG.Length : 0));
				this.FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSASigning(p, q, g);
				this.FSingleUse = !(multiUse);
			}
			finally
			{
			SBMath.__Global.LDestroy(ref p);
			SBMath.__Global.LDestroy(ref q);
			SBMath.__Global.LDestroy(ref g);
			}

    } // sbx240M.TElBuiltInDSACryptoKey.PrepareForSigning

    /// <summary>
    /// Cancels the pending precomputation and frees its token, in the finally block so the token is
    /// freed even if Cancel throws. Without a token it does nothing.
    /// </summary>
    public override void CancelPreparation()
    { 

			if (this.FToken != null)
			{
			try
			{
				this.FToken.Cancel();
			}
			finally
			{
					object token = this.FToken;
					SBUtils.__Global.FreeAndNil(ref token);
					this.FToken = (SBPKIAsync.TElPublicKeyComputationToken)token;
			}
			}

    } // sbx240M.TElBuiltInDSACryptoKey.CancelPreparation

    /// <summary>
    /// Reports false when nothing is pending, so callers cannot tell "no preparation" from "still
    /// running" through this method alone.
    /// </summary>
    public override bool AsyncOperationFinished()
    { 
		bool return_value = false;

      if (this.FToken != null)
				return_value = this.FToken.Finished;
			else
				return_value = false;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.AsyncOperationFinished

    /// <summary>
    /// Compares the components with the other key's properties in the order P, Q, G, X, Y, stopping
    /// comparison at the first mismatch. X is skipped when publicOnly is true. A key of a different
    /// algorithm is never equal.
    /// </summary>
    public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
    { 
		bool return_value = false;

      byte[] prop = null;
	try
	{
		return_value = false;
		if (this.Algorithm != source.Algorithm)
		{
		return return_value;
		}
		return_value = true;
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
		if (return_value)
		{
			// Every component is compared from offset 0 after its length is checked.
			return_value = ((this.FP != null ? this.FP.Length : 0) == (prop != null ? prop.Length : 0)) && (SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, (this.FP != null ? this.FP.Length : 0)));
		}
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
		if (return_value)
		{
			return_value = ((this.FQ != null ? this.FQ.Length : 0) == (prop != null ? prop.Length : 0));
		}
		if (return_value)
		return_value = SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, (this.FQ != null ? this.FQ.Length : 0));
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
		if (return_value)
		{
			return_value = ((this.FG != null ? this.FG.Length : 0) == (prop != null ? prop.Length : 0));
		}
		if (return_value)
		{
			return_value = (SBBufferUtils.__Global.CompareMem(this.FG, 0, prop, 0, (this.FG != null ? this.FG.Length : 0)));
		}
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
		// An absent X on both sides, with both lengths 0, counts as equal, so two public-only keys
		// can compare equal even with publicOnly false.
		if (return_value && !publicOnly)
		{
			return_value = ((this.FX != null ? this.FX.Length : 0) == (prop != null ? prop.Length : 0));
		}
		if (return_value && !publicOnly)
			return_value = SBBufferUtils.__Global.CompareMem(this.FX, 0, prop, 0, (this.FX != null ? this.FX.Length : 0));
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
		if (return_value)
		{
			return_value = ((this.FY != null ? this.FY.Length : 0) == (prop != null ? prop.Length : 0));
		}	
		if (return_value)
			return_value = SBBufferUtils.__Global.CompareMem(this.FY, 0, prop, 0, (this.FY != null ? this.FY.Length : 0));
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref prop);
	}

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.Equals

    /// <summary>
    /// Checks only the domain parameters P, Q and G, so two different key pairs that share those
    /// parameters match. Y and X are not read.
    /// </summary>
    public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
    { 
		bool return_value = false;

      byte[] prop = null;
	try
	{
		return_value = false;
		if (this.Algorithm != source.Algorithm)
		{
		return return_value;
		}
		return_value = true;
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
		if (return_value)
		{
			return_value = ((this.FP != null ? this.FP.Length : 0) == (prop != null ? prop.Length : 0)) && (SBBufferUtils.__Global.CompareMem(this.FP, 0, prop, 0, (this.FP != null ? this.FP.Length : 0)));
		}
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
		if (return_value)
		{
			return_value = ((this.FQ != null ? this.FQ.Length : 0) == (prop != null ? prop.Length : 0));
		}
		if (return_value)
		return_value = SBBufferUtils.__Global.CompareMem(this.FQ, 0, prop, 0, (this.FQ != null ? this.FQ.Length : 0));
		prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
		if (return_value)
		{
			return_value = ((this.FG != null ? this.FG.Length : 0) == (prop != null ? prop.Length : 0));
		}
		if (return_value)
		{
			return_value = (SBBufferUtils.__Global.CompareMem(this.FG, 0, prop, 0, (this.FG != null ? this.FG.Length : 0)));
		}
	}
	finally
	{
		SBUtils.__Global.ReleaseArray(ref prop);
	}

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.Matches

    /// <summary>
    /// Every instance returns the one shared meta-class object.
    /// </summary>
    public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
    { 
		SBCryptoProv.TElCustomCryptoKey.MetaClass return_value = null;

      return_value = DSAKeyMetaClass.Instance;

      return return_value;

    } // sbx240M.TElBuiltInDSACryptoKey.GetMetaClass

    /// <summary>
    /// Factory metadata for this key type: it reports the concrete type and creates new instances
    /// bound to a given provider.
    /// </summary>
    public sealed class DSAKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
    { 
      /// <summary>
      /// Created once in the static constructor and shared by all keys of this type through
      /// GetMetaClass.
      /// </summary>
      internal static readonly DSAKeyMetaClass Instance;

      public DSAKeyMetaClass()
      {
      }

      static DSAKeyMetaClass()
      {
        Instance = new DSAKeyMetaClass();
      }

      public override Type get_ActualType()
      { 
        Type return_value = null;

      return_value = typeof(TElBuiltInDSACryptoKey);

        return return_value;

      } // sbx240M.TElBuiltInDSACryptoKey.DSAKeyMetaClass.get_ActualType

      /// <summary>
      /// Each call builds a new, reset key for the given provider, just as the public constructor
      /// does.
      /// </summary>
      public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
      { 
        object return_value = null;

      return_value = new TElBuiltInDSACryptoKey(provider);

        return return_value;

      } // sbx240M.TElBuiltInDSACryptoKey.DSAKeyMetaClass.new

    } // DSAKeyMetaClass

  } // TElBuiltInDSACryptoKey
} // namespace sbx240M
