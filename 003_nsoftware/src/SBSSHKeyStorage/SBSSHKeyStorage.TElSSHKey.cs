/*
 * Signs and verifies data with the key's RSA, ECDSA or EdDSA material in the SSH wire format. It
 * also loads DSA values from a PKCS#8 private key and derives key bytes from a password with a
 * bcrypt-based PBKDF. Sign picks the hash and algorithm name from FAlgorithm, CurveID and
 * FHashAlgorithm, while ValidateSignature picks them from the name inside the blob, so their
 * per-curve hash choices must match. Every crypto helper is created per call and freed in a
 * finally block. Output-producing helper calls run twice: first to learn the needed length, then
 * to fill the resized buffer.
 */
using SBUtils;
using SBASN1Tree;
using SBSSHConstants;
using SBSSHUtils;
using SBPKCS8;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;
using SBHashFunction;
using SBBCrypt;
using SBStrUtils;
using SBBufferUtils;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey 
	{
		/// <summary>
		/// Produces an SSH signature blob with the algorithm name and the raw signature, each as a
		/// length-prefixed string, and returns 0. A key that is not private, or an unsupported
		/// algorithm or hash, returns a nonzero code and leaves Sig unassigned.
		/// </summary>
		protected internal int Sign(byte[] UnhashedData, ref byte[] Sig)
		{
			// Signing needs the private part, so a public-only key stops here before any crypto
			// object is created.
			if (!this.IsPrivate)
			{
				return 3336;
			}
			byte[] algIDStr;
			byte[] sigVal = null;
			int hashAlg;

			if (this.FAlgorithm == 0)
			{
				// The value 32767 in FHashAlgorithm falls back to 28932; any other value is used
				// as given and must be one of the two ids checked below.
				if (this.FHashAlgorithm == 32767)
				{
					hashAlg = 28932;
				}
				else
				{
					hashAlg = this.FHashAlgorithm;
				}

				// The hash id decides which RSA name is written; for example hashAlg 28934 writes
				// SSH_RSA_SHA512_ID, and any third id is rejected with 3333.
				if (hashAlg ==  28932) 
				{
					algIDStr = (byte[])SBSSHConstants.__Global.SSH_RSA_SHA256_ID;
				} 
				else if(hashAlg == 28934)
				{
					algIDStr = (byte[])SBSSHConstants.__Global.SSH_RSA_SHA512_ID;
				}
				else
				{
					return 3333;
				}

				var rsaCrypto = new TElRSAPublicKeyCrypto();
				try
				{
					rsaCrypto.HashAlgorithm = hashAlg;
					// InputIsHash is cleared because what is passed in is the raw, unhashed
					// message.
					rsaCrypto.InputIsHash = false;
					rsaCrypto.KeyMaterial = this.FKeyMaterial;
					int sigLen = 0;
					// The first call runs with sigVal still null and only reports the needed
					// length in sigLen; the buffer is then sized to it.
					rsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref
						sigVal, 0, ref sigLen);
					SBUtils.__Global.SetLength(ref sigVal, sigLen);
					// second call to receive the actual signature
					rsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref
						sigVal, 0, ref sigLen);
					// Trims sigVal to the length the second call actually wrote, which can be
					// shorter than the first estimate.
					SBUtils.__Global.SetLength(ref sigVal, sigLen);
				}
				finally
				{
					// FreeAndNil takes an object by ref, so the instance goes through a temporary
					// and the reference is copied back.
					object tempObj = rsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					rsaCrypto = (TElRSAPublicKeyCrypto)tempObj;
				}
			}
			else if (this.FAlgorithm == 2)
			{
				// ECDSA names are the ECDSA prefix followed by the UTF-8 curve name at index
				// CurveID, so CurveID must be a valid index into SSH2CurveIdentifierStrings.
				algIDStr = SBBufferUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_ECDSA_PREFIX, SBStrUtils.__Global.StrToUTF8(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[this.CurveID]));
				var dsaCrypto = new TElECDSAPublicKeyCrypto();
				try
				{
					// Hash per curve: CurveID 1 or 8 uses 28933, CurveID 2, 9, 10 or 11 uses
					// 28934, and every other curve uses 28932. ValidateSignature repeats this
					// table, and both must stay the same.
					if (this.CurveID == 1 || this.CurveID == 8)
					{
						dsaCrypto.HashAlgorithm = 28933;
					}
					else if (this.CurveID == 2 || this.CurveID == 9 || this.CurveID == 10 || this.CurveID ==
						11) 
					{
						dsaCrypto.HashAlgorithm = 28934;
					}
					else 
					{
						dsaCrypto.HashAlgorithm = 28932;
					}
					dsaCrypto.KeyMaterial = this.FKeyMaterial;
					dsaCrypto.InputIsHash = false;
					int sigLen = 0;
					dsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref 
						sigVal, 0, ref sigLen);
					SBUtils.__Global.SetLength(ref sigVal, sigLen);
					// second call to receive the actual signature
					dsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref 
						sigVal, 0, ref sigLen);
					SBUtils.__Global.SetLength(ref sigVal, sigLen);

					byte[] r = null;
					byte[] s = null;
					int rLen = 0;
					int sLen = 0;
					// Splits the helper's signature into r and s, again with a length query
					// followed by the real decode.
					dsaCrypto.DecodeSignature(sigVal, 0, sigLen, ref r, 0, ref rLen, ref s, 0, ref sLen);
					SBUtils.__Global.SetLength(ref r, rLen);
					SBUtils.__Global.SetLength(ref s, sLen);
					// second call to receive the actual signature
					dsaCrypto.DecodeSignature(sigVal, 0, sigLen, ref r, 0, ref rLen, ref s, 0, ref sLen);
					SBUtils.__Global.SetLength(ref r, rLen);
					SBUtils.__Global.SetLength(ref s, sLen);
					// note that we do not encode the signature as ASN.1 for SSH
					sigVal = SBBufferUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteSSH2MPInt(r, r.Length),
						SBSSHUtils.__Global.WriteSSH2MPInt(s, s.Length));
				}
				finally
				{
					object tempObj = dsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					dsaCrypto = (TElECDSAPublicKeyCrypto)tempObj;
				}
			}
			else if (this.FAlgorithm == 3)
			{
				var eddsaCrypto = new TElEdDSAPublicKeyCrypto();
				try
				{
					eddsaCrypto.HashAlgorithm = 28934;
					// EdDSA always sets hash id 28934 and takes the variant from CurveID: 12 gives
					// Ed25519 and its name, and anything else gives Ed448.
					if (this.CurveID == 12)
					{
						eddsaCrypto.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
						algIDStr = (byte[])SBSSHConstants.__Global.SSH_ED25519_ID;
					}
					else
					{
						eddsaCrypto.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
						algIDStr = (byte[])SBSSHConstants.__Global.SSH_ED448_ID;
					}
					eddsaCrypto.KeyMaterial = this.FKeyMaterial;
					eddsaCrypto.InputIsHash = false;
					int sigLen = 0;
					eddsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref 
						sigVal, 0, ref sigLen);
					SBUtils.__Global.SetLength(ref sigVal, sigLen);
					// second call to receive the actual signature
					eddsaCrypto.SignDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, ref 
						sigVal, 0, ref sigLen);
					SBUtils.__Global.SetLength(ref sigVal, sigLen);
				}
				finally
				{
					object tempObj = eddsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					eddsaCrypto = (TElEdDSAPublicKeyCrypto)tempObj;
				}
			}
			else
			{
				return 3333;
			}
			// ValidateSignature reads back exactly this layout, the name string followed by the
			// signature string, with two ReadBuffer calls.
			Sig = SBBufferUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteString(algIDStr, false), SBSSHUtils.__Global.WriteString(sigVal, false));
			return 0;
		}

		/// <summary>
		/// Returns true only when the helper reports pkvrSuccess. Unrecognised RSA names, ECDSA
		/// names without the prefix or with an unknown curve, and other FAlgorithm values give
		/// false without verifying.
		/// </summary>
		protected internal bool ValidateSignature(byte[] UnhashedData, byte[] Sig)
		{
			// Sig is read as two SSH strings: the name at offset 0, then the signature after the
			// name's 4-byte length prefix and its bytes. For example, a 19-byte name puts the
			// signature string at offset 23.
			byte[] algID = SBSSHUtils.__Global.ReadBuffer(Sig, 0, (Sig != null) ? Sig.Length : 0);
			byte[] sigVal = SBSSHUtils.__Global.ReadBuffer(Sig, 4 + ((algID != null) ? algID.Length : 0), (Sig != null) ? Sig.Length : 0);
			bool retVal = false;
			if (this.FAlgorithm == 0)
			{
				int hashAlg;
				// RSA accepts the plain name and both certificate name forms for each hash; the
				// name, not FHashAlgorithm, decides the hash.
				if (SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA256_CERT_ID)
					|| SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA256_CERT01_ID)
					|| SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA256_ID))
				{
					hashAlg = 28932;
				}
				else if (SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA512_CERT_ID)
					|| SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA512_CERT01_ID)
					|| SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
				{
					hashAlg = 28934;
				}
				else
				{
					return retVal;
				}
				var rsaCrypto = new TElRSAPublicKeyCrypto();
				try
				{
					rsaCrypto.HashAlgorithm = hashAlg;
					rsaCrypto.InputIsHash = false;
					rsaCrypto.KeyMaterial = this.FKeyMaterial;
					retVal = rsaCrypto.VerifyDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, sigVal, 0, (sigVal != null) ? sigVal.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally
				{
					object tempObj = rsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					rsaCrypto = (TElRSAPublicKeyCrypto)tempObj;
				}
			}
			else if (this.FAlgorithm == 2)
			{
				// The name must contain the ECDSA identifier; the bytes after the identifier's
				// length are then taken as the curve name.
				if (SBStrUtils.__Global.MemPos((byte[])SBSSHConstants.__Global.SSH_ECDSA_ID, (SBSSHConstants.__Global.SSH_ECDSA_ID != null) ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0, algID, (algID != null) ? algID.Length : 0) >= 0)
				{
					string curveName = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArray(algID,
						(SBSSHConstants.__Global.SSH_ECDSA_ID != null) ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0,
						((algID != null) ? algID.Length : 0) - ((SBSSHConstants.__Global.SSH_ECDSA_ID != null) ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0)));
					int curveID = -1;
					int upperBound = 13;
					int i;
					// Linear search over indices 0 to 13 of SSH2CurveIdentifierStrings; the first
					// equal entry gives curveID.
					for (i = 0; i <= upperBound; i++)
					{
						if (SBStrUtils.__Global.StringEquals(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i]
							, curveName))
						{
							curveID = i;
							break;
						}
					}
					if (curveID == -1)
					{
						return retVal;
					}
					// The SSH ECDSA signature holds r and s as two length-prefixed values; s
					// starts after r's 4-byte length and r's bytes.
					byte[] r = SBSSHUtils.__Global.ReadBuffer(sigVal, 0, (sigVal != null) ? sigVal.Length : 0)
						;
					byte[] s = SBSSHUtils.__Global.ReadBuffer(sigVal, 0 + ((r != null) ? r.Length : 0) + 4,
						(sigVal != null) ? sigVal.Length : 0);
					var dsaCrypto = new TElECDSAPublicKeyCrypto();
					try
					{
						int sigLen = 0;
						byte[] concatSig = null;
						// EncodeSignature turns r and s back into the helper's own signature form,
						// reversing DecodeSignature in Sign, with the same length-query pattern.
						dsaCrypto.EncodeSignature(r, 0, (r != null) ? r.Length : 0, s, 0, (s != null) ? s.Length : 0
							, ref concatSig, 0, ref sigLen);
						SBUtils.__Global.SetLength(ref concatSig, sigLen);
						// one more call for actual signature
						dsaCrypto.EncodeSignature(r, 0, (r != null) ? r.Length : 0, s, 0, (s != null) ? s.Length : 0
							, ref concatSig, 0, ref sigLen);
						// Must mirror the curve-to-hash table in Sign, otherwise signatures made
						// by Sign would not verify here.
						if (curveID ==  1 || curveID ==  8) 
						{
							dsaCrypto.HashAlgorithm = 28933;
						}
						else if (curveID ==  2 || curveID ==  9 || curveID ==  10 || curveID ==  11) 
						{
							dsaCrypto.HashAlgorithm = 28934;
						}
						else 
						{
							dsaCrypto.HashAlgorithm = 28932;
						}
						dsaCrypto.KeyMaterial = this.FKeyMaterial;
						dsaCrypto.InputIsHash = false;
						retVal = dsaCrypto.VerifyDetached(UnhashedData, 0, (UnhashedData != null) ? UnhashedData.Length : 0, concatSig, 0, sigLen)
							== SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object tempObj = dsaCrypto;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						dsaCrypto = (TElECDSAPublicKeyCrypto)tempObj;
					}
				}
			}
			else if (this.FAlgorithm == 3)
			{
				var eddsaCrypto = new TElEdDSAPublicKeyCrypto();
				try
				{
					eddsaCrypto.HashAlgorithm = 28934;
					// Only the exact Ed25519 name selects Ed25519; any other name is verified as
					// Ed448.
					if (SBBufferUtils.__Global.CompareContent(algID, (byte[])SBSSHConstants.__Global.SSH_ED25519_ID))
					{
						eddsaCrypto.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
					}
					else
					{
						eddsaCrypto.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
					}

					eddsaCrypto.KeyMaterial = this.FKeyMaterial;
					eddsaCrypto.InputIsHash = false;
					retVal = eddsaCrypto.VerifyDetached(UnhashedData, 0, UnhashedData?.Length ?? 0, sigVal, 0, sigVal?.Length ?? 0)
							== SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally
				{
					object tempObj = eddsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					eddsaCrypto = (TElEdDSAPublicKeyCrypto)tempObj;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Reads a DSA private key from PKCS#8. KeyMaterial must be one ASN.1 INTEGER holding x,
		/// and KeyAlgorithmParams one SEQUENCE of three INTEGERs p, q and g. On success it derives
		/// FDSSY, rebuilds FKeyBlob and returns true. A shape mismatch returns false, possibly
		/// after DsaX was already assigned.
		/// </summary>
		protected internal bool ExtractDSAParamsFromPKCS8(SBPKCS8.TElPKCS8PrivateKey Key)
		{
			TElASN1ConstrainedTag privKeyTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (privKeyTag.LoadFromBuffer(Key.KeyMaterial, 0, (Key.KeyMaterial != null) ? Key.KeyMaterial.Length : 0))
				{
					// (0 << 6) + (0 << 5) + 2 is the ASN.1 identifier of a universal, primitive
					// INTEGER; the check needs exactly one such field.
					if (privKeyTag.Count == 1 && privKeyTag.GetField(0).CheckType((0 << 6) + (0 << 5
						) + (2), false))
					{
						this.DsaX = ((TElASN1CustomTag)privKeyTag.GetField(0)).Content;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			finally
			{
				object tempObj = privKeyTag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				privKeyTag = (TElASN1ConstrainedTag)tempObj;
			}
			var keyParamsTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!keyParamsTag.LoadFromBuffer(Key.KeyAlgorithmParams, 0, (Key.KeyAlgorithmParams != null) ? Key.KeyAlgorithmParams.Length : 0))
				{
					return false;
				}
				// (1 << 5) + 16 marks a constructed universal SEQUENCE, here the parameter block
				// that wraps p, q and g.
				if (keyParamsTag.Count != 1 || !keyParamsTag.GetField(0).CheckType((0 << 6) + (1
					 << 5) + (16), true))
				{
					return false;
				}
				var paramsTag = ((TElASN1ConstrainedTag)keyParamsTag.GetField(0));
				if (paramsTag.Count == 3 && paramsTag.GetField(0).CheckType((0 << 6) + (0 << 5) + (2)
					, false) && paramsTag.GetField(1).CheckType((0 << 6) + (0 << 5) + (2), false)
					 && paramsTag.GetField(2).CheckType((0 << 6) + (0 << 5) + (2), false))
				{
					this.DsaP = ((TElASN1CustomTag)paramsTag.GetField(0)).Content;
					this.DsaQ = ((TElASN1CustomTag)paramsTag.GetField(1)).Content;
					this.DsaG = ((TElASN1CustomTag)paramsTag.GetField(2)).Content;
					// FDSSY is computed only after P, Q and G are stored, together with the x read
					// above.
					this.FDSSY = this.ComputeDSSYFromDSSX();
				}
				else
				{
					return false;
				}
			}
			finally
			{
				object tempObj = keyParamsTag;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				keyParamsTag = (TElASN1ConstrainedTag)tempObj;
			}
			// now encode into SSH key
			int keyLen = 0;
			byte[] buf = null;
			var dsaKeyMaterial = new TElDSAKeyMaterial();
			try
			{
				// Length query: encodes p, q, g, y and x once to learn keyLen. FKeyBlob is then
				// sized, filled by the second call and trimmed again.
				dsaKeyMaterial.EncodePrivateKey(this.DsaP, 0, (this.DsaP != null) ? this.DsaP.Length : 0
					, this.DsaQ, 0, (this.DsaQ != null) ? this.DsaQ.Length : 0, this.DsaG, 0, (this.DsaG
					 != null) ? this.DsaG.Length : 0, this.FDSSY, 0, (this.FDSSY != null) ? this.FDSSY.Length
					 : 0, this.DsaX, 0, (this.DsaX != null) ? this.DsaX.Length : 0, ref buf, 0, ref keyLen
					);
				SBUtils.__Global.SetLength(ref this.FKeyBlob, keyLen);
				dsaKeyMaterial.EncodePrivateKey(this.DsaP, 0, (this.DsaP != null) ? this.DsaP.Length : 0
					, this.DsaQ, 0, (this.DsaQ != null) ? this.DsaQ.Length : 0, this.DsaG, 0, (this.DsaG
					 != null) ? this.DsaG.Length : 0, this.FDSSY, 0, (this.FDSSY != null) ? this.FDSSY.Length
					 : 0, this.DsaX, 0, (this.DsaX != null) ? this.DsaX.Length : 0, ref this.FKeyBlob
					, 0, ref keyLen);
				SBUtils.__Global.SetLength(ref this.FKeyBlob, keyLen);
			}
			finally
			{
				object tempObj = dsaKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				dsaKeyMaterial = (TElDSAKeyMaterial)tempObj;
			}
			return true;
		}

		/// <summary>
		/// Derives KeyLength bytes from Password and Salt. The password hash keys every
		/// EncryptRaw32 call, each 32-byte block is built over Rounds iterations, and the blocks
		/// are interleaved into the result rather than appended.
		/// </summary>
		protected internal byte[] BCrypt_PBKDF(string Password, byte[] Salt, int KeyLength, int
			 Rounds)
		{
			byte[] hash, tmpsum, sha2pass;
			int amt, stride, count, i, j;
			byte[] tmpout = null;
			byte[] countsalt = null;
			byte[] @out = null;
			int diff, origin;
			// necessary variables to shuffle the key bytes
			byte[] result = new byte[KeyLength];
			SBUtils.__Global.SetLength(ref @out, 32);
			SBUtils.__Global.SetLength(ref tmpout, 32);
			amt = KeyLength;
			sha2pass = SBStrUtils.__Global.StrToUTF8(Password);
			diff = amt;
			// origin is the number of 32-byte blocks needed, rounded up, and stride is the number
			// of bytes each block contributes. For KeyLength 48, origin = (48 + 31) / 32 = 2 and
			// stride = (48 + 1) / 2 = 24.
			origin = (int)(diff + (((byte[])tmpout).Length - 1)) / ((byte[])tmpout).Length;
			stride = (amt + origin - 1) / origin;
			// The password is hashed once with 28934, and this digest is reused as the first input
			// of every EncryptRaw32 call; the UTF-8 copy is released right after.
			hash = SBHashFunction.TElHashFunction.Hash(28934, (byte[])sha2pass, 0, (sha2pass != null) ? sha2pass.Length : 0);
			SBUtils.__Global.ReleaseArray(ref sha2pass, true);
			// countsalt is the salt followed by four bytes reserved for the block counter.
			SBUtils.__Global.SetLength(ref countsalt, ((Salt != null) ? Salt.Length : 0) + 4);
			SBBufferUtils.__Global.SBMove(Salt, 0, countsalt, 0, (Salt != null) ? Salt.Length : 0);
			count = 1;
			// calculate the first hash
			while (amt > 0)
			{
				// Writes count big-endian into the last four bytes, so block 1 hashes the salt
				// followed by 00 00 00 01.
				countsalt[((Salt != null) ? Salt.Length : 0) + 0] = (byte)((count >> 24) & 0xFF);
				countsalt[((Salt != null) ? Salt.Length : 0) + 1] = (byte)((count >> 16) & 0xFF);
				countsalt[((Salt != null) ? Salt.Length : 0) + 2] = (byte)((count >> 8) & 0xFF);
				countsalt[((Salt != null) ? Salt.Length : 0) + 3] = (byte)(count & 0xFF);
				tmpsum = SBHashFunction.TElHashFunction.Hash(28934, (byte[])countsalt
					, 0, ((Salt != null) ? Salt.Length : 0) + 4);
				SBBCrypt.TElBCrypt.EncryptRaw32(hash, tmpsum, ref tmpout);
				SBBufferUtils.__Global.SBMove(tmpout, 0, @out, 0, (@out != null) ? @out.Length : 0);
				// Rounds counts the first pass above, so this loop adds Rounds - 1 more passes.
				// Each pass hashes the previous tmpout, not the accumulated @out, and XORs the new
				// output into @out.
				for (i = 1; i < Rounds; i++)
				{
					tmpsum = SBHashFunction.TElHashFunction.Hash(28934, (byte[])tmpout
						, 0, (tmpout != null) ? tmpout.Length : 0);
					SBBCrypt.TElBCrypt.EncryptRaw32(hash, tmpsum, ref tmpout);
					SBUtils.__Global.ReleaseArray(ref tmpsum);
					for (j = 0; j <= ((byte[])@out).Length - 1; j++)
					{
						@out[j] = (byte)(@out[j] ^ tmpout[j]);
					}
				}
				// now we shuffle the key bytes
				stride = (int)SBUtils.__Global.Min((long)stride, (long)amt);
				for (i = 0; i <= stride - 1; i++)
				{
					// Byte i of block count lands at i * origin + count - 1. With origin 2, block
					// 1 fills the even positions 0 to 46 and block 2 the odd positions 1 to 47.
					result[i * origin + (count - 1)] = @out[i];
				}
				amt -= stride;
				count++;
			}
			// Scratch buffers are released before returning; only result leaves the method.
			SBUtils.__Global.ReleaseArray(ref @out, true);
			SBUtils.__Global.ReleaseArray(ref tmpout, true);
			SBUtils.__Global.ReleaseArray(ref countsalt);
			return result;
		}
	}
}
