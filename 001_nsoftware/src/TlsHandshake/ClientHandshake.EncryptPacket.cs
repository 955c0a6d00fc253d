/*
 * Turns a plaintext record read from a buffer into a protected record and passes it to
 * ProcessCertificateAsync. The other methods route alerts, exceptions, authentication and
 * connection-request callbacks, and closing to handshakeMessage, keyShareState or pskState.
 * Encryption has two layouts chosen by sessionResumed. When it is set, the original content type
 * is appended to the data, the outer type becomes 23, and the nonce comes from XorSequenceNumber
 * over the write IV. Otherwise the nonce is the IV followed by the 64-bit sequence number, which
 * is also sent before the ciphertext. Non-AEAD ciphers get an optional random explicit IV, a MAC
 * and block padding.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace TlsHandshake
{

	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		public async Task EncryptPacketAsync(ByteBuffer2 input)
		{
			// The header is read in order: a type byte, a 16-bit version, then a 16-bit length
			// giving how many data bytes follow. flag keeps the original type because contentType
			// may be overwritten.
			byte contentType = input.ReadByte();
			byte flag = contentType;
			short legacyVersion = input.ReadInt16();
			if (sessionResumed)
			{
				contentType = 23;
			}
			int length = input.ReadInt16();
			ByteBuffer2 buffer = new ByteBuffer2();
			int blockSize = securityParameters.WriteState.Cipher.GetBlockSize();
			byte[] data = input.ReadBytes(length);
			if (sessionResumed)
			{
				await DeriveSecretAsync("AEAD plainText", data).ConfigureAwait(false);
				// With paddingLength at zero, padded is the data plus one trailing byte holding
				// the original content type, so 5 data bytes become 6.
				int paddingLength = 0;
				byte[] padded = new byte[data.Length + 1 + paddingLength];
				Array.Copy(data, 0, padded, 0, data.Length);
				padded[data.Length] = flag;
				for (int j = 0; j < paddingLength; j++)
				{
					padded[data.Length + j + 1] = 0;
				}
				data = padded;
				await DeriveSecretAsync("AEAD plainTextWithPadding", padded).ConfigureAwait(false);
			}
			ByteBuffer2 output = BuildRecord(contentType, legacyVersion);
			if (securityParameters.WriteState.Cipher.IsAead())
			{
				ByteBuffer2 nonce = new ByteBuffer2();
				ByteBuffer2 additionalData = new ByteBuffer2();
				// Each encrypted record draws exactly one sequence number here, advancing the
				// write state's counter.
				long sequence = securityParameters.WriteState.NextSequenceNumber();
				if (sessionResumed)
				{
					byte[] iv = securityParameters.WriteState.GetWriteIv();
					nonce.WriteBytes(XorSequenceNumber(iv, sequence));
					additionalData.WriteByte(contentType);
					additionalData.WriteInt16(legacyVersion);
					// The length covers the ciphertext with its tag, so 6 plaintext bytes and a
					// 16-byte tag give 22, matching the length field written after encryption.
					additionalData.WriteUInt16(data.Length + securityParameters.WriteState.Cipher.GetTagLength());
				}
				else
				{
					nonce.WriteBytes(securityParameters.WriteState.GetWriteIv());
					nonce.WriteInt64(sequence);
					additionalData.WriteInt64(sequence);
					additionalData.WriteByte(contentType);
					additionalData.WriteInt16(legacyVersion);
					// In this layout the additional data holds the original plaintext length, not
					// the ciphertext length.
					additionalData.WriteUInt16(length);
				}
				// The nonce and additional data must be set on the cipher before Encrypt is
				// called.
				securityParameters.WriteState.Cipher.Init(nonce.ToArray(), additionalData.ToArray(), null);
				if (compressionEnabled)
				{
					await DeriveSecretAsync("AEAD encrypt Nonce", nonce.ToArray()).ConfigureAwait(false);
					await DeriveSecretAsync("AEAD encrypt additional_data", additionalData.ToArray()).ConfigureAwait(false);
					await DeriveSecretAsync("AEAD encrypt Key", securityParameters.WriteState.Cipher.GetKey()).ConfigureAwait(false);
				}
				byte[] cipherText = securityParameters.WriteState.Cipher.Encrypt(data);
				await DeriveSecretAsync("AEAD encrypted data+tag", cipherText).ConfigureAwait(false);
				if (sessionResumed)
				{
					output.WriteUInt16(cipherText.Length);
					output.WriteBytes(cipherText);
				}
				else
				{
					// The 8 counts the 64-bit sequence number written ahead of the ciphertext.
					output.WriteUInt16(8 + cipherText.Length);
					output.WriteInt64(sequence);
					output.WriteBytes(cipherText);
				}
				await ProcessCertificateAsync(output).ConfigureAwait(false);
			}
			else
			{
				if (!securityParameters.WriteState.Cipher.IsStreamCipher() && securityParameters.UsesExplicitIv())
				{
					// The explicit IV goes into the buffer before the data, so it is encrypted
					// together with the data.
					byte[] iv = CryptoProvider.GenerateRandomBytes(blockSize);
					buffer.WriteBytes(iv);
				}
				buffer.WriteBytes(data);
				long sequence = securityParameters.WriteState.NextSequenceNumber();
				// The MAC uses the same sequence number and the possibly changed content type, and
				// is appended after the data.
				AppendMac(data, buffer, sequence, contentType);
				if (!securityParameters.WriteState.Cipher.IsStreamCipher())
				{
					int bufferLength = buffer.GetLength();
					// With blockSize 16 and 20 buffered bytes, (21 % 16) is 5, so padding is 11:
					// eleven bytes of value 11 plus one more give 32 bytes. With 15 bytes the
					// result is 16, which is reset to 0, so only the single length byte is added.
					int padding = blockSize - (bufferLength + 1) % blockSize;
					if (padding == blockSize)
					{
						padding = 0;
					}
					for (int i = 0; i < padding; i++)
					{
						buffer.Append(padding);
					}
					buffer.Append(padding);
				}
				byte[] plain = buffer.ToArray();
				await DeriveSecretAsync("Plain", plain).ConfigureAwait(false);
				byte[] encrypted = securityParameters.WriteState.Cipher.Encrypt(plain);
				await DeriveSecretAsync("Encrypted", encrypted).ConfigureAwait(false);
				output.WriteUInt16(encrypted.Length);
				output.WriteBytes(encrypted);
				await ProcessCertificateAsync(output).ConfigureAwait(false);
			}
			// OnRecordEncryptedAsync receives the input and the finished output only when
			// extendedMasterSecret is set.
			if (extendedMasterSecret)
			{
				await OnRecordEncryptedAsync(input, output, true).ConfigureAwait(false);
			}
		}

		public async Task ProcessClientFinishedAsync()
		{
			// The field is cleared before the await, so it is already null while the pending
			// buffer is processed.
			ByteBuffer2 pending = fragmentBuffer;
			fragmentBuffer = null;
			await ProcessCertificateAsync(pending).ConfigureAwait(false);
		}

		public async Task NotifyAlertAsync(int alertLevel, string alertMessage)
		{
			if (handshakeMessage != null)
			{
				await handshakeMessage.OnErrorAsync(new MailException(alertLevel, alertMessage)).ConfigureAwait(false);
			}
			// The tunnel is notified only when keyShareState is a LicenseChecker; any other type
			// gets no alert callback.
			if (keyShareState != null && (object)keyShareState is LicenseChecker)
			{
				LicenseChecker checker = (LicenseChecker)(object)keyShareState;
				if (checker != null)
				{
					await checker.OpenTunnelAsync(alertLevel, alertMessage, GetCancellationToken()).ConfigureAwait(false);
				}
			}
		}

		public async Task HandleExceptionAsync(Exception error)
		{
			MailException alert;
			// Other exceptions are wrapped, so OnErrorAsync and GetErrorCode always work on a
			// MailException.
			if ((object)error is MailException)
			{
				alert = (MailException)(object)error;
			}
			else
			{
				alert = new MailException(error);
			}
			if (handshakeMessage != null)
			{
				await handshakeMessage.OnErrorAsync(alert).ConfigureAwait(false);
			}
			if (keyShareState != null)
			{
				LicenseChecker checker = (object)keyShareState as LicenseChecker;
				if (checker != null)
				{
					await checker.OpenTunnelAsync(alert.GetErrorCode(), error.Message, GetCancellationToken());
				}
			}
			// HandleErrorAsync runs only when the connection is not in ConnectedState.
			if (connectionState != ConnectedState)
			{
				await HandleErrorAsync(alert).ConfigureAwait(false);
			}
		}

		public async Task<bool> ClientAuthenticationAsync(uint errorCode, string message, byte[] data, Certificate2 context)
		{
			// Without pskState there is no callback, and authentication counts as accepted.
			if (pskState == null)
			{
				return true;
			}
			// A one-element array lets the callback change the result. It starts true only for
			// ErrorNone.
			bool[] accepted = new bool[1]
			{
				errorCode == TlsConstants.ErrorNone
			};
			if (errorCode != TlsConstants.ErrorNone)
			{
				// For a nonzero code, the message is prefixed with the code in upper-case hex
				// inside brackets.
				message = string.Concat("[", StringUtil.ToHex((int)errorCode).ToUpper(CultureInfo.InvariantCulture), "] ", message);
			}
			await pskState.FireSSLClientAuthentication("", data, context.GetKeyName(), context.GetIssuer(), message, accepted, GetCancellationToken()).ConfigureAwait(false);
			return accepted[0];
		}

		public async Task ConnectionRequestAsync(string localHost, string remoteHost, int[] versions, string[] cipherSuites, string[] protocols, string[] hosts)
		{
			if (pskState == null)
			{
				return;
			}
			await pskState.FireSSLConnectionRequest("", localHost, remoteHost, versions, cipherSuites, protocols, hosts, GetCancellationToken()).ConfigureAwait(false);
		}

		public async Task CloseAsync(MailException alert)
		{
			if (keyShareState != null && (object)keyShareState is ProxyTunnel)
			{
				ProxyTunnel tunnel = (ProxyTunnel)(object)keyShareState;
				// If an alert is given and the tunnel is not using this transport, the alert is
				// only stored, and handshakeMessage is left open.
				if ((object)alert != null && !tunnel.IsUsingTransport(this))
				{
					pendingAlert = alert;
					return;
				}
				pendingAlert = alert;
				tunnel.HandleSslCompletion(alert);
			}
			if (handshakeMessage != null)
			{
				await handshakeMessage.CloseAsync().ConfigureAwait(false);
			}
		}
	}

}
