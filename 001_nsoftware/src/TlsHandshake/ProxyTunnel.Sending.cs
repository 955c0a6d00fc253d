/*
 * Routes outgoing data for a tunnel session and reports failure, abort, shutdown and handshake
 * outcomes. SendAsync returns early on a recorded error or a closed transport. In state 2 it
 * either buffers bytes until clientName can be set or writes them to ClientConfig, and then sends
 * them. Otherwise it dispatches by proxy type, or waits on the transport's current operation. The
 * other methods read the shared state fields to choose which notification to raise.
 */
#nullable disable
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	/// <summary>
	/// Tracks secure client connections.
	/// </summary>
	internal partial class ProxyTunnel : ExpectSession, ISslEvents
	{
		public async Task SendAsync(byte[] data, bool urgent)
		{
			// Once an error has been recorded, every later send is dropped without notice.
			if (LastError != null)
			{
				return;
			}
			if (Transport2 != null && Transport2.IsClosed())
			{
				return;
			}

			if (state == 2)
			{
				if (clientName == null)
				{
					// The count is sessionTimeout when logEnabled is set and the whole array
					// otherwise; the writes below use the same rule.
					sendLog.Append(data, 0, logEnabled ? sessionTimeout : data.Length);
					// For example, with cacheHits 16 and a log count of 10, a non-urgent call only
					// keeps buffering.
					if (urgent || (cacheHits > 0 && sendLog.Count() >= cacheHits))
					{
						await ChangeSecurityAsync(false).ConfigureAwait(false);
						// Without sessionId the logged text becomes clientName as is; with it, the
						// logged bytes are passed through StringUtil.Protect first.
						if (sessionId == null)
						{
							clientName = sendLog.GetText();
						}
						else
						{
							clientName = StringUtil.Protect(sendLog.GetBytes(), sessionId);
						}
						// With clientName now set, later calls skip the log and take the
						// ClientConfig branch.
						sendLog.Reset();
						NetworkHelpers.ResetHandle(_pMe);
					}
				}
				else
				{
					try
					{
						if (ClientConfig != null)
						{
							await ClientConfig.WriteAsync(data, 0, logEnabled ? sessionTimeout : data.Length).ConfigureAwait(false);
						}
					}
					catch (Exception ex)
					{
						// A failed ClientConfig write is reported, but the send below still runs.
						OnError(ex);
					}
				}

				if (cacheMisses > 0)
				{
					await WriteBufferAsync(data, 0, logEnabled ? sessionTimeout : data.Length, urgent).ConfigureAwait(false);
				}
				else
				{
					await SendPayloadAsync(data, urgent).ConfigureAwait(false);
				}
				return;
			}

			try
			{
				if (Proxy != null && Proxy.GetProxyType() != 0 && Proxy.IsEnabled())
				{
					// Every enabled proxy type except 1 runs ProcessRecordAsync first, and types
					// missing from the switch get only that step.
					if (Proxy.GetProxyType() != 1)
					{
						await ProcessRecordAsync(data).ConfigureAwait(false);
					}
					switch (Proxy.GetProxyType())
					{
						case 1:
							await SendAuthAsync(data, urgent).ConfigureAwait(false);
							break;
						case 8:
							await SendHandshakeAsync(data, urgent).ConfigureAwait(false);
							break;
						case 4:
						case 5:
						case 11:
							await WriteHandshakeAsync(data, urgent).ConfigureAwait(false);
							break;
						case 2:
						case 10:
							await ReceiveHandshakeAsync(data, urgent).ConfigureAwait(false);
							break;
						case 3:
							await SendDataAsync(data, urgent).ConfigureAwait(false);
							break;
					}
				}
				else
				{
					object pending = Transport2.CurrentOperation();
					// The loop ends when the transport's operation changes or becomes null, or
					// when state reaches 3. Reaching state 2 sends once through ReceiveDataAsync.
					while (pending == Transport2.CurrentOperation() && state != 3)
					{
						await NetworkHelpers.DelayAsync(_pMe, RemotePortErrorCode).ConfigureAwait(false);
						if (state == 2)
						{
							await ReceiveDataAsync(data, urgent).ConfigureAwait(false);
							break;
						}
						if (Transport2.CurrentOperation() == null)
						{
							break;
						}
					}
				}
			}
			catch (MailException ex)
			{
				OnError(ex);
				// State is reset to 0 only in handshake stage 1, and a failed reconnect is
				// ignored.
				if (handshakeStage == 1)
				{
					state = 0;
				}
				try
				{
					await Transport2.ConnectInternalAsync(false, false).ConfigureAwait(false);
				}
				catch (MailException)
				{
				}
			}
		}

		public async Task FailAsync(MailException error)
		{
			if (error != null)
			{
				OnError(error);
			}
			StopRecording();
			HandshakeState = 0;
			// State 0 reports nothing; state 1 falls back to a generic connection error when
			// LastError is null.
			if (state == 1)
			{
				await ReportExceptionAsync(LastError == null ? new MailException(ErrorCode32000, "Could not establish connection.") : LastError).ConfigureAwait(false);
			}
			else if (state != 0)
			{
				await NotifyFailureAsync(LastError).ConfigureAwait(false);
			}
			if (Proxy != null)
			{
				Proxy.SetConnected(false);
			}
		}

		public async Task AbortAsync(MailException error)
		{
			if (state == 2)
			{
				await ReportErrorAsync(error).ConfigureAwait(false);
			}
		}

		internal async Task ShutdownAsync3()
		{
			bool active = state == 2;
			// For ipVersion 1, HandshakeState 3 replaces state 2 as the test for cleanup.
			if (ipVersion == 1)
			{
				active = HandshakeState == 3;
			}
			if (active)
			{
				await CleanupAsync().ConfigureAwait(false);
			}
		}

		public async Task SendRequestAsync()
		{
		}

		public async Task ReadyToSendAsync()
		{
			if (EventSink != null)
			{
				await EventSink.FireReadyToSend(GetCancellationToken()).ConfigureAwait(false);
			}
		}

		public async Task SetErrorAsync(MailException error, object subject, object detail)
		{
			// A call from a thread other than WorkerThread hands its result to Watchdog and
			// renegotiates instead of reporting here.
			if (WorkerThread != null && NetworkHelpers.GetCurrentThread() != WorkerThread)
			{
				Watchdog.SetResult(error, subject, detail);
				await RenegotiateAsync().ConfigureAwait(false);
				return;
			}

			if (error != null)
			{
				OnError(error);
				await ReportStatusAsync("SSL connection broken.", LastError).ConfigureAwait(false);
			}
			else
			{
				await ReportStatusAsync("SSL handshake complete.", LastError).ConfigureAwait(false);
			}
			await ReportCompletionAsync(error, subject, detail, false).ConfigureAwait(false);
		}
	}
}
