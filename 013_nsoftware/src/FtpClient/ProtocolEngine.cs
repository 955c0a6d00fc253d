using System;
using System.IO;
using System.Net.Security;
using System.Threading;

namespace FtpClient {
	// The Telnet component's face to its engine: the Fire methods ProtocolEngine calls.
	internal interface IComponentHost2 : ITelnetEvents { }

	/// <summary>
	/// The Telnet component's engine: a TCP connection (TLS when implicit, or automatic on port 992;
	/// explicit stays in the clear, as the Telnet START_TLS exchange is not written) whose events run
	/// on their own thread (ConnectionBase.Socket.cs). What comes in is parsed as TELNET: data goes
	/// to DataIn, IAC commands to Command, DO/DONT/WILL/WONT to their events, subnegotiations
	/// (IAC SB … IAC SE) to SubOption; Transparent passes everything on unparsed. The parser is the
	/// async twin's (TelnetSession.cs) made synchronous.
	/// </summary>
	internal sealed class ProtocolEngine : ConnectionBase {
		private ITelnetEvents events;
		private int state = 1;   // parser state, see Parse
		private bool transparent;
		private MemoryStream buffer = new MemoryStream();   // data and suboption buffer

		public ProtocolEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			events = owner as ITelnetEvents;
			SetRemotePort(23);
			SetAcceptsData(true);
		}

		public bool GetAcceptData() { return AcceptsData(); }
		/// <summary>Connected: true connects, false disconnects.</summary>
		public new void pn(bool connect) { SetConnected(connect); }
		public override void Connect() {
			state = 1;
			buffer.SetLength(0);
			DoConnect();
		}
		public override void Disconnect() { i(false, false); }
		public override void ResetSession() { Disconnect(); }
		/// <summary>The events run on their own thread: DoEvents only gives them a moment.</summary>
		public override void DoEvents() { Thread.Sleep(10); }
		internal override bool UsesImplicitTls() {
			return GetSslStartMode() == 1 || (GetSslStartMode() == 0 && GetRemotePort() == 992);
		}

		public void ConnectTo(string host) {
			SetRemoteHost(host);
			Connect();
		}

		public bool GetTransparent() { return transparent; }
		public void SetTransparent(bool value) { transparent = value; }

		// Commands: IAC command, IAC DO/DONT/WILL/WONT option, IAC SB … IAC SE.
		public void SetCommand(int command) { SendCommand(command); }
		public void SendCommand(int command) { SendData(new byte[] { 255, (byte) command }); }
		public void SetDoOption(int option) { SendDoOption(option); }
		public void SendDoOption(int option) { SendOption(253, option); }
		public void SetDontOption(int option) { SendDontOption(option); }
		public void SendDontOption(int option) { SendOption(254, option); }
		public void SetWillOption(int option) { SendWillOption(option); }
		public void SendWillOption(int option) { SendOption(251, option); }
		public void SetWontOption(int option) { SendWontOption(option); }
		public void SendWontOption(int option) { SendOption(252, option); }
		public void SetDoSubOption(byte[] data) { SendDoSubOption(data); }
		public void SendDoSubOption(byte[] data) {
			MemoryStream frame = new MemoryStream();
			frame.WriteByte(255);
			frame.WriteByte(250);
			frame.Write(data, 0, data.Length);
			frame.WriteByte(255);
			frame.WriteByte(240);
			SendData(frame.ToArray());
		}

		private void SendOption(byte command, int option) {
			SendData(new byte[] { 255, command, (byte) option });
		}

		/// <summary>Urgent data: TCP out-of-band data on a plain connection (in band under TLS).</summary>
		public void SetUrgentData(byte[] data) { SendUrgentBytes(data); }
		public void SendUrgentBytes(byte[] data) {
			if (!IsConnected()) throw new EngineException2(107, "Not connected.");
			if (socket.Stream is SslStream) {
				SendData(data);
				return;
			}
			GN(true);
			Gy(data);
		}
		public void SendUrgentText(string text) { SendUrgentBytes(StringConverter.i(text, GetCharset())); }

		public override void OnDataReceived(byte[] data, bool eol) { Parse(data); }

		/// <summary>
		/// Byte-at-a-time parser whose state lives in state and buffer, so an IAC sequence split
		/// across two reads resumes where it stopped. States: 1 data, 2 after IAC (255), 5-8 waiting
		/// for the option of DO/DONT/WILL/WONT, 3 collecting subnegotiation bytes, 4 after IAC inside
		/// a subnegotiation.
		/// </summary>
		private void Parse(byte[] data) {
			for (int k = 0; k < data.Length; k++) {
				if (transparent) {
					buffer.Write(data, k, data.Length - k);
					Flush();
					return;
				}
				byte val = data[k];
				switch (state) {
				case 1:
					if (val == 255) state = 2;
					else buffer.WriteByte(val);
					break;
				case 2:
					// A doubled 255 is a 255 data byte; else pending data goes first, then the command.
					if (val == 255) {
						buffer.WriteByte(255);
						state = 1;
						break;
					}
					Flush();
					if (val == 253) state = 5;
					else if (val == 254) state = 6;
					else if (val == 251) state = 7;
					else if (val == 252) state = 8;
					else if (val == 250) state = 3;
					else {
						if (events != null) events.FireCommand(val);
						state = 1;
					}
					break;
				case 5:
					if (events != null) events.FireDo(val);
					state = 1;
					break;
				case 6:
					if (events != null) events.FireDont(val);
					state = 1;
					break;
				case 7:
					if (events != null) events.FireWill(val);
					state = 1;
					break;
				case 8:
					if (events != null) events.FireWont(val);
					state = 1;
					break;
				case 3:
					if (val == 255) state = 4;
					else buffer.WriteByte(val);
					break;
				case 4:
					if (val == 255) {
						buffer.WriteByte(255);
						state = 3;
					} else if (val == 240) {
						// An empty subnegotiation (IAC SB IAC SE) raises no event.
						if (buffer.Length > 0) {
							byte[] subOption = buffer.ToArray();
							buffer.SetLength(0);
							if (events != null) events.FireSubOption(subOption);
						}
						state = 1;
					} else {
						// Anything else after IAC inside a subnegotiation ends this read's parsing.
						OnError(4001, "Invalid server response.");
						return;
					}
					break;
				}
			}
			// Plain data left at the end of the read is delivered now; the bytes of a
			// subnegotiation still open stay in the buffer until it completes.
			if (state != 3 && state != 4) Flush();
		}

		private void Flush() {
			if (buffer.Length == 0) return;
			byte[] data = buffer.ToArray();
			buffer.SetLength(0);
			if (events != null) events.FireDataIn(data);
		}

		public override void OnConnected(int statusCode, string description) {
			if (connecting && statusCode == 0) return;
			if (events != null) events.FireConnected(statusCode, description);
		}
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			if (events != null) events.FireConnectionStatus(connectionEvent, statusCode, description);
		}
		public override void OnDisconnected(int statusCode, string description) {
			if (events != null) events.FireDisconnected(statusCode, description);
		}
		public override void OnError(int errorCode, string description) {
			if (events != null) events.FireError(errorCode, description);
		}
		public override void FireSSLStatus(string message) {
			if (events != null) events.FireSSLStatus(message);
		}
		public override void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
		public override void ReadSourceData(int code, string description) {
			if (events != null) events.FireReadyToSend();
		}
		internal override void OnEventsFailed(Exception error) { HandleError(error as EngineException2 ?? new EngineException2(error)); }
	}
}
