/*
 * Builds and sends the server's TLS 1.3 handshake messages and protects TLS 1.3 records for
 * TElSSLServer. Certificate, CertificateVerify, Finished, NewSessionTicket and KeyUpdate are each
 * laid out by hand in a byte buffer, usually the shared FOutBuffer, and passed to
 * TLS1SendOnHandshakeLayer. CertificateVerify and Finished hash the accumulated FHandshakeBuffer
 * as the transcript. Outgoing data goes through TLS13SendEncrypted, which splits it into fragments
 * and calls TLS13EncryptRecord, while TLS13DecryptRecord opens incoming records; both build
 * per-record nonces with TLS13PrepareAEADNonce from a per-direction sequence counter. The
 * key-update methods roll one direction's traffic secret forward and re-derive that direction's
 * keys.
 */
using System;

using SBUtils;
using SBDumper;
using SBSSLCommon;
using SBX509;
using SBHashFunction;
using SBSymmetricCrypto;
using SBOCSPClient;

namespace SBSSLServer
{
	public partial class TElSSLServer : TElSSLClass
	{

		/// <summary>
		/// Builds the TLS 1.3 Certificate message in FOutBuffer and sends it. The message is a
		/// zero-length request context, a three-byte list length, then for each certificate in
		/// FLastChain a three-byte length, the certificate bytes and a two-byte extension block
		/// that may carry an OCSP status. OCSP responses are attached only when both the peer and
		/// this server have certificate status enabled and at least one response is configured.
		/// </summary>
		protected internal void TLS13SendCertificate()
		{
			TElSSLServer server;
			int certSize, totalLen, offset;
			SBLists.ArrayList chain, responses;
			TElOCSPResponse response;
			TElX509Certificate issuer;
			int certIndex, respIndex, singleIndex, statusLen;
			byte[] responseData, statusExt;
			object tmp;
			server = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "SSLServer", "SBSSLServer"
					, "TElSSLServer", "TLS13SendCertificateAndVerify", "Start");
			}
			// Without FForceCertificateChain only the selected certificate from FCertStorage is
			// saved; otherwise the whole chain is gathered and saved. Either way this happens
			// before FLastChain is walked below.
			if (!FForceCertificateChain)
			{
				server.SaveCertificate(FCertStorage[FCertificateIndex]);
			}
			else
			{
				chain = new SBLists.ArrayList();
				try
				{
					server.GetCertificateChain(chain);
					server.SaveCertificateChain(chain);
				}
				finally
				{
					// The temporary list is released even if gathering or saving the chain throws.
					tmp = chain;
					SBUtils.__Global.FreeAndNil(ref tmp);
					chain = (SBLists.ArrayList)tmp;
				}
			}
			responses = null;
			try
			{
				if ((FPeerExtensions.CertificateStatus.Enabled && FExtensions.CertificateStatus.Enabled) 
					&& (FExtensions.CertificateStatus.OCSPResponseCount > 0))
				{
					// Parsed responses are kept at the same index as the raw responses in
					// FExtensions.CertificateStatus, so a match at respIndex can send the raw
					// bytes from get_OCSPResponses(respIndex).
					responses = new SBLists.ArrayList();
					for (certIndex = 0; certIndex < FExtensions.CertificateStatus.OCSPResponseCount; certIndex++)
					{
						responseData = FExtensions.CertificateStatus.get_OCSPResponses(certIndex);
						response = new TElOCSPResponse();
						try
						{
							response.Load(responseData, 0, ((responseData != null) ? responseData.Length : 0));
						}
						catch (Exception)
						{
							// A response that fails to parse is freed and a null is stored in its
							// place, which keeps the indexes aligned; the matching loop skips
							// nulls.
							tmp = response;
							SBUtils.__Global.FreeAndNil(ref tmp);
							response = (TElOCSPResponse)tmp;
						}
						responses.Add(response);
					}
				}
				// Byte 0 is the empty certificate_request_context length. Bytes 1 to 3 hold the
				// list length and are filled in after the loop once totalLen is known, so entries
				// start at offset 4.
				FOutBuffer[0] = 0;
				offset = 4;
				totalLen = 0;
				for (certIndex = 0; certIndex < FLastChain.Count; certIndex++)
				{
					certSize = FLastChain[certIndex].CertificateSize;
					// Three-byte big-endian length, e.g. a 1234-byte certificate gives 0x00 0x04
					// 0xD2.
					FOutBuffer[offset] = (byte)((certSize >> 16) & 255);
					FOutBuffer[offset + 1] = (byte)((certSize >> 8) & 255);
					FOutBuffer[offset + 2] = (byte)(certSize & 255);
					SBBufferUtils.__Global.SBMove(FLastChain[certIndex].CertificateBinary, 0, FOutBuffer, offset + 3, certSize);
					offset += certSize + 3;
					totalLen += certSize + 3;
					// Starts empty so that a certificate with no matching response still gets a
					// zero extension length.
					statusExt = SBUtils.__Global.EmptyArray();
					if (responses != null)
					{
						// In simple mode the i-th configured response is attached to the i-th
						// certificate without checking that it belongs to it; certificates beyond
						// the response count get none.
						if (__Global.G_UseSimpleOCSPSelectionCriteria)
						{
							if (certIndex < FExtensions.CertificateStatus.OCSPResponseCount)
							{
								statusExt = server.TLS13WriteExtensionCertStatus(FExtensions.CertificateStatus.get_OCSPResponses(certIndex));
							}
						}
						else
						{
							for (respIndex = 0; respIndex < responses.Count; respIndex++)
							{
								if (responses[respIndex] == null)
								{
									continue;
								}
								// The issuer handed to CertMatches is the next certificate in the
								// chain. For the last certificate it is the certificate itself
								// when self-signed, or null when no issuer is present.
								if (certIndex < FLastChain.Count - 1)
								{
									issuer = FLastChain[certIndex + 1];
								}
								else if (FLastChain[certIndex].SelfSigned)
								{
									issuer = FLastChain[certIndex];
								}
								else
								{
									issuer = null;
								}
								for (singleIndex = 0; singleIndex < (responses[respIndex] as TElOCSPResponse).ResponseCount; singleIndex++)
								{
									if ((responses[respIndex] as TElOCSPResponse)[singleIndex].CertMatches(FLastChain[certIndex], issuer))
									{
										statusExt = server.TLS13WriteExtensionCertStatus(FExtensions.CertificateStatus.get_OCSPResponses(respIndex));
										break;
									}
								}
								// Stops at the first response with a single-response entry that
								// matches this certificate.
								if ((statusExt != null ? statusExt.Length : 0) > 0)
								{
									break;
								}
							}
						}
					}
					statusLen = (statusExt != null ? statusExt.Length : 0);
					// If the status extension would not fit in FOutBuffer together with its
					// two-byte length, it is dropped and an empty extension block is written
					// instead.
					if (offset + statusLen + 2 > (FOutBuffer != null ? FOutBuffer.Length : 0))
					{
						statusLen = 0;
					}
					FOutBuffer[offset] = (byte)((statusLen >> 8) & 255);
					FOutBuffer[offset + 1] = (byte)(statusLen & 255);
					offset += 2;
					totalLen += 2;
					SBBufferUtils.__Global.SBMove(statusExt, 0, FOutBuffer, offset, statusLen);
					offset += statusLen;
					totalLen += statusLen;
				}
				// totalLen counts the certificate list only and leaves out the four leading bytes,
				// which is why the send length is totalLen + 4.
				FOutBuffer[1] = (byte)((totalLen >> 16) & 255);
				FOutBuffer[2] = (byte)((totalLen >> 8) & 255);
				FOutBuffer[3] = (byte)(totalLen & 255);
				server.TLS1SendOnHandshakeLayer((int)(TSSL3HandshakeType.htCertificate), FOutBuffer, 0, totalLen + 4);
			}
			finally
			{
				// Every parsed response and the list itself are freed whether or not sending
				// succeeded.
				if (responses != null)
				{
					for (certIndex = 0; certIndex < responses.Count; certIndex++)
					{
						if (responses[certIndex] != null)
						{
							(responses[certIndex] as TElOCSPResponse).Free();
						}
					}
					tmp = responses;
					SBUtils.__Global.FreeAndNil(ref tmp);
					responses = (SBLists.ArrayList)tmp;
				}
			}
		}

		/// <summary>
		/// Signs the handshake transcript with the key of the first certificate in FLastChain and
		/// sends CertificateVerify as a two-byte scheme, a two-byte signature length and the
		/// signature. With an empty chain nothing is sent.
		/// </summary>
		protected internal void TLS13SendCertificateVerify()
		{
			TElSSLServer server;
			CertVerifyState state;
			int sigScheme;
			byte[] content, signature, hash;
			int hashAlg, schemeOption;
			bool schemeFlag;
			CertVerifyState initial;
			server = this;
			initial = default(CertVerifyState);
			state = initial;
			state.Owner = this;
			content = null;
			schemeOption = 0;
			schemeFlag = false;
			if (FLastChain.Count == 0)
			{
				return;
			}
			state.Cert = FLastChain[0];
			// ChooseSignatureScheme fills the algorithm fields of state and the scheme option and
			// flag that SignCertificateVerify needs. A negative result means no usable scheme, and
			// the handshake is ended with a fatal unsupported_certificate alert.
			sigScheme = ChooseSignatureScheme(ref state, ref state.SigPKAlg, ref state.SigHashAlg, ref schemeFlag, ref schemeOption);
			if (sigScheme < 0)
			{
				server.SSLSendAlertAndClose((byte)(TSBAlertLevel.alFatal), (byte)(TSBAlertDescription.adUnsupportedCertificate
					), true, false, true);
				return;
			}
			hashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			// The transcript hash uses the cipher suite's digest over everything accumulated in
			// FHandshakeBuffer so far.
			hash = TElHashFunction.Hash(hashAlg, FHandshakeBuffer, 0, (FHandshakeBuffer != null ? FHandshakeBuffer.Length : 0));
			// The signed content is 64 spaces (byte 32), the context string, a zero separator and
			// the transcript hash. With SHA-256 that is 64 + 33 + 1 + 32 = 130 bytes.
			SBUtils.__Global.SetLength(ref content, 64);
			SBBufferUtils.__Global.FillChar(content, (content != null ? content.Length : 0), (byte)(32), 0);
			content = SBBufferUtils.__Global.SBConcatArrays(content, SBStrUtils.__Global.StrToUTF8("TLS 1.3, server CertificateVerify"));
			content = SBBufferUtils.__Global.SBConcatArrays(content, (byte)(0));
			content = SBBufferUtils.__Global.SBConcatArrays(content, hash);
			signature = SignCertificateVerify(ref state, content, state.SigPKAlg, state.SigHashAlg, schemeOption, schemeFlag);
			// An empty signature, or one over the length limit, is handled like a signing failure
			// and ends the handshake with the same fatal alert.
			if ((((signature != null ? signature.Length : 0) == 0)) || ((signature != null ? signature.Length : 0) > 65024))
			{
				server.SSLSendAlertAndClose((byte)(TSBAlertLevel.alFatal), (byte)(TSBAlertDescription.adUnsupportedCertificate
					), true, false, true);
				return;
			}
			// Scheme and length are big-endian, and the signature follows at offset 4, so the
			// message body is the signature length + 4 bytes.
			FOutBuffer[0] = (byte)((sigScheme >> 8) & 255);
			FOutBuffer[1] = (byte)(sigScheme & 255);
			FOutBuffer[2] = (byte)(((signature != null ? signature.Length : 0) >> 8) & 255);
			FOutBuffer[3] = (byte)(((signature != null ? signature.Length : 0)) & 255);
			SBBufferUtils.__Global.SBMove(signature, 0, FOutBuffer, 4, (signature != null ? signature.Length : 0));
			server.TLS1SendOnHandshakeLayer((int)(TSSL3HandshakeType.htCertificateVerify), FOutBuffer, 0, (signature != null ? signature.Length : 0) + 4);
		}

		/// <summary>
		/// Computes the server Finished verify_data and sends it. A finished key is expanded from
		/// FTLS13ServerTrafficSecret with the "finished" label to the digest length, and the HMAC
		/// of the transcript hash under that key becomes the message body.
		/// </summary>
		protected internal void TLS13SendFinished()
		{
			TElSSLServer server;
			byte[] finishedData;
			int hashAlg, digestSize;
			TElHMACKeyMaterial keyMaterial;
			TElHashFunction hmac;
			byte[] transcriptHash;
			object tmp;
			server = this;
			hashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			// Digest size in bytes, e.g. 256 bits for SHA-256 gives 32. It is used as the finished
			// key length, and through the HMAC it is also the verify_data length.
			digestSize = TElHashFunction.GetDigestSizeBits(hashAlg, null) >> 3;
			transcriptHash = TElHashFunction.Hash(hashAlg, FHandshakeBuffer, 0, (FHandshakeBuffer != null ? FHandshakeBuffer.Length : 0));
			finishedData = server.HKDFExpandLabel(hashAlg, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8("finished"), SBUtils.__Global.EmptyArray(), digestSize);
			keyMaterial = new TElHMACKeyMaterial(null);
			try
			{
				// finishedData holds the finished key here and is overwritten below with the HMAC
				// output that is actually sent.
				keyMaterial.Key = finishedData;
				hmac = new TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(hashAlg), keyMaterial);
				try
				{
					hmac.Update(transcriptHash, 0, (transcriptHash != null ? transcriptHash.Length : 0));
					finishedData = hmac.Finish();
				}
				finally
				{
					// The inner finally frees the HMAC object and the outer one frees the key
					// material, each even if hashing throws.
					tmp = hmac;
					SBUtils.__Global.FreeAndNil(ref tmp);
					hmac = (TElHashFunction)tmp;
				}
			}
			finally
			{
				tmp = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				keyMaterial = (TElHMACKeyMaterial)tmp;
			}
			server.TLS1SendOnHandshakeLayer((int)(TSSL3HandshakeType.htFinished), finishedData, 0, (finishedData != null ? finishedData.Length : 0));
		}

		/// <summary>
		/// Serializes a NewSessionTicket body: a four-byte lifetime, a four-byte age add, a
		/// one-byte nonce length and the nonce, a two-byte ticket length and the ticket, and an
		/// empty two-byte extension list.
		/// </summary>
		protected internal void TLS13SendNewSessionTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket)
		{
			byte[] message;
			int nonceLen, ticketLen;
			message = null;
			nonceLen = (Nonce != null ? Nonce.Length : 0);
			ticketLen = (Ticket != null ? Ticket.Length : 0);
			// Both lengths are capped at 255 so each fits in one byte; the ticket's two-byte
			// length then always has a zero high byte.
			if (((ticketLen > 255) || (nonceLen > 255)))
			{
				throw new EElSSLServerError(75797, "Internal error");
			}
			// The 13 fixed bytes are 4 + 4 + 1 + 2 + 2. For example, an 8-byte nonce and a 32-byte
			// ticket give 53 bytes.
			SBUtils.__Global.SetLength(ref message, 13 + ticketLen + nonceLen);
			SBBufferUtils.__Global.FillChar(message, (message != null ? message.Length : 0), (byte)(0), 0);
			message[0] = (byte)((TicketLifetime >> 24) & 255);
			message[1] = (byte)((TicketLifetime >> 16) & 255);
			message[2] = (byte)((TicketLifetime >> 8) & 255);
			message[3] = (byte)(TicketLifetime & 255);
			message[4] = (byte)((TicketAgeAdd >> 24) & 255);
			message[5] = (byte)((TicketAgeAdd >> 16) & 255);
			message[6] = (byte)((TicketAgeAdd >> 8) & 255);
			message[7] = (byte)(TicketAgeAdd & 255);
			message[8] = (byte)(nonceLen);
			SBBufferUtils.__Global.SBMove(Nonce, 0, message, 9, nonceLen);
			// High byte of the ticket length, followed by its low byte.
			message[9 + nonceLen] = 0;
			message[10 + nonceLen] = (byte)(ticketLen);
			SBBufferUtils.__Global.SBMove(Ticket, 0, message, 11 + nonceLen, ticketLen);
			// A zero extension-list length closes the message.
			message[11 + nonceLen + ticketLen] = 0;
			message[12 + nonceLen + ticketLen] = 0;
			TLS1SendOnHandshakeLayer((int)(TSSL3HandshakeType.htNewSessionTicket), message, 0, (message != null ? message.Length : 0));
		}

		/// <summary>
		/// Sends a one-byte KeyUpdate. Its flag asks the client to update its keys too when
		/// RequestUpdateFromRemote is true. Only the message is sent here; the server's own keys
		/// are rolled by TLS13UpdateOutboundKeys.
		/// </summary>
		protected internal void TLS13SendKeyUpdateRequest(bool RequestUpdateFromRemote)
		{
			TElSSLServer server;
			server = this;
			if (RequestUpdateFromRemote)
			{
				FOutBuffer[0] = (byte)(TSSL3KeyUpdateRequestFlag.krUpdateRequested);
			}
			else
			{
				FOutBuffer[0] = (byte)(TSSL3KeyUpdateRequestFlag.krNone);
			}
			server.TLS1SendOnHandshakeLayer((int)(TSSL3HandshakeType.htKeyUpdate), FOutBuffer, 0, 1);
		}

		/// <summary>
		/// Splits Buffer into fragments of at most FMaxFragmentLength bytes and sends each as its
		/// own protected record; e.g. 40000 bytes with a limit of 16384 go out as 16384, 16384 and
		/// 7232. The real ContentType travels inside the encryption, and every outer record is
		/// labelled application data with version 3.3.
		/// </summary>
		protected internal void TLS13SendEncrypted(int ContentType, byte[] Buffer, int StartIndex, int Len)
		{
			TElSSLServer server;
			int offset, chunkLen;
			byte[] plain;
			int recordLen;
			server = this;
			plain = null;
			offset = 0;
			while (Len > 0)
			{
				chunkLen = (int)(SBUtils.__Global.Min((long)FMaxFragmentLength, (long)Len));
				// The extra 256 bytes leave room after the fragment for the content-type byte.
				SBUtils.__Global.SetLength(ref plain, chunkLen + 256);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex + offset, plain, 0, chunkLen);
				// The inner content type is appended right after the data with no padding, so the
				// plaintext passed to encryption is chunkLen + 1 bytes.
				plain[chunkLen] = (byte)(ContentType);
				recordLen = 0;
				// Ciphertext lands at offset 5 of FOutBuffer, which leaves room for the record
				// header written next; recordLen returns the sealed length including the tag.
				server.TLS13EncryptRecord(plain, 0, chunkLen + 1, ref FOutBuffer, 5, ref recordLen);
				FOutBuffer[(int)(TSSL3RecordField.sfRecordType)] = (byte)(TSSL3RecordType.rtApplicationData);
				FOutBuffer[(int)(TSSL3RecordField.sfMajorVersion)] = (byte)(3);
				FOutBuffer[(int)(TSSL3RecordField.sfMinorVersion)] = (byte)(3);
				FOutBuffer[(int)(TSSL3RecordField.sfMessageHigh)] = (byte)((recordLen >> 8) & 255);
				FOutBuffer[(int)(TSSL3RecordField.sfMessageLow)] = (byte)(recordLen & 255);
				server.DoSend(FOutBuffer, 0, recordLen + 5);
				offset += chunkLen;
				Len -= chunkLen;
			}
		}

		/// <summary>
		/// Seals one TLS 1.3 record with FOutputCrypto. Ciphertext and tag go into OutBuffer from
		/// OutStartIndex, and their combined length goes into OutLen. FServerSeqNum is then
		/// advanced so the next record gets a new nonce.
		/// </summary>
		protected internal void TLS13EncryptRecord(byte[] Buffer, int StartIndex, int Len, ref byte[] OutBuffer, int OutStartIndex, ref int OutLen)
		{
			TElSSLServer server;
			TElSymmetricCrypto crypto;
			byte[] nonce, header;
			int i, sealedLen;
			server = this;
			nonce = null;
			header = null;
			crypto = FOutputCrypto;
			SBUtils.__Global.SetLength(ref nonce, 0);
			// The record header serves as additional data, so its length bytes must carry the
			// final sealed length, data plus tag, before encryption starts.
			SBUtils.__Global.SetLength(ref header, 5);
			header[0] = 23;
			header[1] = 3;
			header[2] = 3;
			header[3] = 0;
			header[4] = 0;
			// With no output cipher the error is reported and the connection closed, and
			// FServerSeqNum is left unchanged.
			if (crypto == null)
			{
				server.DoError(73734, true, false);
				server.DoCloseConnection(TSBCloseReason.crError);
				return;
			}
			if (crypto.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			{
				// ChaCha20-Poly1305 always uses a 16-byte tag, so e.g. 101 bytes of inner
				// plaintext give a header length of 117.
				sealedLen = Len + 16;
				header[3] = (byte)((sealedLen >> 8) & 255);
				header[4] = (byte)(sealedLen & 255);
				nonce = server.TLS13PrepareAEADNonce(FServerSeqNum, FTLS1SecureParams.ServerWriteIV);
				crypto.TagSize = 16;
				crypto.Nonce = nonce;
				(
					crypto as TElAEADChaCha20Poly1305SymmetricCrypto).AAD = header;
				(
					crypto as TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
				OutLen = Len;
				crypto.EncryptUpdate(Buffer, StartIndex, Len, ref OutBuffer, OutStartIndex, ref OutLen);
				// The tag is copied right after the ciphertext, and OutLen grows to cover it.
				for (i = 0; i <= (crypto.TagSize - 1); i++)
				{
					OutBuffer[OutStartIndex + OutLen + i] = (
						crypto as TElAEADChaCha20Poly1305SymmetricCrypto).Tag[i];
				}
				OutLen = OutLen + crypto.TagSize;
			}
			else
			{
				nonce = server.TLS13PrepareAEADNonce(FServerSeqNum, FTLS1SecureParams.ServerWriteIV);
				// AES-CCM-8 uses an 8-byte tag and every other suite on this path uses 16; the
				// header length is derived from the chosen size.
				if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm != TSBEncryptAlgorithm.eaAES128CCM8)
				{
					crypto.TagSize = 16;
				}
				else
				{
					crypto.TagSize = 8;
				}
				sealedLen = Len + crypto.TagSize;
				header[3] = (byte)((sealedLen >> 8) & 255);
				header[4] = (byte)(sealedLen & 255);
				crypto.Nonce = nonce;
				OutLen = 0;
				crypto.EncryptAEAD(header, 0, (header != null ? header.Length : 0), Buffer, StartIndex, Len, ref OutBuffer, 0, ref OutLen);
				crypto.EncryptAEAD(header, 0, (header != null ? header.Length : 0), Buffer, StartIndex, Len, ref OutBuffer, OutStartIndex, ref OutLen);
			}
			FServerSeqNum++;
		}

		/// <summary>
		/// Opens one TLS 1.3 record in place. Buffer from StartIndex holds Len bytes of ciphertext
		/// plus tag; on success these are overwritten with the inner plaintext, RealLen is set to
		/// its length and ContentType to the inner content type. Returns false on short input, a
		/// failed decryption or tag check, or an inner plaintext with no content type.
		/// </summary>
		protected internal bool TLS13DecryptRecord(ref byte[] Buffer, int StartIndex, int Len, ref int ContentType, ref int RealLen)
		{
			TElSSLServer server;
			int outLen;
			TElSymmetricCrypto crypto;
			byte[] nonce, header;
			int dataLen;
			byte[] tag;
			long seqNum;
			byte[] iv;
			bool result;
			server = this;
			outLen = 0;
			result = true;
			nonce = null;
			header = null;
			tag = null;
			RealLen = 0;
			SBUtils.__Global.SetLength(ref nonce, 0);
			// The additional data rebuilds the received record header from Len, which includes the
			// tag.
			SBUtils.__Global.SetLength(ref header, 5);
			header[0] = 23;
			header[1] = 3;
			header[2] = 3;
			header[3] = (byte)((Len >> 8) & 255);
			header[4] = (byte)(Len & 255);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "SSLServer", "SBSSLServer"
					, "TElSSLServer", "TLS13DecryptRecord", "Len: " + SBStrUtils.__Global.IntToStr(Len));
			}
			crypto = FInputCrypto;
			// Client direction: FClientSeqNum and the client write IV form the nonce.
			seqNum = FClientSeqNum;
			iv = FTLS1SecureParams.ClientWriteIV;
			if (crypto == null)
			{
				server.DoError(73734, true, false);
				server.DoCloseConnection(TSBCloseReason.crError);
				return result;
			}
			try
			{
				if (crypto.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					// Records shorter than the tag are rejected before any decryption, and the
					// sequence number stays put.
					if (Len < 16)
					{
						return false;
					}
					dataLen = Len - 16;
					nonce = server.TLS13PrepareAEADNonce(seqNum, iv);
					crypto.TagSize = 16;
					crypto.Nonce = nonce;
					(
						crypto as TElAEADChaCha20Poly1305SymmetricCrypto).AAD = header;
					SBUtils.__Global.SetLength(ref tag, 16);
					// The last 16 bytes are the Poly1305 tag, handed to the cipher for checking;
					// only dataLen bytes are decrypted into FDecBuffer.
					SBBufferUtils.__Global.SBMove(Buffer, StartIndex + dataLen, tag, 0, (tag != null ? tag.Length : 0));
					(
						crypto as TElAEADChaCha20Poly1305SymmetricCrypto).Tag = tag;
					(
						crypto as TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
					outLen = dataLen;
					crypto.DecryptUpdate(Buffer, StartIndex, dataLen, ref FDecBuffer, 0, ref outLen);
					// A negative output length is treated as a failed open.
					if (outLen < 0)
					{
						result = false;
					}
				}
				else
				{
					// The minimum length is the tag size: 8 for AES-CCM-8 and 16 otherwise.
					if (((FTLS1SecureParams.CipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8) 
						&& (Len < 8)) || ((FTLS1SecureParams.CipherSuite.EncryptAlgorithm != TSBEncryptAlgorithm.eaAES128CCM8) 
						&& (Len < 16)))
					{
						return false;
					}
					nonce = server.TLS13PrepareAEADNonce(seqNum, iv);
					if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm != TSBEncryptAlgorithm.eaAES128CCM8)
					{
						crypto.TagSize = 16;
					}
					else
					{
						crypto.TagSize = 8;
					}
					crypto.Nonce = nonce;
					outLen = 0;
					crypto.DecryptAEAD(header, 0, (header != null ? header.Length : 0), Buffer, StartIndex, Len, ref FDecBuffer, 0, ref outLen);
					crypto.DecryptAEAD(header, 0, (header != null ? header.Length : 0), Buffer, StartIndex, Len, ref FDecBuffer, 0, ref outLen);
					if (outLen < 0)
					{
						result = false;
					}
				}
			}
			catch (Exception ex)
			{
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "SSLServer", "SBSSLServer"
						, "TElSSLServer", "TLS13DecryptRecord", ex);
				}
				// Any exception from the cipher becomes a false result instead of propagating to
				// the caller.
				result = false;
			}
			if ((result) && (outLen >= 0))
			{
				// Trailing zero bytes are padding, and the last non-zero byte is the content type.
				// For example, decrypted bytes 68 69 17 00 00 strip to 68 69 17, so ContentType is
				// 0x17 and RealLen is 2.
				while ((outLen > 0) && (FDecBuffer[outLen - 1] == 0))
				{
					outLen--;
				}
				// A plaintext made only of zeros has no content type and is rejected.
				if (outLen < 1)
				{
					result = false;
				}
				else
				{
					ContentType = FDecBuffer[outLen - 1];
					outLen = outLen - 1;
					SBBufferUtils.__Global.SBMove(FDecBuffer, 0, Buffer, StartIndex, outLen);
					RealLen = outLen;
				}
			}
			// The sequence number advances only after a successful open, so a rejected record does
			// not shift the nonce of the next one.
			if (result)
			{
				FClientSeqNum++;
			}
			return result;
		}

		/// <summary>
		/// Builds the per-record nonce. The 64-bit sequence number is written big-endian into the
		/// last eight bytes of a zeroed IVSize buffer and then XORed with the write IV. For
		/// example, with a 12-byte IV and sequence number 1, the result is the IV with the low bit
		/// of its last byte flipped.
		/// </summary>
		protected internal byte[] TLS13PrepareAEADNonce(long SeqNum, byte[] IV)
		{
			byte[] nonce;
			int i;
			nonce = null;
			// Returns an empty array when the suite's IV is shorter than eight bytes or the
			// supplied IV length differs from it.
			if ((FTLS1SecureParams.CipherSuite.IVSize < 8) || ((IV != null ? IV.Length : 0) != FTLS1SecureParams.CipherSuite.IVSize))
			{
				return SBUtils.__Global.EmptyArray();
			}
			SBUtils.__Global.SetLength(ref nonce, FTLS1SecureParams.CipherSuite.IVSize);
			SBBufferUtils.__Global.FillChar(nonce, (nonce != null ? nonce.Length : 0), (byte)(0), 0);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 1] = (byte)((SeqNum) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 2] = (byte)((SeqNum >> 8) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 3] = (byte)((SeqNum >> 16) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 4] = (byte)((SeqNum >> 24) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 5] = (byte)((SeqNum >> 32) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 6] = (byte)((SeqNum >> 40) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 7] = (byte)((SeqNum >> 48) & 255);
			nonce[FTLS1SecureParams.CipherSuite.IVSize - 8] = (byte)((SeqNum >> 56) & 255);
			for (i = 0; i <= (FTLS1SecureParams.CipherSuite.IVSize - 1); i++)
			{
				nonce[i] = (byte)((nonce[i]) ^ (IV[i]));
			}
			return nonce;
		}

		/// <summary>
		/// Rolls the client traffic secret forward with the "traffic upd" label at the digest
		/// length, stores the new secret, and re-derives the inbound keys from it.
		/// </summary>
		protected internal void TLS13UpdateInboundKeys()
		{
			TElSSLServer server;
			int hashAlg;
			server = this;
			hashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			FTLS13ClientTrafficSecret = server.HKDFExpandLabel(hashAlg, FTLS13ClientTrafficSecret, SBStrUtils.__Global.StrToUTF8
				("traffic upd"), SBUtils.__Global.EmptyArray(), TElHashFunction.GetDigestSizeBits(hashAlg, null) >> 3);
			server.TLS13DeriveApplyEncryptionKeys(hashAlg, FTLS13ClientTrafficSecret, SBUtils.__Global.EmptyArray(), true, false);
		}

		/// <summary>
		/// Applies the same roll-forward to the server traffic secret for the outbound direction
		/// only, passing an empty array in the client-secret slot.
		/// </summary>
		protected internal void TLS13UpdateOutboundKeys()
		{
			TElSSLServer server;
			int hashAlg;
			server = this;
			hashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			FTLS13ServerTrafficSecret = server.HKDFExpandLabel(hashAlg, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8
				("traffic upd"), SBUtils.__Global.EmptyArray(), TElHashFunction.GetDigestSizeBits(hashAlg, null) >> 3);
			server.TLS13DeriveApplyEncryptionKeys(hashAlg, SBUtils.__Global.EmptyArray(), FTLS13ServerTrafficSecret, false, true);
		}

		/// <summary>
		/// Serializes the TLS 1.3 extensions for the given message kind into one block with a
		/// two-byte total length. Each message kind has its own fixed set, written in a set order,
		/// followed by any additional extensions whose TLS13Disposition matches Disp.
		/// </summary>
		protected internal byte[] TLS13WriteExtensions(TSBSSLExtensionDisposition Disp)
		{
			ExtensionBuffer buffer;
			int index;
			ExtensionBuffer initial;
			byte[] result;
			initial = default(ExtensionBuffer);
			buffer = initial;
			// Two placeholder bytes reserve the length prefix; the length written at the end
			// covers everything after them.
			SBUtils.__Global.SetLength(ref buffer.Extensions, 2);
			if (Disp == TSBSSLExtensionDisposition.tedServerHello)
			{
				if (FExtensions.SupportedVersions.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.SupportedVersions));
				}
				if (FExtensions.KeyShare.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.KeyShare));
				}
				if (FExtensions.PreSharedKey.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.PreSharedKey));
				}
			}
			else if (Disp == TSBSSLExtensionDisposition.tedCertificateRequest)
			{
				if (FExtensions.ClientAuthStatusRequest.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.ClientAuthStatusRequest));
				}
				if (FExtensions.SignatureAlgorithms.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.SignatureAlgorithms));
				}
				if (FExtensions.OIDFilters.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.OIDFilters));
				}
				if (FExtensions.CertificateAuthorities.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.CertificateAuthorities));
				}
			}
			else if (Disp == TSBSSLExtensionDisposition.tedEncryptedExtensions)
			{
				// The early-data indication is written as an empty extension body.
				if (FExtensions.EarlyData)
				{
					AppendExtension(ref buffer, WriteEmptyExtension(ref buffer, (int)TSSL13ExtensionType.ext_ee_max_early_data));
				}
				if (FExtensions.AppLayerProtocolNegotiation.Enabled)
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions.AppLayerProtocolNegotiation));
				}
			}
			for (index = 0; index <= FExtensions.OtherCount - 1; index++)
			{
				if ((FExtensions[index].Enabled) && (FExtensions[index].TLS13Disposition == Disp))
				{
					AppendExtension(ref buffer, WriteExtension(ref buffer, FExtensions[index]));
				}
			}
			// The body length excludes the two prefix bytes; e.g. a 14-byte buffer gives 12,
			// written as 0x00 0x0C.
			index = (buffer.Extensions != null ? buffer.Extensions.Length : 0) - 2;
			if (index > 0)
			{
				buffer.Extensions[0] = (byte)((index >> 8) & 255);
				buffer.Extensions[1] = (byte)(index & 255);
				result = buffer.Extensions;
			}
			else
			{
				// When no extension was written the result is empty rather than a zero-length
				// prefix.
				result = SBUtils.__Global.EmptyArray();
			}
			return result;
		}
	}
}
