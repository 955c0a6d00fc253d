using System;
using System.IO;
using System.Threading;

namespace FtpClient {
	/// <summary>
	/// ConnectionBase under FtpSession's names, and the event side of a connection opened with
	/// i(true, …) after XT(true) (the FTP data connection): its events run on a thread of their
	/// own — the ready event ReadSourceData once connected, then, while SetAcceptsData(true) lets data go to
	/// the engine, OnDataReceived with what arrives (a line at a time when a line end is set), and
	/// OnFinished when the peer (or the engine's own event) closes it. The session meanwhile waits
	/// in sR(), which lets go of the shared lock so that those events can reach it.
	/// </summary>
	internal abstract partial class ConnectionBase {
		private Thread eventLoop;
		private bool closedFromOutside;
		private volatile bool lineWanted, readerIdle;
		private volatile byte[] wantedLine;
		private int recordLength, maxLineLength;
		private int receiveBufferSize;

		/// <summary>The server to connect to (the FTP session also reads ftp:// URLs).</summary>
		public virtual void SetUrl(string value) { SetRemoteHost(value); }
		public virtual void SetConnectionState(bool connected) { if (connected) OpenConnection(); else CloseConnection(false); }
		public virtual void EnsureConnected() { if (!IsConnected()) SetConnectionState(true); }
		public virtual void Dispose(bool disposing) { Dispose(); }
		public virtual void ClearLocalFileCache(string path) { SetLocalFile(path); }
		public virtual void StopAndWait() { Stop(); }
		internal virtual void Stop() { Abort(); }
		internal virtual void SetDefaultState() { }
		public virtual void ps(int size) { receiveBufferSize = size; }
		protected internal virtual string ApplyOption(SettingAccessor setting) { return ReadOption(setting); }
		protected internal virtual string DecodeBytes(byte[] buffer, int offset, int count) { return TextEncoding.o(buffer, offset, count); }

		/// <summary>Waits up to the given time (ms) for another thread's event, letting go of the lock while waiting.</summary>
		internal virtual void WaitForResponse(int timeout) {
			if (Monitor.IsEntered(syncRoot)) Monitor.Wait(syncRoot, timeout);
			else Thread.Sleep(timeout);
		}

		// Events of an event-driven connection.
		public virtual void ReadSourceData(int code, string description) { }
		public virtual void OnDataReceived(byte[] data, bool eol) { JE(data, eol); }
		public virtual void OnFinished(int code, string description) { }
		public virtual void OnErrorMessage(int code, string description) { OnError(code, description); }
		public virtual void FireSSLStatus(string message) { }

		/// <summary>Closes the connection for good.</summary>
		public virtual void nO(bool graceful) { CloseConnection(false); }

		/// <summary>
		/// Connects (and starts the connection's events), or disconnects. A close from outside the
		/// connection's own events (the session giving up on it) ends them without OnFinished.
		/// </summary>
		public void i(bool connect, bool graceful) {
			if (!connect) {
				if (eventLoop != null && eventLoop != Thread.CurrentThread) closedFromOutside = true;
				CloseConnection(false);
				return;
			}
			closedFromOutside = false;
			// An accepted socket (bT) is already connected: only its events are started.
			if (!IsConnected()) OpenConnection();
			if (GetSslStartMode() == 1) StartSslHandshake();
			if (!ownEventThread) return;
			StartEvents();
		}

		/// <summary>Starts the events of the (connected) connection on a thread of their own.</summary>
		internal void StartEvents() {
			closedFromOutside = false;
			eventLoop = new Thread(RunEvents) { IsBackground = true };
			eventLoop.Start();
		}

		/// <summary>
		/// The next piece of what was received for OnDataReceived (null: none yet) and whether it
		/// ended at the line end: a record of RecordLength bytes when one is set, else a line (or all
		/// of it when no line end is set), else, past MaxLineLength, that many bytes.
		/// </summary>
		internal virtual byte[] TakeReceived(out bool lineEnd) {
			lineEnd = false;
			if (recordLength > 0) return socket.T() < recordLength ? null : TakeBytes(recordLength);
			byte[] line = socket.TakeLine(eol);
			if (line != null) {
				lineEnd = eol.Length > 0;
				return line;
			}
			return maxLineLength > 0 && eol.Length > 0 && socket.T() >= maxLineLength ? TakeBytes(maxLineLength) : null;
		}

		private byte[] TakeBytes(int count) {
			byte[] data = socket.X(0, count);
			socket.N(0, count);
			return data;
		}

		/// <summary>An error met by the connection's events (its handler's error, by default).</summary>
		internal virtual void OnEventsFailed(Exception error) { StoreEventError(error); }

		private void RunEvents() {
			try {
				ReadSourceData(0, "");
				while (IsConnected()) {
					if (!holding && !lineWanted) {
						readerIdle = true;
						Thread.Sleep(10);
						continue;
					}
					readerIdle = false;
					if (lineWanted) {
						// GetLine waits for this line: it does not go to OnDataReceived.
						byte[] wanted = socket.TakeLine(eol.Length > 0 ? eol : ISyncRootProvider.Crlf);
						if (wanted != null) {
							wantedLine = wanted;
							lineWanted = false;
							continue;
						}
					} else {
						bool lineEnd;
						byte[] line = TakeReceived(out lineEnd);
						if (line != null) {
							OnDataReceived(line, lineEnd);
							continue;
						}
					}
					// A TLS stream may hold decrypted data the socket no longer shows: it is read at
					// once, its read waiting for data as long as it takes.
					if (socket.Stream is System.Net.Security.SslStream) socket.Stream.ReadTimeout = -1;
					else if (!socket.Client.Client.Poll(20000, System.Net.Sockets.SelectMode.SelectRead)) continue;
					if (socket.Fill() == 0) break;
				}
				if (holding && socket.T() > 0) OnDataReceived(socket.X(0, socket.T()), false);
			} catch (Exception ex) {
				if (IsConnected() && !closedFromOutside) OnEventsFailed(ex);
			} finally {
				CloseConnection(false);
				if (!closedFromOutside) OnFinished(0, "");
			}
		}
	}
}
