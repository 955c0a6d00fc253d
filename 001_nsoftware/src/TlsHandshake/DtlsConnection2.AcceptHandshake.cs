/*
 * Runs the accepting side of a DTLS handshake as one async sequence. It checks that a certificate
 * with a private key is present, resets the connection state, answers the first type-1 handshake
 * record with a type-3 cookie message, then parses a second type-1 record. Unless
 * handshakeInProgress is set, it sends a flight buffered in recordBuffer and then reads and parses
 * the peer's records up to their finished message. Both paths end by sending a change cipher spec
 * and a type-20 message, then calling SendClientHelloAsync. Any MailException sends an alert
 * before being rethrown, and the finally block always clears retransmitting.
 */
using Common;
using System;
using System.Threading.Tasks;


namespace TlsHandshake
{
	internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
	{

		#region Private Methods

		private async Task AcceptHandshakeAsync()
		{
			// Both checks run before ResetState, so a missing certificate or key throws without
			// changing the connection state.
			if (clientCertificate == null)
			{
				throw new MailException(ErrorResourceExhausted, "Server certificate is required");
			}
			else if (!clientCertificate._GHE())
			{
				throw new MailException(ErrorResourceExhausted, "Server certificate private key is required");
			}
			else
			{
				TlsRecord currentRecord = null;
				HandshakeMessage context = new HandshakeMessage();
				Common.ObjectList connectionState = new Common.ObjectList();
				ResetState();
				isActive = false;
				messageSeq = 1;
				try
				{
					// receive client hello
					currentRecord = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 1 }).ConfigureAwait(false);
					// send cookie
					SendFragmentedMessage(3, CreateCookieMessage(), connectionState);
					await SendRecordsAsync(connectionState, true).ConfigureAwait(false);
					handshakeBuffer._GHB();
					// receive client hello with cookie
					currentRecord = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 1 }).ConfigureAwait(false);
					context.Deserialize(currentRecord.Fragment);
					await ParseHandshakeAsync(new ByteBuffer2(context.Body)).ConfigureAwait(false);

					// send server hello
					Common.ObjectList recordBuffer = new Common.ObjectList();
					SendFragmentedMessage(2, await BuildCertificateMessageAsync(pendingSecurityContext).ConfigureAwait(false), recordBuffer);
					// When handshakeInProgress is already set, this whole block is skipped and
					// control goes straight to the closing change cipher spec and finished flight.
					if (!handshakeInProgress)
					{
						if (clientCertificate != null && !pendingSecurityContext._fqf._PsG._2be())
						{
							SendFragmentedMessage(ExtensionEcPointFormats, await BuildKeyExchangeAsync().ConfigureAwait(false), recordBuffer);
						}
						byte[] keyExchange = await ComputePreMasterSecretAsync().ConfigureAwait(false);
						// An empty result adds no message to the flight.
						if (keyExchange.Length != 0)
						{
							SendFragmentedMessage(ExtensionTrustedCaKeys, keyExchange, recordBuffer);
						}
						if (extendedMasterSecret && !pendingSecurityContext._fqf._PsG._2be())
						{
							SendFragmentedMessage(ExtensionSignatureAlgorithms, await GenerateSessionKeysAsync().ConfigureAwait(false), recordBuffer);
						}
						// The empty-bodied message ends this flight. All buffered messages go out
						// in one SendRecordsAsync call, and the buffer is cleared so it can be
						// reused for the final flight.
						SendFragmentedMessage(ExtensionUseSrtp, LicenseChecker.Empty, recordBuffer);
						await SendRecordsAsync(recordBuffer, true).ConfigureAwait(false);
						recordBuffer.Clear();

						// Each ExtensionEcPointFormats record is parsed and the loop repeats. The
						// first ExtensionAlpn record ends the loop, and its body, still held in
						// context, is parsed right after.
						while (true)
						{
							// receive client flight
							currentRecord = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { ExtensionEcPointFormats, ExtensionAlpn }).ConfigureAwait(false);
							context.Deserialize(currentRecord.Fragment);
							if (currentRecord.Flags == ExtensionEcPointFormats)
							{
								await ParseKeyExchangeAsync(new ByteBuffer2(context.Body)).ConfigureAwait(false);

								continue;
							}
							else
							{
								break;
							}
						}
						await ParseHelloVerifyRequestAsync(new ByteBuffer2(context.Body)).ConfigureAwait(false);
						currentRecord = await ReadRecordAsync().ConfigureAwait(false);
						// The next record is either an ExtensionHeartbeat handshake, which is
						// parsed and recorded before the content type 20 record is read, or the
						// content type 20 record itself. Anything else aborts with ErrorTimeout.
						if (currentRecord.ContentType != ContentTypeHandshake && currentRecord.ContentType != 20)
						{
							throw new MailException(ErrorTimeout, "Invalid record is received");
						}
						else if (currentRecord.ContentType == ContentTypeHandshake)
						{
							if (currentRecord.Flags != ExtensionHeartbeat)
							{
								throw new MailException(ErrorTimeout, "Invalid record is received");
							}
							else
							{
								context.Deserialize(currentRecord.Fragment);
								await ParseServerHelloAsync(new ByteBuffer2(context.Body)).ConfigureAwait(false);
								RecordHandshakeMessage(currentRecord);
								// receive change cipher spec
								currentRecord = await ReceiveRecordAsync(20, null).ConfigureAwait(false);
							}
						}
						// This runs after the peer's content type 20 record and before its type-20
						// handshake message is received.
						await SendClientKeyExchangeAsync().ConfigureAwait(false);
						// receive finished
						currentRecord = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 20 }).ConfigureAwait(false);
						context.Deserialize(currentRecord.Fragment);
						await ParseCertificateRequestAsync(new ByteBuffer2(context.Body)).ConfigureAwait(false);
						RecordHandshakeMessage(currentRecord);
					}
					// Set just before the final flight, and cleared in the finally block whether
					// the handshake succeeds or fails.
					retransmitting = true;

					// send change cipher spec
					recordBuffer.Add(await ReadNextRecordAsync().ConfigureAwait(false));
					// finished
					SendFragmentedMessage(20, await ComputeKeyBlockAsync(pendingSecurityContext).ConfigureAwait(false), recordBuffer);
					await SendRecordsAsync(recordBuffer, true).ConfigureAwait(false);

					await SendClientHelloAsync().ConfigureAwait(false);
					recordBuffer = null;
				}
				catch (MailException ex)
				{
					// send alert
					await SendCommand(ex.GetErrorCode(), ex.GetErrorMessage(), _NRH()).ConfigureAwait(false);
					// The alert uses the exception's own error code and message, and then the same
					// exception reaches the caller.
					throw ex;
				}
				finally
				{
					retransmitting = false;
				}
			}

		}

		#endregion

	}

}
