/*
 * Installs the negotiated symmetric keys for each direction of the connection and checks detached
 * signatures with DSA, ECDSA, EdDSA and ML-DSA public keys. SSH2SetEncryptionKeys builds the
 * outgoing key material and cipher objects, and SSH2SetDecryptionKeys does the same for incoming
 * data; each frees whatever objects the previous call left in those fields before building new
 * ones. For algorithm codes 35 and 36 each direction gets a second key material and a second
 * cipher from SSH2GetChaCha20SymmetricCrypto. Each validator builds short-lived crypto and key
 * objects, frees them in finally blocks, and returns true only for pkvrSuccess.
 */
using System;

using SBSymmetricCrypto;
using SBUtils;
using SBCryptoProv;

namespace SBSSHClient
{
	public partial class TElSSHClient
	{
		/// <summary>
		/// Rebuilds all outgoing cipher state from Key and IV, which are split or routed according
		/// to FEncryptionAlgorithmCS; FOutputCrypto is ready to encrypt only once this method
		/// returns.
		/// </summary>
		protected internal void SSH2SetEncryptionKeys(byte[] Key, byte[] IV)
		{
			byte[] Key1 = null;
			byte[] Key2 = null;
			int KeyPartLength;
			object tmp;
			
			// The old key material is freed before it is replaced, so objects from an earlier key
			// exchange are released rather than left behind.
			if (FOutputKeyMaterial != null)
			{
				tmp = FOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOutputKeyMaterial = (TElSymmetricKeyMaterial)tmp;
			}
			FOutputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			// For codes 35 and 36 the key is split into two equal halves, one for each of the two
			// ciphers set up further down.
			if (FEncryptionAlgorithmCS == 35 ||
				FEncryptionAlgorithmCS == 36)
			{
				if (FOutputKeyMaterial1 != null)
				{
					tmp = FOutputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FOutputKeyMaterial1 = (TElSymmetricKeyMaterial)tmp;
				}
				FOutputKeyMaterial1 = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				// With a 64-byte Key this gives 32: bytes 0 to 31 become Key1 and bytes 32 to 63
				// become Key2. With 65 bytes the last byte is dropped; with a null Key both halves
				// are empty and no copy is made.
				KeyPartLength = (Key == null? 0: ((Key).Length)) / 2;
				SBUtils.__Global.SetLength(ref Key2, KeyPartLength);
				SBUtils.__Global.SetLength(ref Key1, KeyPartLength);

				if (KeyPartLength > 0)
				{
					SBBufferUtils.__Global.SBMove(Key, 0, Key1, 0, KeyPartLength);
					SBBufferUtils.__Global.SBMove(Key, KeyPartLength, Key2, 0, KeyPartLength);
				}

				// The second half goes to the secondary key material and the first half to the
				// main one.
				FOutputKeyMaterial1.Key = Key2;
				FOutputKeyMaterial.Key = Key1;
			}
			else
				FOutputKeyMaterial.Key = SBStrUtils.__Global.SBCopy(Key);

			// For codes 31 to 36 the IV is not put in the key material; it is cloned into
			// FClientIV, and the client counter fields are reset so the next packet starts from
			// the new IV.
			if (FEncryptionAlgorithmCS == 31 ||
				FEncryptionAlgorithmCS == 32 ||
				FEncryptionAlgorithmCS == 33 ||
				FEncryptionAlgorithmCS == 34 ||
				FEncryptionAlgorithmCS == 35 ||
				FEncryptionAlgorithmCS == 36)
			{
				FClientIV = SBBufferUtils.__Global.CloneArray(IV);
				FClientCounterLow = 0;
				FClientCounterHigh = 0;
				FClientCounterSet = false;
			}
			else
				FOutputKeyMaterial.IV = SBStrUtils.__Global.SBCopy(IV);

			if (FOutputCrypto != null)
			{
				tmp = FOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOutputCrypto = (TElSymmetricCrypto)tmp;
			}
			// The cipher takes its key material before InitializeEncryption, so it is initialised
			// with the key installed above. A null result leaves FOutputCrypto unset.
			FOutputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmCS);
			if (FOutputCrypto != null)
			{
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputCrypto.InitializeEncryption();
			}

