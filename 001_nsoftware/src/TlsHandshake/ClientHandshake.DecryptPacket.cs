/*
 * Turns one received record into a rewound ByteBuffer2 holding a type byte, a two-byte version, a
 * length and the recovered payload. The input buffer must sit at the record's start, because the
 * header is read from it first. AEAD ciphers use one of two nonce and additional-data layouts,
 * chosen by sessionResumed. Other ciphers decrypt the whole body, strip block padding and compare
 * a MAC from ComputeMac. Each path takes the read cipher's next sequence number once per record,
 * so records must be passed in arrival order, and every rejection calls ScheduleAsync before
 * throwing MailException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TlsHandshake
{
	partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		async Task<ByteBuffer2> DecryptPacketAsync(ByteBuffer2 input)
		{
			var output = new ByteBuffer2();
			byte contentType = input.ReadByte();
			short version = input.ReadShort();
			int length = input.ReadShort();
			if (securityParameters.ReadCipher.Cipher.IsAead())
			{
				var nonce = new ByteBuffer2();
				var header = new ByteBuffer2();
				byte[] ciphertext = LicenseChecker.Empty;
				byte[] authTag = LicenseChecker.Empty;
				if (sessionResumed)
				{
					// In this layout there is no explicit nonce: the nonce is the IV XORed with
					// the sequence number, and the additional data is the outer header with the
					// received length. The ciphertext is everything left in input except the last
					// TagSize bytes.
					if (length > securityParameters.ReadCipher.Cipher.TagSize())
					{
						byte[] iv = securityParameters.ReadCipher.GetIv();
						long sequence = securityParameters.ReadCipher.NextSequenceNumber();
						nonce.WriteBytes(XorSequenceNumber(iv, sequence));
						ciphertext = input.ReadBytes(input.Remaining() - securityParameters.ReadCipher.Cipher.TagSize());
						authTag = input.ReadBytes(securityParameters.ReadCipher.Cipher.TagSize());
						header.WriteByte(contentType);
						header.WriteShort(version);
						header.WriteLength(length);
					}
					else
					{
						await ScheduleAsync(2, 50).ConfigureAwait(false);
						throw new MailException(ErrorInternal, "AEAD encrypted packet is too short.");
					}
				}
				else if (length >= 8 + securityParameters.ReadCipher.Cipher.TagSize())
				{
					long sequence = securityParameters.ReadCipher.NextSequenceNumber();
					byte[] explicitNonce = input.ReadBytes(8);
					int dataLength = length - 8 - securityParameters.ReadCipher.Cipher.TagSize();
					nonce.WriteBytes(securityParameters.ReadCipher.Cipher.GetFixedIv());
					nonce.WriteBytes(explicitNonce);
					header.WriteLong(sequence);
					header.WriteByte(contentType);
					header.WriteShort(version);
					header.WriteLength(dataLength);
					ciphertext = input.ReadBytes(dataLength);
					authTag = input.ReadBytes(securityParameters.ReadCipher.Cipher.TagSize());
				}
				else
				{
					await ScheduleAsync(2, 50).ConfigureAwait(false);
					throw new MailException(ErrorInternal, "AEAD encrypted packet is too short.");
				}
				try
				{
					// Any exception from InitAead or Decrypt falls into the catch below, which
					// reports it only through that single MailException.
					securityParameters.ReadCipher.Cipher.InitAead(nonce.ToArray(), header.ToArray(), authTag);
					if (compressionEnabled)
					{
						await DeriveSecretAsync("AEAD decrypt Nonce", nonce.ToArray()).ConfigureAwait(false);
						await DeriveSecretAsync("AEAD decrypt additional_data", header.ToArray()).ConfigureAwait(false);
						await DeriveSecretAsync("AEAD decrypt tag", authTag).ConfigureAwait(false);
						await DeriveSecretAsync("AEAD encrypt Key", securityParameters.ReadCipher.Cipher.GetKey()).ConfigureAwait(false);
						await DeriveSecretAsync("AEAD encrypted data", ciphertext).ConfigureAwait(false);
					}
					byte[] plaintext = securityParameters.ReadCipher.Cipher.Decrypt(ciphertext);
					await DeriveSecretAsync("PlainText from Decrypted", plaintext).ConfigureAwait(false);
					if (sessionResumed)
					{
						// Trailing zero bytes are counted as padding, and the last nonzero byte
						// before them becomes the real content type. For example, a plaintext
						// ending 0x17 00 00 gives paddingLength 2, type 0x17, and a payload
						// without those last 3 bytes.
						int paddingLength = 0;
						for (int index = plaintext.Length - 1; index >= 0; index--)
						{
							if (plaintext[index] != 0)
							{
								break;
							}
							paddingLength++;
						}
						byte realContentType = plaintext[plaintext.Length - paddingLength - 1];
						if (compressionEnabled)
						{
							await LogAsync("Data realContentType:" + realContentType.ToString()).ConfigureAwait(false);
						}
						plaintext = StringUtil.SubArray(plaintext, 0, plaintext.Length - paddingLength - 1);
						output.WriteByte(realContentType);
					}
					else
					{
						output.WriteByte(contentType);
					}
					output.WriteShort(version);
					await DeriveSecretAsync("AEAD decrypted plaintext", plaintext).ConfigureAwait(false);
					output.WriteLength(plaintext.Length);
					output.WriteBytes(plaintext);
					plaintext = null;
				}
				catch (Exception ex)
				{
					if (compressionEnabled)
					{
						await LogAsync("AEAD decrypt failed. (" + MailException.GetMessage(ex) + ")").ConfigureAwait(false);
					}
					await ScheduleAsync(2, ClosingState).ConfigureAwait(false);
					throw new MailException(ErrorInternal, "AEAD decrypt failed.");
				}
				header = null;
				ciphertext = null;
				authTag = null;
			}
			else
			{
				output.WriteByte(contentType);
				output.WriteShort(version);
				byte[] encrypted = input.ReadBytes(length);
				await DeriveSecretAsync("Encrypted data", encrypted).ConfigureAwait(false);
				byte[] decrypted = securityParameters.ReadCipher.Cipher.Decrypt(encrypted);
				await DeriveSecretAsync("Decrypted data", decrypted).ConfigureAwait(false);
				int decryptedLength = decrypted.Length;
				int padding = 0;
				int offset = 0;
				if (!securityParameters.ReadCipher.Cipher.IsStream())
				{
					// The final byte gives the padding count, and that byte plus the padding come
					// off the end. For example, 48 decrypted bytes ending in 5 with a 20-byte MAC
					// give dataEnd = 48 - 20 - 6 = 22.
					padding = decryptedLength > 0 ? decrypted[decryptedLength - 1] & 255 : 0;
					if (decryptedLength == 0 || padding >= decryptedLength)
					{
						await ScheduleAsync(2, ClosingState).ConfigureAwait(false);
						throw new MailException(ErrorInternal, "Invalid padding found in encrypted packet");
					}
					// With an explicit IV, the first cipher block of the decrypted data is skipped
					// and is not part of the payload.
					if (securityParameters.UsesExplicitIv())
					{
						offset += securityParameters.ReadCipher.Cipher.BlockSize();
					}
				}
				int macSize = securityParameters.ReadCipher.Cipher.MacSize();
				int dataEnd = decryptedLength - macSize - (securityParameters.ReadCipher.Cipher.IsStream() ? 0 : padding + 1);
				// dataEnd below offset means the record is too short to hold the MAC and the
				// padding.
				if (macSize < 0 || dataEnd < offset)
				{
					await ScheduleAsync(2, ClosingState).ConfigureAwait(false);
					throw new MailException(ErrorInternal, "Invalid MAC found in encrypted packet");
				}
				long sequence = securityParameters.ReadCipher.NextSequenceNumber();
				byte[] mac = ComputeMac(securityParameters.ReadCipher, decrypted, offset, dataEnd - offset, sequence, contentType);
				// Differences are ORed together so that one final test decides. Padding bytes
				// count only when ChecksPaddingBytes is true.
				int mismatch = 0;
				if (!securityParameters.ReadCipher.Cipher.IsStream() && securityParameters.ChecksPaddingBytes())
				{
					// Walks from the byte just before the final length byte back over exactly
					// padding bytes, each of which must equal the padding value.
					for (int index = decryptedLength - 2; index >= decryptedLength - 1 - padding; index--)
					{
						mismatch |= decrypted[index] ^ (byte)padding;
					}
				}
				for (int index = 0; index < macSize; index++)
				{
					mismatch |= decrypted[dataEnd + index] ^ mac[index];
				}
				if (mismatch != 0)
				{
					await ScheduleAsync(2, ClosingState).ConfigureAwait(false);
					throw new MailException(ErrorInternal, "Invalid MAC found in encrypted packet");
				}
				// The payload is the span from offset up to dataEnd, which leaves out any explicit
				// IV, the MAC and the padding.
				output.WriteLength(dataEnd - offset);
				output.WriteRange(decrypted, offset, dataEnd - offset);
				encrypted = null;
				decrypted = null;
			}
			// Rewinding lets the caller read the result from its header.
			output.Rewind();
			return output;
		}

		async Task FinishHandshakeAsync()
		{
			// The flush happens only while keyShareState is set; otherwise this method does
			// nothing.
			if (keyShareState != null)
			{
				await handshakeMessage.FlushAsync().ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Sends the PEM text from target's GetPrivateKeyPem to LoadCertificateAsync, then reads a
		/// result from the array slot. That result is parsed either as base64 DER or as a bundle
		/// whose first certificate is used. With a certificate, it returns normalized PEM, followed
		/// by CRLF and the OCSP response when an OCSP URL exists. It returns empty when nothing
		/// parses, or after reporting a failure as code 699.
		/// </summary>
		async Task<string> DownloadCertificateAsync(Certificate2 target, string host)
		{
			try
			{
				string prefix = "";
				// This single slot is read back after LoadCertificateAsync returns, and its
				// trimmed text is what gets parsed.
				string[] candidates = new string[]
				{
					""
				};
				await LoadCertificateAsync(StringUtil.ToPemText(target.GetPrivateKeyPem()), host, candidates).ConfigureAwait(false);
				string text = candidates[0].Trim();
				if (!string.IsNullOrEmpty(text))
				{
					Certificate2 certificate = null;
					if (StringUtil.IsBase64(StringUtil.EncodeLabel(text)))
					{
						certificate = new Certificate2(StringUtil.FromBase64(text));
					}
					else
					{
						List<Certificate2> bundle = CertificateHelper.SplitCertificateBundle(text);
						if (bundle.Count > 0)
						{
							certificate = bundle[0];
						}
					}
					if (certificate != null)
					{
						prefix = StringUtil.NormalizePem(target.GetPrivateKeyPem());
						string url = certificate.GetOcspUrl();
						if (!string.IsNullOrEmpty(url))
						{
							var header = prefix;
							string response = await FetchOcspAsync(certificate, url).ConfigureAwait(false);
							return header + "\r\n" + response;
						}
					}
				}
				return prefix;
			}
			catch (Exception ex)
			{
				await ProcessMessageAsync(699, "Failed to download certificate: " + MailException.GetMessage(ex)).ConfigureAwait(false);
			}
			return "";
		}
	}
}
