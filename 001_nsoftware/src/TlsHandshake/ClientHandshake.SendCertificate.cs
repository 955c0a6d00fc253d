/*
 * Handles the client's certificate stage of the handshake and reads incoming extensions.
 * SendClientCertificateAsync and SendLegacyCertificateAsync differ only in how they encode the
 * message body. Each builds the client's chain from keyProvider, the optional certificateChainPem
 * issuers and system CA bundles. Each then passes the finished buffer to ReadRecordAsync and calls
 * NotifyCloseAsync with a status text. ParseExtensionsAsync consumes a length-prefixed extension
 * block and stores results in resolvedNames and exporterSecret. It answers extension types it does
 * not handle with alert 47.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		/// <summary>
		/// Pulls records one after another from the buffer and hands each to
		/// ProcessServerKeyExchangeAsync. bytesSent is the running offset, so a 300-byte buffer
		/// split as 200 and 100 is read at offsets 0, 200 and then 300. The loop stops at the first
		/// null or empty record.
		/// </summary>
		private async Task SendFragmentsAsync(ByteBuffer2 buffer)
		{
			int bytesSent = 0;
			bool hasMore = true;
			while (hasMore)
			{
				ByteBuffer2 record = ExtractRecord(buffer, bytesSent);
				if (record != null && record.GetLength() != 0)
				{
					bytesSent += record.GetLength();
					await ProcessServerKeyExchangeAsync(record).ConfigureAwait(continueOnCapturedContext: false);
				}
				else
				{
					hasMore = false;
				}
			}
		}

		/// <summary>
		/// Returns the bytes consumed, counting the 2-byte block length. For example, a block of
		/// length 10 holding one extension with a 6-byte body gives position 4+6=10, so it returns
		/// 12. Every extension body is read or skipped so the stream stays aligned, even when an
		/// alert is sent.
		/// </summary>
		private async Task<int> ParseExtensionsAsync(ByteBuffer2 input)
		{
			int extensionsLength = input.ReadInt16();
			int position = 0;
			while (position < extensionsLength)
			{
				int extensionType = input.ReadInt16() & 0xFFFF;
				int extensionLength = input.ReadInt16();
				position += 4 + extensionLength;
				switch (extensionType)
				{
				case 0:
					input.Skip(extensionLength);
					break;
				case 1:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH").ConfigureAwait(continueOnCapturedContext: false);
					break;
				case 10:
				{
					ObjectList algorithms = new ObjectList();
					// ReadVectorItems' result is compared with the declared extension length; a
					// mismatch only triggers alert 50, and parsing continues.
					if (ReadVectorItems(input, 2, 2, algorithms) != extensionLength)
					{
						await SendAlertAsync(50, "Invalid EXT_SUPPORTED_GROUPS size.").ConfigureAwait(continueOnCapturedContext: false);
					}
					break;
				}
				case 14:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: EXT_USE_SRTP").ConfigureAwait(continueOnCapturedContext: false);
					break;
				case 15:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: EXT_HEARTBEAT").ConfigureAwait(continueOnCapturedContext: false);
					break;
				case 16:
				{
					// This discards the inner list length, which is why offset starts at 2. Each
					// name is one length byte plus its bytes. For example, "h2" and "http/1.1"
					// give 2+3+9=14, and resolvedNames becomes "h2,http/1.1". A zero-length name
					// adds no text but still advances offset by 1.
					input.ReadInt16();
					int offset = 2;
					resolvedNames = "";
					while (offset < extensionLength)
					{
						int nameLength = input.ReadByte() & 0xFF;
						if (nameLength > 0 && resolvedNames.Length > 0)
						{
							resolvedNames = resolvedNames + ",";
						}
						if (nameLength > 0)
						{
							resolvedNames += StringUtil.GetString(input.ReadBytes(nameLength));
						}
						offset += nameLength + 1;
					}
					break;
				}
				case 19:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE").ConfigureAwait(continueOnCapturedContext: false);
					break;
				case 42:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: EXT_EARLY_DATA").ConfigureAwait(continueOnCapturedContext: false);
					break;
				case 57:
					exporterSecret = input.ReadBytes(extensionLength);
					break;
				default:
					input.Skip(extensionLength);
					await SendAlertAsync(47, "Unsupported extension: " + extensionType).ConfigureAwait(continueOnCapturedContext: false);
					break;
				}
			}
			// Once the block is parsed, the state becomes 8 if a close was already notified,
			// otherwise ReadingState.
			connectionState = (closeNotified ? 8 : ReadingState);
			return position + 2;
		}

		/// <summary>
		/// The alert body is two bytes, level then description. The record carries the pending
		/// handshake's version while handshakeState exists, otherwise the negotiated
		/// securityParameters version.
		/// </summary>
		private async Task WriteAlertAsync(int level, int description)
		{
			ByteBuffer2 alert = new ByteBuffer2(2);
			alert.WriteByte(level);
			alert.WriteByte(description);
			short version = ((handshakeState == null) ? securityParameters.ProtocolVersion : handshakeState.ProtocolVersion);
			await SendCompressedRecordAsync(21, version, alert).ConfigureAwait(continueOnCapturedContext: false);
		}

		/// <summary>
		/// An empty certificate list is still sent when keyProvider is null or skipCertificate is
		/// set. skipCertificate requires that a certificate was requested, notifications are on and
		/// AuthMode is None.
		/// </summary>
		private async Task SendClientCertificateAsync()
		{
			ByteBuffer2 messageBuffer = BuildEmptyRecord(11);
			CertificateMessage certificateBody = new CertificateMessage(true);
			// A null request context is replaced with LicenseChecker.Empty so Serialize always has
			// a value.
			certificateBody.RequestContext = ((handshakeState.CertificateRequestContext != null) ? handshakeState.CertificateRequestContext : LicenseChecker.Empty);
			bool skipCertificate = handshakeState.CertificateRequested && handshakeState.NotificationsEnabled && handshakeState.AuthMode == ClientAuthMode.None;
			if (keyProvider == null || skipCertificate)
			{
				if (handshakeState.CertificateRequested && handshakeState.NotificationsEnabled)
				{
					await NotifyCloseAsync((keyProvider == null) ? "Client certificate is not specified." : "No suitable client certificate is available.").ConfigureAwait(continueOnCapturedContext: false);
				}
			}
			else
			{
				Certificate2[] certificateChain = null;
				try
				{
					ObjectList privateIssuers = new ObjectList();
					if (!StringUtil.IsEmpty(certificateChainPem))
					{
						CertificateCollection collection = new CertificateCollection();
						collection.LoadFromEncodedText(certificateChainPem);
						ObjectList list = collection.GetCertificates();
						for (int i = 0; i < list.Count; i++)
						{
							privateIssuers.Add(new Certificate2(((CertificateData)list[i]).GetEncoded()));
						}
					}
					certificateChain = keyProvider.BuildChain(privateIssuers);
					// Completion is tried when the built chain is empty or its last element does
					// not report IsSameCertificate. The candidate issuers are the system bundle
					// entries followed by the PEM-supplied certificates.
					if (!(certificateChain.Length != 0 && certificateChain[certificateChain.Length - 1].IsSameCertificate()))
					{
						List<Certificate2> list2 = new List<Certificate2>();
						List<Certificate2> list3 = CertificateHelper.LoadSystemStoreEntries("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
						for (int j = 0; j < list3.Count; j++)
						{
							list2.Add(list3[j]);
						}
						for (int k = 0; k < privateIssuers.Count; k++)
						{
							list2.Add((Certificate2)privateIssuers[k]);
						}
						List<Certificate2> list4 = new List<Certificate2>();
						for (int l = 0; l < certificateChain.Length; l++)
						{
							list4.Add(certificateChain[l]);
						}
						if (!CertificateHelper.TryCompleteChain(list4, list2))
						{
							// A failed completion is reported, but execution continues and list4
							// is still used as the chain.
							await ProcessMessageAsync(ErrorHandshakeFailure, "Could not get certificate chain for our certificate").ConfigureAwait(continueOnCapturedContext: false);
						}
						certificateChain = list4.ToArray();
					}
				}
				catch (MailException)
				{
					await ProcessMessageAsync(ErrorHandshakeFailure, "Could not get certificate chain for our certificate").ConfigureAwait(continueOnCapturedContext: false);
					// If chain building throws MailException, the chain falls back to keyProvider
					// alone.
					certificateChain = new Certificate2[1] { keyProvider };
				}
				// When the chain has more than one element, the last is left out. A chain of 3
				// sends indices 0 and 1; a chain of 1 sends index 0.
				for (int m = 0; certificateChain != null && m < certificateChain.Length; m++)
				{
					if (m == certificateChain.Length - 1 && m > 0)
					{
						break;
					}
					certificateBody.CertificateList.Add(certificateChain[m].GetRawCertificate());
				}
				// pskIdentity is assigned from keyProvider's signature algorithm only when a
				// certificate path was taken.
				pskIdentity = keyProvider.GetSignatureAlgorithm();
			}
			messageBuffer.Append(certificateBody.Serialize());
			await ReadRecordAsync(messageBuffer).ConfigureAwait(continueOnCapturedContext: false);
			// The "Certificate sent" notice is sent only when a certificate was actually included,
			// using the same condition as the branch above.
			if (keyProvider != null && !skipCertificate)
			{
				await NotifyCloseAsync("Certificate sent to peer").ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		/// <summary>
		/// Same chain logic as SendClientCertificateAsync, but AuthMode is not checked, so any
		/// non-null keyProvider sends its chain.
		/// </summary>
		private async Task SendLegacyCertificateAsync()
		{
			ByteBuffer2 messageBuffer = BuildEmptyRecord(11);
			if (keyProvider == null)
			{
				// A zero 24-bit list length encodes an empty certificate list.
				messageBuffer.WriteInt24(0);
				if (handshakeState.CertificateRequested && handshakeState.NotificationsEnabled)
				{
					await NotifyCloseAsync("Client certificate is not specified.").ConfigureAwait(continueOnCapturedContext: false);
				}
			}
			else
			{
				ByteBuffer2 chainBuffer = new ByteBuffer2();
				Certificate2[] chainCerts = null;
				try
				{
					ObjectList privateIssuers = new ObjectList();
					if (!StringUtil.IsEmpty(certificateChainPem))
					{
						CertificateCollection collection = new CertificateCollection();
						collection.LoadFromEncodedText(certificateChainPem);
						ObjectList list = collection.GetCertificates();
						for (int i = 0; i < list.Count; i++)
						{
							privateIssuers.Add(new Certificate2(((CertificateData)list[i]).GetEncoded()));
						}
					}
					chainCerts = keyProvider.BuildChain(privateIssuers);
					if (!(chainCerts.Length != 0 && chainCerts[chainCerts.Length - 1].IsSameCertificate()))
					{
						List<Certificate2> list2 = new List<Certificate2>();
						List<Certificate2> list3 = CertificateHelper.LoadSystemStoreEntries("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
						for (int j = 0; j < list3.Count; j++)
						{
							list2.Add(list3[j]);
						}
						for (int k = 0; k < privateIssuers.Count; k++)
						{
							list2.Add((Certificate2)privateIssuers[k]);
						}
						List<Certificate2> list4 = new List<Certificate2>();
						for (int l = 0; l < chainCerts.Length; l++)
						{
							list4.Add(chainCerts[l]);
						}
						if (!CertificateHelper.TryCompleteChain(list4, list2))
						{
							await ProcessMessageAsync(ErrorHandshakeFailure, "Could not get certificate chain for our certificate").ConfigureAwait(continueOnCapturedContext: false);
						}
						chainCerts = list4.ToArray();
					}
				}
				catch (MailException)
				{
					await ProcessMessageAsync(ErrorHandshakeFailure, "Could not get certificate chain for our certificate").ConfigureAwait(continueOnCapturedContext: false);
					chainCerts = new Certificate2[1] { keyProvider };
				}
				for (int m = 0; chainCerts != null && m < chainCerts.Length; m++)
				{
					if (m == chainCerts.Length - 1 && m > 0)
					{
						break;
					}
					byte[] encoded = chainCerts[m].GetRawCertificate();
					// Each certificate is written as a 24-bit length followed by its bytes; null
					// or empty encodings are dropped. Two certificates of 500 and 700 bytes give
					// 3+500+3+700=1206.
					if (encoded != null && encoded.Length != 0)
					{
						chainBuffer.WriteInt24(encoded.Length);
						chainBuffer.Append(encoded);
					}
				}
				// The total chain length is written ahead of the entries, e.g. 1206 for the
				// example above.
				messageBuffer.WriteInt24(chainBuffer.GetLength());
				messageBuffer.Append(chainBuffer.GetBuffer(), 0, chainBuffer.GetLength());
				pskIdentity = keyProvider.GetSignatureAlgorithm();
			}
			await ReadRecordAsync(messageBuffer).ConfigureAwait(continueOnCapturedContext: false);
			if (keyProvider != null)
			{
				await NotifyCloseAsync("Certificate sent to peer").ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