			if (FEncryptionAlgorithmCS == 35 ||
				FEncryptionAlgorithmCS == 36)
			{
				if (FOutputCrypto1 != null)
				{
					tmp = FOutputCrypto1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FOutputCrypto1 = (TElSymmetricCrypto)tmp;
				}
				// The secondary cipher is paired with FOutputKeyMaterial1, which holds the second
				// half of the key.
				FOutputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FOutputCrypto1 != null)
				{
					FOutputCrypto1.KeyMaterial = FOutputKeyMaterial1;
					FOutputCrypto1.InitializeEncryption();
				}
			}
		}

		/// <summary>
		/// Mirrors SSH2SetEncryptionKeys for incoming data, using FEncryptionAlgorithmSC and the
		/// FInput and FServer fields, and calls InitializeDecryption instead of
		/// InitializeEncryption.
		/// </summary>
		protected internal void SSH2SetDecryptionKeys(byte[] Key, byte[] IV)
		{
			byte[] Key1 = null;
			byte[] Key2 = null;
			int KeyPartLength;
			object tmp;		

			if (FInputKeyMaterial != null)
			{
				tmp = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FInputKeyMaterial = (TElSymmetricKeyMaterial)tmp;
			}
			FInputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			if (FEncryptionAlgorithmSC == 35 ||
				FEncryptionAlgorithmSC == 36)
			{
				if (FInputKeyMaterial1 != null)
				{
					tmp = FInputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInputKeyMaterial1 = (TElSymmetricKeyMaterial)tmp;
				}
				FInputKeyMaterial1 = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
				// As on the outgoing side, a 64-byte Key gives two 32-byte halves; an odd last
				// byte is dropped.
				KeyPartLength = (Key == null? 0: ((Key).Length)) / 2;
				SBUtils.__Global.SetLength(ref Key1, KeyPartLength);
				SBUtils.__Global.SetLength(ref Key2, KeyPartLength);

				if (KeyPartLength > 0)
				{
					SBBufferUtils.__Global.SBMove(Key, 0 , Key1, 0 , KeyPartLength);
					SBBufferUtils.__Global.SBMove(Key, KeyPartLength, Key2, 0, KeyPartLength);
				}
				// The second half goes to FInputKeyMaterial1 and the first half to
				// FInputKeyMaterial. In the else branch Key is assigned as given, without SBCopy.
				FInputKeyMaterial1.Key = Key2;
				FInputKeyMaterial.Key = Key1;
			}
            else
                FInputKeyMaterial.Key = Key;

			if (FEncryptionAlgorithmSC == 31 ||
				FEncryptionAlgorithmSC == 32 ||
				FEncryptionAlgorithmSC == 33 ||
				FEncryptionAlgorithmSC == 34 ||
				FEncryptionAlgorithmSC == 35 ||
				FEncryptionAlgorithmSC == 36)
			{
				// For codes 31 to 36 the IV is cloned into FServerIV, and the server counter
				// fields are reset so they start again from the new IV.
				FServerIV = SBBufferUtils.__Global.CloneArray(IV);
				FServerCounterLow = 0;
				FServerCounterHigh = 0;
				FServerCounterSet = false;
			}
			else
				FInputKeyMaterial.IV = IV;
			
			if (FInputCrypto != null)
			{
				tmp = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FInputCrypto = (TElSymmetricCrypto)tmp;
			}
			FInputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmSC);
			if (FInputCrypto != null)
			{
				FInputCrypto.KeyMaterial = FInputKeyMaterial;
				FInputCrypto.InitializeDecryption();
			}

			if (FEncryptionAlgorithmSC == 35 ||
				FEncryptionAlgorithmSC == 36)
			{
				if (FInputCrypto1 != null)
				{
					tmp = FInputCrypto1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInputCrypto1 = (TElSymmetricCrypto)tmp;
				}
				FInputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FInputCrypto1 != null)
				{
					FInputCrypto1.KeyMaterial = FInputKeyMaterial1;
					FInputCrypto1.InitializeDecryption();
				}
			}
		}

		/// <summary>
		/// Rebuilds a DSA signature from its R and S parts, imports the public key from P, Q, G and
		/// Y, and verifies it against message M.
		/// </summary>
		protected internal bool SSH2ValidateDSS(byte[]  M, byte[]  P, byte[]  Q, byte[]  G, byte[]  Y, byte[]  R, byte[]  S)
		{
			try
			{
				var DSSPublicKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
				byte[] Signature = null;
				try
				{
					int SigSize;

					// EncodeSignature is called twice. The first call, with an empty buffer and
					// SigSize 0, is used only to learn the needed size; Signature is then sized to
					// that and encoded for real.
					SigSize = 0;
					DSSPublicKeyCrypto.EncodeSignature(R, 0, (R == null? 0: ((R).Length)), S, 0,(S == null? 0: ((S).Length)), ref Signature, 0, ref SigSize);
					SBUtils.__Global.SetLength(ref Signature, SigSize);
					DSSPublicKeyCrypto.EncodeSignature(R, 0, (R == null? 0: ((R).Length)), S, 0,(S == null? 0: ((S).Length)), ref Signature, 0, ref SigSize);

					var KeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager, null);
					try
					{
						KeyMaterial.ImportPublicKey(P, 0, (P == null? 0: ((P).Length)), Q, 0,(Q == null? 0: ((Q).Length)), G, 0,(G == null? 0: ((G).Length)), Y, 0,(Y == null? 0: ((Y).Length)));

						DSSPublicKeyCrypto.KeyMaterial = KeyMaterial;

						// The result is true only for pkvrSuccess; any other verification result
						// is false.
						return DSSPublicKeyCrypto.VerifyDetached(M, 0, (M == null? 0: ((M).Length)), Signature, 0, SigSize) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object tmp = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tmp);
						KeyMaterial = (SBPublicKeyCrypto.TElDSAKeyMaterial)tmp;
					}
				}
				finally
				{
					// Both the crypto object and the encoded signature buffer are released here,
					// whether verification returned or threw.
					object tmp = DSSPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					DSSPublicKeyCrypto = (SBPublicKeyCrypto.TElDSAPublicKeyCrypto)tmp;
					SBUtils.__Global.ReleaseArray(ref Signature);
				}
			}
			catch (Exception E)
			{
				// If DefaultExceptionHandler returns true the exception is rethrown to the caller;
				// otherwise a failed check is reported as false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				return false;
			}
		}

		/// <summary>
		/// Verifies an ECDSA signature from R and S over M, with the public point given as QX and
		/// QY on the curve chosen by CurveID.
		/// </summary>
		protected internal bool SSH2ValidateECDSA(byte[]  M, byte[]  QX, byte[]  QY, int CurveID, byte[]  R, byte[]  S)
		{
			try
			{
				var ECDSAPublicKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);
				byte[] Signature = null;
				try
				{
					int SigSize;

					SigSize = 0;
					ECDSAPublicKeyCrypto.EncodeSignature(R, 0, (R == null? 0: ((R).Length)), S, 0,(S == null? 0: ((S).Length)), ref Signature, 0, ref SigSize);
					SBUtils.__Global.SetLength(ref Signature, SigSize);
					ECDSAPublicKeyCrypto.EncodeSignature(R, 0, (R == null? 0: ((R).Length)), S, 0,(S == null? 0: ((S).Length)), ref Signature, 0, ref SigSize);

					// CurveID picks the digest: 1 and 8 use SHA-384; 2, 9, 10 and 11 use SHA-512;
					// every other value, including unknown ones, uses SHA-256.
					switch (CurveID)
					{
						case 1:
						case 8:
							ECDSAPublicKeyCrypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
							break;
						case 2:
						case 9:
						case 10:
						case 11:
							ECDSAPublicKeyCrypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
							break;
						default:
							ECDSAPublicKeyCrypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
							break;
					}

					var ecKM = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager, null);
					try
					{
						try
						{
							// If the table lookup throws, for example because CurveID is out of
							// range, the exception is logged when a dumper is active and the
							// method returns false. The finally blocks still free ecKM and the
							// crypto object.
							ecKM.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[CurveID];
						}
						catch (Exception E)
						{
							if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "SSH2ValidateECDSA", E);
							return false;
						}

						// The public point is imported only after the curve is set on ecKM.
						ecKM.ImportPublicKey(QX, 0, (QX == null? 0: ((QX).Length)), QY, 0,(QY == null? 0: ((QY).Length)));

						ECDSAPublicKeyCrypto.KeyMaterial = ecKM;

						return ECDSAPublicKeyCrypto.VerifyDetached(M, 0, (M == null? 0: ((M).Length)), Signature, 0, SigSize) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object tmp = ecKM;
						SBUtils.__Global.FreeAndNil(ref tmp);
						ecKM = (SBPublicKeyCrypto.TElECKeyMaterial)tmp;
					}
				}
				finally
				{
					object tmp = ECDSAPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ECDSAPublicKeyCrypto = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)tmp;
					SBUtils.__Global.ReleaseArray(ref Signature);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				return false;
			}
		}

		/// <summary>
		/// Verifies an EdDSA signature S over M with the raw public key PubKey. The signature bytes
		/// are passed as they are, with no encoding step.
		/// </summary>
		protected internal bool SSH2ValidateEdDSA(byte[]  M, int CurveID, byte[]  PubKey, byte[]  S)
		{
			try
			{
				var EdDSAPublicKeyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
				{
					EdDSAPublicKeyCrypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;

					var edKM = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
					try
					{
						// Only 12, which maps to Ed25519, and 13, which maps to Ed448, are
						// accepted. Any other CurveID returns false without verifying, and the
						// finally blocks still free both objects.
						switch (CurveID)
						{
							case 12:
								edKM.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
								break;
							case 13:
								edKM.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
								break;
							default:
								return false;
						}
						edKM.PublicShare = PubKey;

						EdDSAPublicKeyCrypto.KeyMaterial = edKM;

						return EdDSAPublicKeyCrypto.VerifyDetached(M, 0, (M == null? 0: ((M).Length)), S, 0, (S == null? 0: ((S).Length))) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object tmp = edKM;
						SBUtils.__Global.FreeAndNil(ref tmp);
						edKM = (SBPublicKeyCrypto.TElEdDSAKeyMaterial)tmp;
					}
				}
				finally
				{
					object tmp = EdDSAPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					EdDSAPublicKeyCrypto = (SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto)tmp;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				return false;
			}
		}

		/// <summary>
		/// Verifies an ML-DSA signature S over M against PubKey. It takes the same free-in-finally
		/// and exception-handling path as the other validators.
		/// </summary>
		protected internal bool SSH2ValidateMLDSA(byte[]  M, int ParamSet, byte[]  PubKey, byte[]  S)
		{
			try
			{
				var MLDSAPublicKeyCrypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try
				{
					MLDSAPublicKeyCrypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;

					var mldsaKM = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
					try
					{
						// Only the raw public key is set on the key material; the ParamSet
						// argument is not read in this method.
						mldsaKM.PublicShare = PubKey;

						MLDSAPublicKeyCrypto.KeyMaterial = mldsaKM;

						return MLDSAPublicKeyCrypto.VerifyDetached(M, 0, (M == null? 0: ((M).Length)), S, 0, (S == null? 0: ((S).Length))) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object tmp = mldsaKM;
						SBUtils.__Global.FreeAndNil(ref tmp);
						mldsaKM = (SBPublicKeyCrypto.TElMLDSAKeyMaterial)tmp;
					}
				}
				finally
				{
					object tmp = MLDSAPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					MLDSAPublicKeyCrypto = (SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto)tmp;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				return false;
			}
		}
	}
}
