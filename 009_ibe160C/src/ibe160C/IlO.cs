/*
 * Runs a server that frames messages with MLLP start block, end block and EOL bytes. It creates
 * one Ilm per accepted socket and relays that connection's transfer, acknowledgement, log and
 * error notifications to the owner when the owner is an IuS. The framing bytes, version, receive
 * timeout and log level live here, and connections read them through the getters each time they
 * build or parse a frame, so a change takes effect on the next read. Settings arrive through cs,
 * which also keeps a text copy of each framing byte. The periodic ch pass applies the receive
 * timeout to all connections.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using nsoftware.InEDI;

namespace ibe160C
{
	/// <summary>
	///   Mllpsrv Component Class Implementation
	/// </summary>
	internal sealed class IlO : YO
	{
		// options
		private int version = 2;

		// message structure
		private byte startBlockChar = 0x0B;
		/// <summary>
		/// With the start byte, the end byte and the EOL byte wrap each frame as start, payload,
		/// end, EOL. The ACK and NAK bytes sit between start and end in the four-byte commit
		/// replies.
		/// </summary>
		private byte endBlockChar = 0x1C;
		private byte eolChar = 0x0D;
		private byte ackChar = 0x06;
		private byte nakChar = 0x15;
		
		// other
		private int logLevel = 1;
		/// <summary>
		/// In seconds. A value of 0 turns off both the deadline check in ch and the deadline
		/// refresh in Ilm.Q.
		/// </summary>
		private int receiveTimeout = 0;

		// config-only  (we need to override these because we want their display values to match the config settings)
		private string startBlockCharText = "0x0B";
		/// <summary>
		/// Read-back of a framing setting returns this stored text, not a string rebuilt from the
		/// byte.
		/// </summary>
		private string endBlockCharText = "0x1C";
		private string eolCharText = "0x0D";
		private string ackCharText = "0x06";
		private string nakCharText = "0x15";

		// event handling
		private IuS events = null;
		
		public IlO(Object owner, Object ab) : base(owner, ab)
		{
			// Events are forwarded only when the owner is an IuS; otherwise every Fire call
			// through events below is skipped.
			if (owner is IuS)
			{
				this.events = (IuS)owner;
			}
		}

		// public getters/setters
		public int F()
		{
			return this.version;
		}

		public void K(int value)
		{
			// Only 1 and 2 are accepted. Any other value throws error 202 and leaves the current
			// version unchanged.
			if (!(value == 1 || value == 2)) throw new EdiEngineException(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
			this.version = value;
		}
		
		/// <summary>
		/// Connections call this to decide whether to wait for, or to send, the four-byte ACK/NAK
		/// reply after each frame.
		/// </summary>
		public bool l()
		{
			return this.version == 2;
		}

		public int S()
		{
			return this.receiveTimeout;
		}

		public byte A()
		{
			return this.startBlockChar;
		}

		public byte r()
		{
			return this.endBlockChar;
		}

		public byte e()
		{
			return this.eolChar;
		}

		public byte C()
		{
			return this.ackChar;
		}

		public byte H()
		{
			return this.nakChar;
		}

		/// <summary>
		/// Each recognised name either reads or writes. When setting.r() holds, the stored text or
		/// number is returned; otherwise the new value is stored and an empty string is returned.
		/// Unrecognised names fall through to the base class.
		/// </summary>
		protected internal override string cs(qz setting)
		{
			if (setting.w("StartBlockChar"))
			{
				if (setting.r()) return this.startBlockCharText;
				// Only the low eight bits are kept, so 0x10B would be stored as 0x0B, while the
				// read-back text comes from setting.j().
				this.startBlockChar = (byte)(setting.m() & 0xFF);
				this.startBlockCharText = setting.j();
				return "";
			}
			else if (setting.w("EndBlockChar"))
			{
				if (setting.r()) return this.endBlockCharText;
				this.endBlockChar = (byte)(setting.m() & 0xFF);
				this.endBlockCharText = setting.j();
				return "";
			}
			else if (setting.w("EOLChar"))
			{
				if (setting.r()) return this.eolCharText;
				this.eolChar = (byte)(setting.m() & 0xFF);
				this.eolCharText = setting.j();
				return "";
			}
			else if (setting.w("ACKChar"))
			{
				if (setting.r()) return this.ackCharText;
				this.ackChar = (byte)(setting.m() & 0xFF);
				this.ackCharText = setting.j();
				return "";
			}
			else if (setting.w("NAKChar"))
			{
				if (setting.r()) return this.nakCharText;
				this.nakChar = (byte)(setting.m() & 0xFF);
				this.nakCharText = setting.j();
				return "";
			}
			else if (setting.w("ReceiveTimeout"))
			{
				// Numeric settings have no text copy, so reads return the number as a decimal
				// string.
				if (setting.r()) return "" + this.receiveTimeout;
				this.receiveTimeout = setting.m();
				return "";
			}
			else if (setting.w("LogLevel"))
			{
				if (setting.r()) return "" + this.logLevel;
				this.logLevel = setting.m();
				return "";
			}
			return base.cs(setting);
		}

		/// <summary>
		/// Runs the base reset first, then restores every field here, text copies included, so
		/// read-backs match the restored bytes.
		/// </summary>
		public void K()
		{
			base.ca();

			this.version = 2;
			this.startBlockChar = 0x0B;
			this.endBlockChar = 0x1C;
			this.eolChar = 0x0D;
			this.ackChar = 0x06;
			this.nakChar = 0x15;
			this.receiveTimeout = 0;

			this.startBlockCharText = "0x0B";
			this.endBlockCharText = "0x1C";
			this.eolCharText = "0x0D";
			this.ackCharText = "0x06";
			this.nakCharText = "0x15";

			this.logLevel = 1;
		}

		/// <summary>
		/// Looks up the connection and sends its prepared input as one frame; an unknown id throws
		/// 126. The call blocks in Ilm.o, and under version 2 it waits until a commit reply
		/// arrives.
		/// </summary>
		public void m(string connectionId)
		{
			Ilm connection = (Ilm)this.q(connectionId);
			if (connection == null)
				throw new EdiEngineException(126, "Invalid connection Id.");
			connection.o();
		}

		/// <summary>
		/// Called for each accepted socket; passes this server's adf object as the connection's
		/// sync root.
		/// </summary>
		protected internal override TcpClientEngineBase B(Socket socket, string connectionId)
		{
			return new Ilm(this, socket, (object) adf, connectionId);
		}

		/// <summary>
		/// After the base handling, and only when a timeout is configured, any connection whose
		/// deadline is set and already passed gets error 671 and is reset to wait for a new start
		/// byte. Example: a timeout of 30 with a last read at clock 100000 gives a deadline of
		/// 130000, so a pass at 130001 triggers.
		/// </summary>
		internal override void ch(int aa)
		{
			base.ch(aa);
			if (this.S() > 0)
			{
				IEnumerator ids = wx.A(this.q());
				while (ids.MoveNext())
				{
					string id = (string)ids.Current;
					Ilm connection = (Ilm)wx.M((IDictionary)this.q(), (object)id);
					if (connection.C() > 0 && EngineClock.F() > connection.C())
					{
						this.K(((TcpServerConnection)connection).b(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
						connection.x();
					}
				}
			}
		}
		
		/// <summary>
		/// Logs at INFO first, so the log entry comes before the owner's Connected event.
		/// </summary>
		protected internal override void t(string connectionId, int statusCode, string description)
		{
			this.x(connectionId, "Remote host connected.");
			if (this.events != null)
			{
				this.events.FireConnected(connectionId, statusCode, description);
			}
		}

		protected internal override void R(string address, int port, bool[] accept)
		{
			if (this.events != null)
			{
				this.events.FireConnectionRequest(address, port, accept);
			}
		}
		
		protected internal override void L(string connectionId, int statusCode, string description)
		{
			this.x(connectionId, "Remote host disconnected.");
			if (this.events != null)
			{
				this.events.FireDisconnected(connectionId, statusCode, description);
			}
		}

		/// <summary>
		/// These two forwarders use ate, not events, so they fire regardless of the owner's type.
		/// </summary>
		public void f(Object connectionId, string message)
		{
			if (this.ate != null)
			{
				this.ate.FireSSLStatus((string)connectionId, message);
			}
		}

		public void E(Object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (this.ate != null)
			{
				this.ate.FireSSLClientAuthentication((string)connectionId, certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void F(string connectionId)
		{
			if (this.events != null)
			{
				this.events.FireEndTransfer(connectionId);
			}
		}

		public void H(string connectionId)
		{
			if (this.events != null)
			{
				this.events.FireStartTransfer(connectionId);
			}
		}

		public void i(string connectionId, long bytesTransferred, byte[] text)
		{
			if (this.events != null)
			{
				this.events.FireTransfer(connectionId, bytesTransferred, text);
			}
		}

		public void T(string connectionId, int level, string message, string logType)
		{
			if (this.events != null)
			{
				this.events.FireLog(connectionId, level, message, logType);
			}
		}

		public void K(string connectionId, int errorCode, string description)
		{
			if (this.events != null)
			{
				this.events.FireError(connectionId, errorCode, description);
			}
		}

		public void T(string connectionId, bool accepted)
		{
			if (this.events != null)
			{
				this.events.FireAckIn(connectionId, accepted);
			}
		}

		public void q(string connectionId, bool[] accept)
		{
			if (this.events != null)
			{
				this.events.FireAckOut(connectionId, accept);
			}
		}

		/// <summary>
		/// INFO is level 1 and VERBOSE is level 2. With the default logLevel of 1, only INFO
		/// messages reach the Log event.
		/// </summary>
		public void x(string connectionId, string message)
		{
			this.l(connectionId, 1, message, "INFO");
		}

		public void P(string connectionId, string message)
		{
			this.l(connectionId, 2, message, "VERBOSE");
		}

		/// <summary>
		/// Messages above logLevel are dropped. For example, logLevel 0 silences both INFO and
		/// VERBOSE, and logLevel 2 passes both.
		/// </summary>
		public void l(string connectionId, int level, string message, string logType)
		{
			if (level > this.logLevel)
				return;

			this.T(connectionId, level, message, logType);
		}
	}
}
