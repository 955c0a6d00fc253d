/*
 * Implements a TCP client connection on top of SocketConnectionBase. Endpoint and socket-option
 * settings are cached while disconnected and pushed to the live socket once it connects. Opening
 * can race several resolved addresses through the nested HappyEyeballsConnector. OnOpenAsync hands
 * off either to ConnectSocketAsync (bind and connect) or straight to ConnectSequenceAsync, which
 * applies options through ApplySocketOptions and starts receiving through OnDataStartAsync. A
 * Generation counter, bumped on each open, is captured by background tasks so that callbacks from
 * an older socket drop out. A blocking send that hits a would-block condition waits for
 * PollUntilWritable to set SkipBlockingCheck.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class TcpClientSocket : SocketConnectionBase
	{
		/// <summary>
		/// Resolved or parsed remote address. It stays null for an empty RemoteHost, and
		/// OnOpenAsync then refuses to connect.
		/// </summary>
		private IPAddress remoteAddress;
		/// <summary>
		/// Local bind address. When it is null, OnOpenAsync substitutes the wildcard address of the
		/// active family.
		/// </summary>
		private IPAddress localAddress;
		/// <summary>
		/// Stagger between Happy-Eyeballs attempts, in the same millisecond units as
		/// Clock.NowMilliseconds. Attempt i starts at start + attemptInterval * i.
		/// </summary>
		private int attemptInterval = 250;
		private string remoteHost = "";
		private string localHost = "";
		private HappyEyeballsConnector happyEyeballs;
		private int remotePort;
		private bool useIPv6;
		/// <summary>
		/// Accepted values are 0 to 3. 1 and 2 set useIPv6. 2 lets the resolved remote family
		/// decide useIPv6. 3 enables HappyEyeballsConnector.
		/// </summary>
		private int ipVersion;
		private int localPort;
		private int lingerTimeout;
		private bool noDelay;
		private bool keepAlive;
		private int keepAliveTime;
		private int keepAliveInterval;
		/// <summary>
		/// Set to true while ConnectSocketAsync is binding and connecting. OnReconnectAsync then
		/// skips the shutdown handshake for a socket that never connected.
		/// </summary>
		protected bool IsDisconnecting;
		private bool useSyncSend;
		/// <summary>
		/// Default sizes depend only on the OS major version: 64 KiB for both buffers below 6,
		/// otherwise 1 MiB for receive and 256 KiB for send.
		/// </summary>
		private int receiveBufferSize = EnvironmentInfo.GetOsMajorVersion() < 6 ? 65536 : 1048576;
		private int sendBufferSize = EnvironmentInfo.GetOsMajorVersion() < 6 ? 65536 : 262144;
		private bool lingerEnabled = true;
		/// <summary>
		/// Passed to Socket.Poll, so it is in microseconds. It bounds each writability check in the
		/// blocking send loop.
		/// </summary>
		public int PollInterval = 1000;
		/// <summary>
		/// When positive, the blocking send loop waits this long through Session.DelayAsync between
		/// polls instead of calling Session.StartAsync.
		/// </summary>
		public int ReadTimeout = -1;
		private SocketError lastSocketError;
		/// <summary>
		/// Binary semaphore around the ReadingActive and free-space check in OnDataStartAsync, so
		/// only one receive is armed at a time.
		/// </summary>
		protected SemaphoreSlim ReceiveLock = new SemaphoreSlim(1, 1);

		internal TcpClientSocket(ProxyTunnel session, System.Net.Sockets.Socket socket, object state)
			: base(session, socket, state)
		{
		}

		public void SetUseSyncSend(bool value)
		{
			useSyncSend = value;
		}

		public SocketError GetLastSocketError()
		{
			return lastSocketError;
		}

		/// <summary>
		/// Reports the live peer address when a socket is connected. Otherwise it returns the
		/// configured host string, which may be a name rather than an address.
		/// </summary>
		public string GetRemoteAddress()
		{
			string address;
			if (ActiveSocket != null && ActiveSocket.RemoteEndPoint != null)
			{
				try
				{
					address = ((IPEndPoint) ActiveSocket.RemoteEndPoint).Address.ToString();
				}
				catch (Exception ex)
				{
					throw new MailException(ex);
				}
			}
			else
			{
				return remoteHost;
			}
			return address;
		}

		/// <summary>
		/// A literal IP is kept as parsed with no DNS lookup. A host name resets the session and is
		/// resolved immediately through ResolveRemoteHostAsync. An empty or null host clears the
		/// target, which makes OnOpenAsync fail later.
		/// </summary>
		public virtual async Task ConnectToHostAsync(string host)
		{
			if (ActiveSocket != null)
			{
				throw new MailException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
			}
			remoteHost = ((host == null) ? "" : host);
			remoteAddress = null;
			if (remoteHost.Length == 0)
			{
				return;
			}
			if (IPAddress.TryParse(remoteHost, out remoteAddress))
			{
				// In mode 2 the address family of the target decides useIPv6. A local address of
				// the other family is dropped so that OnOpenAsync picks a matching wildcard.
				if (ipVersion == 2)
				{
					useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
					if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
					{
						localAddress = null;
					}
				}
				return;
			}
			remoteAddress = null;
			Session.ResetSession();
			await ResolveRemoteHostAsync().ConfigureAwait(continueOnCapturedContext: false);
		}

		public int GetRemotePort()
		{
			int port;
			if (ActiveSocket != null && ActiveSocket.RemoteEndPoint != null)
			{
				try
				{
					port = ((IPEndPoint) ActiveSocket.RemoteEndPoint).Port;
				}
				catch (Exception ex)
				{
					throw new MailException(ex);
				}
			}
			else
			{
				return remotePort;
			}
			return port;
		}

		/// <summary>
		/// Falls back from the live endpoint to the configured local host and then to the machine
		/// name, so it does not return an empty string.
		/// </summary>
		public String GetLocalAddress()
		{
			String address;
			if (ActiveSocket != null && ActiveSocket.LocalEndPoint != null)
			{
				try
				{
					address = ((IPEndPoint) ActiveSocket.LocalEndPoint).Address.ToString();
				}
				catch (Exception ex)
				{
					throw new MailException(ex);
				}
			}
			else
			{
				if (localHost.Length > 0)
				{
					return localHost;
				}
				return Dns.GetHostName();
			}
			return address;
		}

		/// <summary>
		/// Unlike the remote host, a local host name is resolved synchronously: WaitSync blocks the
		/// caller until ResolveLocalHostAsync finishes. Resolution failures surface only through
		/// Session.ResolveError.
		/// </summary>
		public void SetLocalHost(String value)
		{
			if (ActiveSocket != null)
			{
				string message = "Cannot change the LocalHost at this time. A connection is in progress.";
				throw new MailException(ErrorCode1119, message);
			}
			if (value == null)
			{
				value = "";
			}
			localHost = value;
			localAddress = null;
			if (localHost.Length == 0)
			{
				return;
			}
			if (IPAddress.TryParse(localHost, out localAddress))
			{
				return;
			}
			Session.ResetSession();
			SyncExtensions.WaitSync(ResolveLocalHostAsync());
		}

		public int GetLocalPort()
		{
			int port;
			if (ActiveSocket != null && ActiveSocket.LocalEndPoint != null)
			{
				try
				{
					port = ((IPEndPoint) ActiveSocket.LocalEndPoint).Port;
				}
				catch (Exception ex)
				{
					throw new MailException(ex);
				}
			}
			else
			{
				return localPort;
			}
			return port;
		}

		public virtual void SetRemotePort(int value)
		{
			if (ActiveSocket == null)
			{
				remotePort = value;
				return;
			}
			string message = "Cannot change the RemotePort at this time. A connection is in progress.";
			throw new MailException(100, message);
		}

		public void SetLocalPort(int value)
		{
			if (ActiveSocket != null)
			{
				string message = "Cannot change the LocalPort at this time. A connection is in progress.";
				throw new MailException(106, message);
			}
			localPort = value;
		}

		/// <summary>
		/// Maps onto ipVersion 1 or 0 but leaves happyEyeballs as it was. Any earlier
		/// SetIPVersion(3) connector object therefore remains.
		/// </summary>
		public void SetUseIPv6(bool value)
		{
			useIPv6 = value;
			ipVersion = (value ? 1 : 0);
		}

		public bool GetUseIPv6()
		{
			return useIPv6;
		}

		/// <summary>
		/// Rejects anything outside 0 to 3 with a plain Exception. A HappyEyeballsConnector is
		/// created only for 3 and discarded otherwise, which also drops any remembered preferred
		/// address.
		/// </summary>
		public void SetIPVersion(int value)
		{
			if (value != 0 && value != 1 && value != 2 && value != 2 && value != 3)
			{
				throw new Exception("Invalid IPVersion value.");
			}
			ipVersion = value;
			useIPv6 = (value == 1 || value == 2);
			happyEyeballs = ((ipVersion == 3) ? new HappyEyeballsConnector() : null);
		}

		public int GetIPVersion()
		{
			return ipVersion;
		}

		public void SetAttemptInterval(int value)
		{
			attemptInterval = value;
		}

		public int GetAttemptInterval()
		{
			return attemptInterval;
		}

		public int GetReceiveBufferLength()
		{
			return ReceiveBuffer.Length;
		}

		/// <summary>
		/// Allowed only before the socket connects. Both ReceiveBuffer and ReadOverflowBuffer are
		/// reallocated at the new length, so any buffered data they held is discarded.
		/// </summary>
		public void SetReceiveBufferSize(int value)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				string message = "Cannot change the RecvBufferSize at this time. A connection is in progress.";
				throw new MailException(0, message);
			}
			if (ActiveSocket != null)
			{
				ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
			}
			receiveBufferSize = value;
			ReceiveBuffer = new byte[value];
			ReadOverflowBuffer = new byte[value];
		}

		/// <summary>
		/// Changes the kernel buffer of a connected socket only when the value exceeds 2048, and
		/// ignores failures. The cached value is still applied by ApplySocketOptions on the next
		/// connect.
		/// </summary>
		public void ApplyReceiveBufferSize(int value)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				try
				{
					if (value > 2048)
					{
						ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
					}
				}
				catch
				{
				}
			}
			receiveBufferSize = value;
		}

		public int GetReceiveBufferSize()
		{
			return receiveBufferSize;
		}

		/// <summary>
		/// Same pattern as ApplyReceiveBufferSize: a live change only above 2048, errors swallowed,
		/// and the cached size reused on the next connect.
		/// </summary>
		public void SetSendBufferSize(int value)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				try
				{
					if (value > 2048)
					{
						ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
					}
				}
				catch
				{
				}
			}
			sendBufferSize = value;
		}

		public int GetSendBufferSize()
		{
			return sendBufferSize;
		}

		/// <summary>
		/// Acts only when IsReconnecting() is true. Otherwise the call is a silent no-op and the
		/// value is not cached.
		/// </summary>
		public void SetOutOfBandInline(bool value)
		{
			if (IsReconnecting())
			{
				try
				{
					ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
				}
				catch (Exception ex)
				{
					string message = "Could not set OutOfBand: " + ex.Message;
					throw new MailException(202, message);
				}
			}
		}

		public bool GetOutOfBandInline()
		{
			return IsReconnecting() && (int) ActiveSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline) != 0;
		}

		/// <summary>
		/// The mapping is: enabled with a non-zero timeout gives linger on for that timeout;
		/// enabled with timeout 0 gives linger off; disabled gives linger on with 0 seconds, which
		/// makes Close reset the connection instead of draining it. ApplySocketOptions uses the
		/// same mapping.
		/// </summary>
		public void SetLingerEnabled(bool value)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				try
				{
					object option = null;
					option = (value ? ((lingerTimeout != 0) ? new LingerOption(enable: true, lingerTimeout) : new LingerOption(enable: false, 0)) : new LingerOption(enable: true, 0));
					ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.Linger, option);
				}
				catch
				{
				}
			}
			lingerEnabled = value;
		}

		public bool GetLingerEnabled()
		{
			return lingerEnabled;
		}

		/// <summary>
		/// Re-runs SetLingerEnabled so that a connected socket picks up the new timeout
		/// immediately.
		/// </summary>
		public void SetLingerTimeout(int value)
		{
			lingerTimeout = value;
			SetLingerEnabled(lingerEnabled);
		}

		public int GetLingerTimeout()
		{
			return lingerTimeout;
		}

		/// <summary>
		/// With a custom time or interval, the 12-byte KeepAliveValues structure is three unsigned
		/// ints: on flag, idle time and probe interval, in ms. Unset parts default to 7,200,000 ms
		/// (two hours) and 1,000 ms. For example, time 0 and interval 5000 send {1, 7200000, 5000}.
		/// Otherwise only the plain KeepAlive flag is set.
		/// </summary>
		public void ApplyKeepAlive(bool enabled)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				try
				{
					if (enabled && (keepAliveTime > 0 || keepAliveInterval > 0))
					{
						byte[] values = new byte[12];
						BitConverter.GetBytes((uint) (enabled ? 1 : 0)).CopyTo(values, 0);
						BitConverter.GetBytes((uint) ((keepAliveTime > 0) ? keepAliveTime : 7200000)).CopyTo(values, 4);
						BitConverter.GetBytes((uint) ((keepAliveInterval > 0) ? keepAliveInterval : 1000)).CopyTo(values, 8);
						ActiveSocket.IOControl(IOControlCode.KeepAliveValues, values, null);
					}
					else
					{
						ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.KeepAlive, enabled ? 1 : 0);
					}
				}
				catch
				{
				}
			}
			keepAlive = enabled;
		}

		public bool GetKeepAlive3()
		{
			return keepAlive;
		}

		/// <summary>
		/// Turns keep-alive on when either timing value is positive, or keeps it as it was. Setting
		/// both timings to 0 while keepAlive is false switches it off.
		/// </summary>
		public void SetKeepAliveTime(int value)
		{
			keepAliveTime = value;
			ApplyKeepAlive(value > 0 || keepAliveInterval > 0 || keepAlive);
		}

		public int GetKeepAliveTime()
		{
			return keepAliveTime;
		}

		public void SetKeepAliveInterval(int value)
		{
			keepAliveInterval = value;
			ApplyKeepAlive(keepAliveTime > 0 || value > 0 || keepAlive);
		}

		public int GetKeepAliveInterval()
		{
			return keepAliveInterval;
		}

		public void SetNoDelay2(bool value)
		{
			if (ActiveSocket != null && ActiveSocket.Connected)
			{
				try
				{
					ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, SocketOptionName.NoDelay, value);
				}
				catch
				{
				}
			}
			noDelay = value;
		}

		public bool GetNoDelay2()
		{
			return noDelay;
		}

		/// <summary>
		/// The live socket is touched only when IsReconnecting() is true, while BlockingMode is
		/// always cached. ApplySocketOptions applies BlockingMode on connect.
		/// </summary>
		public void SetBlocking(bool value)
		{
			if (IsReconnecting())
			{
				ActiveSocket.Blocking = value;
			}
			BlockingMode = value;
		}

		/// <summary>
		/// Reads the live socket's flag whenever a socket object exists, even an unconnected one,
		/// and the cached mode otherwise.
		/// </summary>
		public bool GetBlocking()
		{
			if (ActiveSocket != null)
			{
				return ActiveSocket.Blocking;
			}
			return BlockingMode;
		}

		/// <summary>
		/// Arms one receive. Under ReceiveLock it requires ReadingActive and free space in the
		/// ring, then clears ReadingActive so that no second receive can be armed until completion
		/// sets it again.
		/// </summary>
		public override async Task OnDataStartAsync()
		{
			if (Session == null)
			{
				return;
			}
			await ReceiveLock.WaitAsync(Session.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			if (!ReadingActive)
			{
				ReceiveLock.Release();
				return;
			}
			int count = GetFreeSpace();
			if (count <= 0)
			{
				ReceiveLock.Release();
				return;
			}
			ReadingActive = false;
			ReceiveLock.Release();
			byte[] buffer = ReceiveBuffer;
			int offset = WritePosition;
			// A direct reader consumes straight from the ring at WritePosition and forwards the
			// bytes to the session without a socket read. WrapIndex advances the ring; then
			// reading is re-enabled and the main loop restarted.
			if (ActiveReader != null)
			{
				if (ActiveReader.IsDirect())
				{
					int consumed = ActiveReader.Consume(buffer, offset, count);
					Session.SendBytes(1, buffer, offset, consumed);
					WritePosition = WrapIndex(WritePosition, consumed);
					ReadingActive = true;
					await RestartMainLoopAsync().ConfigureAwait(continueOnCapturedContext: false);
					return;
				}
				// A non-direct reader makes the socket read go into ReadOverflowBuffer from offset
				// 0, not into the ring.
				buffer = ReadOverflowBuffer;
				offset = 0;
				count = ReadOverflowBuffer.Length;
			}
			try
			{
				if (ActiveSocket != null)
				{
					SocketAsyncEventArgs args = new SocketAsyncEventArgs();
					args.Completed += OnReceiveCompleted;
					args.SetBuffer(buffer, offset, count);
					args.UserToken = ActiveSocket;
					bool? pending = ActiveSocket?.ReceiveAsync(args);
					// ReceiveAsync returns false when it completes synchronously, and then the
					// Completed event is not raised. OnReceiveCompleted is therefore queued by
					// hand.
					if (pending.HasValue && !pending.Value)
					{
						FlowSuppression.RunTask(new Action(() => OnReceiveCompleted(null, args)));
					}
				}
			}
			catch (Exception ex)
			{
				// A failure to arm the receive is reported through OnCleanup. If a reconnect is
				// requested while unread data remains, the reconnect is deferred through
				// ReconnectPending so the data can still be consumed.
				OnCleanup(new MailException(ex));
				try
				{
					if (ReconnectRequested && HasUnreadData())
					{
						ReconnectPending = true;
					}
					else
					{
						await ConnectInternalAsync(false, false).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Sends the bytes with SocketFlags.OutOfBand. Null or empty data, or IsReconnecting()
		/// being false, makes this a no-op.
		/// </summary>
		public void SendUrgentData(byte[] data)
		{
			if (data != null && data.Length != 0 && IsReconnecting())
			{
				try
				{
					ActiveSocket.Send(data, 0, data.Length, SocketFlags.OutOfBand);
				}
				catch (Exception ex)
				{
					string message = "Error sending TCP urgent data: " + ex.Message;
					throw new MailException(0, message);
				}
			}
		}

		/// <summary>
		/// Despite the name, this writes buffer[offset..offset+count] to the socket, looping until
		/// count reaches 0 in blocking mode or after one successful send in non-blocking mode. The
		/// captured generation stops an error in an old connection from tearing down a newer one.
		/// </summary>
		public override async Task OnReceiveAsync(byte[] buffer, int offset, int count, int mode, bool isBlocking)
		{
			int generation = Generation;
			LastReceivedLength = 0;
			try
			{
				// True while this send is in progress. OnReconnectAsync waits on this flag before
				// shutting down the send side.
				IgnoreSocketErrors = true;
				System.Net.Sockets.Socket socket = ActiveSocket;
				while (count > 0)
				{
					// Blocking mode polls for writability in PollInterval-microsecond slices.
					// Between polls it yields through Session.DelayAsync or Session.StartAsync,
					// and it stops as soon as an error is pending or the socket has been replaced.
					while (PendingError == null & isBlocking && ActiveSocket != null && socket == ActiveSocket)
					{
						if (ActiveSocket.Poll(PollInterval, SelectMode.SelectWrite))
						{
							break;
						}
						if (ReadTimeout > 0)
						{
							await Session.DelayAsync(ReadTimeout).ConfigureAwait(continueOnCapturedContext: false);
						}
						else
						{
							await Session.StartAsync().ConfigureAwait(continueOnCapturedContext: false);
						}
					}
					if (PendingError != null)
					{
						throw PendingError;
					}
					await MonitorRateAsync().ConfigureAwait(continueOnCapturedContext: false);
					if (socket != ActiveSocket || ActiveSocket == null)
					{
						throw new MailException(1117, "Action impossible while not connected.");
					}
					try
					{
						int sent = 0;
						if (useSyncSend)
						{
							lastSocketError = SocketError.Success;
							// The synchronous send path reports errors through lastSocketError
							// instead of throwing. Any code other than WouldBlock is treated as
							// fatal: the connection is closed and the error is reported before it
							// is rethrown.
							sent = socket.Send(buffer, offset, count, SocketFlags.None, out lastSocketError);
							if (lastSocketError != SocketError.Success)
							{
								if (lastSocketError != SocketError.WouldBlock)
								{
									MailException error = new MailException((int) lastSocketError, "Send error");
									IgnoreSocketErrors = false;
									if (ActiveSocket != null && ActiveSocket.Connected && generation == Generation)
									{
										await OnReconnectAsync(generation).ConfigureAwait(continueOnCapturedContext: false);
										await NotifyErrorAsync(error).ConfigureAwait(continueOnCapturedContext: false);
									}
									throw error;
								}
								if (!isBlocking)
								{
									ResetSession();
								}
								// On WouldBlock a background PollUntilWritable watches for
								// writability. Non-blocking callers return with nothing sent.
								// Blocking callers spin on Session.StartAsync until the poller
								// sets SkipBlockingCheck, then retry the same range.
								SocketContext context = new SocketContext(ActiveSocket, isBlocking);
								FlowSuppression.RunTask(new Action(() =>
								{
									CurrentSerialLocal.Value = generation;
									PollUntilWritable(context);
								}));
								if (!isBlocking)
								{
									return;
								}
								while (!SkipBlockingCheck)
								{
									try
									{
										await Session.StartAsync().ConfigureAwait(continueOnCapturedContext: false);
									}
									catch (Exception)
									{
										// Clearing IsBlocking tells the poller that nobody is
										// waiting any more, so it flushes the session itself when
										// the socket becomes writable.
										context.IsBlocking = false;
										throw;
									}
								}
								SkipBlockingCheck = false;
								continue;
							}
						}
						else
						{
							sent = socket.Send(buffer, offset, count, SocketFlags.None);
						}
						// mode 1 skips WriteOutboundAsync. Otherwise a copy of the exact sent
						// range is passed, unless sent equals the whole buffer length.
						Session.OnTimeoutUpdated(sent);
						if (mode != 1)
						{
							byte[] data = (sent < buffer.Length) ? StringUtil.CopyRange(buffer, offset, sent) : buffer;
							await WriteOutboundAsync(sent, data).ConfigureAwait(continueOnCapturedContext: false);
						}
						LastReceivedLength += sent;
						offset += sent;
						count -= sent;
						// RateSampleStart and BytesInWindow feed MonitorRateAsync, and
						// ReadBytesSent reads them back. LastReceivedLength accumulates the total
						// written by this call.
						RateSampleStart = Clock.NowMilliseconds();
						BytesInWindow += sent;
						if (!isBlocking)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						// Only a SocketException whose code is 10035 counts as "try again". Every
						// other exception closes the connection under the generation check and is
						// rethrown wrapped.
						if (!(ex is SocketException) || MailException.ErrorCodeOf(ex) != 10035)
						{
							MailException error = new MailException(ex);
							IgnoreSocketErrors = false;
							if (ActiveSocket != null && ActiveSocket.Connected && generation == Generation)
							{
								await OnReconnectAsync(generation).ConfigureAwait(continueOnCapturedContext: false);
								await NotifyErrorAsync(error).ConfigureAwait(continueOnCapturedContext: false);
							}
							throw error;
						}
						SocketContext context = new SocketContext(ActiveSocket, isBlocking);
						// The one-millisecond delay lets this sender start waiting before the
						// poller can set SkipBlockingCheck. A non-blocking caller instead gets
						// error 135 straight away.
						FlowSuppression.RunTask(new Func<Task>(async () =>
						{
							await Task.Delay(1).ConfigureAwait(continueOnCapturedContext: false);
							CurrentSerialLocal.Value = generation;
							PollUntilWritable(context);
						}));
						if (!isBlocking)
						{
							ResetSession();
							throw new MailException(135, "Operation would block.");
						}
						while (!SkipBlockingCheck)
						{
							try
							{
								await Session.StartAsync().ConfigureAwait(continueOnCapturedContext: false);
							}
							catch (Exception)
							{
								context.IsBlocking = false;
								throw;
							}
						}
						SkipBlockingCheck = false;
					}
				}
				// Leaves SkipBlockingCheck set so that the next send's wait loop does not block
				// until a poller reports writability.
				SkipBlockingCheck = true;
			}
			finally
			{
				IgnoreSocketErrors = false;
				ReadThread = null;
			}
		}

		/// <summary>
		/// Returns the byte count accumulated by sends. With reset true it also zeroes the counter,
		/// so consecutive calls report deltas.
		/// </summary>
		public long ReadBytesSent(bool reset)
		{
			if (!reset)
			{
				return BytesInWindow;
			}
			long value = BytesInWindow;
			BytesInWindow = 0L;
			return value;
		}

		public long ReadBytesReceived(bool reset)
		{
			if (!reset)
			{
				return TotalBytesRead;
			}
			long value = TotalBytesRead;
			TotalBytesRead = 0L;
			return value;
		}

		/// <summary>
		/// Opening first waits for an active read and for ShutdownState to return to 0. It then
		/// waits at most about two seconds for ActiveOperations to drain before closing any
		/// previous socket.
		/// </summary>
		protected override async Task OnOpenAsync()
		{
			while (IsReading)
			{
				await WaitForReplyAsync(1).ConfigureAwait(continueOnCapturedContext: false);
			}
			while (ShutdownState != 0)
			{
				await WaitForReplyAsync(1).ConfigureAwait(continueOnCapturedContext: false);
			}
			DateTime dateTime = DateTime.Now;
			dateTime = dateTime.AddSeconds(2.0);
			while (System.Threading.Volatile.Read(ref ActiveOperations) != 0 && DateTime.Now < dateTime)
			{
				await WaitForReplyAsync(1).ConfigureAwait(continueOnCapturedContext: false);
			}
			System.Net.Sockets.Socket socket = ActiveSocket;
			if (socket != null)
			{
				ActiveSocket = null;
				try
				{
					socket.Close();
				}
				catch (Exception)
				{
				}
			}
			// Bumping Generation invalidates every callback and poller that captured the old
			// value. Stale work compares against it and exits.
			Generation++;
			Session.ResolveError = null;
			PendingError = null;
			ReadPosition = (ScanPosition = (WritePosition = 0));
			ShutdownState = 0;
			// A null remoteAddress means an empty host or a failed resolution. The message names
			// FirewallHost when a proxy is configured, because the session then resolves the proxy
			// instead of the target.
			if (remoteAddress == null)
			{
				if (Session.HasProxyConfigured())
				{
					throw new MailException(102, "The FirewallHost address is invalid.");
				}
				throw new MailException(102, "The RemoteHost address is invalid.");
			}
			if (localAddress == null)
			{
				localAddress = (useIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
			}
			// Swaps the wildcard to match useIPv6. A specific local address is left alone even if
			// its family differs.
			if (localAddress == IPAddress.IPv6Any && !useIPv6)
			{
				localAddress = IPAddress.Any;
			}
			else if (localAddress == IPAddress.Any && useIPv6)
			{
				localAddress = IPAddress.IPv6Any;
			}
			// In modes 0 and 1, a remote address whose family disagrees with useIPv6 is
			// re-resolved. TryParse overwrites remoteAddress: a literal is kept as parsed, while a
			// host name leaves it null until ResolveRemoteHostAsync fills it.
			if (remoteAddress != null && (ipVersion == 0 || ipVersion == 1) && (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6) != useIPv6 && !StringUtil.IsNullOrEmpty(remoteHost) && !IPAddress.TryParse(remoteHost, out remoteAddress))
			{
				await ResolveRemoteHostAsync().ConfigureAwait(continueOnCapturedContext: false);
			}
			socket = null;
			// An already-created DetachedSocket is adopted as is and consumed once. Socket
			// creation and the ReuseAddress option are then skipped.
			if (DetachedSocket != null)
			{
				socket = DetachedSocket;
				DetachedSocket = null;
			}
			else
			{
				if (GetIPVersion() == 3)
				{
					await Session.SendRequestAsync2(3, "HappyEyeballs: Local Address: " + localHost + ", Remote Address: " + remoteHost, "Info", GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					System.Net.IPAddress[] array = null;
					try
					{
						array = NetworkHelpers.ResolveHostAddresses(remoteHost);
					}
					catch (Exception)
					{
					}
					// Racing happens only when the name yields more than one address. It cannot be
					// combined with a fixed local port or a local host other than "localhost",
					// because each attempt opens its own unbound socket.
					if (array != null && array.Length > 1)
					{
						if (localPort > 0)
						{
							throw new MailException(702, "Happy-Eyeballs with specified local port is not supported");
						}
						if (!StringUtil.IsNullOrEmpty(localHost) && !StringUtil.EqualsIgnoreCase(localHost, "localhost"))
						{
							throw new MailException(702, "Happy-Eyeballs with specified localhost is not supported");
						}
						socket = await happyEyeballs.ConnectAsync(this, attemptInterval, remoteHost, remotePort, array, GetKeepAlive()).ConfigureAwait(continueOnCapturedContext: false);
						if (socket != null)
						{
							// The winning address decides the local wildcard family, so later code
							// sees a consistent pair.
							remoteAddress = happyEyeballs.GetConnectedAddress();
							localAddress = ((remoteAddress.AddressFamily == AddressFamily.InterNetworkV6) ? IPAddress.IPv6Any : IPAddress.Any);
						}
					}
					else
					{
						// With one address or a failed multi-address lookup, both names are
						// resolved directly. Failures are swallowed, leaving the earlier addresses
						// in place.
						try
						{
							IPAddress local = (StringUtil.IsNullOrEmpty(localHost) ? IPAddress.Any : NetworkHelpers.ResolveHostAddress(localHost, false));
							IPAddress remote = NetworkHelpers.ResolveHostAddress(remoteHost, false);
							remoteAddress = remote;
							localAddress = local;
						}
						catch (Exception)
						{
						}
					}
				}
				// A socket is created only when nothing connected came back from the race. It uses
				// remoteAddress's family, so a null remoteAddress at this point would throw.
				if (socket == null || !socket.Connected)
				{
					socket = new System.Net.Sockets.Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}
				if (GetKeepAlive())
				{
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
				}
			}
			ActiveSocket = socket;
			CurrentSerial = Generation;
			// An unconnected socket is bound and connected in the background by ConnectSocketAsync
			// after ReceiveGate is taken. A socket that is already connected goes straight to
			// ConnectSequenceAsync.
			if (!socket.Connected)
			{
				await ReceiveGate.WaitAsync(Session.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
				HoldsLock = true;
				FlowSuppression.RunTask(new Func<Task>(async () =>
				{
					await ConnectSocketAsync(socket).ConfigureAwait(continueOnCapturedContext: false);
				}));
				return;
			}
			ReadyCompletion = new TaskCompletionSource<int>();
			await ConnectSequenceAsync(socket).ConfigureAwait(continueOnCapturedContext: false);
		}

		/// <summary>
		/// The state argument is the socket this task was created for. If another open replaced
		/// ActiveSocket meanwhile, the task does nothing.
		/// </summary>
		private async Task ConnectSocketAsync(object state)
		{
			if (state != ActiveSocket)
			{
				return;
			}
			IsDisconnecting = true;
			bool failed = true;
			try
			{
				if (!ActiveSocket.Connected)
				{
					// With no local port and GetPaused() true, ports are probed upward from 512
					// plus the current millisecond count modulo 300. For example, a remainder of
					// 137 tries 649 through 999, and the first successful bind wins.
					if (localPort == 0 && GetPaused())
					{
						bool bound = false;
						for (int port = 512 + (int) (Clock.NowMilliseconds() % 300L); !bound && port < 1000; port++)
						{
							try
							{
								ActiveSocket.Bind(new IPEndPoint(localAddress, port));
								bound = true;
							}
							catch (SocketException)
							{
								Session.OnTimeoutUpdated(0);
							}
						}
						if (!bound)
						{
							PendingError = new MailException(5001, "All addresses are in use at this moment.");
						}
					}
					else
					{
						try
						{
							ActiveSocket.Bind(new IPEndPoint(localAddress, localPort));
						}
						catch (Exception ex)
						{
							// A bind failure on an ephemeral port is ignored when
							// IgnoresBindFailure() is true. Otherwise it becomes PendingError, and
							// the connect step is skipped.
							if (!CertificateTools.ByteConstants.IgnoresBindFailure() || localPort != 0)
							{
								if (localPort == 0)
								{
									PendingError = new MailException(ex, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", localAddress, ex.Message));
								}
								else
								{
									PendingError = new MailException(ex, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", localAddress, localPort, ex.Message));
								}
							}
						}
					}
					if (PendingError == null)
					{
						SocketAsyncEventArgs args = new SocketAsyncEventArgs();
						args.RemoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
						SocketAwaitable awaitable = new SocketAwaitable(args);
						try
						{
							try
							{
								ReadyCompletion = new TaskCompletionSource<int>();
								// A connect failure is stored as PendingError with code 700
								// instead of being thrown. ConnectSequenceAsync then reports it
								// through HandleErrorAsync.
								await SocketAwaitableExtensions.ConnectAwaitable(ActiveSocket, awaitable);
							}
							catch (Exception ex)
							{
								PendingError = new MailException(ex, 700, "Connection failed: " + ex.Message);
							}
						}
						finally
						{
							args.Dispose();
						}
					}
				}
				// When logging is enabled, an extra buffer the size of ReceiveBuffer is allocated.
				ExternalBuffer = Session.logEnabled ? new byte[ReceiveBuffer.Length] : null;
				failed = PendingError != null;
				await ConnectSequenceAsync(ActiveSocket).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch
			{
			}
			// Mode 3 reports the result. A failure forgets the preferred address so the next race
			// does not favour the address that just failed.
			if (GetIPVersion() != 3)
			{
				return;
			}
			if (!failed)
			{
				await Session.SendRequestAsync2(3, "HappyEyeballs: Connected to remote host with " + ((remoteAddress.AddressFamily == AddressFamily.InterNetworkV6) ? "IPv6" : "IPv4") + " successfully", "Info", GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
			else
			{
				await Session.SendRequestAsync2(3, "Failed to connect to the remote host", "Info", GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
				happyEyeballs.ResetPreferredAddress();
			}
		}

		/// <summary>
		/// Pushes every cached setting onto the newly connected socket. When setting a value fails,
		/// the socket's actual value is read back into the cache so the getters stay truthful.
		/// Buffer sizes of 2048 or less are not applied.
		/// </summary>
		private void ApplySocketOptions()
		{
			ActiveSocket.Blocking = BlockingMode;
			try
			{
				ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, SocketOptionName.NoDelay, noDelay ? 1 : 0);
			}
			catch
			{
				try
				{
					noDelay = (int)ActiveSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, SocketOptionName.NoDelay) == 1;
				}
				catch
				{
				}
			}
			try
			{
				ApplyKeepAlive(keepAlive);
			}
			catch
			{
				try
				{
					keepAlive = (int)ActiveSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1;
				}
				catch
				{
				}
			}
			try
			{
				if (receiveBufferSize > 2048)
				{
					ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBufferSize);
				}
			}
			catch
			{
				try
				{
					receiveBufferSize = (int)ActiveSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch
				{
				}
			}
			try
			{
				if (sendBufferSize > 2048)
				{
					ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
				}
			}
			catch
			{
				try
				{
					sendBufferSize = (int)ActiveSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch
				{
				}
			}
			LingerOption lingerOption = null;
			try
			{
				lingerOption = (lingerEnabled ? ((lingerTimeout != 0) ? new LingerOption(enable: true, lingerTimeout) : new LingerOption(enable: false, 0)) : new LingerOption(enable: true, 0));
				ActiveSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Closing is a reconnect-style teardown for the current generation.
		/// </summary>
		protected override Task OnCloseAsync()
		{
			return OnReconnectAsync(Generation);
		}

		/// <summary>
		/// A call for an older generation is ignored. ActiveSocket is cleared before the socket is
		/// shut down, so concurrent senders and pollers see the connection as gone at once.
		/// </summary>
		protected override async Task OnReconnectAsync(int generation)
		{
			if (generation != Generation)
			{
				return;
			}
			ReadingActive = AutoReceive = false;
			System.Net.Sockets.Socket socket = ActiveSocket;
			ActiveSocket = null;
			if (socket != null)
			{
				if (!IsDisconnecting || socket.Connected)
				{
					try
					{
						socket.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception ex)
					{
						OnCleanup(new MailException(ex));
					}
					// After shutting down the receive side, it waits for an in-progress send to
					// finish. It does not wait when the current thread is the reader, since that
					// thread would be waiting on itself.
					while (IgnoreSocketErrors && ShutdownState != 0 && ShutdownState != 2)
					{
						if (ReadThread == NetworkHelpers.GetCurrentThread())
						{
							break;
						}
						await Session.StartAsync().ConfigureAwait(continueOnCapturedContext: false);
						// If a new open started during the wait, the old socket is just closed and
						// the ring positions, which now belong to the new connection, are left
						// untouched.
						if (generation != Generation)
						{
							try
							{
								socket.Close();
							}
							catch (Exception)
							{
							}
							return;
						}
					}
					try
					{
						socket.Shutdown(SocketShutdown.Send);
					}
					catch (Exception ex)
					{
						OnCleanup(new MailException(ex));
					}
				}
				try
				{
					socket?.Close();
				}
				catch (Exception ex)
				{
					OnCleanup(new MailException(ex));
				}
			}
			if (generation != Generation)
			{
				return;
			}
			ReadPosition = (ScanPosition = (WritePosition = 0));
			ShutdownState = 0;
		}

		/// <summary>
		/// Takes the first address of the family chosen by useIPv6, falling back to the first
		/// entry. An empty address list or a DNS failure is recorded in Session.ResolveError
		/// instead of being thrown.
		/// </summary>
		private async Task ResolveLocalHostAsync()
		{
			try
			{
				IPHostEntry entry = await Dns.GetHostEntryAsync(localHost).ConfigureAwait(continueOnCapturedContext: false);
				localAddress = entry.AddressList[0];
				for (int i = 0; i < entry.AddressList.Length; i++)
				{
					if (entry.AddressList[i].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
					{
						localAddress = entry.AddressList[i];
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Session.ResolveError = new MailException(ex);
			}
		}

		/// <summary>
		/// Runs the blocking Dns.GetHostEntry through FlowSuppression.RunTaskResult2 and applies
		/// the same family preference as local resolution. OnHostResolved and ScheduleWaitRelease
		/// run whether or not resolution succeeded.
		/// </summary>
		private async Task ResolveRemoteHostAsync()
		{
			try
			{
				IPHostEntry entry = await FlowSuppression.RunTaskResult2<IPHostEntry>(new Func<IPHostEntry>(GetRemoteHostEntry)).ConfigureAwait(continueOnCapturedContext: false);
				remoteAddress = entry.AddressList[0];
				for (int i = 0; i < entry.AddressList.Length; i++)
				{
					if (entry.AddressList[i].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
					{
						remoteAddress = entry.AddressList[i];
						break;
					}
				}
				if (ipVersion == 2)
				{
					useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
					if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily)
					{
						localAddress = null;
					}
				}
			}
			catch (Exception ex)
			{
				Session.ResolveError = new MailException(ex);
			}
			Session.OnHostResolved();
			ScheduleWaitRelease();
		}

		/// <summary>
		/// Starts a poller for the current socket in non-blocking mode, so that the poller flushes
		/// the session itself once the socket is writable.
		/// </summary>
		protected override void OnBlockingFailed()
		{
			SocketContext context = new SocketContext(ActiveSocket, false);
			int generation = Generation;
			FlowSuppression.RunTask(new Func<Task>(async () =>
			{
				await Task.Delay(1).ConfigureAwait(continueOnCapturedContext: false);
				CurrentSerialLocal.Value = generation;
				PollUntilWritable(context);
			}));
		}

		/// <summary>
		/// Polls in 10-microsecond slices until the socket is writable or is replaced. Poll
		/// exceptions are ignored and the loop continues. On success it sets SkipBlockingCheck,
		/// which releases blocking senders.
		/// </summary>
		private void PollUntilWritable(Object state)
		{
			SocketContext context = (SocketContext) state;
			Object target = context.Socket;
			while (!SkipBlockingCheck)
			{
				if (ActiveSocket == null || target != ActiveSocket)
				{
					return;
				}
				try
				{
					SkipBlockingCheck = ActiveSocket.Poll(10, SelectMode.SelectWrite);
				}
				catch (Exception)
				{
				}
			}
			if (target != ActiveSocket)
			{
				return;
			}
			SkipBlockingCheck = true;
			if (!context.IsBlocking)
			{
				// Nobody is waiting in a blocking send, so the queued data is flushed here.
				FlushSessionAsync();
			}
			ScheduleWaitRelease();
		}

		/// <summary>
		/// Completes an open. On a connected socket it applies options, takes ReceiveGate, enables
		/// reading, arms the first receive and runs ShutdownAsync, then signals ReadyCompletion. On
		/// a failed connect it reports PendingError and clears it. Exceptions do not propagate from
		/// this background task.
		/// </summary>
		private async Task ConnectSequenceAsync(Object state)
		{
			try
			{
				// The serial recorded for this flow is the current one only if this socket is
				// still active. Otherwise it is Generation - 1, which marks the work as stale.
				CurrentSerialLocal.Value = (state == ActiveSocket) ? CurrentSerial : (Generation - 1);
				IsDisconnecting = false;
				if (ActiveSocket != null && ActiveSocket.Connected)
				{
					ApplySocketOptions();
					ShutdownState = 1;
					await ReceiveGate.WaitAsync(Session.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					SkipBlockingCheck = ReadingActive = true;
					ScheduleWaitRelease();
					await OnDataStartAsync().ConfigureAwait(continueOnCapturedContext: false);
					try
					{
						MailException error = null;
						try
						{
							await ShutdownAsync().ConfigureAwait(continueOnCapturedContext: false);
							if (ReadyCompletion != null)
							{
								TaskCompletionSource<int> completion = ReadyCompletion;
								if (completion != null)
								{
									completion.TrySetResult(0);
									ReadyCompletion = null;
								}
							}
						}
						catch (MailException ex)
						{
							error = ex;
						}
						if (error != null)
						{
							// Error 303 is handled here only when a record-to-file path is set and
							// that file does not exist yet. Any other error is rethrown, and the
							// outer catch then swallows it.
							if (error.GetErrorCode() != 303 || Session.GetRecordToFile().Length <= 0 || File.Exists(Session.GetRecordToFile()))
							{
								throw error;
							}
							try
							{
								await WaitForPendingOperations().ConfigureAwait(continueOnCapturedContext: false);
							}
							catch
							{
							}
							await HandleErrorAsync(error).ConfigureAwait(continueOnCapturedContext: false);
							return;
						}
					}
					finally
					{
						ReceiveGate.Release();
					}
					// If another open replaced the socket while ShutdownAsync ran, the main loop
					// is not restarted for this one.
					if (state != ActiveSocket)
					{
						return;
					}
					await RestartMainLoopAsync().ConfigureAwait(continueOnCapturedContext: false);
				}
				else
				{
					await WaitForPendingOperations().ConfigureAwait(continueOnCapturedContext: false);
					await HandleErrorAsync(PendingError).ConfigureAwait(continueOnCapturedContext: false);
					await ReceiveGate.WaitAsync(Session.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					PendingError = null;
					ReceiveGate.Release();
				}
				ScheduleWaitRelease();
			}
			catch
			{
			}
		}

		private IPHostEntry GetRemoteHostEntry()
		{
			return Dns.GetHostEntry(remoteHost);
		}

		/// <summary>
		/// Passed to PollUntilWritable. Socket identifies the connection that the poll belongs to.
		/// IsBlocking says whether a sender is still waiting, and that sender flips it to false
		/// when it abandons its wait.
		/// </summary>
		private class SocketContext
		{
			public object Socket;
			public bool IsBlocking;

			public SocketContext(object socket, bool isBlocking)
			{
				Socket = socket;
				IsBlocking = isBlocking;
			}
		}

		/// <summary>
		/// Races connections to several addresses of one host. Attempts start one interval apart
		/// and the first success wins. It remembers the winning address per host so the next race
		/// tries that address first.
		/// </summary>
		private class HappyEyeballsConnector
		{
			/// <summary>
			/// One connection attempt to one address on its own thread. syncRoot guards the socket
			/// and aborted fields between Run and Abort.
			/// </summary>
			private class ConnectAttempt
			{
				private HappyEyeballsConnector connector;
				private int index;
				private long startTime;
				private long deadline;
				private bool reuseAddress;
				private IPAddress address;
				private int port;
				private System.Net.Sockets.Socket socket;
				private bool aborted;
				private object syncRoot = new object();

				public ConnectAttempt(HappyEyeballsConnector owner, int attemptIndex, long start, long end, bool reuse, IPAddress target, int targetPort)
				{
					connector = owner;
					index = attemptIndex;
					startTime = start;
					reuseAddress = reuse;
					address = target;
					port = targetPort;
					deadline = end;
				}

				public long GetStartTime()
				{
					return startTime;
				}

				public void StartAttempt()
				{
					new Thread(Run).Start();
				}

				/// <summary>
				/// Closes only a socket that is still in flight. Once Run has handed a connected
				/// socket to the connector, its field is null, so aborting every attempt after a
				/// win leaves the winner open.
				/// </summary>
				public void Abort()
				{
					lock (syncRoot)
					{
						if (socket != null)
						{
							try
							{
								socket.Close();
							}
							catch (Exception)
							{
							}
							connector.LogMessage("Connect[" + index + "] Aborted");
						}
						aborted = true;
					}
				}

				/// <summary>
				/// Waits up to timeout ms for BeginConnect. On expiry the socket is closed and
				/// error 201 is thrown, so the attempt counts as a failure.
				/// </summary>
				private void ConnectWithTimeout(System.Net.Sockets.Socket target, IPAddress targetAddress, int targetPort, int timeout)
				{
					IAsyncResult asyncResult = target.BeginConnect(new IPEndPoint(targetAddress, targetPort), null, null);
					if (asyncResult.AsyncWaitHandle.WaitOne(timeout, exitContext: false))
					{
						target.EndConnect(asyncResult);
						return;
					}
					target.Close();
					string text = "Timeout.";
					throw new MailException(201, text);
				}

				private void Run()
				{
					long start = Clock.NowMilliseconds();
					try
					{
						try
						{
							lock (syncRoot)
							{
								// An attempt aborted before it started creates no socket and never
								// reports to the connector.
								if (aborted)
								{
									return;
								}
								socket = new System.Net.Sockets.Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
							}
							connector.LogMessage("Connect[" + index + "] Connecting " + address.ToString());
							if (reuseAddress)
							{
								socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
							}
							long remaining = deadline - Clock.NowMilliseconds();
							// The remaining time is clamped to the int range Wait accepts. For
							// example, an unbounded deadline gives int.MaxValue and a deadline
							// already past gives 0.
							int timeout = ((remaining > int.MaxValue) ? int.MaxValue : ((remaining >= 0) ? ((int)remaining) : 0));
							ConnectWithTimeout(socket, address, port, timeout);
							System.Net.Sockets.Socket connected = null;
							lock (syncRoot)
							{
								connected = socket;
								socket = null;
							}
							connector.LogMessage("Connect[" + index + "] OK. (Addr: " + address.ToString() + ", Time used: " + (Clock.NowMilliseconds() - start) + " ms)");
							connector.OnAttemptCompleted(connected, address, null);
						}
						catch (Exception exception)
						{
							lock (syncRoot)
							{
								// Failures caused by Abort closing the socket are not reported, so
								// they neither set firstError nor count as completed.
								if (aborted)
								{
									return;
								}
							}
							connector.LogMessage("Connect[" + index + "] Failed to connect: " + MailException.GetMessage(exception) + ". (Time used: " + (Clock.NowMilliseconds() - start) + " ms)");
							connector.OnAttemptCompleted(null, null, exception);
						}
					}
					finally
					{
						connector.LogMessage("Connect[" + index + "] Thread Exit");
					}
				}
			}

			private IPAddress connectedAddress;
			private Exception firstError;
			private List<ConnectAttempt> attempts = new List<ConnectAttempt>();
			private int completedCount;
			private object syncRoot = new object();
			private Queue<string> logQueue = new Queue<string>();
			private object logLock = new object();
			private long startTime;
			private string preferredHost = "";
			private IPAddress preferredAddress;
			private System.Net.Sockets.Socket connectedSocket;

			public IPAddress GetConnectedAddress()
			{
				return connectedAddress;
			}

			public bool HasIPv6Preference()
			{
				return preferredAddress != null && preferredAddress.AddressFamily == AddressFamily.InterNetworkV6;
			}

			public void ResetPreferredAddress()
			{
				preferredHost = "";
				preferredAddress = null;
			}

			/// <summary>
			/// Timeout 0 means no deadline. Otherwise the deadline is start + Timeout *
			/// TimeoutInMilliseconds, and attempts whose scheduled start falls at or past it are
			/// never created. For example, three addresses at interval 250 are scheduled at +0,
			/// +250 and +500 ms.
			/// </summary>
			public async Task<System.Net.Sockets.Socket> ConnectAsync(TcpClientSocket client, int interval, string host, int port, IPAddress[] addresses, bool useReuseAddress)
			{
				ProxyTunnel session = client.Session;
				long start = Clock.NowMilliseconds();
				long deadline = (session.Timeout == 0) ? long.MaxValue : (start + session.Timeout * session.TimeoutInMilliseconds);
				startTime = start;
				LogMessage("Connect to the remote host: " + host);
				IPAddress[] ordered = OrderAddresses(host, addresses);
				for (int i = 0; i < ordered.Length; i++)
				{
					LogMessage("Available Address[" + i + "]: " + ordered[i].ToString());
				}
				lock (syncRoot)
				{
					connectedSocket = null;
					connectedAddress = null;
					firstError = null;
					completedCount = 0;
				}
				preferredHost = host;
				preferredAddress = null;
				attempts = new List<ConnectAttempt>();
				for (int i = 0; i < ordered.Length; i++)
				{
					long attemptStart = start + (long)interval * (long)i;
					if (attemptStart >= deadline)
					{
						break;
					}
					attempts.Add(new ConnectAttempt(this, i, attemptStart, deadline, useReuseAddress, ordered[i], port));
				}
				if (attempts.Count == 0)
				{
					await FlushLogAsync(session, client.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					return null;
				}
				int next = 0;
				// Polls every 20 ms: it starts the attempts that are due, returns the winner after
				// aborting the rest, or throws the first error once every attempt has reported.
				// Log lines are flushed on each pass because attempt threads only queue them.
				while (true)
				{
					while (next < attempts.Count && Clock.NowMilliseconds() >= attempts[next].GetStartTime())
					{
						attempts[next].StartAttempt();
						next++;
					}
					System.Net.Sockets.Socket socket = null;
					bool allCompleted = false;
					lock (syncRoot)
					{
						socket = connectedSocket;
						allCompleted = completedCount == attempts.Count;
					}
					if (socket != null)
					{
						for (int i = 0; i < attempts.Count; i++)
						{
							attempts[i].Abort();
						}
						preferredAddress = connectedAddress;
						await FlushLogAsync(session, client.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
						return socket;
					}
					if (allCompleted)
					{
						await FlushLogAsync(session, client.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
						throw new MailException(firstError);
					}
					await FlushLogAsync(session, client.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
					await Task.Delay(20, client.GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
				}
			}

			/// <summary>
			/// Called from attempt threads. The first successful socket is kept and any later
			/// success is closed. Only the first error is remembered, and every report increments
			/// completedCount.
			/// </summary>
			public void OnAttemptCompleted(System.Net.Sockets.Socket socket, IPAddress address, Exception error)
			{
				lock (syncRoot)
				{
					if (socket != null)
					{
						if (connectedSocket == null)
						{
							connectedSocket = socket;
							connectedAddress = address;
						}
						else
						{
							try
							{
								socket.Close();
							}
							catch (Exception)
							{
							}
						}
					}
					else if (firstError == null)
					{
						firstError = error;
					}
					completedCount++;
				}
			}

			/// <summary>
			/// Prefixes the elapsed milliseconds since the race started, padded to four digits. For
			/// example, 37 ms gives "[0037] ". Attempt threads only enqueue, and FlushLogAsync
			/// sends the lines from the connector's loop.
			/// </summary>
			public void LogMessage(string message)
			{
				message = string.Format("[{0:D4}] {1}", Clock.NowMilliseconds() - startTime, message);
				lock (logLock)
				{
					logQueue.Enqueue(message);
				}
			}

			private async Task FlushLogAsync(ProxyTunnel session, CancellationToken token)
			{
				while (true)
				{
					string message = null;
					lock (logLock)
					{
						if (logQueue.Count == 0)
						{
							return;
						}
						message = logQueue.Dequeue();
					}
					await session.SendRequestAsync2(3, message, "Happy-Eyeballs", token).ConfigureAwait(continueOnCapturedContext: false);
				}
			}

			/// <summary>
			/// Keeps only IPv4 and IPv6 addresses. Lists of fewer than two are returned unchanged.
			/// Otherwise a remembered address for the same host moves to the front, and the
			/// families are interleaved starting with the family of the first entry.
			/// </summary>
			private IPAddress[] OrderAddresses(string host, IPAddress[] addresses)
			{
				List<IPAddress> list = new List<IPAddress>();
				List<IPAddress> list2;
				bool flag;
				List<IPAddress> list3;
				int i;
				for (i = 0; i < addresses.Length; i++)
				{
					if (addresses[i].AddressFamily == AddressFamily.InterNetwork || addresses[i].AddressFamily == AddressFamily.InterNetworkV6)
					{
						list.Add(addresses[i]);
					}
				}
				if (list.Count < 2)
				{
					return list.ToArray();
				}
				list2 = new List<IPAddress>();
				List<IPAddress> list4 = new List<IPAddress>();
				if (StringUtil.EqualsIgnoreCase(host, preferredHost) && preferredAddress != null)
				{
					for (int j = 0; j < list.Count; j++)
					{
						if (list[j].Equals(preferredAddress))
						{
							list.RemoveAt(j);
							list.Insert(0, preferredAddress);
							break;
						}
					}
				}
				// Example: [v4a, v6a, v4b] with no preference splits into [v4a, v4b] and [v6a],
				// then interleaves to [v4a, v6a, v4b].
				flag = list[0].AddressFamily == AddressFamily.InterNetworkV6;
				for (int k = 0; k < list.Count; k++)
				{
					IPAddress iPAddress = list[k];
					if ((iPAddress.AddressFamily == AddressFamily.InterNetworkV6) == flag)
					{
						list2.Add(iPAddress);
					}
					else
					{
						list4.Add(iPAddress);
					}
				}
				list3 = new List<IPAddress>();
				int num = Math.Max(list2.Count, list4.Count);
				for (i = 0; i < num; i++)
				{
					if (i < list2.Count)
					{
						list3.Add(list2[i]);
					}
					if (i < list4.Count)
					{
						list3.Add(list4[i]);
					}
				}
				return list3.ToArray();
			}
		}
	}
}
