using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace CertificateTools {
	// Absent base of TcpSocketClient, written from its callers (TcpSocketClient and the Handler calls of
	// TcpClientControl): the connection state shared with the socket code (socket, lock, receive buffer,
	// flags, counters), the framing of received bytes (raw chunks, lines ended by a terminator, records of
	// a fixed length) and their delivery to the control, the connect/disconnect switch, and the hook for
	// a TLS session (IClientSession) that sits between the socket and the control.
	// Events raised on a socket thread are queued and delivered by ProcessEvents: at once when the control
	// has no active thread waiting, otherwise by that thread inside its waits.
	internal abstract class SocketClientBase : ISocketChannel, IDisposable {
		protected internal const int ErrorRecordFile = ByteConstants.FileOpenErrorCode;
		protected internal const int ErrorInvalidArgument = 101;
		protected internal const int ErrorInProgress = 105;
		protected internal const int ErrorNotConnected = 107;
		protected internal const int ErrorAddressInUse = 112;
		protected internal const int ErrorConnectionRefused = 10061;

		protected internal TcpClientControl m_Control;
		protected internal object m_Owner;
		protected internal readonly object m_lock = new object();
		protected internal Socket m_Socket;
		protected internal Socket m_PendingSocket;
		protected internal NativeException m_vError;
		protected internal byte[] m_Recv = new byte[65536];
		protected internal byte[] m_RecvTempBuffer = new byte[65536];
		protected internal byte[] m_RecvCopyBuffer;
		protected internal int m_RecvOffset;
		protected internal int m_zReceiveBufLen;
		protected internal int m_RecvCurChunkOffset;
		protected internal Thread m_SendingThread;
		protected internal bool m_bBlocked = true;
		protected internal bool m_bCanWrite;
		protected internal bool m_bIsReceiving;
		protected internal bool m_bIsSending;
		protected internal bool m_bReceiveReady;
		protected internal long m_bytesReceived;
		protected internal long m_bytesSent;
		protected internal long m_lastSendTime;
		protected internal int m_lastSentBytes;
		// 0 idle, 1 connected, 2 closing.
		protected internal int m_nLastStateChange;
		protected internal bool m_shouldReconnect;
		protected internal bool m_ReconnectPending;
		protected internal IClientSession m_helper;

		private bool receiving;
		private bool sslActive;
		private bool singleLineMode;
		private byte[] lineTerminator = new byte[0];
		private int maxLineLength;
		private readonly ByteBuffer2 pendingLine = new ByteBuffer2();
		private readonly ByteBuffer2 rawIn = new ByteBuffer2();
		private readonly Queue<KeyValuePair<Action, bool>> events = new Queue<KeyValuePair<Action, bool>>();
		private object connectionToken = new object();
		private long maxTransferRate;
		private bool connectFromSecurePort, exclusiveAddressUse, forceDisconnectOnExpiredContext, gracefulSslShutdown, ignoreResetErrors, useHttpPolicyFileMethod;

		protected SocketClientBase(TcpClientControl control, Socket socket, object owner) {
			m_Control = control;
			m_Owner = owner;
			if (socket != null) AttachSocket(socket);
		}

		public abstract void StartReceive();
		public abstract void SendData(byte[] data, int offset, int length, int flags, bool block);
		protected abstract void ConnectCore();
		protected abstract void Disconnect();

		public void Dispose() { Dispose(true); }
		public virtual void Dispose(bool disposing) {
			lock (m_lock) {
				if (m_Socket != null) Disconnect();
			}
		}

		public void AttachOwner(object owner) { m_Owner = owner; }
		// A socket connected elsewhere (an accepted one); the next connect takes it over.
		public void AttachSocket(Socket socket) { lock (m_lock) m_PendingSocket = socket; }
		public object GetConnectionToken() { return connectionToken; }
		public bool IsOpen() { Socket s = m_Socket; return s != null && s.Connected; }
		protected bool IsTryConnect() { return m_nLastStateChange == 0 && m_Socket != null; }
		protected bool IsWinSocket() { return ByteConstants.IsWindows(); }
		protected bool Ok2FixAddrInUse() { return false; }
		protected bool bPackReceiveInput() { return true; }

		// ---- connecting ----
		public void ChangeConnection(bool connect, bool wait) {
			lock (m_lock) {
				if (connect) {
					if (IsOpen()) throw new NativeException(ErrorInProgress, "Already connected.");
					m_vError = null;
					connectionToken = new object();
					ConnectCore();
				} else if (m_Socket != null || m_PendingSocket != null) {
					m_PendingSocket = null;
					CloseHelper(true, false);
				}
			}
		}

		// Called once the socket connected (under m_lock): the control starts its own stage (proxy, TLS,
		// Connected), raised like the other socket events so that a waiting active thread runs it.
		protected void TransferBegins() {
			Raise(() => m_Control.OnSocketConnected(null));
		}

		protected void AsyncConnectFailure(NativeException error) {
			Raise(() => m_Control.OnConnectFailed(error));
		}

		// Drops the socket and tells the control the link is gone (with the recorded error, if any).
		protected void CloseHelper(bool notify, bool wait) {
			NativeException error = m_vError;
			if (m_Socket != null) Disconnect();
			m_helper = null;
			sslActive = false;
			pendingLine.Clear();
			rawIn.Clear();
			if (notify) Raise(() => m_Control.OnConnectFailed(error));
		}

		protected void ResetConnection() {
			if (m_Socket != null) Disconnect();
			m_nLastStateChange = 0;
		}

		protected void CheckCancel() {
			m_Control.CheckPendingException();
		}

		protected void SignalError(NativeException error) {
			if (m_vError == null) m_vError = error;
		}

		protected void ReportError(NativeException error) {
			SignalError(error);
			Raise(() => m_Control.OnConnectFailed(error));
		}

		protected void OnWritable() {
			Raise(() => m_Control.OnDataReady());
		}

		// ---- sending ----
		public void Send(byte[] data, int offset, int length) { SendWithFlags(data, offset, length, 0); }
		// Through the TLS session once it is active, else straight to the socket.
		public void SendWithFlags(byte[] data, int offset, int length, int flags) {
			if (sslActive && m_helper != null) m_helper.WriteBlock(data, offset, length, flags);
			else SendData(data, offset, length, flags, m_bBlocked);
		}
		public void SendRawData(byte[] data) { SendData(data, 0, data.Length, 1, true); }
		protected void FireSendTransfer(int count, byte[] data) {
			m_Control.WriteCommand(ExpectSession.PhaseMiddle, data, 0, Math.Min(count, data.Length));
		}
		public int GetAvailableBytes() { return m_lastSentBytes; }

		// ---- receiving ----
		public void SetReceiving(bool value) {
			lock (m_lock) {
				receiving = value;
				m_bIsReceiving = value;
				if (value) ContinueReceive();
			}
			if (value) ProcessEvents();
		}

		protected int GetReceiveSpace() { return m_Recv.Length - m_RecvOffset; }

		protected void ContinueReceive() {
			if (receiving && m_bReceiveReady && IsOpen()) StartReceive();
		}

		// recvLen bytes arrived in the receive buffer (or, during a TLS handshake, in the temporary
		// buffer); 0 means the peer closed.
		protected void Received_TCP(int recvLen) {
			if (recvLen <= 0 || m_vError != null) {
				m_bReceiveReady = false;
				CloseHelper(true, false);
				return;
			}
			m_bytesReceived += recvLen;
			m_Control.OnDataRead(recvLen);
			if (m_helper != null && !m_helper.IsOpen()) {
				rawIn.Write(m_RecvTempBuffer, 0, recvLen);
			} else {
				m_Control.WriteCommand(ExpectSession.PhaseStart, m_Recv, m_RecvOffset, recvLen);
				m_RecvOffset = ReturnOffset(m_RecvOffset, recvLen);
			}
			m_bReceiveReady = true;
			ContinueReceive();
		}

		// Frames the newly received bytes and queues them for the control; the buffer is consumed.
		protected int ReturnOffset(int offset, int count) {
			byte[] data = new byte[count];
			Array.Copy(m_Recv, offset, data, 0, count);
			Frame(data);
			return 0;
		}

		private void Frame(byte[] data) {
			byte[] terminator = lineTerminator.Length == 0 && singleLineMode ? ByteConstants.CrlfBytes : lineTerminator;
			if (terminator.Length == 0 && maxLineLength <= 0) {
				Deliver(data, false);
				return;
			}
			pendingLine.Append(data);
			while (true) {
				byte[] all = pendingLine.ToArray();
				int end = terminator.Length == 0 ? -1 : ByteBuffer2.IndexOf(all, terminator);
				if (end >= 0 && (maxLineLength <= 0 || end <= maxLineLength)) {
					pendingLine.Remove(0, end + terminator.Length);
					Deliver(StringUtil.SubArray(all, 0, end), true);
				} else if (maxLineLength > 0 && all.Length >= maxLineLength) {
					pendingLine.Remove(0, maxLineLength);
					Deliver(StringUtil.SubArray(all, 0, maxLineLength), terminator.Length == 0);
				} else if (terminator.Length == 0 && all.Length > 0) {
					pendingLine.Clear();
					Deliver(all, false);
				} else {
					break;
				}
			}
		}

		private void Deliver(byte[] data, bool isLine) {
			Raise(() => m_Control.ProcessIncomingData(data, isLine), true);
		}

		// Queues a control callback and runs the queue unless a waiting active thread will.
		private void Raise(Action a) { Raise(a, false); }
		private void Raise(Action a, bool isData) {
			lock (events) events.Enqueue(new KeyValuePair<Action, bool>(a, isData));
			Thread active = m_Control.GetActiveThread();
			if (active == null && isData && Monitor.IsEntered(m_lock)) DeliverWhenFree();
			else if (active == null || active == Thread.CurrentThread) ProcessEvents();
			else WakeActive(m_Control.GetSyncRoot());
		}
		// Received data is framed under the socket's lock, and its handlers take the control's lock; a thread holding
		// the control's lock may be waiting for the socket's lock (a send). So the data is delivered here only when the
		// control's lock is free, else from the pool once it is (the control's waits let it go every 20 ms).
		private void DeliverWhenFree() {
			object sync = m_Control.GetSyncRoot();
			if (!Monitor.TryEnter(sync)) { ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(1); lock (m_lock) DeliverWhenFree(); }); return; }
			try { ProcessEvents(); } finally { Monitor.Exit(sync); }
		}
		// Wakes the active thread's wait without blocking: the caller may hold m_lock, and the active thread
		// may hold the control's lock while it waits for m_lock; its waits poll every 20 ms anyway.
		private static void WakeActive(object sync) {
			if (!Monitor.TryEnter(sync)) return;
			try { Monitor.PulseAll(sync); } finally { Monitor.Exit(sync); }
		}

		// Delivers queued callbacks in order; data waits while receiving is switched off.
		public void ProcessEvents() {
			while (true) {
				KeyValuePair<Action, bool> a;
				lock (events) {
					if (events.Count == 0) return;
					a = events.Peek();
					if (!receiving && a.Value) return;
					events.Dequeue();
				}
				try { a.Key(); }
				catch (Exception e) { m_Control.OnError(e); }
			}
		}

		// ---- framing settings ----
		public void SetLineTerminator(byte[] value) { lineTerminator = value ?? new byte[0]; }
		public byte[] GetLineTerminator() { return lineTerminator; }
		public void SetMaxLineLength(int value) { maxLineLength = value; }
		public void SetSingleLineMode(bool value) { singleLineMode = value; }
		public bool GetSingleLineMode() { return singleLineMode; }

		// ---- TLS session ----
		// Puts the session between the socket and the control; the handshake runs over this channel.
		public void ReceiveHelper(IClientSession session, int bufferSize) {
			lock (m_lock) {
				m_helper = session;
				sslActive = false;
				session.SetCallback(this);
			}
		}
		public IClientSession GetSession() { return m_helper; }
		public IClientSession _Nyb() { return m_helper; }
		public void SetSslActive(bool value) { sslActive = value; }
		public void ResetSsl() { m_helper = null; sslActive = false; }
		public Hashtable GetNegotiatedInfo() { return m_helper == null ? null : m_helper.GetOptions(); }

		// ISocketChannel: the session reads the raw bytes received so far and writes raw records.
		public int ReceiveData(byte[] buffer, int offset, int count) {
			lock (m_lock) {
				int n = Math.Min(count, rawIn.Length());
				byte[] head = rawIn.Slice(0, n);
				Array.Copy(head, 0, buffer, offset, n);
				rawIn.Remove(0, n);
				return n;
			}
		}
		void ISocketChannel.SendData(byte[] buffer, int offset, int count, int flags, int timeout) { SendData(buffer, offset, count, 1, true); }
		public void SendBuffer(byte[] data) { SendData(data, 0, data.Length, 1, true); }
		public void SetHandler(NativeException error) { if (error != null) ReportError(error); }
		void ISocketChannel.Connect() { sslActive = true; }
		void ISocketChannel.SetBlocking(bool blocking) { m_bBlocked = blocking; }
		void ISocketChannel.Disconnect() { lock (m_lock) CloseHelper(true, false); }

		// ---- options kept for the control ----
		public void SetLocalAddress(string value) { }
		public long GetMaxTransferRate() { return maxTransferRate; }
		public void SetMaxTransferRate(long value) { maxTransferRate = value; }
		public bool GetConnectFromSecurePort() { return connectFromSecurePort; }
		public void SetConnectFromSecurePort(bool value) { connectFromSecurePort = value; }
		public void _88H(bool value) { SetConnectFromSecurePort(value); }
		public bool GetExclusiveAddressUse() { return exclusiveAddressUse; }
		public void SetExclusiveAddressUse(bool value) { exclusiveAddressUse = value; }
		public bool GetForceDisconnectOnExpiredContext() { return forceDisconnectOnExpiredContext; }
		public void SetForceDisconnectOnExpiredContext(bool value) { forceDisconnectOnExpiredContext = value; }
		public bool GetGracefulSslShutdown() { return gracefulSslShutdown; }
		public void SetGracefulSslShutdown(bool value) { gracefulSslShutdown = value; }
		public bool GetIgnoreResetErrors() { return ignoreResetErrors; }
		public void SetIgnoreResetErrors(bool value) { ignoreResetErrors = value; }
		public bool GetUseHttpPolicyFileMethod() { return useHttpPolicyFileMethod; }
		public void SetUseHttpPolicyFileMethod(bool value) { useHttpPolicyFileMethod = value; }
	}
}
