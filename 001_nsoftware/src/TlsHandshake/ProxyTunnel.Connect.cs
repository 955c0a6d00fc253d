/*
 * Opens a connection to a remote address, either directly or through a proxy, and sends data over
 * it once connected. StartConnectAsync checks the connection state and then calls
 * ConnectInternalAsync. ConnectInternalAsync chooses the proxy or the direct host, hands the
 * connect or disconnect to Transport2, and for reconnects calls StartAsync repeatedly until the
 * state changes. ConnectTunnelAsync builds the CONNECT request sent through the proxy. The shared
 * field state uses 1 while connecting and 2 once connected, and SendBytesAsync refuses to send
 * unless it is 2.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;

namespace TlsHandshake
{
	internal partial class ProxyTunnel : ExpectSession, ISslEvents
	{
		private async Task ConnectTunnelAsync()
		{
			// With host h, localPort 443 and httpVersion "HTTP/1.1", the request line is "CONNECT
			// h:443 HTTP/1.1" followed by CRLF.
			string request = "CONNECT " + remoteAddress + ":" + localPort.ToString() + " " + httpVersion + "\r\n";
			// Any version other than exactly "HTTP/1.0" also gets a Host header carrying the same
			// host:port.
			if (!StringUtil.AreEqual(httpVersion, "HTTP/1.0"))
			{
				request = request + "Host: " + remoteAddress + ":" + localPort.ToString() + "\r\n";
			}

			string credentials = Proxy.GetAuthorization();
			// The header is added only when GetAuthorization returns a non-empty string, and that
			// string is placed after "Basic" unchanged.
			if (credentials.Length > 0)
			{
				request = request + "Proxy-Authorization: Basic " + credentials + "\r\n";
			}

			request += BuildUserAgentHeader();
			// The order is fixed: first the request bytes, then payload when it is non-empty, then
			// LicenseChecker.Empty.
			await OnDataReceivedAsync(StringUtil.ToBytes(request)).ConfigureAwait(false);

			if (payload.Length != 0)
			{
				await OnDataReceivedAsync(payload).ConfigureAwait(false);
			}

			await OnDataReceivedAsync(LicenseChecker.Empty).ConfigureAwait(false);
		}

		public virtual async Task ChangeSecurityAsync(bool Flag)
		{
			// keepAlive is always stored, but Transport2 is updated only while state is 2.
			keepAlive = Flag;
			if (state == 2)
			{
				await Transport2.ApplyAutoReceiveAsync(Flag).ConfigureAwait(false);
			}
		}

		private async Task StartConnectAsync(bool Reconnecting)
		{
			// For example, Timeout 0 with a reconnect and maxRetries 3 still gives true.
			bool hasPending = Timeout > 0 || Reconnecting && maxRetries > 0;

			// A timer is started here only if none is running yet, and the finally block clears it
			// again so it does not outlive this call.
			bool shouldCleanup = hasPending && LastActivityTicks == 0L;

			if (Reconnecting)
			{
				// Calls StartAsync repeatedly until IsDisconnecting turns false, so a close still
				// in progress finishes before the state is checked.
				while (IsDisconnecting())
				{
					await StartAsync().ConfigureAwait(false);
				}

				if (state == 1)
				{
					throw new MailException(ErrorCode1105, "Already connecting. If you want to reconnect, close the current connection first.");
				}
				else if (state == 2)
				{
					throw new MailException(ErrorCode104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				else
				{
					if (shouldCleanup)
					{
						ResetSession();
					}
					else
					{
						// When no timer is started, only HandshakeState is cleared.
						HandshakeState = 0;
					}
				}
			}

			try
			{
				await ConnectInternalAsync(Reconnecting, hasPending).ConfigureAwait(false);
			}
			finally
			{
				if (shouldCleanup)
				{
					LastActivityTicks = 0L;
					if (SynchronizeEvents)
					{
						OnStarting();
					}
				}
			}
		}

		internal virtual async Task ConnectInternalAsync(bool Connect, bool Reconnect)
		{
			// These saved values are written back in the finally block, but only if maxRetries
			// replaced Timeout.
			int savedPending = Timeout;

			long savedElapsed = LastActivityTicks;

			bool restorePending = false;

			if (Connect && Reconnect)
			{
				if (maxRetries > 0)
				{
					// For example, Timeout 30 with maxRetries 5 runs this attempt with Timeout 5,
					// and it returns to 30 afterwards.
					Timeout = maxRetries;

					restorePending = true;
				}

				if (Timeout > 0)
				{
					ResetSession();
				}
			}
			else if (!Connect && Reconnect && Timeout > 0)
			{
				RecordActivity();
			}

			try
			{
				if (Connect)
				{
					UpdateIpVersionEffective();

					ValidateProtocols();

					// Proxy auto-detection runs only when not already connected, a proxy exists,
					// auto-detect is set and no authentication is used.
					if (!IsConnected3() && Proxy != null && Proxy.IsAutoDetect() && !Proxy.UsesAuthentication())
					{
						if (!CertificateTools.ProxyConfiguration.IsAddressBypassed(remoteAddress, localPort, null))
						{
							ApplyProxySettings();
						}
						else
						{
							Proxy.SetProxyType(0);
						}
					}

					bool bypassed = CertificateTools.ProxyConfiguration.MatchesBypassEntry(GetLastError(), remoteAddress, localPort, null);
					if (Proxy != null)
					{
						Proxy.SetEnabled(!bypassed);
					}

					// The transport is pointed at the proxy's host and port when one is
					// configured, otherwise at remoteAddress and localPort.
					if (HasProxyConfigured())
					{
						await Transport2.ConnectToHostAsync(Proxy.GetHost()).ConfigureAwait(false);
						Transport2.SetRemotePort(Proxy.GetPort());
					}
					else
					{
						await Transport2.ConnectToHostAsync(remoteAddress).ConfigureAwait(false);
						Transport2.SetRemotePort(localPort);
					}

					clientKeyPath = "";
					// state 1 marks connecting, and the per-connection fields are cleared before
					// auto-receive is turned on.
					state = 1;
					pendingState = 0;
					sendLog.Clear();
					OnError(null);
					await Transport2.ApplyAutoReceiveAsync(true).ConfigureAwait(false);
				}
				else if (Transport2 != null && Transport2.IsListening())
				{
					return;
				}
				else if (state == 0)
				{
					// With state 0 there is nothing to close here, so the call is simply forwarded
					// to Transport2.
					await Transport2.ConnectInternalAsync(false, false).ConfigureAwait(false);
					return;
				}
				else
				{
					state = 3;
				}

				// Stage 1 is chosen only when Reconnect is true, and only stage 1 runs the wait
				// loop below.
				handshakeStage = (Reconnect ? 1 : 2);
				int previousState = state;
				try
				{
					await Transport2.ConnectInternalAsync(Connect, Reconnect).ConfigureAwait(false);
				}
				catch (MailException ex)
				{
					if (!Connect || state != 3)
					{
						// state falls back to 0 only if Transport2 is missing or not listening.
						if (Transport2 == null || !Transport2.IsListening())
						{
							state = 0;
						}
					}

					throw ex;
				}

				if (handshakeStage == 1)
				{
					// StartAsync is called repeatedly until state moves away from previousState
					// while isVerified is false and no callbacks are active.
					while (previousState == state || (isVerified || Volatile.Read(ref activeCallbacks) > 0))
					{
						MailException lastError = null;
						try
						{
							await StartAsync().ConfigureAwait(false);
						}
						catch (MailException caught)
						{
							lastError = caught;
						}

						if (lastError == null)
						{
							continue;
						}

						// On failure a connect is reset first, the transport is closed, and the
						// error is reported only if the link had been up, then rethrown.
						if (Connect)
						{
							await ResetConnectionAsync().ConfigureAwait(false);
						}

						bool wasConnected = state == 2;
						if (Transport2 == null || !Transport2.IsListening())
						{
							state = 0;
						}

						await Transport2.ConnectInternalAsync(false, false).ConfigureAwait(false);
						if (wasConnected)
						{
							await NotifyFailureAsync(lastError).ConfigureAwait(false);
						}

						throw lastError;
					}
				}

				// A connect that ends without reaching state 2 triggers OnConnectFailed.
				if (Connect && state != 2)
				{
					OnConnectFailed();
				}
			}
			finally
			{
				if (restorePending)
				{
					Timeout = savedPending;
					// LastActivityTicks is also restored only when AbsoluteTimeout is set.
					if (AbsoluteTimeout)
					{
						LastActivityTicks = savedElapsed;
					}
				}
			}
		}

		public async Task WriteBytesAsync(byte[] buffer)
		{
			// A null or empty buffer is silently ignored.
			if (buffer != null && buffer.Length != 0)
			{
				await WriteBufferAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
			}
		}

		private async Task SendBytesAsync(byte[] data, int offset, int length)
		{
			// hasCachedValue is cleared even when nothing is sent.
			hasCachedValue = false;
			if (data != null && length != 0)
			{
				if (state == 2)
				{
					// Uses the same start-then-clear timer pattern as StartConnectAsync.
					bool restore = Timeout > 0 && LastActivityTicks == 0L;

					if (restore)
					{
						ResetSession();
					}
					try
					{
						await Transport2.SendBytesAsync(data, offset, length).ConfigureAwait(false);
					}
					finally
					{
						if (restore)
						{
							LastActivityTicks = 0L;
							if (SynchronizeEvents)
							{
								OnStarting();
							}
						}
					}
				}
				else
				{
					throw new MailException(ErrorCode1117, "Action impossible while not connected.");
				}
			}
		}

		public async Task SendDataAsync(byte[] buffer, int Timeout, bool Force)
		{
			// The current IsNoDelay value is saved and passed to ChangeSecurityAsync after
			// ToggleAsync, so the setting switched off for this send is put back afterwards.
			bool WasReady = IsNoDelay();
			await ChangeSecurityAsync(false).ConfigureAwait(false);
			SetOutboundData(buffer);
			SetSendTimeout(Timeout);
			await ToggleAsync(Force).ConfigureAwait(false);
			await ChangeSecurityAsync(WasReady).ConfigureAwait(false);
		}
	}
}
