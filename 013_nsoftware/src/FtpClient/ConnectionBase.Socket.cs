using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Threading;

namespace FtpClient {
	/// <summary>
	/// ConnectionBase as a plain TCP (or TLS) client whose events run on a thread of their own, under
	/// the names the Sslclient and Telnet engines (SslEngine, ProtocolEngine) and the Sslserver's
	/// connections call: connect (DoConnect), send (DoSend/SendBytes/Ge, DoSendText, DoSendLine, DoSendFile, SetSendStream), the received data as
	/// OnDataReceived while AcceptData is on (SetAcceptsData/DoPauseData/DoProcessData), in records (ChangeRecordLength) or lines (EOL), GetLine
	/// and StartSSL.
	/// </summary>
	internal abstract partial class ConnectionBase {
		/// <summary>Set while DoConnect() connects: OpenConnection's Connected report waits for TLS.</summary>
		protected internal bool connecting;
		private int bytesSent;

		/// <summary>Whether TLS starts as soon as the connection is made (start mode implicit).</summary>
		internal virtual bool UsesImplicitTls() { return GetSslStartMode() == 1; }

		/// <summary>
		/// Connects (TLS first when implicit), reports Connected, and starts the connection's events:
		/// ReadSourceData (ReadyToSend), then what is received. A failed TLS handshake is reported as
		/// Connected with its error and raised.
		/// </summary>
		public void DoConnect() {
			if (IsConnected()) throw new EngineException2(10000, "Already connected.");
			connecting = true;
			bool opened = false;
			try {
				OpenConnection();
				opened = true;
				if (UsesImplicitTls()) StartSslHandshake();
			} catch (EngineException2 ex) {
				// OpenConnection reports its own failure.
				if (opened) {
					lock (socket) socket.Close();
					OnConnected(ex.getCode(), ex.getMessage());
				}
				throw;
			} finally {
				connecting = false;
			}
			OnConnected(0, "OK");
			XT(true);
			StartEvents();
		}

		/// <summary>Starts TLS on the connection now; the events are held meanwhile. A secured connection stays as it is.</summary>
		public void StartSSL() {
			if (!IsConnected()) throw new EngineException2(107, "Not connected.");
			if (socket.Stream is SslStream) return;
			bool wasHolding = holding;
			readerIdle = false;
			holding = false;
			try {
				while (!readerIdle && eventLoop != null && eventLoop.IsAlive) Thread.Sleep(5);
				StartSslHandshake();
			} finally {
				holding = wasHolding;
			}
		}

		/// <summary>Whether received data is handed on (AcceptData).</summary>
		public bool AcceptsData() { return holding; }
		public void DoPauseData() { SetAcceptsData(false); }
		public void DoProcessData() { SetAcceptsData(true); }

		public int GetBytesSent() { return bytesSent; }
		/// <summary>Whether data can be sent (ReadyToSend).</summary>
		public bool GetReadyToSend() { return IsConnected(); }
		public byte[] Nq() { return GetEol(); }
		public bool GetSingleLineMode() { return lineMode; }
		public void mZ(int port) { SetLocalPort(port); }
		/// <summary>The local port: the one the connection is bound to while connected.</summary>
		public int pQ() { return IsConnected() ? ((IPEndPoint) socket.Client.Client.LocalEndPoint).Port : GetLocalPort(); }
		public bool GetLinger() { return NP(); }
		public void SetLinger(bool value) { GW(value); }

		/// <summary>Received data in records of this many bytes (0: as it comes, or by EOL).</summary>
		public int GetRecordLength() { return recordLength; }
		public void SetRecordLength(int length) { recordLength = length; }
		public void ChangeRecordLength(int length) { recordLength = length; }
		public int GetMaxLineLength() { return maxLineLength; }
		public void SetMaxLineLength(int length) { maxLineLength = length; }

		public void Ge(byte[] data) { SendData(data); }
		public void DoSend(byte[] data) { SendData(data); }
		public void SendBytes(byte[] data) { SendData(data); }
		public void DoSendText(string text) { SendData(StringConverter.i(text, GetCharset())); }
		public void DoSendLine(string text) { SendData(StringConverter.i(text + "\r\n", GetCharset())); }

		public void DoSendFile(string file) {
			byte[] data;
			try {
				data = File.ReadAllBytes(file);
			} catch (Exception ex) {
				throw new EngineException2(ex, 118, "Cannot open local file: " + ex.Message);
			}
			SendData(data);
		}

		/// <summary>Sends what the stream holds, to its end.</summary>
		public void SetSendStream(MessageStream source) {
			byte[] buffer = new byte[65536];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0) SendData(ByteArrayHelper.u(buffer, 0, read));
		}

		/// <summary>Received data goes to this stream instead of the DataIn event.</summary>
		public void SetReceiveStream(MessageStream target) { AttachStream(target); }

		/// <summary>Sends the bytes as they are; BytesSent is their count.</summary>
		internal virtual void SendData(byte[] data) {
			if (data == null) return;
			u(data);
			bytesSent = data.Length;
		}

		/// <summary>
		/// The next line received (up to EOL, CRLF when none is set), waited for up to the timeout;
		/// that line does not go to DataIn.
		/// </summary>
		public string GetLine() {
			long deadline = DateFormatter2.sk() + (GetTimeout() == 0 ? int.MaxValue : GetTimeout() * 1000L);
			wantedLine = null;
			lineWanted = true;
			try {
				while (lineWanted) {
					if (!IsConnected()) throw new EngineException2(107, "Not connected.");
					if (DateFormatter2.sk() > deadline) throw new EngineException2(301, "Timeout.");
					Thread.Sleep(10);
				}
			} finally {
				lineWanted = false;
			}
			return StringConverter.F(wantedLine, GetCharset());
		}
	}
}
