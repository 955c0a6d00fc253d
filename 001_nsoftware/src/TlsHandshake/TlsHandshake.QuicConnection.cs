/*
 * Reads and writes named connection settings, starts and closes the connection, writes stream
 * data, and parses incoming datagrams into packets. Start, close and ApplyParametersAsync each end
 * by calling HandleTimeoutAsync with a different code: 0, 1 or 2. The connectionIds object is
 * shared by the cipher-suite setting, the negotiated-info lookup, the key checks and packet
 * parsing. Packets that arrive before the handshake has the keys to read them are copied into
 * queues instead of being parsed.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class QuicConnection : AsyncDataChannel
	{
		/// <summary>
		/// Each known key is read when IsFlag is true, returning the value as text, and otherwise
		/// written from the entry; a write returns "". Keys map to fields exactly as written, so
		/// "LogRTT" reads and writes allowConnectionMigration.
		/// </summary>
		private async Task<string> HandleSettingAsync(ConfigEntry setting)
		{
			if (setting.KeyEquals("ConnectionTimeout"))
			{
				if (setting.IsFlag())
					return retryCount.ToString() ?? "";
				else
					retryCount = setting.GetInt();
			}
			else if (setting.KeyEquals("IdleTimeout"))
			{
				if (setting.IsFlag())
					return peerSettings.IdleTimeout.ToString() ?? "";
				else
					peerSettings.IdleTimeout = setting.GetInt();
			}
			else if (setting.KeyEquals("KeepAlive"))
			{
				if (setting.IsFlag())
					return GetKeepAliveEnabled() ? "True" : "False";
				else
					SetKeepAliveEnabled(setting.GetBool());
			}
			else if (setting.KeyEquals("LogCongestionControl"))
			{
				if (setting.IsFlag())
					return allowPathProbe ? "True" : "False";
				else
					allowPathProbe = setting.GetBool();
			}
			else if (setting.KeyEquals("LogFlowControl"))
			{
				if (setting.IsFlag())
					return allowDatagrams ? "True" : "False";
				else
					allowDatagrams = setting.GetBool();
			}
			else if (setting.KeyEquals("LogRTT"))
			{
				if (setting.IsFlag())
					return allowConnectionMigration ? "True" : "False";
				else
					allowConnectionMigration = setting.GetBool();
			}
			else if (setting.KeyEquals("LogLossDetection"))
			{
				if (setting.IsFlag())
					return allowKeyUpdate ? "True" : "False";
				else
					allowKeyUpdate = setting.GetBool();
			}
			else if (setting.KeyEquals("LogReceivedPackets"))
			{
				if (setting.IsFlag())
					return allowAckFrequency ? "True" : "False";
				else
					allowAckFrequency = setting.GetBool();
			}
			else if (setting.KeyEquals("UseBidirectionalStream"))
			{
				if (setting.IsFlag())
					return bidiStreamsDefault ? "True" : "False";
				else
					bidiStreamsDefault = setting.GetBool();
			}
			else if (setting.KeyEquals("MaxCloseDelay"))
			{
				if (setting.IsFlag())
					return GetMaxAckDelayExponent().ToString() ?? "";
				else
					SetMaxAckDelayExponent(setting.GetInt());
			}
			else if (setting.KeyEquals("EnabledCipherSuites"))
			{
				if (setting.IsFlag())
					return connectionIds.GetEnabledCipherSuites();
				else
					connectionIds.SetEnabledCipherSuites(setting.GetRawValue());
			}
			else
			{
				// Negotiated-info keys are answered only on read. A write to one of them, or any
				// unknown key, goes to CallBaseErrorAsync.
				if (setting.IsFlag() && (setting.KeyEquals("SSLNegotiatedVersion") || setting.KeyEquals("SSLNegotiatedCipher") || setting.KeyEquals("SSLNegotiatedCipherEncAlg") || setting.KeyEquals("SSLNegotiatedCipherSuite") || setting.KeyEquals("SSLNegotiatedKeySize") || setting.KeyEquals("SSLNegotiatedKeyExchange") || setting.KeyEquals("SSLNegotiatedKeyExchangeSize")))
				{
					// This stays null when connectionIds is null, so the read returns "".
					Hashtable negotiated = null;
					if (connectionIds != null)
						negotiated = connectionIds.GetNegotiatedInfo();
					if (negotiated == null)
						return "";
					else if (setting.KeyEquals("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher"))
						return (string)NetworkHelpers.SyncGet(negotiated, "SSLNegotiatedCipher");
					else if (!negotiated.ContainsKey(setting.GetKey()))
						return "";
					else
						return (string)NetworkHelpers.SyncGet(negotiated, setting.GetKey());
				}
				return await CallBaseErrorAsync(setting).ConfigureAwait(false);
			}
			return "";
		}

		private async Task StartAsync(string host, int port)
		{
			// Starting a closed connection does nothing, so the remote endpoint is left unchanged.
			if (IsClosed())
				return;
			SetRemoteHost(host);
			SetRemotePort(port);
			// A second call with code 0 happens only if connectionState equals 8 after the first
			// call.
			await HandleTimeoutAsync(0).ConfigureAwait(false);
			if (connectionState == 8)
			{
				await HandleTimeoutAsync(0).ConfigureAwait(false);
			}
		}

		private async Task HandleClosedAsync()
		{
			// Runs only when the connection is already closed.
			if (!IsClosed())
				return;
			await HandleTimeoutAsync(1).ConfigureAwait(false);
		}

		private async Task ResetSettingsAsync()
		{
			// Only these three fields are set here before Reset(); the rest of the settings are
			// left as they are.
			retryCount = 0;
			bidiStreamsDefault = true;
			maxAckDelayExponent = 3;
			Reset();
		}

		private async Task WriteStreamAsync(long streamId, byte[] data, int offset, int count)
		{
			// A null or empty array writes nothing, but a non-empty array with count 0 is still
			// passed on.
			if (data == null || data.Length == 0)
				return;
			await WriteStreamDataAsync(streamId, data, offset, count, false).ConfigureAwait(false);
		}

		private async Task SendFlaggedAsync(long streamId, byte[] data, int offset, int count, bool flag)
		{
			// The flag is true only while the write runs; the finally block clears it even if the
			// write throws.
			datagramsPending = true;
			try
			{
				await WriteStreamDataAsync(streamId, data, offset, count, flag).ConfigureAwait(false);
			}
			finally
			{
				datagramsPending = false;
			}
		}

		private async Task ApplyParametersAsync(long ticks, byte[] token, int sendCount, int receiveCount, bool elicitAck)
		{
			// The fields are stored before HandleTimeoutAsync(2) so that the call sees the new
			// values.
			idleTimeoutTicks = ticks;
			sessionToken = token;
			sendBufferCount = sendCount;
			receiveBufferCount = receiveCount;
			ackElicited = elicitAck;
			await HandleTimeoutAsync(2).ConfigureAwait(false);
		}

		private async Task WriteTextAsync(string text, long streamId)
		{
			// Null or empty text sends nothing; other text is encoded with the connection's
			// encoding field.
			if (StringUtil.IsNullOrEmpty(text))
				return;
			byte[] bytes = encoding.GetBytes(text);
			await WriteStreamAsync(streamId, bytes, 0, bytes.Length).ConfigureAwait(false);
		}

		private async Task NoOpVoidAsync()
		{
		}

		private async Task NoOpTaskAsync()
		{
		}

		private async Task ReceiveDatagramAsync(byte[] data, string host, int port)
		{
			try
			{
				VarIntBuffer reader = new VarIntBuffer(data);
				SetRemoteHost(host);
				SetRemotePort(port);
				// When this check fails, the datagram is not parsed, but the remote host and port
				// have already been updated.
				if (IsBidiStreamAllowed())
				{
					while (reader.Remaining() > 0)
					{
						// Before the handshake completes, the whole datagram is copied into a
						// queue, not just the unread bytes. The loop then stops, so no further
						// packets in it are parsed on this pass.
						if (!handshakeComplete)
						{
							int packetType = QuicPacket.PeekPacketType(reader);
							if (packetType == 224 && !connectionIds.HasHandshakeKeys())
							{
								sendQueue2.Add(StringUtil.CopyBytes(data));
								await SendPingAsync("Queueing handshake packet (" + data.Length.ToString() + "bytes) for later decryption").ConfigureAwait(false);
								break;
							}
							if (packetType == 64 && !connectionIds.HasApplicationKeys())
							{
								receiveQueue2.Add(StringUtil.CopyBytes(data));
								await SendPingAsync("Queueing app packet (" + data.Length.ToString() + "bytes) for later decryption").ConfigureAwait(false);
								break;
							}
						}
						QuicPacket packet = null;
						Exception parseError = null;
						try
						{
							// Parse errors are caught separately so they close the connection with
							// an error code taken from the exception. They also stop the loop
							// instead of reaching the outer handler.
							packet = await QuicPacket.ParseAsync(reader, connectionIds).ConfigureAwait(false);
						}
						catch (Exception ex)
						{
							parseError = ex;
						}
						if (parseError != null)
						{
							await CloseWithErrorAsync(MailException.ErrorCodeOf(parseError), "Failed to parse the received packet: " + MailException.GetMessage(parseError)).ConfigureAwait(false);
							break;
						}
						await ProcessFrameAsync(packet).ConfigureAwait(false);
					}
				}
				reader = null;
			}
			catch (Exception ex)
			{
				// Any other exception, including one from ProcessFrameAsync, goes to
				// HandleReceiveError.
				HandleReceiveError(ex);
			}
		}
	}
}
