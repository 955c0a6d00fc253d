/*
 * Implements the Telnet byte layer on top of AuthConfig. ProcessBytes runs incoming bytes through
 * a state machine that separates plain data from IAC command sequences, and the Send methods frame
 * outgoing commands, option negotiation and sub-options. Plain data collects in pendingData and is
 * handed out through OnDataIn before any command is dispatched, so data and commands reach the
 * listener in stream order. Each On method forwards to the parent only when the parent implements
 * ITelnetEventListener; otherwise the event is dropped. The parser state and pendingData persist
 * across ProcessBytes calls, so a sequence split over two chunks is still decoded, and
 * ResetSession clears both.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools
{
	internal class TelnetClient: AuthConfig 
	{ 
		internal const int ErrorBase = 4000;
		public const int MaxOptionCode = 191;
		public const int ErrorInvalidServerResponse = 4001;
		
		internal const int DefaultTimeout = 23;
		internal const int MaxSubOptionLength = 992;

		/// <summary>
		/// Telnet command bytes. IAC introduces every command, and a data byte of 255 travels as
		/// IAC IAC.
		/// </summary>
		private const byte Iac = (byte)255;
		private const byte Do = (byte)253;
		private const byte Dont = (byte)254;
		private const byte Will = (byte)251;
		private const byte Wont = (byte)252;
		private const byte SubOptionBegin = (byte)250;
		private const byte SubOptionEnd = (byte)240;

		/// <summary>
		/// Parser states for ProcessBytes; StateData is the start state.
		/// </summary>
		private const int StateData = 1;
		private const int StateIac = 2;
		private const int StateSubOption = 3;
		private const int StateSubOptionIac = 4;
		private const int StateDo = 5;
		private const int StateDont = 6;
		private const int StateWill = 7;
		private const int StateWont = 8;

		private bool passThrough;
		private ITelnetEventListener listener;
		private int state = 1;
		private ByteBuffer2 pendingData = new ByteBuffer2();

		public TelnetClient(object parent, object onWorkerThread)
			:base(parent, onWorkerThread) 
		{
			if(parent is ITelnetEventListener)
			{
  				listener = (ITelnetEventListener) parent;
			}

			Initialize();
		}

		public override void ResetSession()
		{
			Initialize();
		}

		/// <summary>
		/// Returns the parser to plain data with an empty buffer and pass-through off. It also sets
		/// both the remote port and DefaultPort to DefaultTimeout (23). A NativeException from
		/// SetRemotePort is ignored so that a reset still completes.
		/// </summary>
		private void Initialize()
		{
			state = StateData;
			passThrough = false;
			pendingData = new ByteBuffer2();
			SetRetryCount(0);
			try 
			{
				SetRemotePort(DefaultTimeout); 
			} 
			catch (NativeException){}
			DefaultPort = DefaultTimeout; 
		}

		public override void LoginWithPassword()
		{
			SendLine(GetRemoteHost());
		}

		public void SendLine(string _Data)
		{
			SetRemoteHost(_Data);
			SetConnected(true);
		}

		internal override void ClearPending()
		{
			base.ClearPending();
			PendingCount = 0;
			PopThread();
		}

		internal override void InitializeTimeout()
		{
			// A zero value is raised to 1, so WaitTimeout is never zero.
			WaitTimeout = GetSslStartMode();
			if(WaitTimeout == 0) WaitTimeout = 1;
		}

		public void SendBytesRange(byte[] _ADataArray, int _of, int _ACnt)
		{
			WriteRaw(_ADataArray, _of, _ACnt);
		}

		public void SendAll(byte[] _ADataArray)
		{
			WriteRaw(_ADataArray, 0, _ADataArray.Length);
		}

		public void WriteRaw(byte[] _ADataArray, int _of, int _ACnt)
		{
			SendData(_ADataArray, _of, _ACnt);
		}

		public void SendText(string _CmdStr)
		{
			SendAll(StringUtil.GetBytes(_CmdStr));
		}

		public void SendCommandOption(byte _Que, byte _ARes)
		{
			// Builds the three-byte sequence IAC, verb, option; for example, SendDo(1) sends 255,
			// 253, 1.
			byte[] _CBySize = new byte[]{Iac, _Que, _ARes};
			SendBytesInternal(_CBySize);
		}

		public void SetPassThrough(bool _par2Val)
		{
			passThrough = _par2Val;
		}

		public bool IsPassThrough()
		{
			return passThrough;
		}

		public void SendBinary(byte[] _ADataArray)
		{
			SendBytesRange(_ADataArray, 0, _ADataArray.Length);
		}

		public void SendCommand(int _AnOp)
		{
			// Two-byte sequence: IAC followed by the command code, truncated to a byte.
			byte[] _CBySize = new byte[]{Iac, (byte)_AnOp};
			SendBytesInternal(_CBySize);
		}

		public void SendIac(int _AnOp)
		{
			SendCommand(_AnOp);
		}

		/// <summary>
		/// The Send and Request variants of each verb send the same bytes.
		/// </summary>
		public void SendDo(int _AnOp)
		{
			SendCommandOption(Do, (byte)_AnOp);
		}

		public void RequestDo(int _AnOp)
		{
			SendCommandOption(Do, (byte)_AnOp);
		}

		public void SendDont(int _AnOp)
		{
			SendCommandOption(Dont, (byte)_AnOp);
		}

		public void RequestDont(int _AnOp)
		{
			SendCommandOption(Dont, (byte)_AnOp);
		}

		public void SendWill(int _AnOp)
		{
			SendCommandOption(Will, (byte)_AnOp);
		}

		public void RequestWill(int _AnOp)
		{
			SendCommandOption(Will, (byte)_AnOp);
		}

		public void SendWont(int _AnOp)
		{
			SendCommandOption(Wont, (byte)_AnOp);
		}	

		public void RequestWont(int _AnOp)
		{
			SendCommandOption(Wont, (byte)_AnOp);
		}	

		public void SendSubOption(byte[] _ADataArray)
		{
			SendSubOptionSegment(_ADataArray, 0, _ADataArray.Length);
		}

		public void SendSubOptionSegment(byte[] _ADataArray, int _of, int _ACnt)
		{
			SendSubOptionFrame(_ADataArray, _of, _ACnt);
		}

		public void SendSubOptionBytes(byte[] _ADataArray)
		{
			SendSubOptionFrame(_ADataArray, 0, _ADataArray.Length);
		}

		/// <summary>
		/// Wraps the bytes from _of up to _of + _ACnt in IAC SB ... IAC SE. The third argument of
		/// AppendRange is an end index, not a count.
		/// </summary>
		public void SendSubOptionFrame(byte[] _ADataArray, int _of, int _ACnt)
		{
			ByteBuffer2 _CStream = new ByteBuffer2();

			_CStream.WriteByte((byte)255);
			_CStream.WriteByte(SubOptionBegin);
			
			_CStream.AppendRange(_ADataArray, _of, _ACnt + _of);

			_CStream.WriteByte((byte)255);
			_CStream.WriteByte(SubOptionEnd);

			SendBytesInternal(_CStream.ToArray());
		}

		private void FlushData()
		{
			// Hands all buffered data to OnDataIn as one array and empties the buffer. Nothing is
			// raised when the buffer is empty.
			if(pendingData.Length() > 0)
			{
				OnDataIn(pendingData.ToArray());
				pendingData.Clear();
			}
		}

		public override void ProcessBytes(byte[] _ADataArray, bool _AisFinished)
		{
			for(int i = 0; i < _ADataArray.Length; ++i)
			{
				// This flag is checked for every byte, so a listener that turns pass-through on
				// from inside a callback changes how the rest of the chunk is handled. When it is
				// on, the remaining bytes from i are delivered raw as one block and parsing stops
				// for this chunk.
				if(passThrough)
				{
					pendingData.AppendRange(_ADataArray, i, _ADataArray.Length);
					FlushData();
					return;
				}

				byte _c = _ADataArray[i];
				// Trace for the bytes 'A', 255, 251, 1, 'B': 'A' is buffered and 255 moves to
				// StateIac. 251 flushes "A" and moves to StateWill, 1 raises OnWill(1), and 'B' is
				// buffered and then flushed after the loop.
				switch (state)
				{
					case StateData: 
						if (_c == Iac) 
						{
							state = StateIac;
						}
						else
						{
							pendingData.AppendByte(_c);
						}
						break;
					case StateIac:
						if (_c == Iac) 
						{ 
							pendingData.AppendByte(Iac);
							state = StateData; 
						} 
						else 
						{ 
							// Buffered data is flushed before any command is handled, so the
							// listener sees it ahead of the command that followed it.
							FlushData();
							if (_c == Do) 
							{ 
								state = StateDo; 
							} 
							else if (_c == Dont) 
							{ 
								state = StateDont; 
							} 
							else if (_c == Will) 
							{ 
								state = StateWill; 
							} 
							else if (_c == Wont) 
							{ 
								state = StateWont; 
							} 
							else if (_c == SubOptionBegin) 
							{ 
								state = StateSubOption; 
							} 
							else 
							{
								// Any other byte after IAC is reported as a one-byte command.
								OnCommand(_c); 
								state = StateData; 
							} 
						} 
						break;
					case StateDo: 
						this.OnDo(_c); 
						state = StateData; 
						break;
					case StateDont: 
						this.OnDont(_c); 
						state = StateData; 
						break;
					case StateWill: 
						this.OnWill(_c); 
						state = StateData; 
						break;
					case StateWont: 
						OnWont(_c); 
						state = StateData; 
						break;
					// Sub-option bytes use the same pendingData buffer as plain data. They stay
					// separate because the buffer was flushed when IAC SB arrived.
					case StateSubOption:
						if (_c == Iac) 
						{
							state = StateSubOptionIac;
						} 
						else 
						{
							pendingData.AppendByte(_c);
						}
						break;
					case StateSubOptionIac:
						if (_c == Iac) 
						{ 
							pendingData.AppendByte(Iac);
							state = StateSubOption; 
						} 
						else if (_c == SubOptionEnd) 
						{ 
							// An empty sub-option, IAC SB IAC SE, raises nothing.
							if (pendingData.Length() > 0) 
							{ 
								OnSubOption(pendingData.ToArray());
								pendingData.Clear();
							}
							state = StateData; 
						} 
						else 
						{ 
							// After IAC inside a sub-option, any byte other than IAC or SE is
							// reported as an invalid server response, and the rest of the chunk is
							// not processed.
							base.HandleException(new NativeException(ErrorInvalidServerResponse, "Invalid server response.")); 
							return;
						}
						break;
					
				}
			}
			// Inside a sub-option the partial bytes stay buffered, so a sub-option split across
			// chunks reaches OnSubOption whole.
			if(state != StateSubOption && state != StateSubOptionIac)
			{
				FlushData();
			}
		}

		public virtual void OnCommand(int _ACmd)
		{
			if (listener != null)
				listener.FireCommand(_ACmd);
		}

		public override void OnConnected(int connId, System.String remoteHost)
		{
			if (listener != null)
				listener.FireConnected(connId, remoteHost);
		}

		public override void OnConnectionStatus(string connectionId, int statusCode, string description, string remoteHost)
		{
			if (listener != null)
				listener.FireConnectionStatus(connectionId, statusCode, description);
		}
		
		public override void OnDisconnected(int errorCode, string description)
		{
			if (listener != null)
				listener.FireDisconnected(errorCode, description);
		}
		
		public virtual void OnDataIn(byte[] _ADataKit)
		{
			if (listener != null)
				listener.FireDataIn(_ADataKit);
		}
		
		public virtual void OnDo(int _AOpt)
		{
			if (listener != null)
				listener.FireDo(_AOpt);
		}
		
		public virtual void OnDont(int _AOpt)
		{
			if (listener != null)
				listener.FireDont(_AOpt);
		}

		public override void OnError(int _ACode, string _ADesc)
		{
			if (listener != null)
				listener.FireError(_ACode, _ADesc);
		}
		
		public override void OnReadyToSend()
		{
			// Base handling runs before the listener is told.
			base.OnReadyToSend();
			if (listener != null)
				listener.FireReadyToSend();
		}
		
		public virtual void OnSubOption(byte[] _Adata)
		{
			if (listener != null)
				listener.FireSubOption(_Adata);
		}
		
		public virtual void OnWill(int _AOpt)
		{
			if (listener != null)
				listener.FireWill(_AOpt);
		}
		
		public virtual void OnWont(int _AOpt)
		{
			if (listener != null)
				listener.FireWont(_AOpt);
		}

	}
}
