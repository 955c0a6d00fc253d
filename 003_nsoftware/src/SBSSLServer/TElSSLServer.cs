/*
 * Builds and sends the TLS ServerKeyExchange handshake body in the shared FOutBuffer, choosing its
 * layout from the negotiated cipher suite's key exchange and signature algorithms. PSK variants
 * first write a length-prefixed identity hint, and its size, kept in signed, shifts the offset of
 * everything written after it. EC, finite-field DH or SRP parameters follow, taken from
 * FKexECParams, the server environment's shared DH parameters, or FSRPParams. When the suite has a
 * signature algorithm, a digest over the client random, the server random and the parameter bytes
 * is signed and appended with a two-byte length. A failure sends a fatal alert, reports the error,
 * closes the connection and returns without sending the message.
 */
using System;
using SBSSLCommon;

namespace SBSSLServer
{
    public partial class TElSSLServer : TElSSLClass
    {
		/// <summary>
		/// Expects FTLS1SecureParams to hold the negotiated suite and both 32-byte randoms, and the
		/// parameter objects for the chosen exchange to be set up already. FOutBuffer is used as
		/// scratch space from index 0, and each send passes the number of bytes written there.
		/// </summary>
		protected internal void TLS1SendServerKeyExchange()
		{
            // Each hash in this method covers this many bytes of ClientRandom and then this many
            // of ServerRandom, before any parameter bytes.
            const int SB_TLS_RANDOM_LEN = 32;
            const int SB_MD5_SIZE = 16;
            const int SB_SHA_SIZE = 20;
            const int SB_ALGORITHM_DGST_SHA1 = 28929;
            const int SB_ALGORITHM_DGST_MD5 = 28930;
            // FVersion is compared with this value to choose the TLS 1.2 form, which puts a hash
            // byte and a signature byte before the signature length, instead of the older MD5+SHA1
            // digest.
            const int TLS12Version = 16;
            const int ServerKeyExchangeMessage = 12;
            const byte AlertLevelFatal = 2;
            const byte AlertIllegalParameter = 47;
            const byte AlertNoCertificate = 41;
            const byte AlertInternalError = 80;
            const int SigningErrorCode = 73735;
            const byte TlsSignatureRSA = 1;
            const byte TlsSignatureDSA = 2;
            const byte TlsSignatureECDSA = 3;
            const int ECCurveExplicitPrime = 1;
            const int ECCurveNamed = 3;
            const int CurveUnknown = 25088;
            const int CurveX25519 = 25167;
            const int CurveX448 = 25168;
            // Upper bound used in the size checks on signatures returned by SignRemote. The space
            // already taken by parameters and a margin is subtracted from it.
            const int MaxRecordBytes = 65536;

			// length, glength, yslength and rlength hold component sizes, and rlength also holds
			// the TLS curve ID in the EC branch. pos is the write cursor in FOutBuffer.
			// signatureMustStartWith carries a signature's size into and out of the signing calls,
			// and i1 is both an output size and a loop bound.
			int length,
				glength,
				yslength,
				signatureMustStartWith,
				rlength,
				pos,
				i1 = 0, i2, i3;
            bool sigOk;
            bool doecdh;
            object obj;

            // Debug trace only, written when a dumper exists and its level is not ddlNone. It has
            // no effect on the message.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerKeyExchange", "Start");
            }

