/*
 * Builds and sends an SSH-2 public-key authentication request for one entry of the client's key
 * storage, which it walks by index. The chosen key becomes an algorithm name and a key blob in one
 * of three ways: raw RSA, DSS, ECDSA, EdDSA, ML-DSA or security-key fields are encoded; an OpenSSH
 * certificate body is reused; or X.509 certificate data is wrapped. Both buffers then go to
 * SSH2SendUserauthRequestPublickey. A key that cannot be encoded is skipped by calling the method
 * again with the next index, held in FSSH2LastKeyIndex. When the index runs past the storage, the
 * walk may restart under the FWrkArdFSecure1 and FWrkArdCerts flags; after that the failure is
 * reported and the saved server method list is passed back to SSH2ParseServerUserauthFailure.
 */
using System;
using SBSSHCommon;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBSSHKeyStorage;
using SBSSHConstants;
using SBSSHUtils;
using SBDumper;
using SBTypes;
using SBX509;
using SBBufferUtils;

#pragma warning disable
namespace SBSSHClient
{

	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// KeyIndex is the zero-based storage position to try. Callers move through the keys by
		/// passing FSSH2LastKeyIndex, which this method sets to the following position before it
		/// builds anything. FSSH2LastKeyIndex, FPreferredRSAPublicKeyAlg and the two workaround
		/// flags are object fields, so their values carry over from one call to the next.
		/// </summary>
		protected internal void SSH2EstablishAuthPublicKey(int KeyIndex)
		{
			TElSSHClient client = this;
			SBSSHKeyStorage.TElSSHKey key;
			byte[] algName = null;
			byte[] keyBlob = null;
			byte[] certBuf, curveName;
			bool keyReady;
			int rsaModulusSize, rsaExponentSize, dssPSize, dssQSize, dssGSize, dssYSize;
			// These buffers are declared outside the try so the finally block can release whatever
			// the X.509 raw-key path fills in, on every exit.
			byte[] rsaModulus = null;
			byte[] rsaExponent = null;
			byte[] dssP = null;
			byte[] dssQ = null;
			byte[] dssG = null;
			byte[] dssY = null;
			// A negative index is an internal error. It closes the connection before any state is
			// changed or any buffer is allocated, which is why this check sits outside the try.
			if (KeyIndex < 0)
			{
				client.DoError(200);
				client.CloseByError("Internal error");
				return;
			}
			// Every dumper block in this method writes a debug trace only when a dumper exists and
			// its level is not ddlNone; the "p.N" strings mark which branch was taken.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "Key index: " + SBStrUtils.__Global.IntToStr(KeyIndex));
			}
			// The method code 2 stands for public-key auth here; the same code goes to
			// DoAuthenticationAttempt and DoAuthenticationFailed below.
			FSSH2LastUserauthMethod = 2;
			// This stores the position of the next key to try, so a later call continues the walk.
			// For example, KeyIndex 0 stores 1 and KeyIndex 2 stores 3.
			FSSH2LastKeyIndex = KeyIndex + 1;
			try
			{
				if (FKeyStorage != null)
				{
					// This is the first restart round. With three keys, calls for 0, 1 and 2 run
					// normally; the call for 3 finds the flag clear, sets it and starts over at
					// key 0 with 1 stored as the next index. A second arrival at index 3 skips
					// this branch because the flag is now set.
					if (!FWrkArdFSecure1 && KeyIndex == FKeyStorage.Count)
					{
						FWrkArdFSecure1 = true;
						KeyIndex = 0;
						FSSH2LastKeyIndex = 1;
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.1");
						}
					}
					else if ((FIsTectia && FCertAuthMode == TSBSSHCertAuthMode.camAuto || FCertAuthMode == TSBSSHCertAuthMode.camTectia || FIsOpenSSH && FCertAuthMode == TSBSSHCertAuthMode.camAuto) && KeyIndex == FKeyStorage.Count && !FWrkArdCerts)
					{
						// This is reachable only when FWrkArdFSecure1 is already set, because an
						// index equal to Count with that flag clear takes the branch above. The
						// certificate round therefore follows the FSecure round, and only for a
						// Tectia or OpenSSH peer in camAuto mode, or when camTectia is forced.
						FWrkArdCerts = true;
						KeyIndex = 0;
						FSSH2LastKeyIndex = 1;
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.2");
						}
					}
				}
				// If both restart rounds are used up, or there is no key storage at all, the index
				// is still out of range and control drops to the failure branch at the end.
				if (FKeyStorage != null && KeyIndex < FKeyStorage.Count)
				{
					key = FKeyStorage[KeyIndex];
					// A null storage entry is not skipped. It ends the whole authentication with
					// an internal error, and the finally block still runs.
					if (key == null)
					{
						client.DoError(200);
						client.CloseByError("Internal error");
						return;
					}
					keyReady = false;
					byte[] part1, part2, part3, part4, part5;
					// This branch handles plain public keys. It is closed during the certificate
					// round, and no other branch accepts a plain key, so plain keys are left with
					// keyReady false and get skipped in that round.
					if (key.KeyFormat != SBSSHKeyStorage.TSBSSHKeyFormat.kfX509 && key.KeyFormat != SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSHCert && !FWrkArdCerts)
					{
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.3");
						}
						if (key.Algorithm == 0)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.4");
							}
							// RSA
							if (key.HashAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
							{
								// The key's hash picks the RSA signature variant. An unknown or
								// unlisted hash leaves FPreferredRSAPublicKeyAlg as it was, which
								// may be a value set by an earlier key or by the certificate
								// branch below.
								if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA256)
								{
									FPreferredRSAPublicKeyAlg = 0x27;
								}
								else if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA512)
								{
									FPreferredRSAPublicKeyAlg = 0x28;
								}
								else if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
								{
									FPreferredRSAPublicKeyAlg = 0x1;
								}
							}
							// Only the advertised algorithm name follows the preference. For
							// example, a SHA-256 key stores 0x27 and selects SSH_RSA_SHA256_ID,
							// while any value other than 0x27 or 0x28 falls back to SSH_RSA_ID.
							if (FPreferredRSAPublicKeyAlg == 0x28)
							{
								algName = (byte[])(object)SBSSHConstants.__Global.SSH_RSA_SHA512_ID;
							}
							else if (FPreferredRSAPublicKeyAlg == 0x27)
							{
								algName = (byte[])(object)SBSSHConstants.__Global.SSH_RSA_SHA256_ID;
							}
							else
							{
								algName = (byte[])(object)SBSSHConstants.__Global.SSH_RSA_ID;
							}
							// The blob always starts with SSH_RSA_ID, whatever name was chosen
							// above. It is followed by the exponent and the modulus as SSH mpints,
							// and a null field is written with length 0.
							part1 = SBSSHUtils.__Global.WriteString((byte[])(object)SBSSHConstants.__Global.SSH_RSA_ID, false);
							part2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicExponent, key.RSAPublicExponent == null ? 0 : key.RSAPublicExponent.Length);
							part3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.RSAPublicModulus, key.RSAPublicModulus == null ? 0 : key.RSAPublicModulus.Length);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part3);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part2);
							SBUtils.__Global.ReleaseArray(ref part3);
							keyReady = true;
						}
						else if (key.Algorithm == 1)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.5");
							}
							// DSS
							algName = (byte[])(object)SBSSHConstants.__Global.SSH_DSS_ID;
							// The DSS blob is the name followed by p, q, g and y as mpints, in
							// that fixed order.
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							part2 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSP, key.DSSP == null ? 0 : key.DSSP.Length);
							part3 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSQ, key.DSSQ == null ? 0 : key.DSSQ.Length);
							part4 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSG, key.DSSG == null ? 0 : key.DSSG.Length);
							part5 = SBSSHUtils.__Global.WriteSSH2MPInt(key.DSSY, key.DSSY == null ? 0 : key.DSSY.Length);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part3, part4, part5);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part2);
							SBUtils.__Global.ReleaseArray(ref part3);
							SBUtils.__Global.ReleaseArray(ref part4);
							SBUtils.__Global.ReleaseArray(ref part5);
							keyReady = true;
						}
						else if (key.Algorithm == 2)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.5.1");
							}
							// CurveID indexes SSH2CurveIdentifierStrings. The resulting curve
							// string is used both as a suffix of the algorithm name and as a
							// separate field of the blob.
							curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
							algName = SBBufferUtils.__Global.SBConcatArrays((byte[])(object)SBSSHConstants.__Global.SSH_ECDSA_ID, curveName);
							// {q = 04 || X || Y}
							// ecdsa-sha2-[identifier]
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							part2 = SBSSHUtils.__Global.WriteString(curveName, false);
							// The point is built as the byte 4 followed by X and Y, then wrapped
							// as a string. The blob is therefore name, curve, point.
							part3 = SBBufferUtils.__Global.SBConcatArrays((byte)4, key.ECCQX, key.ECCQY);
							part4 = SBSSHUtils.__Global.WriteString(part3, false);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part4);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part2);
							SBUtils.__Global.ReleaseArray(ref part3);
							SBUtils.__Global.ReleaseArray(ref part4);
							SBUtils.__Global.ReleaseArray(ref curveName);
							keyReady = true;
						}
						else if (key.Algorithm == 3)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.14");
							}
							// Curve 12 selects the Ed25519 name and 13 the Ed448 name. Any other
							// curve gets an empty name, yet the key is still marked ready.
							if (key.CurveID == 12)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_ED25519_ID;
							}
							else if (key.CurveID == 13)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_ED448_ID;
							}
							else
							{
								algName = SBUtils.__Global.EmptyArray();
							}
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							// The EdDSA blob is just the name followed by the raw public key as a
							// string.
							part4 = SBSSHUtils.__Global.WriteString(key.EdPublic, false);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part4);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part4);
							keyReady = true;
						}
						else if (key.Algorithm == 4)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.18");
							}
							// Parameter sets 44, 65 and 87 each have their own name; any other
							// value gets an empty name and is still sent.
							if (key.MLParamSet == 44)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_MLDSA_44_ID;
							}
							else if (key.MLParamSet == 65)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_MLDSA_65_ID;
							}
							else if (key.MLParamSet == 87)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_MLDSA_87_ID;
							}
							else
							{
								algName = SBUtils.__Global.EmptyArray();
							}
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							part4 = SBSSHUtils.__Global.WriteString(key.MLPublic, false);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part4);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part4);
							keyReady = true;
						}
						else if (key.Algorithm == 5)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.19");
							}
							// The name is fixed to the NIST P-256 security-key identifier, while
							// the curve field is still taken from the key's CurveID.
							algName = (byte[])SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID;
							curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							part2 = SBSSHUtils.__Global.WriteString(curveName, false);
							part3 = SBBufferUtils.__Global.SBConcatArrays((byte)4, key.ECCQX, key.ECCQY);
							part4 = SBSSHUtils.__Global.WriteString(part3, false);
							// The key's Subject, encoded as UTF-8, becomes a trailing string after
							// the point. This is the only place where this blob differs in shape
							// from the plain ECDSA one.
							part5 = SBSSHUtils.__Global.WriteString(SBStrUtils.__Global.StrToUTF8(key.Subject), false);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part4, part5);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part2);
							SBUtils.__Global.ReleaseArray(ref part3);
							SBUtils.__Global.ReleaseArray(ref part4);
							SBUtils.__Global.ReleaseArray(ref curveName);
							keyReady = true;
						}
						else if (key.Algorithm == 6)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.20");
							}
							// The blob is name, public key, then Subject as UTF-8, all written as
							// strings.
							algName = (byte[])SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID;
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							part2 = SBSSHUtils.__Global.WriteString(key.EdPublic, false);
							part5 = SBSSHUtils.__Global.WriteString(SBStrUtils.__Global.StrToUTF8(key.Subject), false);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part5);
							SBUtils.__Global.ReleaseArray(ref part1);
							SBUtils.__Global.ReleaseArray(ref part2);
							SBUtils.__Global.ReleaseArray(ref part5);
							keyReady = true;
						}
						else
						{
							// An unrecognized algorithm leaves keyReady false, so this key is
							// skipped and the next index is tried.
							keyReady = false;
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.6");
							}
						}
						// use certificate data
					}
					else if (key.KeyFormat == SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSHCert)
					{
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.33");
						}
						// For OpenSSH certificates the blob is the stored certificate body; only
						// the algorithm name is derived here.
						if (key.Algorithm == 0)
						{
							// algorithm
							// RSA
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.34");
							}
							if (key.HashAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
							{
								if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA256)
								{
									// UseDraftCertAlgorithmIDs switches each hash between two
									// preference codes. SHA-256 gives 0x37 or 0x2f, SHA-512 gives
									// 0x38 or 0x30, and SHA-1 gives 0x36 or 0x2e.
									if (key.UseDraftCertAlgorithmIDs)
									{
										FPreferredRSAPublicKeyAlg = 0x37;
									}
									else
									{
										FPreferredRSAPublicKeyAlg = 0x2f;
									}
								}
								else if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA512)
								{
									if (key.UseDraftCertAlgorithmIDs)
									{
										FPreferredRSAPublicKeyAlg = 0x38;
									}
									else
									{
										FPreferredRSAPublicKeyAlg = 0x30;
									}
								}
								else if (key.HashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
								{
									if (key.UseDraftCertAlgorithmIDs)
									{
										FPreferredRSAPublicKeyAlg = 0x36;
									}
									else
									{
										FPreferredRSAPublicKeyAlg = 0x2e;
									}
								}
							}
							// The certificate algorithm name depends only on the draft flag; the
							// hash affects only FPreferredRSAPublicKeyAlg.
							if (key.UseDraftCertAlgorithmIDs)
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_RSA_CERT01_ID;
							}
							else
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_RSA_CERT_ID;
							}
							// The certificate body is cloned into keyBlob, which is the buffer the
							// finally block releases.
							keyBlob = SBBufferUtils.__Global.CloneArray(key.CertBody);
							keyReady = true;
						}
						else if (key.Algorithm == 2)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.35.1");
							}
							// algorithm
							// ECDSA
							curveName = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
							// cert algs
							// ecdsa-sha2-nistp256-cert-v01@openssh.com
							// ecdsa-sha2-[identifier]
							algName = SBBufferUtils.__Global.SBConcatArrays((byte[])(object)SBSSHConstants.__Global.SSH_ECDSA_ID, curveName);
							if (key.UseDraftCertAlgorithmIDs)
							{
								algName = SBBufferUtils.__Global.SBConcatArrays(algName, SBUtils.__Global.BytesOfString("-cert-v01@openssh.com"));
							}
							else
							{
								algName = SBBufferUtils.__Global.SBConcatArrays(algName, SBUtils.__Global.BytesOfString("-cert"));
							}
							keyBlob = SBBufferUtils.__Global.CloneArray(key.CertBody);
							keyReady = true;
						}
						else if (key.Algorithm == 3)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.34");
							}
							// Every CurveID other than 12 is given the Ed448 certificate name.
							if (key.CurveID == 12)
							{
								if (key.UseDraftCertAlgorithmIDs)
								{
									algName = (byte[])SBSSHConstants.__Global.SSH_ED25519_CERT01_ID;
								}
								else
								{
									algName = (byte[])SBSSHConstants.__Global.SSH_ED25519_CERT_ID;
								}
							}
							else
							{
								algName = (byte[])SBSSHConstants.__Global.SSH_ED448_CERT_ID;
							}
							keyBlob = SBBufferUtils.__Global.CloneArray(key.CertBody);
							keyReady = true;
						}
						else
						{
							keyReady = false;
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.36");
							}
						}
						// use certificate data
					}
					else if (key.KeyFormat == SBSSHKeyStorage.TSBSSHKeyFormat.kfX509)
					{
						// In raw-public-key mode the certificate is used only as a source of the
						// public key. The blob then has the same shape as a plain ssh-rsa or
						// ssh-dss key.
						if (client.CertAuthMode == TSBSSHCertAuthMode.camRawPublicKey)
						{
							if (key.Certificate.PublicKeyAlgorithm == 0)
							{
								algName = (byte[])(object)SBSSHConstants.__Global.SSH_RSA_ID;
								rsaModulusSize = 0;
								rsaExponentSize = 0;
								// This is a two-call pattern. The first call, with empty buffers,
								// reports the sizes; SetLength allocates to those sizes; the
								// second call fills the buffers. Without the first call the second
								// would have nothing to write into.
								key.Certificate.GetRSAParams(ref rsaModulus, ref rsaModulusSize, ref rsaExponent, ref rsaExponentSize);
								SBUtils.__Global.SetLength(ref rsaExponent, rsaExponentSize);
								SBUtils.__Global.SetLength(ref rsaModulus, rsaModulusSize);
								key.Certificate.GetRSAParams(ref rsaModulus, ref rsaModulusSize, ref rsaExponent, ref rsaExponentSize);
								part1 = SBSSHUtils.__Global.WriteString(algName, false);
								part2 = SBSSHUtils.__Global.WriteSSH2MPInt(rsaExponent, rsaExponentSize);
								part3 = SBSSHUtils.__Global.WriteSSH2MPInt(rsaModulus, rsaModulusSize);
								keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part3);
								SBUtils.__Global.ReleaseArray(ref part1);
								SBUtils.__Global.ReleaseArray(ref part2);
								SBUtils.__Global.ReleaseArray(ref part3);
								keyReady = true;
							}
							else if (key.Certificate.PublicKeyAlgorithm == 4)
							{
								algName = (byte[])(object)SBSSHConstants.__Global.SSH_DSS_ID;
								dssPSize = 0;
								dssQSize = 0;
								dssGSize = 0;
								dssYSize = 0;
								// DSS uses the same size-then-fill sequence for all four
								// parameters, and the blob is built in p, q, g, y order.
								key.Certificate.GetDSSParams(ref dssP, ref dssPSize, ref dssQ, ref dssQSize, ref dssG, ref dssGSize, ref dssY, ref dssYSize);
								SBUtils.__Global.SetLength(ref dssP, dssPSize);
								SBUtils.__Global.SetLength(ref dssQ, dssQSize);
								SBUtils.__Global.SetLength(ref dssG, dssGSize);
								SBUtils.__Global.SetLength(ref dssY, dssYSize);
								key.Certificate.GetDSSParams(ref dssP, ref dssPSize, ref dssQ, ref dssQSize, ref dssG, ref dssGSize, ref dssY, ref dssYSize);
								part1 = SBSSHUtils.__Global.WriteString(algName, false);
								part2 = SBSSHUtils.__Global.WriteSSH2MPInt(dssP, dssPSize);
								part3 = SBSSHUtils.__Global.WriteSSH2MPInt(dssQ, dssQSize);
								part4 = SBSSHUtils.__Global.WriteSSH2MPInt(dssG, dssGSize);
								part5 = SBSSHUtils.__Global.WriteSSH2MPInt(dssY, dssYSize);
								keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2, part3, part4, part5);
								SBUtils.__Global.ReleaseArray(ref part1);
								SBUtils.__Global.ReleaseArray(ref part2);
								SBUtils.__Global.ReleaseArray(ref part3);
								SBUtils.__Global.ReleaseArray(ref part4);
								SBUtils.__Global.ReleaseArray(ref part5);
								keyReady = true;
							}
							else
							{
								// Certificate key types other than 0 and 4 cannot be sent as raw
								// keys, so the key is skipped.
								keyReady = false;
							}
						}
						else if (!client.IsNewX509Algorithm(FPublicKeyAlgorithm))
						{
							// This path is used when the negotiated FPublicKeyAlgorithm is not one
							// of the newer X.509 algorithms; the certificate is sent whole under a
							// legacy x509v3 sign name.
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.7");
							}
							// The certificate is serialized into certBuf. In the normal round
							// certBuf is released right after use; in the certificate round it is
							// only copied.
							key.Certificate.SaveToBuffer(out certBuf);
							if (key.Certificate.PublicKeyAlgorithm == 0)
							{
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.8");
								}
								algName = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA;
								// In the normal round the blob is the name as a string followed by
								// the certificate bytes. During the certificate round the blob is
								// the certificate bytes alone.
								if (!FWrkArdCerts)
								{
									part1 = SBSSHUtils.__Global.WriteString(algName, false);
									keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, certBuf);
									SBUtils.__Global.ReleaseArray(ref part1);
									SBUtils.__Global.ReleaseArray(ref certBuf);
								}
								else
								{
									keyBlob = SBStrUtils.__Global.SBCopy(certBuf);
								}
								keyReady = true;
							}
							else if (key.Certificate.PublicKeyAlgorithm == 4)
							{
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.9");
								}
								algName = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS;
								if (!FWrkArdCerts)
								{
									part1 = SBSSHUtils.__Global.WriteString(algName, false);
									keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, certBuf);
									SBUtils.__Global.ReleaseArray(ref part1);
									SBUtils.__Global.ReleaseArray(ref certBuf);
								}
								else
								{
									keyBlob = SBStrUtils.__Global.SBCopy(certBuf);
								}
								keyReady = true;
							}
							else
							{
								keyReady = false;
							}
						}
						else
						{
							// The negotiated algorithm code picks the name. Codes 21, 22 and 23
							// are fixed names, and codes 24 to 36 build an ECDSA name from the
							// key's CurveID.
							if (FPublicKeyAlgorithm == 21)
							{
								algName = SBUtils.__Global.BytesOfString("x509v3-ssh-rsa");
							}
							else if (FPublicKeyAlgorithm == 22)
							{
								algName = SBUtils.__Global.BytesOfString("x509v3-ssh-dss");
							}
							else if (FPublicKeyAlgorithm == 23)
							{
								algName = SBUtils.__Global.BytesOfString("x509v3-rsa2048-sha256");
							}
							else if (FPublicKeyAlgorithm >= 24 && FPublicKeyAlgorithm <= 36)
							{
								algName = SBUtils.__Global.BytesOfString("x509v3-ecdsa-sha2-" + SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
							}
							part1 = SBSSHUtils.__Global.WriteString(algName, false);
							// The certificate data from SaveCertsAndOCSPs follows the name string,
							// and both parts are released once they have been joined.
							part2 = client.SaveCertsAndOCSPs(key);
							keyBlob = SBBufferUtils.__Global.SBConcatArrays(part1, part2);
							SBUtils.__Global.ReleaseArrays(ref part1, ref part2);
							keyReady = true;
						}
					}
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						// These traces record whether the key produced a request or will be
						// skipped.
						if (keyReady)
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.10");
						}
						else
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.11");
						}
					}
					if (keyReady)
					{
						// The attempt is reported before the request goes out. The finally block
						// releases algName and keyBlob only after SSH2SendUserauthRequestPublickey
						// returns.
						client.DoAuthenticationAttempt(2, key);
						client.SSH2SendUserauthRequestPublickey(algName, keyBlob);
					}
					else
					{
						// Skipping is done by recursion with the index stored at the top, or 1
						// after a restart. Each run of unusable keys therefore adds one stack
						// frame per key, and each frame's finally block runs as the calls unwind.
						client.SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
					}
				}
				else
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2EstablishAuthPublicKey", "p.12");
					}
					// Every key and every permitted restart round has been tried, so public-key
					// auth is reported as failed with the same method code 2.
					client.DoAuthenticationFailed(2);
					byte[] serverAlgs = FSSH2UserauthServerAlgs;
					// The server list saved earlier is handed back to the failure parser, with
					// length 0 when it is null, so control continues as if a failure reply had
					// just arrived.
					client.SSH2ParseServerUserauthFailure(serverAlgs, serverAlgs == null ? 0 : serverAlgs.Length);
				}
			}
			finally
			{
				// This cleanup runs on every exit from the try, including the null-key return and
				// the return from a recursive skip; buffers that were never assigned are still
				// null here.
				SBUtils.__Global.ReleaseArray(ref algName);
				SBUtils.__Global.ReleaseArray(ref keyBlob);
				SBUtils.__Global.ReleaseArray(ref rsaModulus);
				SBUtils.__Global.ReleaseArray(ref rsaExponent);
				SBUtils.__Global.ReleaseArray(ref dssP);
				SBUtils.__Global.ReleaseArray(ref dssQ);
				SBUtils.__Global.ReleaseArray(ref dssG);
				SBUtils.__Global.ReleaseArray(ref dssY);
			}
		}

	}
}
