/*
 * Server host key verification, public-key parsing and event plumbing for the SSH client, all as
 * members of the TElSSHClient partial class. SSH2ValidateSignature checks a server signature over
 * a hash using key material from an X.509 certificate, and FSSH2Params.ServerHostKeyAlgorithm
 * decides whether RSA, DSA or ECDSA verification is used. PublicKeyToKeyMaterial turns a
 * wire-format public key into newly allocated key material, read either from an X.509 certificate
 * or from an SSH key blob, and can raise key validation on the way. Both methods pass exceptions
 * to DefaultExceptionHandler, which decides whether to rethrow or fall back to a failed result.
 * The remaining members are small event raisers, flag queries and cleanup before the base close.
 */
using System;

namespace SBSSHClient {
public partial class TElSSHClient : SBSSHCommon.TElSSHClass {
	
	/// <summary>
	/// Fills FDHParams.X with a random integer as long as FDHParams.P, so P must be set before this
	/// is called; any previous X is overwritten.
	/// </summary>
	protected internal void GenerateDHX() {
		TElSSHClient client = this;
		SBRandom.__Global.SBRndGenerateLInt(ref FDHParams.X, FDHParams.P.Length);
		// Debug logging happens only when a dumper exists and its level is not ddlNone; only the
		// fixed message is written, not the generated value.
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "GenerateDHX", "DHX value generated");
		}
	}
	
	/// <summary>
	/// Returns true only when the verifier reports pkvrSuccess for Signature over Hash with the
	/// certificate's key. A host key algorithm value outside the handled ranges, a mismatched
	/// certificate key type or a swallowed exception all give false. SigAlg is consulted only on
	/// the ECDSA path.
	/// </summary>
	protected internal bool SSH2ValidateSignature(byte[] SigAlg, byte[] Signature, byte[] Hash, SBX509.TElX509Certificate Cert) {
		TElSSHClient client = this;
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsaCrypto;
		SBPublicKeyCrypto.TElDSAPublicKeyCrypto dsaCrypto;
		SBPublicKeyCrypto.TElECDSAPublicKeyCrypto ecdsaCrypto;
		byte[] spare = null;
		byte[] sigR = null;
		byte[] sigS = null;
		byte[] encodedSig = null;
		int sigSize, curveIndex, pos;
		string curveName;
		bool result = false;
		try {
			object tmp;
			// Values 21 and 23 share the RSA path. The certificate must report public key
			// algorithm 0, or the method returns false without verifying.
			if (FSSH2Params.ServerHostKeyAlgorithm == 21 || FSSH2Params.ServerHostKeyAlgorithm == 23) {
				if (Cert.PublicKeyAlgorithm != 0) {
					return result;
				}
				
				// For value 23 the RSA modulus must be at least 256 bytes long: a 255-byte modulus
				// returns false, while 256 or more goes on to verification.
				if (FSSH2Params.ServerHostKeyAlgorithm == 23 && (((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial) .PublicModulus == null ? 0 : ((System.Array) (((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial) .PublicModulus)).Length) < 256) {
					return result;
				}
				
				rsaCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
				try {
					rsaCrypto.KeyMaterial = Cert.KeyMaterial;
					// The RSA signature bytes are verified exactly as received, with no
					// re-encoding, unlike the DSA and ECDSA paths below.
					result = rsaCrypto.VerifyDetached(Hash, 0, Hash == null ? 0 : ((System.Array) (Hash)).Length, Signature, 0, Signature == null ? 0 : ((System.Array) (Signature)).Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally {
					// FreeAndNil takes an object reference, so the crypto object is passed through
					// tmp and the result is copied back; this runs even when verification throws.
					tmp = rsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					rsaCrypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) tmp;
				}
			}
			else if (FSSH2Params.ServerHostKeyAlgorithm == 22) {
				// Value 22 takes the DSA path and needs certificate public key algorithm 4.
				if (Cert.PublicKeyAlgorithm != 4) {
					return result;
				}
				
				// Signature is read as two fixed 20-byte values that start after a prefix as long
				// as SSH_X509V3_SSH_DSS_ID, which we call L: r is at offset L and s at L+20.
				// Signature therefore has to hold at least L+40 bytes.
				SBUtils.__Global.SetLength(ref sigR, 20);
				SBUtils.__Global.SetLength(ref sigS, 20);
				SBBufferUtils.__Global.SBMove(Signature, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID == null ? 0 : ((System.Array) (SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID)).Length, sigR, 0, 20);
				SBBufferUtils.__Global.SBMove(Signature, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID == null ? 0 : ((System.Array) (SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID)).Length + 20, sigS, 0, 20);
				dsaCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try {
					// EncodeSignature is first called with a null buffer so that it reports the
					// needed size in sigSize. The buffer is then sized, and the second call writes
					// the encoded r and s.
					sigSize = 0;
					dsaCrypto.EncodeSignature(sigR, 0, sigR == null ? 0 : ((System.Array) (sigR)).Length, sigS, 0, sigS == null ? 0 : ((System.Array) (sigS)).Length, ref encodedSig, 0, ref sigSize);
					SBUtils.__Global.SetLength(ref encodedSig, sigSize);
					dsaCrypto.EncodeSignature(sigR, 0, sigR == null ? 0 : ((System.Array) (sigR)).Length, sigS, 0, sigS == null ? 0 : ((System.Array) (sigS)).Length, ref encodedSig, 0, ref sigSize);
					dsaCrypto.KeyMaterial = Cert.KeyMaterial;
					result = dsaCrypto.VerifyDetached(Hash, 0, Hash == null ? 0 : ((System.Array) (Hash)).Length, encodedSig, 0, sigSize) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally {
					tmp = dsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					dsaCrypto = (SBPublicKeyCrypto.TElDSAPublicKeyCrypto) tmp;
					// Clears the temporary r, s and encoded buffers whether or not verification
					// succeeded.
					SBUtils.__Global.ReleaseArrays(ref sigS, ref sigR, ref spare, ref encodedSig);
				}
			}
			else if (FSSH2Params.ServerHostKeyAlgorithm >= 24 && FSSH2Params.ServerHostKeyAlgorithm <= 36) {
				if (!client.ECDSACheckAlgorithm(Cert.PublicKeyAlgorithm)) {
					return result;
				}
				
				curveIndex = -1;
				// The curve name is the text after the last '-' in SigAlg; a name with no '-'
				// returns false. For example, "a-b-c" yields "c".
				curveName = SBUtils.__Global.StringOfBytes(SigAlg);
				pos = SBStrUtils.__Global.StringLastIndexOf(curveName, '-');
				if (pos < 0) {
					return result;
				}
				
				curveName = SBStrUtils.__Global.StringSubstring(curveName, pos + 1);
				{
					// Searches entries 0 through 13 of SSH2CurveIdentifierStrings for an exact
					// CompareStr match and keeps the first hit. If nothing matches, curveIndex
					// stays -1 and the method returns false.
					int last = 13;
					pos = 0;
					if (pos <= last)
						do {
							if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[pos], curveName) == 0) {
								curveIndex = pos;
								break;
							}
							
							pos++;
						} while (pos <= last);
				}
				if (curveIndex == -1) {
					return result;
				}
				
				// r and s are read as consecutive fields, and s starts at r's length plus 4. The
				// offsets therefore assume that each field has a 4-byte length in front of it.
				sigR = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature == null ? 0 : ((System.Array) (Signature)).Length);
				sigS = SBSSHUtils.__Global.ReadBuffer(Signature, 0 + (sigR == null ? 0 : ((System.Array) (sigR)).Length) + 4, Signature == null ? 0 : ((System.Array) (Signature)).Length);
				ecdsaCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);
				try {
					sigSize = 0;
					ecdsaCrypto.EncodeSignature(sigR, 0, sigR == null ? 0 : ((System.Array) (sigR)).Length, sigS, 0, sigS == null ? 0 : ((System.Array) (sigS)).Length, ref encodedSig, 0, ref sigSize);
					SBUtils.__Global.SetLength(ref encodedSig, sigSize);
					ecdsaCrypto.EncodeSignature(sigR, 0, sigR == null ? 0 : ((System.Array) (sigR)).Length, sigS, 0, sigS == null ? 0 : ((System.Array) (sigS)).Length, ref encodedSig, 0, ref sigSize);
					// The verifier's hash algorithm follows the matched curve index: 1 and 8
					// select 28933; 2, 9, 10 and 11 select 28934; every other index selects 28932.
					// For example, a match at index 9 sets 28934.
					switch (curveIndex) {
						case 1:
						case 8: {
							ecdsaCrypto.HashAlgorithm = 28933;
							break;
						}
						
						case 2:
						case 9:
						case 10:
						case 11: {
							ecdsaCrypto.HashAlgorithm = 28934;
							break;
						}
						
						default:
						{
							ecdsaCrypto.HashAlgorithm = 28932;
							break;
						}
					}
					
					ecdsaCrypto.KeyMaterial = Cert.KeyMaterial;
					result = ecdsaCrypto.VerifyDetached(Hash, 0, Hash == null ? 0 : ((System.Array) (Hash)).Length, encodedSig, 0, sigSize) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally {
					tmp = ecdsaCrypto;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ecdsaCrypto = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto) tmp;
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
			}
		}
		catch (Exception ex) {
			// When DefaultExceptionHandler returns true, the original exception propagates.
			// Otherwise it is swallowed and the method reports false.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID)) {
				throw;
			}
			
			result = false;
		}
		return result;
	}
	
	/// <summary>
	/// Logs the reason at debug level when a dumper is active, then closes through PerformClose
	/// with false and the same reason text.
	/// </summary>
	protected internal void CloseByError(string ReasonLine) {
		TElSSHClient client = this;
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "CloseByError", "Reason: " + ReasonLine);
		}
		
		client.PerformClose(false, ReasonLine);
	}
	
	/// <summary>
	/// Raises FOnSendCommandRequest only when a handler is attached; with none, the call does
	/// nothing.
	/// </summary>
	protected internal void DoSendCommandRequest(object Sender, string Command, int CommandIdx) {
		if (FOnSendCommandRequest != null) {
			FOnSendCommandRequest(Sender, Command, CommandIdx);
		}
		
	}
	
	/// <summary>
	/// Only forwards to the base implementation.
	/// </summary>
	protected internal override void DoTunnelOpen(SBSSHCommon.TElSSHTunnelConnection Connection) {
		base.DoTunnelOpen(Connection);
	}
	
	/// <summary>
	/// Returns false only when the handler sets cancel. With no handler the result is true and
	/// NewPass is left as passed in.
	/// </summary>
	protected internal bool DoPasswordChangeRequest(string Prompt, ref string NewPass) {
		bool cancel = false;
		if (FOnPasswordChangeRequest != null) {
			FOnPasswordChangeRequest(this, Prompt, ref NewPass, ref cancel);
		}
		
		bool result = !cancel;
		return result;
	}
	
	/// <summary>
	/// Tunnels are accepted by default: the result is false only when a FOnTunnelRequest handler
	/// clears accept.
	/// </summary>
	protected internal bool DoTunnelRequest(SBSSHCommon.TElCustomSSHTunnel Tunnel) {
		bool accept = true;
		if (FOnTunnelRequest != null) {
			FOnTunnelRequest(this, Tunnel, ref accept);
		}
		
		bool result = accept;
		return result;
	}
	
	/// <summary>
	/// Key is read as a length-prefixed algorithm name, stored in algName, followed by a payload.
	/// DefaultAlg, not that name, decides how the payload is parsed: values 2, 3, 21, 22, 23 and 24
	/// to 36 load an X.509 certificate, and any other value parses an SSH public key. The method
	/// returns new key material that the caller owns, or null when parsing fails and the exception
	/// is not rethrown. ValidationResult goes to DoKeyValidate only when FireOnKeyValidate is true.
	/// </summary>
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial PublicKeyToKeyMaterial(byte[] Key, int DefaultAlg, bool FireOnKeyValidate, ref bool ValidationResult) {
		byte[] algName = default;
		TElSSHClient client = this;
		byte[] keyBlob = null;
		SBX509.TElX509Certificate cert;
		SBSSHKeyStorage.TElSSHKey sshKey;
		int curveIndex = 0;
		int len;
		SBPublicKeyCrypto.TElPublicKeyMaterial result = null;
		try {
			int alg;
			Exception ex;
			try {
				algName = SBSSHUtils.__Global.ReadBuffer(Key, 0, Key == null ? 0 : ((System.Array) (Key)).Length);
				alg = DefaultAlg;
				// For values 2 and 3 the blob is everything after the 4-byte length and the name.
				// For example, a 30-byte Key with a 7-byte name gives a 19-byte blob.
				if (alg == 2 || alg == 3) {
					SBUtils.__Global.SetLength(ref keyBlob, (Key == null ? 0 : ((System.Array) (Key)).Length) - 4 - (algName == null ? 0 : ((System.Array) (algName)).Length));
					SBBufferUtils.__Global.SBMove(Key, 4 + (algName == null ? 0 : ((System.Array) (algName)).Length), keyBlob, 0, keyBlob == null ? 0 : ((System.Array) (keyBlob)).Length);
				}
				else {
					alg = DefaultAlg;
					if (alg == 21 || alg == 22 || alg == 23 || alg >= 24 && alg <= 36) {
						// For the other certificate values, two 4-byte fields follow a name of N
						// bytes. The first, at N+4, must be from 1 to 1000; the second, at N+8, is
						// the blob length and is capped at 32768. The blob is copied from N+12.
						// With a 7-byte name these offsets are 11, 15 and 19.
						len = (int) SBSSHUtils.__Global.ReadLength(Key, (algName == null ? 0 : ((System.Array) (algName)).Length) + 4, Key == null ? 0 : ((System.Array) (Key)).Length);
						if (len == 0 || len > 1000) {
							throw new SBSSHCommon.EElSSHError("Wrong request format");
						}
						
						len = (int) SBSSHUtils.__Global.ReadLength(Key, (algName == null ? 0 : ((System.Array) (algName)).Length) + 8, Key == null ? 0 : ((System.Array) (Key)).Length);
						if (len > 32768) {
							throw new SBSSHCommon.EElSSHError("Wrong request format");
						}
						
						SBUtils.__Global.SetLength(ref keyBlob, len);
						SBBufferUtils.__Global.SBMove(Key, (algName == null ? 0 : ((System.Array) (algName)).Length) + 12, keyBlob, 0, len);
					}
				}
			}
			catch (Exception caught) {
				// If DefaultExceptionHandler does not rethrow a parse error, the whole Key becomes
				// the blob and algName is rebuilt from SSH2PublicStrings[DefaultAlg]. Algorithm
				// values outside the certificate set return null here instead.
				ex = caught;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID)) {
					throw;
				}
				
				alg = DefaultAlg;
				if (alg == 2 || alg == 3 || alg == 21 || alg == 22 || alg == 23 || alg >= 24 && alg <= 36) {
					algName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2PublicStrings[DefaultAlg]);
					keyBlob = Key;
				}
				else {
					return result;
				}
			}
			alg = DefaultAlg;
			if (alg == 2 || alg == 3 || alg == 21 || alg == 22 || alg == 23 || alg >= 24 && alg <= 36) {
				try {
					cert = new SBX509.TElX509Certificate(null);
					try {
						cert.LoadFromBuffer(keyBlob, 0, keyBlob == null ? 0 : ((System.Array) (keyBlob)).Length);
						// The key material is cloned because cert is freed in the finally below;
						// the caller receives the clone.
						result = cert.KeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
						if (FireOnKeyValidate) {
							// Validation sees a temporary TElSSHKey imported from the certificate,
							// which is freed right after the event.
							sshKey = new SBSSHKeyStorage.TElSSHKey();
							try {
								sshKey.Import(cert);
								client.DoKeyValidate(sshKey, ref ValidationResult);
							}
							finally {
								object tmp = sshKey;
								SBUtils.__Global.FreeAndNil(ref tmp);
								sshKey = (SBSSHKeyStorage.TElSSHKey) tmp;
							}
						}
					}
					finally {
						object tmp = cert;
						SBUtils.__Global.FreeAndNil(ref tmp);
						cert = (SBX509.TElX509Certificate) tmp;
					}
				}
				catch (Exception caught) {
					// Unless the handler rethrows, a failure here leaves result null, or leaves
					// the clone in place if the failure came after cloning.
					ex = caught;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID)) {
						throw;
					}
				}
			}
			else {
				SBUtils.__Global.SetLength(ref keyBlob, (Key == null ? 0 : ((System.Array) (Key)).Length) - 4 - (algName == null ? 0 : ((System.Array) (algName)).Length));
				SBBufferUtils.__Global.SBMove(Key, 4 + (algName == null ? 0 : ((System.Array) (algName)).Length), keyBlob, 0, keyBlob == null ? 0 : ((System.Array) (keyBlob)).Length);
				sshKey = new SBSSHKeyStorage.TElSSHKey();
				try {
					// The key is parsed from the whole Key, with algName as its type. Only a
					// return value of 0 leads on to validation and conversion; any other value
					// leaves result null.
					if (sshKey.LoadPublicKeyFromBlob(SBUtils.__Global.StringOfBytes(algName), Key, 0, Key == null ? 0 : ((System.Array) (Key)).Length) == 0) {
						if (FireOnKeyValidate) {
							client.DoKeyValidate(sshKey, ref ValidationResult);
						}
						
						// sshKey.Algorithm selects the material class: 0 loads the RSA modulus and
						// exponent, 1 imports the four DSS values and 2 builds EC material. Any
						// other value leaves result null. A failed load frees the new material, so
						// result becomes null unless the handler rethrows.
						if (sshKey.Algorithm == 0) {
							result = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, null);
							try {
								((SBPublicKeyCrypto.TElRSAKeyMaterial) result) .LoadPublic(sshKey.RSAPublicModulus, 0, sshKey.RSAPublicModulus == null ? 0 : ((System.Array) (sshKey.RSAPublicModulus)).Length, sshKey.RSAPublicExponent, 0, sshKey.RSAPublicExponent == null ? 0 : ((System.Array) (sshKey.RSAPublicExponent)).Length);
							}
							catch (Exception caught) {
								ex = caught;
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID)) {
									throw;
								}
								
								object tmp = result;
								SBUtils.__Global.FreeAndNil(ref tmp);
								result = (SBPublicKeyCrypto.TElPublicKeyMaterial) tmp;
							}
						}
						else if (sshKey.Algorithm == 1) {
							result = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager, null);
							try {
								((SBPublicKeyCrypto.TElDSAKeyMaterial) result) .ImportPublicKey(sshKey.DSSP, 0, sshKey.DSSP == null ? 0 : ((System.Array) (sshKey.DSSP)).Length, sshKey.DSSQ, 0, sshKey.DSSQ == null ? 0 : ((System.Array) (sshKey.DSSQ)).Length, sshKey.DSSG, 0, sshKey.DSSG == null ? 0 : ((System.Array) (sshKey.DSSG)).Length, sshKey.DSSY, 0, sshKey.DSSY == null ? 0 : ((System.Array) (sshKey.DSSY)).Length);
							}
							catch (Exception caught) {
								ex = caught;
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID)) {
									throw;
								}
								
								object tmp = result;
								SBUtils.__Global.FreeAndNil(ref tmp);
								result = (SBPublicKeyCrypto.TElPublicKeyMaterial) tmp;
							}
						}
						else if (sshKey.Algorithm == 2) {
							result = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager, null);
							alg = DefaultAlg;
							// DefaultAlg values 8 to 20 map to curve indexes 0 to 12, that is
							// DefaultAlg minus 8. Any other value keeps the initial index 0.
							switch (alg) {
								case 8: {
									curveIndex = 0;
									break;
								}
								
								case 9: {
									curveIndex = 1;
									break;
								}
								
								case 10: {
									curveIndex = 2;
									break;
								}
								
								case 11: {
									curveIndex = 3;
									break;
								}
								
								case 12: {
									curveIndex = 4;
									break;
								}
								
								case 13: {
									curveIndex = 5;
									break;
								}
								
								case 14: {
									curveIndex = 6;
									break;
								}
								
								case 15: {
									curveIndex = 7;
									break;
								}
								
								case 16: {
									curveIndex = 8;
									break;
								}
								
								case 17: {
									curveIndex = 9;
									break;
								}
								
								case 18: {
									curveIndex = 10;
									break;
								}
								
								case 19: {
									curveIndex = 11;
									break;
								}
								
								case 20: {
									curveIndex = 12;
									break;
								}
							
							}
							
							// EC failures are written to the dumper instead of going to
							// DefaultExceptionHandler, so they are not rethrown. A failed curve
							// lookup frees the material and returns null at once.
							try {
								((SBPublicKeyCrypto.TElECKeyMaterial) result) .Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[curveIndex];
							}
							catch (Exception caught) {
								ex = caught;
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
									SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "PublicKeyToKeyMaterial", ex);
								}
								
								object tmp = result;
								SBUtils.__Global.FreeAndNil(ref tmp);
								result = (SBPublicKeyCrypto.TElPublicKeyMaterial) tmp;
								return result;
							}
							// A failed point import also frees the material and leaves result
							// null.
							try {
								((SBPublicKeyCrypto.TElECKeyMaterial) result) .ImportPublicKey(sshKey.ECCQX, 0, sshKey.ECCQX == null ? 0 : ((System.Array) (sshKey.ECCQX)).Length, sshKey.ECCQY, 0, sshKey.ECCQY == null ? 0 : ((System.Array) (sshKey.ECCQY)).Length);
							}
							catch (Exception caught) {
								ex = caught;
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
									SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "PublicKeyToKeyMaterial", ex);
								}
								
								object tmp = result;
								SBUtils.__Global.FreeAndNil(ref tmp);
								result = (SBPublicKeyCrypto.TElPublicKeyMaterial) tmp;
							}
						}
					}
				}
				finally {
					object tmp = sshKey;
					SBUtils.__Global.FreeAndNil(ref tmp);
					sshKey = (SBSSHKeyStorage.TElSSHKey) tmp;
				}
			}
		}
		finally {
			// Both buffers are released on every exit, including early returns and rethrown
			// exceptions.
			SBUtils.__Global.ReleaseArray(ref algName);
			SBUtils.__Global.ReleaseArray(ref keyBlob);
		}
		return result;
	}
	
	/// <summary>
	/// Reports the FKexActive flag as stored.
	/// </summary>
	protected internal bool GetIsKexActive() {
		bool result = FKexActive;
		return result;
	}
	
	/// <summary>
	/// Each GSS context and name is released only when a mechanism exists and that field is
	/// non-null, and all of this happens before the base close runs.
	/// </summary>
	protected internal override void DoCloseConnection() {
		if (FGSSMechanism != null) {
			if (FGSSContext != null) {
				FGSSMechanism.ReleaseContext(ref FGSSContext);
			}
			
			if (FGSSTargetName != null) {
				FGSSMechanism.ReleaseName(ref FGSSTargetName);
			}
			
			if (FGSSKEXContext != null) {
				FGSSMechanism.ReleaseContext(ref FGSSKEXContext);
			}
			
			if (FGSSKEXTargetName != null) {
				FGSSMechanism.ReleaseName(ref FGSSKEXTargetName);
			}
			
		}
		base.DoCloseConnection();
	}
	
	/// <summary>
	/// True when FSSH2Params.EncryptionAlgorithmSC is any value from 31 through 36.
	/// </summary>
	protected internal bool IsInboundEncryptionAEAD() {
		bool result = FSSH2Params.EncryptionAlgorithmSC == 31 || FSSH2Params.EncryptionAlgorithmSC == 32 || FSSH2Params.EncryptionAlgorithmSC == 33 || FSSH2Params.EncryptionAlgorithmSC == 34 || FSSH2Params.EncryptionAlgorithmSC == 35 || FSSH2Params.EncryptionAlgorithmSC == 36;
		return result;
	}
	
	/// <summary>
	/// True when FSSH2Params.MacAlgorithmSC is 19 or 20.
	/// </summary>
	protected internal bool IsInboundMacETM() {
		bool result = FSSH2Params.MacAlgorithmSC == 19 || FSSH2Params.MacAlgorithmSC == 20;
		return result;
	}
	
	/// <summary>
	/// True when FSSH2Params.MacAlgorithmSC is 16, 17 or 18. This set does not overlap the one
	/// above, so at most one of the two MAC checks is true.
	/// </summary>
	protected internal bool IsInboundMacAEAD() {
		bool result = FSSH2Params.MacAlgorithmSC == 16 || FSSH2Params.MacAlgorithmSC == 17 || FSSH2Params.MacAlgorithmSC == 18;
		return result;
	}
	
	/// <summary>
	/// Each event override below forwards add and remove to the matching base event unchanged.
	/// </summary>
	public override event SBSSHCommon.TSSHKeyValidateEvent OnKeyValidate {
		add {
			base.OnKeyValidate += value;
		}
		
		remove {
			base.OnKeyValidate -= value;
		}
		
	}
	
	public override event SBTypes.TNotifyEvent ObribeMexationSuccess {
		add {
			base.ObribeMexationSuccess += value;
		}
		
		remove {
			base.ObribeMexationSuccess -= value;
		}
		
	}
	
	public override event SBSSHCommon.TSSHAuthenticationFailedEvent ObribeMexationFailed {
		add {
			base.ObribeMexationFailed += value;
		}
		
		remove {
			base.ObribeMexationFailed -= value;
		}
		
	}
	
	public override event SBSSHCommon.TSSHAuthenticationKeyboardEvent ObribeMexationKeyboard {
		add {
			base.ObribeMexationKeyboard += value;
		}
		
		remove {
			base.ObribeMexationKeyboard -= value;
		}
		
	}
	
	public override event SBSSHCommon.TSSHAuthenticationStartEvent ObribeMexationStart {
		add {
			base.ObribeMexationStart += value;
		}
		
		remove {
			base.ObribeMexationStart -= value;
		}
		
	}
	
	public override event SBSSHCommon.TSSHAuthenticationAttemptEvent ObribeMexationAttempt {
		add {
			base.ObribeMexationAttempt += value;
		}
		
		remove {
			base.ObribeMexationAttempt -= value;
		}
		
	}
	
	public override event SBSSHCommon.TSSHBannerEvent OnBanner {
		add {
			base.OnBanner += value;
		}
		
		remove {
			base.OnBanner -= value;
		}
		
	}
	
}

}