			{
                SBHashFunction.TElHashFunction hash = null;
                byte[] dig = null;
                byte[] pq = null, ys = null;
                byte[] sig = null;
            
                byte[] P = null;
                byte[] G = null;
                byte[] Y = null;
                byte[] Salt = null;
                byte[] sig2 = null;
                // Every branch below runs inside this try, so the finally at the end releases dig,
                // sig, sig2, pq and ys whichever return or exception path is taken.
                try
                {
			SBUtils.__Global.SetLength(ref pq, 0);
            SBUtils.__Global.SetLength(ref ys, 0);
            SBUtils.__Global.SetLength(ref sig2, 0);

			SBUtils.__Global.SetLength(ref sig, 0);
			// Number of bytes already at the start of FOutBuffer. It is nonzero only for the four
			// PSK algorithms checked next, and every parameter offset in the EC and DH branches
			// adds it.
			int signed = 0;
			TSBKeyExchangeAlgorithm keyExchangeAlg = FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm;
			if ((keyExchangeAlg == TSBKeyExchangeAlgorithm.kaPSK) || (keyExchangeAlg == TSBKeyExchangeAlgorithm.kaDHEPSK) ||
				(keyExchangeAlg == TSBKeyExchangeAlgorithm.kaRSAPSK) || (keyExchangeAlg == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
			{
				// psk specific - server has to specify the identity hint
				ys = SBStrUtils.__Global.StrToUTF8(FExtensions.PSKIdentityHint);

                // A null hint from StrToUTF8 is treated as a zero-length hint.
                int ysLength = ys?.Length ?? 0;
                // Plain kaPSK with no hint sends no ServerKeyExchange at all. Every other PSK
                // variant goes on and writes the two-byte zero length, so signed becomes 2 for
                // them.
                if (ysLength == 0 && FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaPSK)
                {
                    return;
                }

				// Big-endian two-byte length, then the hint bytes. For a 3-byte hint the buffer
				// starts 00 03 followed by the three bytes, and signed becomes 5.
				FOutBuffer[0] = (byte)((ysLength >> 8) & 0xFF);
				FOutBuffer[1] = (byte)(ysLength & 0xFF);
				SBBufferUtils.__Global.SBMove(ys, 0, FOutBuffer, 2, ysLength);
				signed = ysLength + 2;
			}
			else
			{
				signed = 0;
			}

			/* key exchange algorithm is ecdhe-ecdsa
				or ecdhe-rsa
				or ecdh-anon
				or ecdh-psk */
			keyExchangeAlg = FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm; 
            // EC branch. Writes the curve type byte, then the curve description, then the server's
            // public point, then an optional signature. pos tracks the end of the data written so
            // far.
            if ((keyExchangeAlg == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA ||
                keyExchangeAlg == TSBKeyExchangeAlgorithm.kaECDHE_RSA ||
                keyExchangeAlg == TSBKeyExchangeAlgorithm.kaECDH_anon ||
                keyExchangeAlg == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
			{

				// The low byte of FECCurveType is written as the first parameter byte, directly
				// after any PSK prefix.
				FOutBuffer[0 + signed] = (byte)(FECCurveType & 0xFF);
				/* 4.22	named_curve is used to indicate that the server will use one of
				     known elliptic curve domain parameters (curves) from IANA registry. */
				if (FECCurveType == ECCurveNamed)
				{
					// Maps the key's curve to its two-byte TLS curve ID. A curve with no ID aborts
					// the handshake with a fatal illegal_parameter alert instead of sending an
					// unusable message.
					rlength = SBSSLCommon.__Global.GetTlsCurveByCurve(FKexECParams.Curve);
                    if (rlength == CurveUnknown)
                    {
                        TLS1SendServerAlert(AlertLevelFatal, AlertIllegalParameter);
                        DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
                        DoCloseConnection(SBUtils.TSBCloseReason.crError);
                        return;
                    }
					FOutBuffer[1 + signed] = (byte)((rlength >> 8) & 0xFF);
					FOutBuffer[2 + signed] = (byte)(rlength & 0xFF);
					// Named curve: one type byte plus the two-byte ID, so the public key starts 3
					// bytes after the prefix.
					pos = 3 + signed;
				}
				else
				{
					// Explicit prime curve: the prime P is written with a two-byte length, so pos
					// = 3 + length of P + signed.
					if (FECCurveType == ECCurveExplicitPrime)
					{
						P = FKexECParams.P;
						length = P?.Length ?? 0;

						FOutBuffer[1 + signed] = (byte)((length >> 8) & 0xFF);
						FOutBuffer[2 + signed] = (byte)(length & 0xFF);
						SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 3 + signed, length);
						pos = 3 + length + signed;
					}
					else
					{
						// Any other curve type writes this fixed 14-byte block: the literal marker
						// bytes shown, then M, K1, K2 and K3, each as a big-endian 16-bit value.
						FOutBuffer[1 + signed] = 2;
						FOutBuffer[2 + signed] = (byte)((FKexECParams.M >> 8) & 0xFF);
						FOutBuffer[3 + signed] = (byte)(FKexECParams.M & 0xFF);
						FOutBuffer[4 + signed] = 2;
						FOutBuffer[5 + signed] = 2;
						FOutBuffer[6 + signed] = (byte)((FKexECParams.K1 >> 8) & 0xFF);
						FOutBuffer[7 + signed] = (byte)(FKexECParams.K1 & 0xFF);
						FOutBuffer[8 + signed] = 2;
						FOutBuffer[9 + signed] = (byte)((FKexECParams.K2 >> 8) & 0xFF);
						FOutBuffer[10 + signed] = (byte)(FKexECParams.K2 & 0xFF);
						FOutBuffer[11 + signed] = 2;
						FOutBuffer[12 + signed] = (byte)((FKexECParams.K3 >> 8) & 0xFF);
						FOutBuffer[13 + signed] = (byte)(FKexECParams.K3 & 0xFF);
						pos = 14 + signed;
					}

					// Curve Parameters 
					P = FKexECParams.A;
					length = P?.Length ?? 0;

					FOutBuffer[0 + pos] = (byte)((length >> 8) & 0xFF);
					FOutBuffer[1 + pos] = (byte)(length & 0xFF);
					SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 2 + pos, length);
					pos += 2 + length;

					P = FKexECParams.B;
					length = P?.Length ?? 0;

					FOutBuffer[0 + pos] = (byte)((length >> 8) & 0xFF);
					FOutBuffer[1 + pos] = (byte)(length & 0xFF);
					SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 2 + pos, length);
					pos += 2 + length;

					P = FKexECParams.Base;
					length = P?.Length ?? 0;

					FOutBuffer[0 + pos] = (byte)((length >> 8) & 0xFF);
					FOutBuffer[1 + pos] = (byte)(length & 0xFF);
					SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 2 + pos, length);
					pos += 2 + length;

					P = FKexECParams.N;
					length = P?.Length ?? 0;

					FOutBuffer[0 + pos] = (byte)((length >> 8) & 0xFF);
					FOutBuffer[1 + pos] = (byte)(length & 0xFF);
					SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 2 + pos, length);
					pos += 2 + length;
					// Cofactor H is written as a marker byte followed by a 16-bit big-endian
					// value. That is 3 bytes in all, which pos then skips.
					FOutBuffer[0 + pos] = 2;
					FOutBuffer[1 + pos] = (byte)((FKexECParams.H >> 8) & 0xFF);
					FOutBuffer[2 + pos] = (byte)(FKexECParams.H & 0xFF);
					pos += 3;
				} // else

				// Public key 
				length = 0;
				// For these two curves the raw Y bytes are written as the public value. For all
				// other curves SavePublic encodes the point.
				if (FKexECParams.Curve == CurveX25519 || FKexECParams.Curve == CurveX448)
				{
					Y = FKexECParams.Y;
					length = Y?.Length ?? 0;

					// The public value has a one-byte length prefix, not the two-byte prefix used
					// for the curve components.
					FOutBuffer[0 + pos] = (byte)(length & 0xFF);
					SBBufferUtils.__Global.SBMove(FKexECParams.Y, 0, FOutBuffer, 1 + pos, length);
				}
				else
				{
					// Two-call sizing. The first call, with an empty pq and i1 = 0, leaves the
					// needed size in i1. pq is then resized to that size and the second call fills
					// it.
					FKexECParams.SavePublic(ref pq, 0, ref i1);
					SBUtils.__Global.SetLength(ref pq, i1);
					FKexECParams.SavePublic(ref pq, 0, ref i1);

					FOutBuffer[0 + pos] = (byte)(i1 & 0xFF);
					SBBufferUtils.__Global.SBMove(pq, 0, FOutBuffer, 1 + pos, i1);
					length = i1;
				}

				// pos now marks the end of the signed parameter block. Every digest below covers
				// FOutBuffer[0..pos), so for ECDHE_PSK the identity hint prefix is included.
				pos += 1 + length;

				// -2 cancels the "+ 2" in the final send length. If no signature branch runs, as
				// with ECDH_anon, the message is sent as pos bytes with no signature field.
				signatureMustStartWith = -2;

				if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == TSBSignatureAlgorithm.saRSA)
				{
					// Before TLS 1.2 the RSA input is a 36-byte digest: the 16-byte MD5 digest
					// followed by the 20-byte SHA-1 digest, both over the same randoms and
					// parameter bytes.
					if (FVersion != TLS12Version)
					{
						SBUtils.__Global.SetLength(ref dig, 36);
						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, 0, pos);
							sig = hash.Finish();
						}
						finally
						{
							// The hash object is freed in finally and the local set to null, so a
							// throwing Update or Finish does not leave the object alive, and later
							// branches can reuse the variable.
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						// The MD5 result fills dig[0..16). The SHA-1 result below fills
						// dig[16..36).
						SBBufferUtils.__Global.SBMove(sig, 0, dig, 0, SB_MD5_SIZE);
						SBUtils.__Global.ReleaseArray(ref sig);

						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, 0, pos);
							sig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						SBBufferUtils.__Global.SBMove(sig, 0, dig, SB_MD5_SIZE, SB_SHA_SIZE);
						SBUtils.__Global.ReleaseArray(ref sig);
					}
					else
					{
						// TLS 1.2 uses a single digest with FCertHashAlgorithm instead of
						// MD5+SHA1.
						hash = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, 0, pos);
							dig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						// The hash and signature bytes are written after the digest is finished,
						// so they are not part of the signed data. pos moves past them so the
						// signature length lands after them.
						FOutBuffer[pos] = cck(FCertHashAlgorithm);
						FOutBuffer[pos + 1] = TlsSignatureRSA;
						pos += 2;
					}

				
					// The RSA signing key comes from one of three places: a raw key in
					// FKeyStorage, a handler for another non-X.509 certificate type, or the X.509
					// certificate in FCertStorage. Every source writes the signature at pos + 2,
					// leaving room for its length.
					if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
                    {
                        if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
                        {
                            // Key size plus 16 is passed in as the starting size. On return the
                            // value is written as the signature length, so the call must leave the
                            // real signature size in it.
                            signatureMustStartWith = FKeyStorage[FCertificateIndex].Bits + 16;
                            sigOk = SignRSAKey(FKeyStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                        }
                        else
                        {
                            // A certificate type with no registered handler cannot sign, so the
                            // handshake ends with a fatal no_certificate alert.
                            TElSSLCertificateTypeHandler handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
                            if (handler == null)
                            {
                                TLS1SendServerAlert(AlertLevelFatal, AlertNoCertificate);
                                DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adNoCertificate), true, false);
                                DoCloseConnection(SBUtils.TSBCloseReason.crError);
                                return;
                            }

                            signatureMustStartWith = handler.GetPublicKeySize() + 16;
                            sigOk = SignRSAKey(handler.GetKeyMaterial(), dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                        }
                    }
                    else
                    {
                        signatureMustStartWith = FCertStorage[FCertificateIndex].GetPublicKeySize() + 16;
                        sigOk = SignRSA(FCertStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                    }

					// A failed RSA signature sends internal_error, reports SigningErrorCode,
					// closes the connection, sets FError and returns before anything is sent.
					if (!sigOk)
					{
						TLS1SendServerAlert(AlertLevelFatal, AlertInternalError);
						DoError(SigningErrorCode, true, false); 
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
						FError = true; return;
					}

					// The signature is already at pos + 2, so only its big-endian length is filled
					// in here. The total sent is pos + 2 + signature size.
					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);
				} // if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saRSA) 
				else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == TSBSignatureAlgorithm.saDSA) 
				{
					// DSA always signs a SHA-1 digest. Only the first 20 bytes of dig are passed
					// to SignDetached.
					hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FOutBuffer, 0, pos);
						dig = hash.Finish();
					}
					finally
					{
						obj = hash;
						SBUtils.__Global.FreeAndNil(ref obj);
						hash = null;
					}
					
					try
					{
						SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSS = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
                        try {
						    DSS.KeyMaterial = FDSSParams;
						    DSS.InputIsHash = true;

                            // Local signing is used unless a remote-sign handler is assigned and
                            // FRemoteSigningParams names the current certificate index.
                            if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
                            {
                                signatureMustStartWith = 0;
                                // Same two-call sizing as SavePublic. The first call with a zero
                                // size reports the needed length, sig is resized to it, and the
                                // second call produces the signature.
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                                SBUtils.__Global.SetLength(ref sig, signatureMustStartWith);
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                            }
                            else
                            {
                                sig = SignRemote(FDSSParams, DSS, dig);

                                // A remote signature that is empty, null, or too large for the
                                // space left after pos and a 512-byte margin raises an internal
                                // exception instead of being copied.
                                if (sig == null || sig.Length == 0 || sig.Length > MaxRecordBytes - pos - 512)
                                    RaiseInternalException();
                                signatureMustStartWith = sig?.Length ?? 0;
                            }
                        } finally {
                            SBUtils.__Global.ReleaseArray(ref dig);
                            obj = DSS;
                            SBUtils.__Global.FreeAndNil(ref obj);
                        }
					}
					catch (Exception e)
					{
						// If the default handler does not ask for a rethrow, the exception is
						// swallowed and the signature length becomes 0. The message then goes out
						// with an empty signature field.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
							throw;
						signatureMustStartWith = 0;
					}
					// In TLS 1.2 the hash and signature identifiers for SHA-1 with DSA go before
					// the signature length. Earlier versions have only the length.
					if (FVersion == TLS12Version)
					{
						FOutBuffer[pos] = cck(SB_ALGORITHM_DGST_SHA1);
						FOutBuffer[pos + 1] = TlsSignatureDSA;
						pos += 2;
					}
					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);

					SBBufferUtils.__Global.SBMove(sig, 0, FOutBuffer, pos + 2, signatureMustStartWith);
				} // else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saDSA)
				else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == TSBSignatureAlgorithm.saECDSA) 
				{
					// i3 starts as SHA-1. It is replaced only in TLS 1.2 when the peer sent a
					// signature_algorithms list with an ECDSA entry whose hash ID is in the range
					// 3 to 6.
					i3 = SB_ALGORITHM_DGST_SHA1;
					/* pick the first SHA-2 hash algorithm that the peer offers together with ECDSA */
					if ((FVersion == TLS12Version) && (FPeerExtensions.SignatureAlgorithms.Enabled))
					{
						// i1 is reused here as the last index of the peer's list. Entries are
						// scanned in the order the peer sent them.
						i1 = FPeerExtensions.SignatureAlgorithms.Count - 1;
						for (i2 = 0; i2 <= i1; i2++)
						{
							// The first matching entry wins. If the peer lists ID 2 with ECDSA and
							// then ID 4 with ECDSA, the first is skipped as out of range and the
							// second sets i3.
							if (FPeerExtensions.SignatureAlgorithms.get_SignatureAlgorithms(i2) == TlsSignatureECDSA)
                            {
                                int hashId = FPeerExtensions.SignatureAlgorithms[i2];
                                // SHA-224, SHA-256, SHA-384 or SHA-512
                                if (hashId >= 3 && hashId <= 6)
								{
									i3 = ccl(FPeerExtensions.SignatureAlgorithms[i2]);
									break;
								}
                            }
						} // for TElSSLPeerExtensions.SignatureAlgorithms.Count
					} // if (FVersion == TLS12Version)

					// The digest uses whichever algorithm i3 ended on, and ECDSA.HashAlgorithm
					// below is set to the same value.
					hash = new SBHashFunction.TElHashFunction(i3, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FOutBuffer, 0, pos);
						dig = hash.Finish();
					}
					finally
					{
						obj = hash;
						SBUtils.__Global.FreeAndNil(ref obj);
						hash = null;
					}
					
					try
					{
						SBPublicKeyCrypto.TElECDSAPublicKeyCrypto ECDSA = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
						try {
						    ECDSA.KeyMaterial = FECParams;
						    ECDSA.InputIsHash = true;
						    ECDSA.HashAlgorithm = i3;

                            // Same local versus remote choice and two-call sizing as the DSA path,
                            // but the whole digest length is passed instead of a fixed 20 bytes.
                            if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
                            {
                                signatureMustStartWith = 0;
                                ECDSA.SignDetached(dig, 0, dig?.Length ?? 0, ref sig, 0, ref signatureMustStartWith);
                                SBUtils.__Global.SetLength(ref sig, signatureMustStartWith);
                                ECDSA.SignDetached(dig, 0, dig?.Length ?? 0, ref sig, 0, ref signatureMustStartWith);
                            }
                            else
                            {
                                sig = SignRemote(FECParams, ECDSA, dig);
                                // Same size limit as the DSA remote check: the room left after
                                // pos, minus a 512-byte margin.
                                if (sig == null || sig.Length == 0 || sig.Length > MaxRecordBytes - pos - 512)
                                    RaiseInternalException();
                                signatureMustStartWith = sig?.Length ?? 0;
                            }
                        } finally {
                            SBUtils.__Global.ReleaseArray(ref dig);
                            obj = ECDSA;
                            SBUtils.__Global.FreeAndNil(ref obj);
                        }
					}
					catch (Exception e)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
							throw;
						signatureMustStartWith = 0;
					}
					// The TLS 1.2 prefix reports i3, the hash actually used, so it matches the
					// digest that was signed.
					if (FVersion == TLS12Version)
					{
						FOutBuffer[pos] = cck(i3);
						FOutBuffer[pos + 1] = TlsSignatureECDSA;
						pos += 2;
					} // if (FVersion == TLS12Version)

					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);

					SBBufferUtils.__Global.SBMove(sig, 0, FOutBuffer, pos + 2, signatureMustStartWith);
				} // else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saECDSA)


				// Sends type 12 with pos + signatureMustStartWith + 2 bytes. For an unsigned
				// ECDH_anon message holding a 3-byte named-curve header and a 65-byte point, pos
				// is 69 and the length is 69 + (-2) + 2 = 69.
				TLS1SendOnHandshakeLayer(ServerKeyExchangeMessage, FOutBuffer, 0, pos + signatureMustStartWith + 2);
			}
			else if (((keyExchangeAlg = FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm) == 
				TSBKeyExchangeAlgorithm.kaDHE)
				|| (keyExchangeAlg == 
				TSBKeyExchangeAlgorithm.kaDHanon)
				|| (keyExchangeAlg == 
				TSBKeyExchangeAlgorithm.kaDHEPSK))
			{
				// Finite-field DH branch for kaDHE, kaDHanon and kaDHEPSK. Parameters are copied
				// from the server-wide environment into a temporary key material object, which is
				// freed once the bytes are in the buffer.
				SBPublicKeyCrypto.TElDHKeyMaterial kem = new SBPublicKeyCrypto.TElDHKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
                    // The shared environment is read under its read lock, and the lock is released
                    // in finally even if Assign throws.
                    __Global.SSLServerEnvironment().FSharedResource.WaitToRead();
                    try
                    {
                        // A nonzero FMinDHKeyLength larger than the environment's current bit size
                        // regenerates the shared parameters at that size before they are copied.
                        if (FMinDHKeyLength != 0 
                            && __Global.SSLServerEnvironment().FBits < FMinDHKeyLength)
                        {
                            __Global.SSLServerEnvironment().RegenerateDH(FMinDHKeyLength);
                        }
                        kem.Assign(__Global.SSLServerEnvironment().FDHParams);
                        // Fresh keys are generated for this connection if either the environment
                        // or this instance asks for unique DH keys. Otherwise the copied shared Y
                        // is sent as it is.
                        doecdh = __Global.SSLServerEnvironment().UseUniqueDHKeys || FUseUniqueDHKeys;
                    }
                    finally
                    {
                        __Global.SSLServerEnvironment().FSharedResource.Done();
                    }

					P = kem.P;
					G = kem.G;

					length = P?.Length ?? 0;
					glength = G?.Length ?? 0;

                    if (doecdh)
                        GenerateDHPrivateAndPublicValues(kem, __Global.SSLServerEnvironment().Bits);

					Y = kem.Y;
					yslength = Y?.Length ?? 0;


					// Keeps this connection's P, G and key values in FKeyExchangeDHParams after
					// kem is freed below.
					FKeyExchangeDHParams.Assign(kem);

					// The value bytes are copied first, leaving two bytes before each for its
					// length. With a 256-byte P, a 1-byte G and a 256-byte Y, P starts at signed +
					// 2, G at signed + 260 and Y at signed + 263.
					SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, 2 + signed, length);
					SBBufferUtils.__Global.SBMove(G, 0, FOutBuffer, 2 + signed + length + 2, glength);
					SBBufferUtils.__Global.SBMove(Y, 0, FOutBuffer, 2 + signed + length + 2 + glength + 2, yslength);
				}
				finally
				{
					obj = kem;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				// The length prefixes are written after kem is freed, using the sizes captured
				// earlier, so they do not depend on the freed object.
				FOutBuffer[0 + signed] = (byte)((length >> 8) & 0xFF);
				FOutBuffer[1 + signed] = (byte)(length & 0xFF);
				FOutBuffer[2 + length + signed] = (byte)((glength >> 8) & 0xFF);
				FOutBuffer[2 + length + 1 + signed] = (byte)(glength & 0xFF);
				FOutBuffer[2 + length + 2 + glength + signed] = (byte)((yslength >> 8) & 0xFF);
				FOutBuffer[2 + length + 2 + glength + 1 + signed] = (byte)(yslength & 0xFF);

				// For the 256/1/256 example, pos = signed + 2 + 256 + 2 + 1 + 2 + 256 = signed +
				// 519.
				pos = 2 + signed + length + 2 + glength + 2 + yslength;

				signatureMustStartWith = -2; // to add 2 more bytes
				// This branch signs only with RSA or DSA. Any other signature algorithm leaves
				// signatureMustStartWith at -2, and only the parameters are sent.
				if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == TSBSignatureAlgorithm.saRSA)
				{
					if (FVersion != TLS12Version)
					{
						SBUtils.__Global.SetLength(ref dig, 36);
						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							// The hashed range starts at index 0 and covers the three values plus
							// their six length bytes. That equals pos when signed is 0, as it is
							// for kaDHE and kaDHanon.
							hash.Update(FOutBuffer, 0, length + glength + yslength + 6);
							sig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						SBBufferUtils.__Global.SBMove(sig, 0, dig, 0, SB_MD5_SIZE);
						SBUtils.__Global.ReleaseArray(ref sig);

						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, 0, length + glength + yslength + 6);
							sig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						SBBufferUtils.__Global.SBMove(sig, 0, dig, SB_MD5_SIZE, SB_SHA_SIZE);
					}
					else
					{
						hash = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, 0, length + glength + yslength + 6);
							dig = hash.Finish();

							// In TLS 1.2 the hash and signature bytes go in right after the
							// digest, inside the try, so they come after the parameters and before
							// the signature length.
							FOutBuffer[pos] = cck(FCertHashAlgorithm);
							FOutBuffer[pos + 1] = TlsSignatureRSA;
							pos += 2;
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
					}

					// Same three-way choice of key source as the EC branch. The signature is
					// written at pos + 2, after any TLS 1.2 algorithm bytes.
					if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
                    {
                        if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
                        {
                            signatureMustStartWith = FKeyStorage[FCertificateIndex].Bits + 16;
                            sigOk = SignRSAKey(FKeyStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                    
                        }
                        else
                        {
                            TElSSLCertificateTypeHandler handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
                            if (handler == null)
                            {
                                TLS1SendServerAlert(AlertLevelFatal, AlertNoCertificate);
                                DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adNoCertificate), true, false);
                                DoCloseConnection(SBUtils.TSBCloseReason.crError);
                                return;
                            }
                            signatureMustStartWith = handler.GetPublicKeySize() + 16;
                            sigOk = SignRSAKey(handler.GetKeyMaterial(), dig, 0, 
                                dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                        }
                    } else {
                        signatureMustStartWith = FCertStorage[FCertificateIndex].GetPublicKeySize() + 16;
                        sigOk = SignRSA(FCertStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                    }


					// Same failure handling as the EC branch: internal_error alert,
					// SigningErrorCode, close, FError set, and no message sent.
					if (!sigOk)
					{
						TLS1SendServerAlert(AlertLevelFatal, AlertInternalError);
						DoError(SigningErrorCode, true, false); 
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
						FError = true; return;
					}

					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);
				} // if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saRSA) 
				else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == 
					TSBSignatureAlgorithm.saDSA) 
				{
					// DSA signs a SHA-1 digest over the same byte range as the RSA path of this
					// branch.
					hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FOutBuffer, 0, length + glength + yslength + 6);
						dig = hash.Finish();
					}
					finally
					{
						obj = hash;
						SBUtils.__Global.FreeAndNil(ref obj);
						hash = null;
					}
					
					try
					{
						SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSS = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
                        try {
						    DSS.KeyMaterial = FDSSParams;
						    DSS.InputIsHash = true;

                            if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
                            {
                                signatureMustStartWith = 0;
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                                SBUtils.__Global.SetLength(ref sig, signatureMustStartWith);
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                            }
                            else
                            {
                                sig = SignRemote(FDSSParams, DSS, dig);

                                // This size limit is computed from the DH value lengths and a
                                // 512-byte margin, not from pos.
                                if (sig == null || sig.Length == 0 || sig.Length > MaxRecordBytes - length - glength - yslength - 512)
                                    RaiseInternalException();
                                signatureMustStartWith = sig?.Length ?? 0;
                            }
                        } finally {
                            obj = DSS;
                            SBUtils.__Global.FreeAndNil(ref obj);
                        }
					}
					catch (Exception e)
					{
						// A swallowed exception leaves a zero-length signature, written as 00 00
						// with no signature bytes.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
							throw;
						signatureMustStartWith = 0;
					}
					pos = length + glength + yslength + 6; // none of the data has been moved
					if (FVersion == TLS12Version)
					{
						FOutBuffer[pos] = cck(SB_ALGORITHM_DGST_SHA1);
						FOutBuffer[pos + 1] = TlsSignatureDSA;
						pos += 2;
					}
					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);

					SBBufferUtils.__Global.SBMove(sig, 0, FOutBuffer, pos + 2, signatureMustStartWith);
				} // else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saDSA)

				// Sent length is pos + 2 + signature size, or just pos when no signature was made.
				TLS1SendOnHandshakeLayer(ServerKeyExchangeMessage, FOutBuffer, 0, pos + signatureMustStartWith + 2);
			}
            else if (((keyExchangeAlg = FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm) ==
                TSBKeyExchangeAlgorithm.kaPSK) || keyExchangeAlg == TSBKeyExchangeAlgorithm.kaRSAPSK)
            {
                // kaPSK reaches here only with a non-empty hint, because the empty case returned
                // earlier. kaRSAPSK with an empty hint has signed = 2, so the message carries just
                // 00 00.
                if (signed > 0)
                {
                    TLS1SendOnHandshakeLayer(ServerKeyExchangeMessage, FOutBuffer, 0, signed);
                }
            } // else server key exchange message has only PSK identity hint
			// This is a separate if, not part of the chain above, so only kaSRP enters it. kaSRP
			// is not one of the PSK algorithms, so signed is 0 here.
			if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaSRP)
			{
				Salt = FSRPParams.Salt;
				rlength = Salt?.Length ?? 0;
				G = FSRPParams.G;
				glength = G?.Length ?? 0;
				P = FSRPParams.N;
				length = P?.Length ?? 0;
				Y = FSRPParams.B;
				yslength = Y?.Length ?? 0;

				// Layout: N and G with two-byte lengths, salt with a one-byte length, then B with
				// a two-byte length. The values are copied before their prefixes are written.
				SBBufferUtils.__Global.SBMove(P, 0, FOutBuffer, signed + 2, length);
				SBBufferUtils.__Global.SBMove(G, 0, FOutBuffer, signed + 2 + length + 2, glength);
				SBBufferUtils.__Global.SBMove(Salt, 0, FOutBuffer, signed + 2 + length + 2 + glength + 1, rlength);
				SBBufferUtils.__Global.SBMove(Y, 0, FOutBuffer, signed + 2 + length + 2 + glength + 1 + rlength + 2, yslength);

				FOutBuffer[signed + 0] = (byte)((length >> 8) & 0xFF);
				FOutBuffer[signed + 1] = (byte)(length & 0xFF);
				FOutBuffer[signed + 2 + length] = (byte)((glength >> 8) & 0xFF);
				FOutBuffer[signed + 2 + length + 1] = (byte)(glength & 0xFF);
				// Only the low byte of the salt length is written, as the salt's single length
				// byte.
				FOutBuffer[signed + 2 + length + 2 + glength] = (byte)(rlength & 0xFF);
				FOutBuffer[signed + 2 + length + 2 + glength + 1 + rlength] = (byte)((yslength >> 8) & 0xFF);
				FOutBuffer[signed + 2 + length + 2 + glength + 1 + rlength + 1] = (byte)(yslength & 0xFF);

				// Seven length bytes in all. With a 128-byte N, 1-byte G, 16-byte salt and
				// 128-byte B, pos = 128 + 1 + 16 + 128 + 7 = 280.
				pos = signed + length + glength + rlength + yslength + 7;

				signatureMustStartWith = -2; // to add 2 more bytes
				if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == 
					TSBSignatureAlgorithm.saRSA)
				{
					if (FVersion != TLS12Version)
					{
						SBUtils.__Global.SetLength(ref dig, 36);
						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							// The RSA digest covers the SRP block from offset signed, which is 0
							// here, for pos bytes.
							hash.Update(FOutBuffer, signed, length + glength + 
								rlength + yslength + 7);
							sig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						SBBufferUtils.__Global.SBMove(sig, 0, dig, 0, SB_MD5_SIZE);
						SBUtils.__Global.ReleaseArray(ref sig);

						hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, signed, length + glength + 
								rlength + yslength + 7);
							sig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						SBBufferUtils.__Global.SBMove(sig, 0, dig, SB_MD5_SIZE, SB_SHA_SIZE);
						SBUtils.__Global.ReleaseArray(ref sig);
					}
					else
					{
						hash = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
							hash.Update(FOutBuffer, signed, length + glength + 
								rlength + yslength + 7);
							dig = hash.Finish();
						}
						finally
						{
							obj = hash;
							SBUtils.__Global.FreeAndNil(ref obj);
							hash = null;
						}
						FOutBuffer[pos] = cck(FCertHashAlgorithm);
						FOutBuffer[pos + 1] = TlsSignatureRSA;
						pos += 2;
					}

					// Same three RSA key sources and the same no_certificate handling as the other
					// branches.
					if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
					{
						if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
                        {
                            signatureMustStartWith = FKeyStorage[FCertificateIndex].Bits + 16;
                            sigOk = SignRSAKey(FKeyStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0,
                                ref FOutBuffer, pos + 2, ref signatureMustStartWith);

                        }
                        else 
                        {
                            TElSSLCertificateTypeHandler handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
                            if (handler == null)
                            {
                                TLS1SendServerAlert(AlertLevelFatal, AlertNoCertificate);
                                DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adNoCertificate), true, false);
                                DoCloseConnection(SBUtils.TSBCloseReason.crError);
                                return;
                            }
                            signatureMustStartWith = handler.GetPublicKeySize() + 16;
                            sigOk = SignRSAKey(handler.GetKeyMaterial(), dig, 0, 
                                dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                        }
                    } else {
                        signatureMustStartWith = FCertStorage[FCertificateIndex].GetPublicKeySize() + 16;
                        sigOk = SignRSA(FCertStorage[FCertificateIndex], dig, 0, dig?.Length ?? 0, ref FOutBuffer, pos + 2, ref signatureMustStartWith);
                    }

					// A failed signature aborts the handshake in the same way as the EC and DH
					// branches.
					if (!sigOk)
					{
						TLS1SendServerAlert(AlertLevelFatal, AlertInternalError);
						DoError(SigningErrorCode, true, false); 
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
						FError = true; return;
					}

					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);
				} // if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saRSA) 
				else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == 
					TSBSignatureAlgorithm.saDSA) 
				{
					hash = new SBHashFunction.TElHashFunction(SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						hash.Update(FTLS1SecureParams.ClientRandom, 0, SB_TLS_RANDOM_LEN);
						hash.Update(FTLS1SecureParams.ServerRandom, 0, SB_TLS_RANDOM_LEN);
						// With signed at 0, this range from index 0 is the same SRP block that the
						// RSA path hashes.
						hash.Update(FOutBuffer, 0, length + glength + 
							rlength + yslength + 7);
						dig = hash.Finish();
					}
					finally
					{
						obj = hash;
						SBUtils.__Global.FreeAndNil(ref obj);
						hash = null;
					}
					
					try
					{
						SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSS = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
                        try {
						    DSS.KeyMaterial = FDSSParams;
						    DSS.InputIsHash = true;

                            if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
                            {
                                signatureMustStartWith = 0;
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                                SBUtils.__Global.SetLength(ref sig, signatureMustStartWith);
                                DSS.SignDetached(dig, 0, 20, ref sig, 0, ref signatureMustStartWith);
                            }
                            else
                            {
                                sig = SignRemote(FDSSParams, DSS, dig);

                                // The SRP size limit subtracts all four value lengths and 519
                                // instead of 512, which allows for the seven length bytes.
                                if (sig == null || sig.Length == 0 || sig.Length > MaxRecordBytes - length 
                                        - glength - yslength - rlength - 519)
                                    RaiseInternalException();
                                signatureMustStartWith = sig?.Length ?? 0;
                            }
                        } finally {
                            SBUtils.__Global.ReleaseArray(ref dig);
                            obj = DSS;
                            SBUtils.__Global.FreeAndNil(ref obj);
                        }
					}
					catch (Exception e)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
							throw;
						signatureMustStartWith = 0;
					}
					// Since signed is 0 in this branch, this recomputed pos equals the one set
					// after the parameters were written.
					pos = length + glength + rlength + yslength + 7; // none of the data has been moved
					if (FVersion == TLS12Version)
					{
						FOutBuffer[pos] = cck(SB_ALGORITHM_DGST_SHA1);
						FOutBuffer[pos + 1] = TlsSignatureDSA;
						pos += 2;
					}
					FOutBuffer[pos] = (byte)((signatureMustStartWith >> 8) & 0xFF);
					FOutBuffer[pos + 1] = (byte)(signatureMustStartWith & 0xFF);

					SBBufferUtils.__Global.SBMove(sig, 0, FOutBuffer, pos + 2, signatureMustStartWith);
				} // else if (FTLS1SecureParams.CipherSuite.SignatureAlgorithm == saDSA)

				// The SRP send adds signed separately. Because signed is 0 here, the length is pos
				// + 2 + signature size.
				TLS1SendOnHandshakeLayer(ServerKeyExchangeMessage, FOutBuffer, 0, 
					pos + 2 + signatureMustStartWith + signed);
			} // if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == kaSRP) 
                } finally {
                    // Runs on every exit from the branches above, including the early returns
                    // after alerts, and releases all working arrays.
                    SBUtils.__Global.ReleaseArray(ref dig);
                    SBUtils.__Global.ReleaseArray(ref sig);
                    SBUtils.__Global.ReleaseArray(ref sig2);
                    SBUtils.__Global.ReleaseArray(ref pq);
                    SBUtils.__Global.ReleaseArray(ref ys);
                    P = null;
                    G = null;
                    Y = null;
                    Salt = null;
                }
            }
		}
    }
}
